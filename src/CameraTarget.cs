using UnityEngine;

/// <summary>
/// Something the camera looks at while the hero is in one of its CameraTrigger children; the highest
/// priority wins.
/// </summary>
public class CameraTarget : MonoBehaviour
{
    public int Priority;
}
