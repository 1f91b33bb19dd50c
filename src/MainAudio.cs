/*
 * Tracks which sounds are playing as a set of names, and keeps a volume per parameter that reads
 * as 1 until set. Each parameter runs at most one fade at a time as a GlobalTicker coroutine. A
 * new fade stops the running one and starts from the volume reached so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's sound: which sounds play and the named volumes, faded over game time. There is no sound device.
/// </summary>
public static class MainAudio
{
    public static readonly HashSet<string> Playing = new HashSet<string>();
    private static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
    private static readonly Dictionary<string, IEnumerator> fades = new Dictionary<string, IEnumerator>();

    public static float Volume(string volumeParameter)
    {
        return volumes.TryGetValue(volumeParameter, out float volume) ? volume : 1;
    }

    public static void PlaySound(string name)
    {
        Playing.Add(name);
    }

    public static void StopSound(string name)
    {
        Playing.Remove(name);
    }

    public static void FadeIn(string volumeParameter, float time)
    {
        Fade(volumeParameter, 1, time, null);
    }

    /// <summary>
    /// onEnd runs once the volume is down.
    /// </summary>
    public static void FadeOut(string volumeParameter, float time, Action onEnd = null)
    {
        Fade(volumeParameter, 0, time, onEnd);
    }

    private static void Fade(string volumeParameter, float target, float time, Action onEnd)
    {
        // A stopped fade never reaches its onEnd.
        if (fades.TryGetValue(volumeParameter, out IEnumerator running))
        {
            GlobalTicker.Stop(running);
        }
        fades[volumeParameter] = FadeCoroutine(volumeParameter, target, time, onEnd);
        GlobalTicker.Run(fades[volumeParameter]);
    }

    private static IEnumerator FadeCoroutine(string volumeParameter, float target, float time, Action onEnd)
    {
        float start = Volume(volumeParameter);
        float startTime = GameTime.FixedTime;
        while (GameTime.FixedTime - startTime < time)
        {
            // For example, fading out over 2 seconds from 1 gives 0.75 after 0.5 seconds of game
            // time.
            volumes[volumeParameter] = Mathf.Lerp(start, target, (GameTime.FixedTime - startTime) / time);
            yield return TickerWait.ForUpdate();
        }
        // The target is set exactly at the end. With a time of 0 the loop is skipped, so the
        // target and onEnd happen at once inside Fade.
        volumes[volumeParameter] = target;
        if (onEnd != null)
        {
            onEnd();
        }
    }
}
