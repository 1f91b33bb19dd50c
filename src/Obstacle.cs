using UnityEngine;

/// <summary>
/// Kills a Cannoneer that touches it, and plays its "Hit" clip then.
/// </summary>
public class Obstacle : MonoBehaviour
{
    public void HitSomething()
    {
        this.PlayAnimation("Hit");
    }
}
