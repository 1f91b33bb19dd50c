/// <summary>
/// A pickup: the hero grabs it by touching it, and it is back after a checkpoint reset.
/// </summary>
public class Rush : BaseMonoBehaviour
{
    public void Grab()
    {
        gameObject.SetActive(false);
    }

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        gameObject.SetActive(true);
    }
}
