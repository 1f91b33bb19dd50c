/*
 * The player-controlled Cannoneer, reached through a lazily found static Instance. It reads fire
 * input from BBInput and tracks camera targets entered through CameraTrigger colliders. Touching a
 * Boundary leads to DieFalling, which, like other deaths, goes through Die; Die runs DieCoroutine
 * to wait, show the revive view and then raise OnDead. ResetRagdoll builds a ragdoll copy from
 * RagdollPrefab, EnableRagdoll swaps it in for the mesh, and CheckpointReset restores the mesh,
 * gear and start cannon. Firing adjusts a detached trail and may schedule a flip near the apex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BulletBoy : Cannoneer
{
    public float DieFallingDelay = 1.5f;
    
    /// <summary>
    /// Only the Instance getter sets this, from the object named BulletBoy, so Awake reports a
    /// duplicate only if another instance was already cached.
    /// </summary>
    private static BulletBoy instance;

    public Cannon StartCannon;
    [HideInInspector]
    public Cannon TemporaryCheckpoint;
    public GameObject RagdollPrefab;
    private GameObject ragdoll;
    public BulletBoyGear Gear;

    public Camera EndLevelCamera;

    [HideInInspector]
    public Wind Wind;

    public bool OverrideAnimation = false;
    private Component bbMesh;
    private Vector3 bbMeshLocalPosition;
    /// <summary>
    /// Guards DieCoroutine so that repeated Die calls run only one waiting sequence; it is cleared
    /// when that sequence ends or coroutines are stopped.
    /// </summary>
    private bool inDieCoroutine = false;
    /// <summary>
    /// Makes the cheer play once per flight; it is reset on every tick spent out of the Flying
    /// state.
    /// </summary>
    private bool PlayedJumpClip = false;

    /// <summary>
    /// Holds the colliders added on entering camera triggers, without duplicates; CameraTarget
    /// chooses among them by priority.
    /// </summary>
    private List<Collider> cameraTargetStack = new List<Collider>();

    private FocusCamera focusCamera;
    private TrailRenderer trailRenderer;

    public event Action OnFire;
    public event Action OnDying;
    public event Action OnDead;

    protected override void Awake()
    {
        base.Awake();
        if (instance != null && instance != this)
        {
            Debug.LogError("There are two instances of " + typeof(BulletBoy).FullName + "!");
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (instance == this)
        {
            instance = null;
        }
    }

    public static BulletBoy Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }

            GameObject bb = GameObject.Find("BulletBoy");
            if (bb)
            {
                instance = bb.GetComponent<BulletBoy>();
            }

            return instance;
        }
    }

    [HideInInspector]
    public Collider CameraTarget
    {
        // Returns the entry whose parent's CameraTarget has the highest Priority, and null when
        // the list is empty. Because the comparison is <=, ties go to the later entry: priorities
        // 2, 5, 5 pick the third. Each entry's parent must carry a CameraTarget.
        get
        {
            int priority = int.MinValue;
            Collider target = null;

            for (int i = 0; i < cameraTargetStack.Count; i++)
            {
                Collider collider = cameraTargetStack[i];
                CameraTarget component = collider.transform.parent.GetComponent<CameraTarget>();
                if (priority <= component.Priority)
                {
                    target = collider;
                    priority = component.Priority;
                }
            }

            return target;
        }
    }

    [HideInInspector]
    public override bool Fired
    {
        get
        {
            return BBInput.Instance.Fired;
        }
    }

    [HideInInspector]
    public bool Firing
    {
        get
        {
            return BBInput.Instance.Firing;
        }
    }

    public Cannon ActualStartCannon
    {
        get
        {
            // A checkpoint cannon, when set, takes precedence over the start cannon.
            return TemporaryCheckpoint ?? StartCannon;
        }
    }

    /// <summary>
    /// On first use in play mode, this disables the child trail and creates a separate root object
    /// that copies its widths, time and materials, so the trail does not move with this transform.
    /// Tick then places it at the player on each flying tick. Outside play mode the field stays
    /// null.
    /// </summary>
    public TrailRenderer TrailRenderer
    {
        get
        {
            if (trailRenderer == null)
            {
                TrailRenderer source = GetComponentInChildren<TrailRenderer>();
                if (Application.isPlaying)
                {
                    source.enabled = false;
                    GameObject trail = new GameObject();
                    trail.name = "BulletBoyTrail";
                    trailRenderer = trail.AddComponent<TrailRenderer>();
                    trailRenderer.endWidth = source.endWidth;
                    trailRenderer.startWidth = source.startWidth;
                    trailRenderer.time = source.time;
                    trailRenderer.sharedMaterials = source.sharedMaterials;
                }
            }
            return trailRenderer;
        }
    }

    public override void Init()
    {
        base.Init();

        if (ActualStartCannon != null)
        {
            ActualStartCannon.Enter(this);
        }

        PlayAnimation("Idle");
        this.ResetAnimation();

        // Init needs a child named BB; CedeControl later restores its local position.
        bbMesh = this.FindChild("BB");
        bbMeshLocalPosition = bbMesh.transform.localPosition;

        // Reading the property here creates the detached trail up front.
        trailRenderer = TrailRenderer;
    }

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        if (ActualStartCannon != null)
        {
            ActualStartCannon.Enter(this);
        }

        if (focusCamera)
        {
            focusCamera.Reset();
        }

        EndLevelCamera.gameObject.SetActive(false);

        GC.Collect();

        cameraTargetStack.Clear();

        // Restores the mesh and collider, then replaces the old ragdoll with a fresh inactive one,
        // hides the power-up helmets and laser, and keeps the plain helmet on.
        DisableRagdoll();
        Invincible = false;
        PowerupInvincible = false;
        StopCoroutines();
        inDieCoroutine = false;
        ResetRagdoll();
        for (int i = 0; i < Gear.DrillHelmet.Length; i++)
        {
            Gear.DrillHelmet[i].SetActive(false);
        }
        for (int i = 0; i < Gear.BounceHelmet.Length; i++)
        {
            Gear.BounceHelmet[i].SetActive(false);
        }
        Gear.BallisticsLaser.SetActive(false);
        Gear.Helmet.SetActive(true);
    }

    public override void StopCoroutines()
    {
        base.StopCoroutines();
        inDieCoroutine = false;
    }
    
    /// <summary>
    /// Destroys any current ragdoll and instantiates a new inactive one under this object. Ragdoll
    /// renderers whose material is named BB take the material of the same-named part under the BB
    /// mesh, so the ragdoll matches the current look.
    /// </summary>
    public void ResetRagdoll()
    {
        if (ragdoll)
        {
            DestroyImmediate(ragdoll);
        }

        ragdoll = Instantiate(RagdollPrefab) as GameObject;
        ragdoll.name = "RagdollBB";
        Component mesh = this.FindChild("BB");
        ragdoll.transform.parent = transform;

        Renderer[] renderers = ragdoll.GetComponentsInChildren<Renderer>();

        foreach (Renderer rend in renderers)
        {
            if (rend.sharedMaterial.name == "BB")
            {
                Component meshPart = mesh.FindChild(rend.name);
                if (meshPart && meshPart.GetComponent<Renderer>())
                {
                    rend.sharedMaterial = meshPart.GetComponent<Renderer>().sharedMaterial;
                }
            }
        }

        ragdoll.SetActive(false);
    }

    protected override void Tick()
    {
        // Looks up the camera by name on any tick where it is missing, which needs an object named
        // Main Camera with a FocusCamera.
        if (focusCamera == null)
        {
            focusCamera = GameObject.Find("Main Camera").GetComponent<FocusCamera>();
        }

        base.Tick();

        if (State == CannoneerState.Flying)
        {
            TrailRenderer.transform.position = transform.position;

            // The cheer needs more than 0.8 s of flight and a velocity more than 45° away from
            // straight down. Example: a flight 1 s old moving level (90°) cheers, while a straight
            // dive does not.
            if (!PlayedJumpClip && GameTime.FixedTime - trajectory.startTime > 0.8f && Vector3.Angle(trajectory.speed, Vector3.down) > 45)
            {
                PlayedJumpClip = true;
                MainAudio.PlaySound("Voz BB Cheer");
            }
        }
        else
        {
            PlayedJumpClip = false;
        }
    }

    private Collider getCameraTarget(Collider cameraTarget)
    {
        // Prefers a child named Target under the trigger's parent, otherwise the parent's own
        // collider; entry and exit use the same lookup, so removal matches what was added.
        Transform child = cameraTarget.transform.parent.FindChild("Target");
        if (child != null)
        {
            return child.GetComponent<Collider>();
        }
        else
        {
            return cameraTarget.transform.parent.GetComponent<Collider>();
        }
    }

    public void AddCameraTarget(Collider target)
    {
        if (!cameraTargetStack.Contains(target))
        {
            cameraTargetStack.Add(target);
        }
    }

    public void RemoveCameraTarget(Collider target)
    {
        cameraTargetStack.Remove(target);
    }

    public override void OnChildCollisionEnter(Collider self, Collider other)
    {
        base.OnChildCollisionEnter(self, other);

        // Boundary contact is ignored while already dying, and in either case it skips the camera
        // and Rush checks below.
        if (other.GetComponent<Boundary>() != null)
        {
            if (State == CannoneerState.Dying)
            {
                return;
            }
            DieFalling("boundary");
            return;
        }

        if (other.GetComponent<CameraTrigger>())
        {
            AddCameraTarget(getCameraTarget(other));
        }

        if (other.gameObject.GetComponent<Rush>())
        {
            other.gameObject.GetComponent<Rush>().Grab();
        }
    }

    public override void OnChildCollisionExit(Collider self, Collider other)
    {
        base.OnChildCollisionExit(self, other);

        if (other.GetComponent<CameraTrigger>())
        {
            RemoveCameraTarget(getCameraTarget(other));
        }
    }

    public override void EnableRagdoll()
    {
        Component mesh = this.FindChild("BB");
        ragdoll.transform.localPosition = mesh.transform.localPosition;
        ragdoll.transform.localRotation = mesh.transform.localRotation;

        mesh.gameObject.SetActive(false);
        ragdoll.SetActive(true);
        this.FindChild("Collider").gameObject.SetActive(false);

        // Each ragdoll body gets half of Speed plus a random vector of length 0.25.
        Rigidbody[] rigidbodies = ragdoll.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody body in rigidbodies)
        {
            body.useGravity = true;
            body.velocity = BulletBoy.Speed / 2 + UnityEngine.Random.onUnitSphere / 4;
        }
        // Each update, while dying, this moves the root to the ragdoll's position and zeroes the
        // ragdoll's local position, so the player's transform follows the physics body.
        RunCoroutine(FollowRagdoll(ragdoll.transform));
    }

    public void DisableRagdoll()
    {
        if (ragdoll)
        {
            ragdoll.gameObject.SetActive(false);
        }

        Component bb = this.FindChild("BB");
        if (bb)
        {
            bb.gameObject.SetActive(true);
        }

        Component collider = this.FindChild("Collider");
        if (collider)
        {
            collider.gameObject.SetActive(true);
        }
    }

    IEnumerator FollowRagdoll(Transform ragdoll)
    {
        while (State == CannoneerState.Dying)
        {
            transform.position = ragdoll.position;
            ragdoll.localPosition = Vector3.zero;
            yield return TickerWait.ForUpdate();
        }
    }

    /// <summary>
    /// Raises OnDying, resets power-ups, enters Dying unless IsDying already holds, and starts
    /// DieCoroutine; extra calls while a sequence is running return at once.
    /// </summary>
    public override void Die(string cause, float delay)
    {
        Debug.Log("Died by " + cause);

        if (OnDying != null)
        {
            OnDying();
        }

        if (PowerUpManager.HasInstance())
        {
            PowerUpManager.Instance.Reset();
        }

        if (!IsDying)
        {
            State = CannoneerState.Dying;
        }

        RunCoroutine(DieCoroutine(delay));
    }

    /// <summary>
    /// Waits until delay seconds of fixed game time pass or IsDying clears, then runs the revive
    /// view's coroutine. If IsDying has cleared by then, it ends without raising OnDead. Example:
    /// DieFalling passes 1.5 s, so the revive view appears about 1.5 s after a fall.
    /// </summary>
    private IEnumerator DieCoroutine(float delay)
    {
        if (inDieCoroutine)
        {
            yield break;
        }

        inDieCoroutine = true;

        float startTime = GameTime.FixedTime;

        while (IsDying)
        {
            if (GameTime.FixedTime - startTime > delay)
            {
                break;
            }
            yield return TickerWait.ForUpdate(TickerPriority.Late);
        }

        yield return TickerWait.ForCoroutine(Gui2.Instance.ReviveView.ReviveCoroutine());

        if (!IsDying)
        {
            inDieCoroutine = false;
            yield break;
        }

        if (OnDead != null)
        {
            OnDead();
        }

        inDieCoroutine = false;
    }

    /// <summary>
    /// Ignored when already Falling or Dying. It releases the current cannon, switches to Falling,
    /// plays the fall sound and animation, and calls Die with DieFallingDelay.
    /// </summary>
    public void DieFalling(string cause)
    {
        if (State == CannoneerState.Falling || State == CannoneerState.Dying)
        {
            return;
        }

        if (CurrentCannon != null)
        {
            CurrentCannon.Exit();
        }

        State = CannoneerState.Falling;
        MainAudio.PlaySound("Voz BB Fall");

        PlayAnimation("Fall");
        FixedOrientation = null;

        Die(cause, DieFallingDelay);
    }

    /// <summary>
    /// Also puts the mesh back at its cached local position and stops every coroutine, including
    /// any death sequence.
    /// </summary>
    public override void CedeControl()
    {
        base.CedeControl();
        ResetRotationSpeed();

        if (bbMesh != null)
        {
            bbMesh.transform.localPosition = bbMeshLocalPosition;
        }
        StopCoroutines();
    }

    /// <summary>
    /// Clears both input flags on BBInput, so one press is not read twice.
    /// </summary>
    public override void ClearFired()
    {
        BBInput.Instance.Fired = false;
        BBInput.Instance.Firing = false;
    }

    public override void Fire(Vector3 position, Vector3 speed, Vector3 inertia, Vector3 gravity, float noGravityTime = 0)
    {
        ResetRotationSpeed();
        FixedOrientation = null;

        TrailRenderer.time = 0.12f;
        TrailRenderer.startWidth = 0.2f;
        TrailRenderer.endWidth = 0.1f;


        base.Fire(position, speed, inertia, gravity, noGravityTime);

        if (!OverrideAnimation)
        {
            PlayAnimation("Fly");
        }

        FixedOrientation = null;

        // Shots within 10° of straight up schedule a flip; for example, speed (1, 10, 0) is about
        // 5.7° from up.
        if (Vector3.Angle(speed.normalized, Vector3.up) < 10)
        {
            Flip();
        }

        if (OnFire != null)
        {
            OnFire();
        }
    }

    public override void HitSomething(Collider other, RaycastHit? hitInfo = null, string cause = "hitSomething")
    {
        base.HitSomething(other, hitInfo, cause);
        
        RunCoroutine(ShakeCamera(0.1f, 0.8f));
    }

    /// <summary>
    /// For the given time, this sets the camera offset on each update to a random point in a cube
    /// of side strength centred on zero, so 0.8 gives up to ±0.4 per axis, and then zeroes it.
    /// </summary>
    private IEnumerator ShakeCamera(float time, float strength)
    {
        FocusCamera camera = FocusCamera.Instance;
        System.Random random = new System.Random();
        float startTime = GameTime.FixedTime;
        while (GameTime.FixedTime - startTime < time)
        {
            camera.Offset = new Vector3((float)random.NextDouble() * strength - strength / 2, (float)random.NextDouble() * strength - strength / 2, (float)random.NextDouble() * strength - strength / 2);
            yield return TickerWait.ForUpdate();
        }
        camera.Offset = Vector3.zero;
    }

    private void ResetRotationSpeed()
    {
        MaxRotationSpeed = 20;
    }

    IEnumerator flipCoroutine;
    /// <summary>
    /// Halts any pending flip first, so only one flip sequence runs at a time.
    /// </summary>
    public void Flip()
    {
        if (flipCoroutine != null)
        {
            HaltCoroutine(flipCoroutine);
        }
        flipCoroutine = FlipCoroutine();
        RunCoroutine(flipCoroutine);
    }

    /// <summary>
    /// Waits until 1.3 s before the apex, holds the orientation up and plays Flip, then waits out
    /// that margin and the animation. Finally it turns the flight rotation by 180° and reverses the
    /// sign of the rotation speed.
    /// </summary>
    private IEnumerator FlipCoroutine()
    {
        float marginTime = 1.3f;

        float timeToFlip = trajectory.TimeToApex - marginTime;
        yield return TickerWait.ForSeconds(timeToFlip);
        FixedOrientation = Vector3.up;

        PlayAnimation("Flip");
        yield return TickerWait.ForSeconds(marginTime);

        yield return TickerWait.ForAnimation(this);
        flyRotation += 180;
        MaxRotationSpeed = -MaxRotationSpeed;
        FixedOrientation = null;
        PlayAnimation("Fly");
    }
}
