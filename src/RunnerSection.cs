using UnityEngine;

/// <summary>
/// A stretch of track; the Runner lays sections out end to end, each Start on the previous End.
/// </summary>
public class RunnerSection : MonoBehaviour
{
    public Transform Start;
    public Transform End;
}
