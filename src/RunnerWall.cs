using UnityEngine;

/// <summary>
/// The wall that chases the hero along x, at Speed times the level's wall speed multiplier, until StopMoving;
/// a checkpoint reset puts it back.
/// </summary>
public class RunnerWall : BaseMonoBehaviour
{
    public float Speed = 4;

    private Vector3 startPosition;
    private float speed;
    private bool moving;

    public override void Init()
    {
        base.Init();
        startPosition = transform.position;
        speed = Speed * RunnerLevels.GetLevel(Runner.Instance.LoadLevel).WallSpeedMultiplier;
        moving = true;
        LocalTickerAdd(TickerPriority.Default, Move);
    }

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        transform.position = startPosition;
        moving = true;
    }

    public void StopMoving()
    {
        moving = false;
    }

    private void Move()
    {
        if (moving)
        {
            transform.position += new Vector3(speed * Time.fixedDeltaTime, 0, 0);
        }
    }
}
