using UnityEngine;

/// <summary>
/// On the main camera of a level: every tick it looks at CustomTarget or, when that is null, at the hero (at
/// the hero's camera target while it has one), from DefaultZ in front of that point, shifted by Offset.
/// </summary>
public class FocusCamera : SingletonMonoBehaviour<FocusCamera>
{
    public float DefaultZ = 20;

    public Vector3 Offset { get; set; }
    public Vector3? CustomTarget { get; set; }

    /// <summary>
    /// Where the camera is, without Offset.
    /// </summary>
    public Vector3 target { get; private set; }

    public override void Init()
    {
        base.Init();
        LocalTickerAdd(TickerPriority.Late, Follow);
        Reset();
    }

    public void Reset()
    {
        Offset = Vector3.zero;
        CustomTarget = null;
        Follow();
    }

    private void Follow()
    {
        Vector3 look = BulletBoy.CameraTarget != null ? BulletBoy.CameraTarget.transform.position : BulletBoy.transform.position;
        target = (CustomTarget ?? look) + DefaultZ * (transform.localRotation * Vector3.back);
        transform.position = target + Offset;
    }
}
