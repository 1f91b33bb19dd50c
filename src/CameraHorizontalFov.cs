using System;
using UnityEngine;

/// <summary>
/// Gives the camera on this object a field of view set by its width, whatever the screen's aspect.
/// </summary>
public class CameraHorizontalFov : MonoBehaviour
{
    private float horizontalFieldOfView = 90;

    public float HorizontalFieldOfView
    {
        get { return horizontalFieldOfView; }
        set
        {
            horizontalFieldOfView = value;
            double halfWidth = Math.Tan(value * Math.PI / 360);
            GetComponent<Camera>().fieldOfView = (float)(Math.Atan(halfWidth * Screen.height / Screen.width) * 360 / Math.PI);
        }
    }

    void Awake()
    {
        HorizontalFieldOfView = horizontalFieldOfView;
    }
}
