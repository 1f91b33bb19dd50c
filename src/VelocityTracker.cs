using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The velocity of a pointer from its recent positions.
/// </summary>
public class VelocityTracker
{
    private const float Window = 0.1f;
    private readonly List<Vector3> positions = new List<Vector3>();
    private readonly List<float> times = new List<float>();

    public void Reset()
    {
        positions.Clear();
        times.Clear();
    }

    /// <summary>
    /// Points older than 0.1 s before the newest are dropped, but two are always kept.
    /// </summary>
    public void AddPoint(Vector3 position, float time)
    {
        positions.Add(position);
        times.Add(time);
        while (times.Count > 2 && time - times[0] > Window)
        {
            positions.RemoveAt(0);
            times.RemoveAt(0);
        }
    }

    /// <summary>
    /// Pixels per units seconds, from the oldest kept point to the newest; zero without two points apart in time.
    /// </summary>
    public Vector3 ComputeCurrentVelocity(int units)
    {
        int last = times.Count - 1;
        if (last < 1 || times[last] <= times[0])
        {
            return Vector3.zero;
        }
        return (positions[last] - positions[0]) / (times[last] - times[0]) * units;
    }
}
