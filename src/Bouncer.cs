/*
 * Marks an object as a bounce surface. Start moves it to the Bounce layer and registers it in a
 * static map, so GetBouncer can find the component from a GameObject. Trigger plays its
 * AnimationTrigger, if one is present.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bouncer : MonoBehaviour
{
    public float Angle = 0;
    public float Efficiency = 1;
    public bool Return = false;
    public bool YAxisBounce = false;
    public float MaxSpeed = 0;
    public Vector3 AbsoluteBounceDirection = Vector3.zero;

    private AnimationTrigger animationTrigger;

    private static Dictionary<GameObject, Bouncer> bouncers = new Dictionary<GameObject, Bouncer>();

    void Start()
    {
        // Dictionary.Add throws if the same GameObject registers twice.
        bouncers.Add(gameObject, this);
        animationTrigger = GetComponent<AnimationTrigger>();
        gameObject.layer = LayerMask.NameToLayer("Bounce");
    }

    void OnDestroy()
    {
        bouncers.Remove(gameObject);
    }

    public static Bouncer GetBouncer(GameObject gameObject)
    {
        Bouncer bouncer = null;
        bouncers.TryGetValue(gameObject, out bouncer);
        return bouncer;
    }

    public void Trigger()
    {
        if (animationTrigger)
        {
            animationTrigger.Trigger();
        }
    }
}
