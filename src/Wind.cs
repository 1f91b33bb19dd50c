using UnityEngine;

/// <summary>
/// A wind zone: while the hero is in it, the level camera looks further ahead along the scene's path.
/// </summary>
public class Wind : MonoBehaviour
{
}
