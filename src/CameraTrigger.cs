using UnityEngine;

/// <summary>
/// Marks a trigger whose parent, a CameraTarget, the camera looks at while the hero is inside it.
/// </summary>
public class CameraTrigger : MonoBehaviour
{
}
