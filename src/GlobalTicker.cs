/*
 * Runs coroutines and per-frame callbacks outside any script. A hidden Updater object is created
 * on the first Run and kept across scene loads. Each frame it calls Tick, which stamps
 * GameTime.FixedTime. Each coroutine is a stack of enumerators: Run advances a new one at once to
 * its first yield, and a TickerWait carrying a coroutine pushes it as a nested call. Stop,
 * StopOwned and a destroyed owner all end routines through End.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class GameTime
{
    /// <summary>
    /// The game time of the current tick.
    /// </summary>
    public static float FixedTime { get; internal set; }
}

/// <summary>
/// The project's ticker. Once a frame it runs, priority by priority, the local ticks and then the coroutines
/// whose wait is over. Coroutines of a script end with it; those run here directly belong to no script.
/// </summary>
public static class GlobalTicker
{
    /// <summary>
    /// The top of Stack is the enumerator being advanced. Wait and Tick record what it waits for
    /// and the tick it yielded on, and Running marks a MoveNext in progress.
    /// </summary>
    private class Routine
    {
        public UnityEngine.Object Owner;
        public IEnumerator Root;
        public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        public TickerWait Wait;
        public int Tick;
        public bool Running;
        public bool Stopped;
    }

    private class LocalTick
    {
        public UnityEngine.Object Owner;
        public TickerPriority Priority;
        public Action Action;
    }

    private class Updater : MonoBehaviour
    {
        void Update()
        {
            Tick();
        }
    }

    private static readonly List<Routine> routines = new List<Routine>();
    private static readonly List<LocalTick> ticks = new List<LocalTick>();
    private static int tickCount;
    private static Updater updater;

    public static void Run(IEnumerator coroutine)
    {
        Run(coroutine, null);
    }

    internal static void Run(IEnumerator coroutine, UnityEngine.Object owner)
    {
        if (updater == null)
        {
            GameObject go = new GameObject("GlobalTicker");
            // DontDestroyOnLoad keeps ticking alive across level loads.
            UnityEngine.Object.DontDestroyOnLoad(go);
            updater = go.AddComponent<Updater>();
        }
        Routine routine = new Routine { Owner = owner, Root = coroutine };
        routine.Stack.Push(coroutine);
        routines.Add(routine);
        // The coroutine runs synchronously up to its first yield, so one that never yields
        // finishes inside Run.
        Step(routine);
    }

    public static void Stop(IEnumerator coroutine)
    {
        // ToArray is needed because End removes entries from routines while the loop runs.
        foreach (Routine routine in routines.ToArray())
        {
            if (routine.Root == coroutine)
            {
                End(routine);
            }
        }
    }

    internal static void StopOwned(UnityEngine.Object owner)
    {
        foreach (Routine routine in routines.ToArray())
        {
            if (ReferenceEquals(routine.Owner, owner))
            {
                End(routine);
            }
        }
    }

    internal static void AddTick(UnityEngine.Object owner, TickerPriority priority, Action action)
    {
        ticks.Add(new LocalTick { Owner = owner, Priority = priority, Action = action });
    }

    /// <summary>
    /// A stopped coroutine is disposed, so its finally blocks run; one that stops itself is disposed when it
    /// yields.
    /// </summary>
    private static void End(Routine routine)
    {
        // When the routine is inside its own MoveNext, End only marks it. Step then sees Stopped
        // afterwards and calls End again, and this time disposes it, innermost enumerator first.
        routine.Stopped = true;
        routines.Remove(routine);
        if (!routine.Running)
        {
            while (routine.Stack.Count > 0)
            {
                (routine.Stack.Pop() as IDisposable)?.Dispose();
            }
        }
    }

    private static void Step(Routine routine)
    {
        while (true)
        {
            IEnumerator top = routine.Stack.Peek();
            bool more;
            routine.Running = true;
            try
            {
                more = top.MoveNext();
            }
            catch
            {
                // A throwing coroutine is dropped and the exception reaches whoever called Run or
                // Tick.
                routines.Remove(routine);
                throw;
            }
            finally
            {
                routine.Running = false;
            }
            if (routine.Stopped)
            {
                End(routine);
                return;
            }
            if (!more)
            {
                routine.Stack.Pop();
                if (routine.Stack.Count == 0)
                {
                    routines.Remove(routine);
                    return;
                }
                continue;
            }
            // A wait that carries a coroutine is a nested call: it runs in this same loop, and
            // when it ends it is popped so the parent resumes.
            TickerWait wait = top.Current as TickerWait;
            if (wait != null && wait.coroutine != null)
            {
                routine.Stack.Push(wait.coroutine);
                continue;
            }
            // Any other yielded value, including null, counts as waiting for the next update.
            routine.Wait = wait ?? TickerWait.ForUpdate();
            // The stamp stops a routine that yielded during tick N from being stepped again before
            // tick N+1, even at a later priority.
            routine.Tick = tickCount;
            return;
        }
    }

    private static void Tick()
    {
        tickCount++;
        GameTime.FixedTime = Time.time;
        // Enum.GetValues returns the priorities sorted by value. Under each priority, local ticks
        // run first and then the routines waiting on that priority.
        foreach (TickerPriority priority in Enum.GetValues(typeof(TickerPriority)))
        {
            foreach (LocalTick tick in ticks.ToArray())
            {
                // Unity's null check also matches destroyed objects, so ticks of a destroyed owner
                // are dropped.
                if (tick.Owner == null)
                {
                    ticks.Remove(tick);
                }
                else if (tick.Priority == priority)
                {
                    tick.Action();
                }
            }
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.Stopped)
                {
                    continue;
                }
                // A null Owner reference means an ownerless routine, which keeps going. An owner
                // that exists but compares equal to null has been destroyed, so its routine ends.
                if (!ReferenceEquals(routine.Owner, null) && routine.Owner == null)
                {
                    End(routine);
                }
                else if (routine.Wait.priority == priority && routine.Tick < tickCount && routine.Wait.Ready)
                {
                    Step(routine);
                }
            }
        }
    }
}
