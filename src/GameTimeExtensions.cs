using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// This class provides extensions method around the Unity's native time handling.
/// </summary>
public static partial class GameTimeExtensions
{
    /// <summary>
    /// The coroutine runs on behaviour, so disabling or destroying that behaviour stops the pending
    /// action.
    /// </summary>
    public static void ExecuteAfter(this MonoBehaviour behaviour, float time, Action action)
    {
        behaviour.StartCoroutine(ExecuteAfterAsync(time, action));
    }

    static IEnumerator ExecuteAfterAsync(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }
}
