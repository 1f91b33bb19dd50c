using UnityEngine;

/// <summary>
/// The power-ups of a level. The bounce helmet and the drill head are on from their unlock levels, are lost
/// when the hero dies (Reset) and come back at a checkpoint reset.
/// </summary>
public class PowerUpManager : SingletonMonoBehaviour<PowerUpManager>
{
    public MultiBBPowerUp MultiBB { get; } = new MultiBBPowerUp();
    public PowerUp Bouncy { get; } = new PowerUp();
    public PowerUp DrillHead { get; } = new PowerUp();

    public override void Init()
    {
        base.Init();
        Unlock();
    }

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        Unlock();
    }

    public void Reset()
    {
        Bouncy.Enabled = false;
        DrillHead.Enabled = false;
    }

    private void Unlock()
    {
        int level = Runner.Instance.LoadLevel;
        Bouncy.Enabled = level >= GameVars.EnableBounceLevel - 1;
        DrillHead.Enabled = level >= GameVars.EnableDrillHeadLevel - 1;
    }
}

public class PowerUp
{
    public bool Enabled;
}

/// <summary>
/// The multi-BB power-up handles the hits and cannon entries of the hero's copies. A copy that hits an obstacle
/// expires; one that touches a cannon stops there and waits in it.
/// </summary>
public class MultiBBPowerUp
{
    public void CloneHitSomething(BulletBoyClone clone, Collider other)
    {
        clone.Expired = true;
    }

    public void CloneEnterCannon(BulletBoyClone clone, Cannon cannon)
    {
        clone.CedeControl();
        clone.transform.position = cannon.transform.position;
        clone.CloneCannon = cannon;
        clone.Waiting = true;
    }
}
