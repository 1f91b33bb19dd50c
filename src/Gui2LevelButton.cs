using UnityEngine;

/// <summary>
/// A level's button on the map. It shows whether the level is locked, playable or completed; tapping a
/// playable one selects the level.
/// </summary>
public class Gui2LevelButton : MonoBehaviour
{
    public int LevelIndex;

    public string State { get; private set; }

    public void Setup()
    {
        RunnerLevelSave save = RunnerSaveGame.GetLevel(LevelIndex);
        State = save.Completed ? "completed" : save.Playable ? "playable" : "locked";
    }

    public void Tap()
    {
        if (RunnerSaveGame.GetLevel(LevelIndex).Playable)
        {
            RunnerMenu.Instance.SelectLevel(LevelIndex);
        }
    }
}
