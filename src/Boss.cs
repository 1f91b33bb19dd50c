/// <summary>
/// Opens its weak spots when the level starts and after a checkpoint reset, and closes them when one is hit.
/// </summary>
public class Boss : BaseMonoBehaviour
{
    public BossAss[] WeakSpots = new BossAss[0];

    public override void Init()
    {
        base.Init();
        Open();
    }

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        Open();
    }

    public void Hit()
    {
        foreach (BossAss spot in WeakSpots)
        {
            spot.Close();
        }
    }

    private void Open()
    {
        foreach (BossAss spot in WeakSpots)
        {
            spot.Open();
        }
    }
}
