/*
 * Turns an int into a Unity coroutine that waits that many frames.
 */
using System.Collections;
using UnityEngine;

public static partial class GameTimeExtensions
{
    public static IEnumerator WaitFor(this int counter)
    {
        // A zero or negative count finishes without yielding.
        while (counter > 0)
        {
            yield return null;
            counter--;
        }
    }
}
