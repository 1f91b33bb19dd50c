/*
 * Pans the map camera under drag input, with elastic resistance past a bounding box. On release it
 * glides with per-axis inertia, then eases back inside the box. It also animates or snaps to the
 * pose and field of view of other cameras. Update handles input only while CanInteract holds,
 * which excludes close-ups, running animations, disabled drag and several GUI views. lastPosition
 * keeps the last in-bounds position, so MoveBack can return there after a close-up.
 */
using System;
using System.Collections;
using UnityEngine;

public class RunnerMenuCamera : SingletonMonoBehaviour<RunnerMenuCamera> {
    public Collider BoundingBoxNormal;
    public Camera CompleteStatueCamera;
    private bool mouseDown;
    private bool dragging;
    private Vector3 startMouse;
    private Vector3 previousMouse;
    private float startTime;
    public float MaxOffset = 5;
    public float BounceTime = 0.6f;
    public float AnimationTime = 1;
    public float Deacceleration = 1000;
    public float StartDraggingDelay = 0.05f;
    public bool EnableDrag {
        get; set;
    }
    private Vector3 lastPosition;

    private VelocityTracker velocityTracker = new VelocityTracker();

    public void Restart() {
        // Clears the input-blocking flags; running coroutines are not stopped.
        Animating = CloseUp = false;
    }

    void Update() {
        if (!CanInteract) {
            return;
        }

        // A press records the start point and time and seeds the velocity tracker. A release stops
        // any glide and starts a new one from the tracked velocity, scaled to world units by
        // ZScale.
        if (!mouseDown && Input.GetMouseButton(0)) {
            mouseDown = true;
            startMouse = previousMouse = Input.mousePosition;
            startTime = Time.time;

            velocityTracker.Reset();
            velocityTracker.AddPoint(Input.mousePosition, Time.time);
        } else if (mouseDown && !Input.GetMouseButton(0)) {
            mouseDown = false;
            dragging = false;
            vel = -velocityTracker.ComputeCurrentVelocity(1) * ZScale;
            HaltCoroutine(inertiaCoroutine);
            RunCoroutine(inertiaCoroutine = Inertia());
        }

        if (mouseDown) {
            var deltaMouse = startMouse - Input.mousePosition;
            // Moving more than a hundredth of the screen width from the press point cancels GUI
            // grab touches, so a pan does not also press a button. The division is integer
            // division: 10 pixels at 1080.
            if (deltaMouse.magnitude > Screen.width/100) {
                Gui2.Instance.CancelGrabTouches();
            }
            velocityTracker.AddPoint(Input.mousePosition, Time.time);
            // A press becomes a drag only after StartDraggingDelay, and becoming one stops a
            // running glide.
            if (!dragging && Time.time - startTime > StartDraggingDelay) {
                HaltCoroutine(inertiaCoroutine);
                dragging = true;
            }
            if (dragging) {
                transform.position = Elastic(transform.position, TargetPosition, (previousMouse - Input.mousePosition) * ZScale);
            }
        }

        previousMouse = Input.mousePosition;
        // Stored clamped, so MoveBack returns inside the box.
        lastPosition = TargetPosition;
    }

    /// <summary>
    /// World x-span of the screen per pixel, measured at a distance from the camera equal to its
    /// own z coordinate.
    /// </summary>
    float ZScale {
        get {
            var planeZ = transform.position.z;
            return (GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, 0, planeZ)).x - GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, 0, planeZ)).x) / Screen.width;
        }
    }

    /// <summary>
    /// Eases position, rotation and horizontal FOV with a cubic curve over GameTime.FixedTime, then
    /// sets the exact targets. Animating blocks input meanwhile.
    /// </summary>
    private IEnumerator Animate(Vector3 targetPosition, Quaternion targetRotation, float targetFov, float time) {
        Animating = true;
        var startPosition = transform.position;
        var startRotation = transform.rotation;
        var fovComponent = GetComponent<Camera>().GetComponent<CameraHorizontalFov>();
        var startFov = fovComponent.HorizontalFieldOfView;
        var startTime = GameTime.FixedTime;

        // A target with all-zero Euler angles is replaced by a 0.01-degree rotation for the slerp
        // only; the exact target is applied after the loop.
        var slerpTargetRotation = targetRotation;
        if (slerpTargetRotation.eulerAngles == Vector3.zero) {
            slerpTargetRotation = Quaternion.Euler(0.01f, 0.01f, 0.01f);
        }

        while (GameTime.FixedTime - startTime < time) {
            var progress = (GameTime.FixedTime - startTime) / time;
            progress = Tween.CubicEaseInOut(progress, 0, 1, 1);
            transform.position = Vector3.Lerp(startPosition, targetPosition, progress);
            transform.rotation = Quaternion.Slerp(startRotation, slerpTargetRotation, progress);
            fovComponent.HorizontalFieldOfView = Mathf.Lerp(startFov, targetFov, progress);
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }

        transform.position = targetPosition;
        transform.rotation = targetRotation;
        fovComponent.HorizontalFieldOfView = targetFov;
        Animating = false;
    }

    /// <summary>
    /// Moving toward the target, or sitting on it, passes diff through unchanged. Moving away is
    /// scaled by (cos(pi*t)+1)/2, where t is the offset divided by max, capped at 1. With max 5, an
    /// offset of 2.5 halves diff, and 5 or more stops it.
    /// </summary>
    static private float Elastic(float value, float target, float max, float diff) {
        if (value == target || Mathf.Sign(diff) != Mathf.Sign(value - target)) {
            return value + diff;
        }
        var t = Mathf.Min(Mathf.Abs(value - target) / max, 1);
        var elastic = Mathf.Max((Mathf.Cos(t * Mathf.PI) + 1) / 2, 0);
        return value + diff * elastic;
    }

    private Vector3 Elastic(Vector3 value, Vector3 target, Vector3 diff) {
        return new Vector3(
            Elastic(value.x, target.x, MaxOffset, diff.x),
            Elastic(value.y, target.y, MaxOffset, diff.y),
            value.z
                );
    }

    /// <summary>
    /// The box is shrunk by the distance from the camera centre to the viewport's lower-left
    /// corner, and x and y are clamped into it. Inside the box this equals the current position.
    /// </summary>
    private Vector3 TargetPosition {
        get {
            var bounding = BoundingBoxNormal;
            var deltaWidth = Mathf.Abs(GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, 0, transform.position.z)).x - transform.position.x);
            var deltaHeight = Mathf.Abs(GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, 0, transform.position.z)).y - transform.position.y);
            var position = new Vector3(
                Mathf.Clamp(transform.position.x, bounding.bounds.min.x + deltaWidth, bounding.bounds.max.x - deltaWidth),
                Mathf.Clamp(transform.position.y, bounding.bounds.min.y + deltaHeight, bounding.bounds.max.y - deltaHeight),
                transform.position.z);
            return position;
        }
    }

    Vector3 vel;
    private float defaultFov;
    public bool CloseUp;
    public bool Animating;
    private IEnumerator inertiaCoroutine;
    /// <summary>
    /// Advances the x and y axis routines once per tick, together, until both finish, so each axis
    /// stops or bounces on its own.
    /// </summary>
    private IEnumerator Inertia() {
        var xcoroutine = AxisInertia(v => v.x, (v, x) => {
            v.x = x;
            return v;
        });
        var ycoroutine = AxisInertia(v => v.y, (v, y) => {
            v.y = y;
            return v;
        });

        var xNext = true;
        var yNext = true;
        while (true) {
            if (xNext) {
                xNext = xcoroutine.MoveNext();
            }
            if (yNext) {
                yNext = ycoroutine.MoveNext();
            }
            if (!xNext && !yNext) {
                break;
            }
            yield return TickerWait.ForUpdate(TickerPriority.First);
        }
    }
    /// <summary>
    /// Phase one glides while axis speed exceeds 0.01, subtracting Deacceleration times
    /// fixedDeltaTime each step. Each step outside the box multiplies the deceleration by 1.3, so
    /// after 3 steps 1000 becomes about 2197. A slow release outside the box skips to phase two.
    /// </summary>
    private IEnumerator AxisInertia(Func<Vector3, float> getAxis, Func<Vector3, float, Vector3> setAxis) {
        var sign = Mathf.Sign(getAxis(vel));
        if (getAxis(transform.position) == getAxis(TargetPosition) || getAxis(vel) * sign > 0.01f) {
            var accel = -sign * Deacceleration;

            while (getAxis(vel) * sign > 0.01f) {
                if (getAxis(transform.position) != getAxis(TargetPosition)) {
                    accel *= 1.3f;
                }
                if (getAxis(vel) * sign < 0) {
                    vel = setAxis(vel, 0);
                }
                transform.position = setAxis(transform.position, getAxis(transform.position) + getAxis(vel) * Time.fixedDeltaTime);
                vel = setAxis(vel, getAxis(vel) + accel * Time.fixedDeltaTime);
                yield return TickerWait.ForUpdate(TickerPriority.First);
            }

            vel = setAxis(vel, 0);
        }

        // Phase two eases back to the in-bounds position over BounceTime, then snaps to the
        // current TargetPosition.
        if (getAxis(transform.position) != getAxis(TargetPosition)) {
            vel = setAxis(vel, 0);
            var startTime = Time.time;
            var startPos = getAxis(transform.position);
            var endPos = getAxis(TargetPosition);

            while (Time.time - startTime < BounceTime) {
                var diffTime = Mathf.Min(1, (Time.time - startTime) / BounceTime);
                diffTime = Tween.CubicEaseInOut(diffTime, 0, 1, 1);
                transform.position = setAxis(transform.position, Mathf.Lerp(startPos, endPos, diffTime));
                yield return TickerWait.ForUpdate(TickerPriority.First);
            }

            transform.position = setAxis(transform.position, getAxis(TargetPosition));
        }
    }

    protected override void Start () {
        EnableDrag = true;
        base.Start();
        // Default FOV and start position are kept for MoveBack.
        defaultFov = GetComponent<Camera>().GetComponent<CameraHorizontalFov>().HorizontalFieldOfView;
        lastPosition = transform.position;
    }

    /// <summary>
    /// Sets CloseUp, which blocks input until MoveBackTo or Restart clears it, and stops any glide.
    /// It then animates over AnimationTime unless another time is given.
    /// </summary>
    public void CloseUpTo(Camera other, bool animate = true, float? animationTime = null) {
        CloseUp = true;
        HaltCoroutine(inertiaCoroutine);
        if (animate) {
            if (animationTime == null) {
                animationTime = AnimationTime;
            }
            RunCoroutine(Animate(other.transform.position, other.transform.rotation, other.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView, animationTime.Value));
        } else {
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            GetComponent<Camera>().GetComponent<CameraHorizontalFov>().HorizontalFieldOfView = other.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView;
        }
    }

    public void MoveBack() {
        RunCoroutine(MoveBackCoroutine(lastPosition, startRotation, defaultFov));
    }

    /// <summary>
    /// Records the destination for MoveBack. CloseUp is cleared either way; when animated,
    /// Animating keeps input blocked until the move ends.
    /// </summary>
    public void MoveBackTo(Camera other, bool animated, float? animationTime = null) {
        lastPosition = other.transform.position;
        if (animated) {
            RunCoroutine(MoveBackCoroutine(other.transform.position, other.transform.rotation, other.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView, animationTime));
        } else {
            CloseUp = false;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            GetComponent<Camera>().GetComponent<CameraHorizontalFov>().HorizontalFieldOfView = other.GetComponent<CameraHorizontalFov>().HorizontalFieldOfView;
        }
    }

    private IEnumerator MoveBackCoroutine(Vector3 position, Quaternion rotation, float fov, float? animationTime = null) {
        CloseUp = false;
        yield return TickerWait.ForCoroutine(Animate(position, rotation, fov, animationTime != null ? animationTime.Value : AnimationTime));
    }

    /// <summary>
    /// Grabbing a level button still allows panning; grabbing any other GUI element blocks it.
    /// </summary>
    public bool CanInteract {
        get {
            return !(CloseUp || RunnerMenu.Instance.GuiOnTop ||
                    Gui2.HasInstance() && Gui2.Instance.OnlyTouchView != null ||
                    Animating || !EnableDrag || Gui2.HasInstance() && Gui2.Instance.SettingsView.OpenOrPressed ||
                    Gui2.HasInstance() && Gui2.Instance.OpenChestView.Visible ||
                    Gui2.HasInstance() && Gui2.Instance.PowerupAdMessageView.Visible ||
                    Gui2.HasInstance() && Gui2.Instance.IsGrabbingAny && !Gui2.Instance.IsGrabbingType<Gui2LevelButton>());
        }
    }

    /// <summary>
    /// Activates the completion camera and removes the "Statues" layer from this camera's culling
    /// mask; DisableCompleteStatueCamera restores both.
    /// </summary>
    public void EnableCompleteStatueCamera() {
        CompleteStatueCamera.gameObject.SetActive(true);
            int layerMask = 1 << LayerMask.NameToLayer("Statues");
        var cam = GetComponent<Camera>();
        cam.cullingMask &= ~layerMask;
    }

    public void DisableCompleteStatueCamera() {
        CompleteStatueCamera.gameObject.SetActive(false);
        int layerMask = 1 << LayerMask.NameToLayer("Statues");
        var cam = GetComponent<Camera>();
        cam.cullingMask |= layerMask;
    }
}
