using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Camera moves that run as ticker coroutines.
/// </summary>
public static class CameraUtil
{
    /// <summary>
    /// Moves the target camera from the pose and field of view of one camera to those of another.
    /// </summary>
    public static IEnumerator Interpolate(Camera from, Camera to, Camera target, float time)
    {
        return Move(from, to, target, time, false);
    }

    /// <summary>
    /// Like Interpolate, but the field of view follows the distance to the game plane (z = 0), so the width
    /// seen on that plane changes evenly while the camera travels.
    /// </summary>
    public static IEnumerator DollyZoom(Camera from, Camera to, Camera target, float time)
    {
        return Move(from, to, target, time, true);
    }

    private static IEnumerator Move(Camera from, Camera to, Camera target, float time, bool dolly)
    {
        Vector3 startPosition = from.transform.position;
        Vector3 endPosition = to.transform.position;
        Quaternion startRotation = from.transform.rotation;
        Quaternion endRotation = to.transform.rotation;
        float startFov = from.fieldOfView;
        float endFov = to.fieldOfView;
        float startWidth = PlaneWidth(startPosition, startFov);
        float endWidth = PlaneWidth(endPosition, endFov);
        float startTime = GameTime.FixedTime;
        float progress = 0;
        while (true)
        {
            target.transform.position = Vector3.Lerp(startPosition, endPosition, progress);
            target.transform.rotation = Quaternion.Slerp(startRotation, endRotation, progress);
            float distance = Mathf.Abs(target.transform.position.z);
            target.fieldOfView = dolly && distance > 0
                ? (float)(Math.Atan(Mathf.Lerp(startWidth, endWidth, progress) / (2 * distance)) * 360 / Math.PI)
                : Mathf.Lerp(startFov, endFov, progress);
            if (progress >= 1)
            {
                break;
            }
            yield return TickerWait.ForUpdate();
            progress = time > 0 ? (GameTime.FixedTime - startTime) / time : 1;
        }
    }

    private static float PlaneWidth(Vector3 position, float fov)
    {
        return 2 * Mathf.Abs(position.z) * (float)Math.Tan(fov * Math.PI / 360);
    }

    /// <summary>
    /// Shakes the transform around its local position for time seconds, or until stopped when time is
    /// negative; it returns to that position at the end.
    /// </summary>
    public static IEnumerator ShakeCamera(Transform target, float time, float strength)
    {
        Vector3 origin = target.localPosition;
        System.Random random = new System.Random();
        float startTime = GameTime.FixedTime;
        try
        {
            while (time < 0 || GameTime.FixedTime - startTime < time)
            {
                target.localPosition = origin + new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f, 0) * (2 * strength);
                yield return TickerWait.ForUpdate();
            }
        }
        finally
        {
            target.localPosition = origin;
        }
    }
}
