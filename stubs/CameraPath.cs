// Stand-in for the camera path plug-in (CameraPathBezier): a smooth path through the transforms of its control
// points, evaluated for real.
using UnityEngine;

public class CameraPathBezierControlPoint : MonoBehaviour
{
}

public class CameraPathBezier : MonoBehaviour
{
    public CameraPathBezierControlPoint[] controlPoints = new CameraPathBezierControlPoint[0];

    /// <summary>
    /// The point at a share of the path, from 0 at the first control point to 1 at the last; the curve passes
    /// through every control point.
    /// </summary>
    public Vector3 GetPathPosition(float percentage)
    {
        int count = controlPoints.Length;
        if (count < 2)
        {
            return count == 1 ? controlPoints[0].transform.position : Vector3.zero;
        }
        float t = Mathf.Clamp(percentage, 0, 1) * (count - 1);
        int segment = (int)Mathf.Min(t, count - 2);
        float u = t - segment;
        Vector3 p0 = controlPoints[segment == 0 ? 0 : segment - 1].transform.position;
        Vector3 p1 = controlPoints[segment].transform.position;
        Vector3 p2 = controlPoints[segment + 1].transform.position;
        Vector3 p3 = controlPoints[segment + 2 < count ? segment + 2 : count - 1].transform.position;
        return 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
    }

    /// <summary>
    /// The share of the path where it reaches x, for a path that runs forward in x.
    /// </summary>
    public float GetPointAtX(float x)
    {
        float low = 0;
        float high = 1;
        for (int i = 0; i < 30; i++)
        {
            float middle = (low + high) / 2;
            if (GetPathPosition(middle).x < x)
            {
                low = middle;
            }
            else
            {
                high = middle;
            }
        }
        return (low + high) / 2;
    }
}
