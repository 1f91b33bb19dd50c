/*
 * Builds the control points of this object's CameraPathBezier in one of two ways. Generate chains
 * randomly chosen segments copied from the children of Curves until the path spans Distance along
 * x. GenerateFromPoints places one point at each given position. Both then set the renderer's
 * texture tiling and any BezierMesh step count from the x span, so the texture repeats once per
 * TextureDistance units. Generate also sets a RunnerSection's start and end transforms.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BezierGenerator : MonoBehaviour
{
    public GameObject Curves;
    public GameObject BaseCurve;
    public float Distance = 200;
    public float TextureDistance = 50;
    /// <summary>
    /// Makes Generate run only once per component; GenerateFromPoints neither checks nor sets it.
    /// </summary>
    private bool generated = false;

    void Start()
    {
    }

    public void Generate()
    {
        if (generated)
        {
            return;
        }
        generated = true;

        Vector3 start = transform.position;
        System.Random rand = new System.Random();

        List<CameraPathBezierControlPoint> newPoints = new List<CameraPathBezierControlPoint>();

        bool first = true;
        // Each pass appends one random segment, and the loop stops once the end point is Distance
        // or more to the right, so the path can overshoot by up to one segment.
        while (start.x - transform.position.x < Distance)
        {
            Transform toClone = Curves.transform.GetChild(rand.Next(0, Curves.transform.childCount));
            CameraPathBezierControlPoint[] points = toClone.GetComponent<CameraPathBezier>().controlPoints;
            Vector3 offset = Vector3.zero;
            for (int i = 0; i < points.Length; i++)
            {
                CameraPathBezierControlPoint point = points[i];
                CameraPathBezierControlPoint newPoint = Instantiate(point) as CameraPathBezierControlPoint;
                newPoint.name = newPoints.Count.ToString();
                newPoint.transform.parent = transform;
                // A segment's first point is snapped onto the previous segment's last point, and
                // that shift is applied to the rest of the segment; only the very first segment
                // keeps this point, so joins are not doubled.
                if (i == 0)
                {
                    if (first)
                    {
                        newPoints.Add(newPoint);
                    }

                    offset = start - newPoint.transform.position;
                    newPoint.transform.position = start;
                }
                else
                {
                    newPoints.Add(newPoint);
                    newPoint.transform.position += offset;
                }
                start = newPoint.transform.position;
            }
            first = false;
        }

        GetComponent<CameraPathBezier>().controlPoints = newPoints.ToArray();

        // Example: an end point 230 units to the right, with TextureDistance 50, gives 230 steps
        // and a texture scale of 4.6.
        int steps = (int)(start.x - transform.position.x);
        GetComponent<Renderer>().material.mainTextureScale = new Vector3(steps / TextureDistance, 1);
        BezierMesh mesh = GetComponent<BezierMesh>();
        if (mesh)
        {
            mesh.Steps = steps;
            mesh.UpdateMesh();
        }

        RunnerSection section = GetComponent<RunnerSection>();
        if (section)
        {
            section.Start = newPoints[0].transform;
            section.End = newPoints[newPoints.Count - 1].transform;
        }
    }

    public void GenerateFromPoints(List<Vector3> points)
    {
        List<CameraPathBezierControlPoint> newPoints = new List<CameraPathBezierControlPoint>();

        CameraPathBezierControlPoint prototype = Curves.GetComponentInChildren<CameraPathBezierControlPoint>();

        foreach (Vector3 point in points)
        {
            CameraPathBezierControlPoint newPoint = Instantiate(prototype) as CameraPathBezierControlPoint;
            newPoint.transform.position = point;
            newPoint.transform.parent = transform;

            newPoints.Add(newPoint);
        }

        GetComponent<CameraPathBezier>().controlPoints = newPoints.ToArray();

        // Needs at least one point; the span is measured from the first point's x to the last
        // point's x.
        int steps = (int)(points[points.Count - 1].x - points[0].x);
        GetComponent<Renderer>().material.mainTextureScale = new Vector3(steps / TextureDistance, 1);
        BezierMesh mesh = GetComponent<BezierMesh>();
        if (mesh)
        {
            mesh.Steps = steps;
            mesh.UpdateMesh();
        }
    }
}
