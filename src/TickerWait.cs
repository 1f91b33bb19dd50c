using System.Collections;
using UnityEngine;

/// <summary>
/// The order in which the ticker runs ticks and resumes coroutines within one tick.
/// </summary>
public enum TickerPriority
{
    First,
    Default,
    BulletBoy,
    AfterBulletBoy,
    Late
}

/// <summary>
/// What a coroutine on the ticker yields: it resumes on a later tick, at its priority, once the wait is over.
/// </summary>
public class TickerWait
{
    internal TickerPriority priority = TickerPriority.Default;
    internal float until = float.MinValue;
    internal IEnumerator coroutine;
    internal Animation animation;

    internal bool Ready
    {
        get { return GameTime.FixedTime >= until && (animation == null || !animation.isPlaying); }
    }

    /// <summary>
    /// Game time; zero or less resumes on the next tick.
    /// </summary>
    public static TickerWait ForSeconds(float seconds)
    {
        return new TickerWait { until = GameTime.FixedTime + seconds };
    }

    public static TickerWait ForUpdate(TickerPriority priority = TickerPriority.Default)
    {
        return new TickerWait { priority = priority };
    }

    public static TickerWait ForRenderUpdate()
    {
        return new TickerWait { priority = TickerPriority.Late };
    }

    /// <summary>
    /// Runs the coroutine inside this one, which resumes as soon as it ends.
    /// </summary>
    public static TickerWait ForCoroutine(IEnumerator coroutine)
    {
        return new TickerWait { coroutine = coroutine };
    }

    /// <summary>
    /// Until the Animation of the component, or of its children, stops playing.
    /// </summary>
    public static TickerWait ForAnimation(Component animated)
    {
        Animation animation = animated as Animation;
        if (animation == null && animated != null)
        {
            animation = animated.GetComponentInChildren<Animation>();
        }
        return new TickerWait { animation = animation };
    }
}
