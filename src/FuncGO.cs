using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines that run an action later: after seconds of game time, after seconds of real time,
/// repeatedly, or after a number of frames.
/// </summary>
public static class FuncGO
{
    public static IEnumerator delayCoroutine(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    public static IEnumerator delayCoroutineRealtime(Action action, float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);
        action();
    }

    /// <summary>
    /// Runs action after delay, then again every interval, until the host stops the coroutine.
    /// </summary>
    public static IEnumerator repeatCoroutine(Action action, float delay, float interval)
    {
        yield return new WaitForSeconds(delay);
        while (true)
        {
            action();
            yield return new WaitForSeconds(interval);
        }
    }

    /// <summary>
    /// Counts frames, not time, so it also ends while Time.timeScale is 0.
    /// </summary>
    public static IEnumerator JumpFrame(Action action, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        action();
    }
}
