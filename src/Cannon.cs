using System;
using UnityEngine;

/// <summary>
/// Holds a Cannoneer that enters it and fires it along the cannon's up direction when the Cannoneer's Fired
/// input comes, or AutoFireDelay seconds after it entered when AutoFire is on.
/// </summary>
public class Cannon : BaseMonoBehaviour
{
    public float Power = 20;
    public Vector3 Gravity = new Vector3(0, -30, 0);
    public bool AutoFire;
    public float AutoFireDelay;
    public bool KeepAliveAlways;

    public event Action OnEnter;
    public event Action Fired;

    private Cannoneer held;
    private float enterTime;

    protected override void Start()
    {
        base.Start();
        LocalTickerAdd(TickerPriority.First, Tick);
    }

    public void Enter(Cannoneer cannoneer)
    {
        held = cannoneer;
        enterTime = GameTime.FixedTime;
        cannoneer.EnterCannon(this);
        if (OnEnter != null)
        {
            OnEnter();
        }
    }

    /// <summary>
    /// Lets the Cannoneer go without firing it.
    /// </summary>
    public void Exit()
    {
        if (held != null)
        {
            held.ExitCannon();
            held = null;
        }
    }

    private void Tick()
    {
        if (held == null || held.CurrentCannon != this)
        {
            held = null;
            return;
        }
        if (held.Fired || AutoFire && GameTime.FixedTime - enterTime >= AutoFireDelay)
        {
            Cannoneer cannoneer = held;
            held = null;
            cannoneer.ClearFired();
            cannoneer.Fire(transform.position, transform.rotation * Vector3.up * Power, Vector3.zero, Gravity, 0);
            if (Fired != null)
            {
                Fired();
            }
        }
    }
}
