using System.Collections;
using UnityEngine;

/// <summary>
/// The map's intro: the elder plays its "Intro" clip, then the first piece is revealed with an animated
/// close-up.
/// </summary>
public class ElderIntro : SingletonMonoBehaviour<ElderIntro>
{
    public void Reset()
    {
        StopCoroutines();
    }

    public void Run(RunnerLevel level, Component part)
    {
        RunCoroutine(Intro(level, part));
    }

    private IEnumerator Intro(RunnerLevel level, Component part)
    {
        this.PlayAnimation("Intro");
        yield return TickerWait.ForAnimation(this);
        yield return TickerWait.ForCoroutine(RunnerMenu.Instance.StatueAnimation(level, part, null, true));
    }
}
