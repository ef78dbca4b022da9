using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Small helpers. CallWithDelay runs on a hidden object that outlives its caller, in unscaled
/// time, so it also runs in the menu (timeScale 0.1) and in pause; the action never runs inside the
/// call, at the earliest on the next frame.
/// </summary>
public static class Util
{
    class DelayRunner : MonoBehaviour
    {
    }

    static DelayRunner runner;

    public static void CallWithDelay(Action action, float seconds)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("UtilDelayRunner");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<DelayRunner>();
        }
        runner.StartCoroutine(Delay(action, seconds));
    }

    static IEnumerator Delay(Action action, float seconds)
    {
        float end = Time.unscaledTime + seconds;
        do
        {
            yield return null;
        }
        while (Time.unscaledTime < end);
        action();
    }

    /// <summary>
    /// The signed difference of an angle from 0, in (-180, 180]: 350 gives -10.
    /// </summary>
    public static float AngleDiffFromZero(float angle)
    {
        float a = angle % 360f;
        if (a > 180f)
            a -= 360f;
        else if (a <= -180f)
            a += 360f;
        return a;
    }
}
