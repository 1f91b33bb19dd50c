using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a level. On its first tick it reads the level from the level table, lays the sections out end to end
/// (generating those that have a BezierGenerator) and starts every script: Init, the reset to the first
/// checkpoint (CheckpointReset), then LevelFirstStart. When
/// the hero's death is final, play restarts from the first checkpoint (the start cannon); once the hero has
/// arrived through the end cannon, the level is saved completed, the next one playable, and the game goes back
/// to the map.
/// </summary>
public class Runner : SingletonMonoBehaviour<Runner>
{
    public static int NextLoadLevel;

    public RunnerScene[] Scenes = new RunnerScene[0];
    public RunnerWall Wall;
    public RunnerEndCannon EndCannon;
    public float BelowSectionsMargin = 5;
    public float LeaveDelay = 2;

    public int LoadLevel { get; private set; }
    public int RoundDistance { get; set; }
    public bool LevelEnded { get; private set; }
    public bool IsEndCannonFired { get; private set; }

    /// <summary>
    /// The last scene whose first section starts at or behind the hero.
    /// </summary>
    public RunnerScene CurrentScene
    {
        get
        {
            RunnerScene current = Scenes[0];
            foreach (RunnerScene scene in Scenes)
            {
                if (scene.SectionSequence.Length > 0 && scene.SectionSequence[0].Section.Start.position.x <= BulletBoy.transform.position.x)
                {
                    current = scene;
                }
            }
            return current;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        LoadLevel = NextLoadLevel;
    }

    protected override void Start()
    {
        base.Start();
        RunCoroutine(RunLevel());
    }

    /// <summary>
    /// Whether the cannoneer is more than BelowSectionsMargin under the lower end of the section at its x.
    /// </summary>
    public bool IsBelowSections(Cannoneer cannoneer)
    {
        Vector3 position = cannoneer.transform.position;
        foreach (RunnerScene scene in Scenes)
        {
            foreach (RunnerSectionSequenceItem item in scene.SectionSequence)
            {
                Vector3 start = item.Section.Start.position;
                Vector3 end = item.Section.End.position;
                if (start.x <= position.x && position.x <= end.x)
                {
                    return position.y < Mathf.Min(start.y, end.y) - BelowSectionsMargin;
                }
            }
        }
        return false;
    }

    private IEnumerator RunLevel()
    {
        yield return TickerWait.ForUpdate(TickerPriority.First);
        RunnerLevels.Reload(this, LoadLevel);
        LayOutSections();
        Cannon endCannon = EndCannon.GetComponent<Cannon>();
        endCannon.OnEnter += delegate { LevelEnded = true; };
        endCannon.Fired += delegate { IsEndCannonFired = true; };
        BulletBoy.OnDead += Restart;
        foreach (BaseMonoBehaviour script in Registered.ToArray())
        {
            script.Init();
        }
        Restart();
        foreach (BaseMonoBehaviour script in Registered.ToArray())
        {
            script.LevelFirstStart();
        }

        while (!EndCannon.Arrived)
        {
            yield return TickerWait.ForUpdate();
        }
        RunnerLevelSave save = RunnerSaveGame.GetLevel(LoadLevel);
        save.Completed = true;
        save.PieceGrabbed = true;
        RunnerSaveGame.SaveLevel(save);
        if (LoadLevel + 1 < RunnerLevels.LevelCount)
        {
            RunnerLevelSave next = RunnerSaveGame.GetLevel(LoadLevel + 1);
            next.Playable = true;
            RunnerSaveGame.SaveLevel(next);
        }
        yield return TickerWait.ForSeconds(LeaveDelay);
        EndCannon.Leave(delegate { EndCannon.Reset(); Application.LoadLevel("Menu"); });
    }

    private void LayOutSections()
    {
        Transform end = null;
        foreach (RunnerScene scene in Scenes)
        {
            foreach (RunnerSectionSequenceItem item in scene.SectionSequence)
            {
                RunnerSection section = item.Section;
                BezierGenerator generator = section.GetComponent<BezierGenerator>();
                if (generator != null)
                {
                    if (end != null)
                    {
                        section.transform.position = end.position;
                    }
                    generator.Generate();
                }
                else if (end != null)
                {
                    section.transform.position += end.position - section.Start.position;
                }
                end = section.End;
            }
        }
    }

    private void Restart()
    {
        BulletBoy.TemporaryCheckpoint = null;
        foreach (BaseMonoBehaviour script in Registered.ToArray())
        {
            script.CheckpointReset();
        }
    }

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        LevelEnded = false;
        IsEndCannonFired = false;
        EndCannon.Reset();
    }

    /// <summary>
    /// Puts the hero back in play from the last cannon it entered.
    /// </summary>
    public void Revive()
    {
        BulletBoy.TemporaryCheckpoint = BulletBoy.LastCannon;
        BulletBoy.CheckpointReset();
        foreach (BaseMonoBehaviour script in Registered.ToArray())
        {
            script.ReviveReset();
        }
    }
}
