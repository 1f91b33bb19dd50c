/*
 * A Cannoneer variant whose obstacle hits and cannon entries are reported to the MultiBB handler
 * of PowerUpManager. Its ragdoll is the same child rigidbody, switched between a kinematic trigger
 * on the BBHead layer and a falling solid body on the RagdollBBHead layer.
 */
using UnityEngine;

public class BulletBoyClone : Cannoneer
{
    public bool Waiting = true;
    public GameObject RagdollPrefab;
    public bool Expired = false;

    public Cannon CloneCannon;
    public int Generation = 0;

    private int ragdollLayer;
    private int bbLayer;
    private GameObject ragdoll;
    public Renderer refRenderer;

    public override void Init()
    {
        ragdollLayer = LayerMask.NameToLayer("RagdollBBHead");
        bbLayer = LayerMask.NameToLayer("BBHead");
        // Assigned before base.Init, so the base initialisation finds an empty spark list.
        sparks = new ParticleEmitter[0];
        base.Init();
        refRenderer = GetComponentInChildren<Renderer>();
    }

    public override void CheckpointReset()
    {
        base.CheckpointReset();
        ResetRagdoll();
    }

    /// <summary>
    /// Does not call the base handler. An obstacle registers the hit both on the clone and on the
    /// obstacle before MultiBB is told.
    /// </summary>
    public override void OnChildCollisionEnter(Collider self, Collider other)
    {
        Obstacle obs = other.gameObject.GetComponent<Obstacle>();
        if (obs)
        {
            HitSomething(other);
            obs.HitSomething();
            PowerUpManager.Instance.MultiBB.CloneHitSomething(this, other);
        }
        if (other.GetComponent<CannonCollider>())
        {
            Cannon cannon = other.GetComponent<CannonCollider>().transform.parent.GetComponent<Cannon>();
            PowerUpManager.Instance.MultiBB.CloneEnterCannon(this, cannon);
        }
    }

    public override void Fire(Vector3 position, Vector3 speed, Vector3 inertia, Vector3 gravity, float noGravityTime)
    {
        PlayAnimation("Fly");
        base.Fire(position, speed, inertia, gravity, noGravityTime);
    }

    /// <summary>
    /// Undoes EnableRagdoll on the first child rigidbody: it becomes kinematic again, is a trigger,
    /// and goes back on the BBHead layer. The clone needs a child rigidbody with a collider.
    /// </summary>
    public void ResetRagdoll()
    {
        Rigidbody body = GetComponentInChildren<Rigidbody>();
        body.isKinematic = true;
        body.gameObject.layer = bbLayer;
        body.GetComponent<Collider>().isTrigger = true;
    }

    public override void EnableRagdoll()
    {
        Rigidbody body = GetComponentInChildren<Rigidbody>();
        // Moves to the ragdoll layer and turns into a solid physics body that inherits half of the
        // clone's own speed.
        body.gameObject.layer = ragdollLayer;
        body.isKinematic = false;
        body.useGravity = true;
        body.velocity = Speed / 2 + UnityEngine.Random.onUnitSphere / 4;
        body.GetComponent<Collider>().isTrigger = false;
    }
}
