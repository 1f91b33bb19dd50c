using UnityEngine;

/// <summary>
/// Marks the trigger of a cannon, a child of its Cannon: a flying Cannoneer that touches it enters the cannon.
/// </summary>
public class CannonCollider : MonoBehaviour
{
}
