using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action once after a delay, on the main thread, through CoroutineHelper's component (which
/// survives scene loads).
/// </summary>
public static class TimeDelaInvokeHelper
{
    public static void StartCountTime(float seconds, Action action)
    {
        CoroutineHelper.Instance.StartCoroutine(CountTime(seconds, action));
    }

    private static IEnumerator CountTime(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
