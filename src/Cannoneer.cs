using System;
using UnityEngine;

public enum CannoneerState
{
    Idle,
    InCannon,
    Flying,
    Falling,
    Dying
}

/// <summary>
/// A ballistic flight from a launch position and speed; gravity pulls once noGravityTime has passed.
/// </summary>
public class Trajectory
{
    public float startTime;
    public Vector3 position;
    public Vector3 speed;
    public Vector3 gravity;
    private readonly float noGravityTime;

    public Trajectory(Vector3 position, Vector3 speed, Vector3 gravity, float noGravityTime)
    {
        startTime = GameTime.FixedTime;
        this.position = position;
        this.speed = speed;
        this.gravity = gravity;
        this.noGravityTime = noGravityTime;
    }

    /// <summary>
    /// Seconds from now until the flight stops rising.
    /// </summary>
    public float TimeToApex
    {
        get
        {
            float noGravityLeft = Mathf.Max(0, startTime + noGravityTime - GameTime.FixedTime);
            return gravity.y < 0 ? noGravityLeft + Mathf.Max(0, speed.y) / -gravity.y : noGravityLeft;
        }
    }

    public void Step(float deltaTime)
    {
        if (GameTime.FixedTime - startTime >= noGravityTime)
        {
            speed += gravity * deltaTime;
        }
        position += speed * deltaTime;
    }
}

/// <summary>
/// Something that cannons hold and fire: the hero and its clones. Every tick it moves along its trajectory
/// while flying or falling and turns toward where it flies; its collider child hands it what it touches.
/// </summary>
public class Cannoneer : BaseMonoBehaviour
{
    public float DieDelay = 1.0f;
    public Vector3 FallGravity = new Vector3(0, -30, 0);

    protected Trajectory trajectory;
    protected ParticleEmitter[] sparks;
    protected float flyRotation;
    private float rotation;

    public CannoneerState State { get; protected set; }
    public Cannon CurrentCannon { get; private set; }
    public Cannon LastCannon { get; private set; }
    public bool Invincible { get; set; }
    public bool PowerupInvincible { get; set; }
    public Vector3? FixedOrientation { get; set; }
    public float MaxRotationSpeed { get; set; }

    public bool IsDying
    {
        get { return State == CannoneerState.Dying || State == CannoneerState.Falling; }
    }

    /// <summary>
    /// The velocity of the last flight.
    /// </summary>
    public Vector3 Speed
    {
        get { return trajectory == null ? Vector3.zero : trajectory.speed; }
    }

    /// <summary>
    /// Whether the cannon holding this should fire it now.
    /// </summary>
    public virtual bool Fired
    {
        get { return false; }
    }

    /// <summary>
    /// The Cannoneer that the collider belongs to, or null.
    /// </summary>
    public static Cannoneer FromCollider(Collider collider)
    {
        for (Transform t = collider.transform; t != null; t = t.parent)
        {
            Cannoneer cannoneer = t.GetComponent<Cannoneer>();
            if (cannoneer != null)
            {
                return cannoneer;
            }
        }
        return null;
    }

    public override void Init()
    {
        base.Init();
        if (sparks == null)
        {
            sparks = GetComponentsInChildren<ParticleEmitter>(true);
        }
        LocalTickerAdd(TickerPriority.BulletBoy, Tick);
    }

    protected virtual void Tick()
    {
        if (State != CannoneerState.Flying && State != CannoneerState.Falling)
        {
            return;
        }
        if (trajectory == null)
        {
            trajectory = new Trajectory(transform.position, Vector3.zero, FallGravity, 0);
        }
        trajectory.Step(Time.fixedDeltaTime);
        transform.position = trajectory.position;

        Vector3 direction = FixedOrientation ?? trajectory.speed;
        float target = (float)(Math.Atan2(direction.y, direction.x) * 180 / Math.PI) + flyRotation;
        float turn = ((target - rotation) % 360 + 540) % 360 - 180;
        float maxTurn = Mathf.Abs(MaxRotationSpeed);
        rotation += FixedOrientation.HasValue ? turn : Mathf.Clamp(turn, -maxTurn, maxTurn);
        transform.rotation = Quaternion.AngleAxis(rotation, Vector3.forward);
    }

    public void PlayAnimation(string name)
    {
        GameObjectExtension.PlayAnimation(this, name);
    }

    internal void EnterCannon(Cannon cannon)
    {
        CurrentCannon = LastCannon = cannon;
        trajectory = null;
        FixedOrientation = null;
        State = CannoneerState.InCannon;
        transform.position = cannon.transform.position;
        transform.rotation = cannon.transform.rotation;
        ClearFired();
    }

    internal void ExitCannon()
    {
        CurrentCannon = null;
    }

    public virtual void OnChildCollisionEnter(Collider self, Collider other)
    {
        Obstacle obstacle = other.GetComponent<Obstacle>();
        if (obstacle)
        {
            HitSomething(other);
            obstacle.HitSomething();
        }

        CannonCollider cannonCollider = other.GetComponent<CannonCollider>();
        if (cannonCollider && State == CannoneerState.Flying)
        {
            cannonCollider.transform.parent.GetComponent<Cannon>().Enter(this);
        }

        Bouncer bouncer = Bouncer.GetBouncer(other.gameObject);
        if (bouncer && State == CannoneerState.Flying)
        {
            Bounce(bouncer);
        }

        Wind wind = other.GetComponent<Wind>();
        if (wind && this == BulletBoy)
        {
            BulletBoy.Wind = wind;
        }
    }

    public virtual void OnChildCollisionExit(Collider self, Collider other)
    {
        Wind wind = other.GetComponent<Wind>();
        if (wind && this == BulletBoy && BulletBoy.Wind == wind)
        {
            BulletBoy.Wind = null;
        }
    }

    /// <summary>
    /// Flies on from here with the speed the bouncer gives: along its absolute direction, straight back,
    /// mirrored in y, or else reflected off its surface (its up turned by Angle degrees); scaled by Efficiency
    /// and capped at MaxSpeed when that is set.
    /// </summary>
    private void Bounce(Bouncer bouncer)
    {
        Vector3 speed = trajectory.speed;
        Vector3 bounced;
        if (bouncer.AbsoluteBounceDirection != Vector3.zero)
        {
            bounced = bouncer.AbsoluteBounceDirection.normalized * speed.magnitude;
        }
        else if (bouncer.Return)
        {
            bounced = -speed;
        }
        else if (bouncer.YAxisBounce)
        {
            bounced = new Vector3(speed.x, -speed.y, speed.z);
        }
        else
        {
            Vector3 normal = bouncer.transform.rotation * (Quaternion.AngleAxis(bouncer.Angle, Vector3.forward) * Vector3.up);
            float along = speed.x * normal.x + speed.y * normal.y + speed.z * normal.z;
            bounced = speed - normal * (2 * along);
        }
        bounced = bounced * bouncer.Efficiency;
        if (bouncer.MaxSpeed > 0 && bounced.magnitude > bouncer.MaxSpeed)
        {
            bounced = bounced.normalized * bouncer.MaxSpeed;
        }
        trajectory = new Trajectory(transform.position, bounced, trajectory.gravity, 0);
        bouncer.Trigger();
    }

    /// <summary>
    /// Unless invincible or already dying: sparks, ragdoll and death.
    /// </summary>
    public virtual void HitSomething(Collider other, RaycastHit? hitInfo = null, string cause = "hitSomething")
    {
        if (Invincible || PowerupInvincible || IsDying)
        {
            return;
        }
        foreach (ParticleEmitter spark in sparks)
        {
            spark.Emit();
        }
        State = CannoneerState.Dying;
        EnableRagdoll();
        Die(cause, DieDelay);
    }

    public virtual void EnableRagdoll()
    {
    }

    public virtual void Die(string cause, float delay)
    {
        State = CannoneerState.Dying;
    }

    /// <summary>
    /// Stops where it is, out of any cannon, for a cutscene to take over.
    /// </summary>
    public virtual void CedeControl()
    {
        if (CurrentCannon != null)
        {
            CurrentCannon.Exit();
        }
        State = CannoneerState.Idle;
    }

    public virtual void ClearFired()
    {
    }

    public virtual void Fire(Vector3 position, Vector3 speed, Vector3 inertia, Vector3 gravity, float noGravityTime)
    {
        CurrentCannon = null;
        transform.position = position;
        trajectory = new Trajectory(position, speed + inertia, gravity, noGravityTime);
        State = CannoneerState.Flying;
    }
}

/// <summary>
/// On the collider child of a Cannoneer: hands the triggers it enters and leaves to the Cannoneer.
/// </summary>
public class CannoneerCollider : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        Collider self = GetComponent<Collider>();
        Cannoneer cannoneer = Cannoneer.FromCollider(self);
        if (cannoneer)
        {
            cannoneer.OnChildCollisionEnter(self, other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        Collider self = GetComponent<Collider>();
        Cannoneer cannoneer = Cannoneer.FromCollider(self);
        if (cannoneer)
        {
            cannoneer.OnChildCollisionExit(self, other);
        }
    }
}
