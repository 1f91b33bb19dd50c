using UnityEngine;

/// <summary>
/// The track's mesh along the CameraPathBezier of its object: Steps segments, a vertex at each step.
/// </summary>
public class BezierMesh : MonoBehaviour
{
    public int Steps;
    public Vector3[] Vertices = new Vector3[0];

    public void UpdateMesh()
    {
        CameraPathBezier path = GetComponent<CameraPathBezier>();
        int steps = Steps > 0 ? Steps : 0;
        Vertices = new Vector3[steps + 1];
        for (int i = 0; i <= steps; i++)
        {
            Vertices[i] = path.GetPathPosition(steps > 0 ? (float)i / steps : 0);
        }
    }
}
