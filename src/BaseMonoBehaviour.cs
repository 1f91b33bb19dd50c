using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every game script. Awake registers it, in initPriority order, with the level lifecycle that the
/// level's Runner drives (Init, LevelFirstStart, CheckpointReset, ReviveReset); its coroutines and ticks run on
/// the project's ticker.
/// </summary>
public class BaseMonoBehaviour : MonoBehaviour
{
    /// <summary>
    /// Every awake script, lowest initPriority first; scripts of equal priority keep their Awake order.
    /// </summary>
    protected static readonly List<BaseMonoBehaviour> Registered = new List<BaseMonoBehaviour>();

    protected TickerPriority initPriority = TickerPriority.Default;

    /// <summary>
    /// The local rotation the object had at Start.
    /// </summary>
    protected Quaternion startRotation { get; private set; }

    protected BulletBoy BulletBoy
    {
        get { return BulletBoy.Instance; }
    }

    protected virtual void Awake()
    {
        int index = Registered.FindLastIndex(registered => registered.initPriority <= initPriority);
        Registered.Insert(index + 1, this);
    }

    protected virtual void Start()
    {
        startRotation = transform.localRotation;
    }

    protected virtual void OnDestroy()
    {
        Registered.Remove(this);
    }

    public virtual void Init()
    {
    }

    public virtual void LevelFirstStart()
    {
    }

    public virtual void CheckpointReset()
    {
    }

    public virtual void ReviveReset()
    {
    }

    /// <summary>
    /// Stops every coroutine this script runs; its ticks go on.
    /// </summary>
    public virtual void StopCoroutines()
    {
        GlobalTicker.StopOwned(this);
    }

    /// <summary>
    /// Runs the coroutine up to its first yield now, then on the ticker while this script lives.
    /// </summary>
    public void RunCoroutine(IEnumerator routine)
    {
        GlobalTicker.Run(routine, this);
    }

    public void HaltCoroutine(IEnumerator routine)
    {
        GlobalTicker.Stop(routine);
    }

    public void RunWithDelay(Action action, float delay)
    {
        RunCoroutine(Delayed(action, delay));
    }

    private IEnumerator Delayed(Action action, float delay)
    {
        yield return TickerWait.ForSeconds(delay);
        action();
    }

    /// <summary>
    /// Calls tick on every tick of the given priority while this script lives.
    /// </summary>
    protected void LocalTickerAdd(TickerPriority priority, Action tick)
    {
        GlobalTicker.AddTick(this, priority, tick);
    }

    protected void CreateMainAudio()
    {
        if (GameObject.Find("MainAudio") == null)
        {
            DontDestroyOnLoad(new GameObject("MainAudio"));
        }
    }
}
