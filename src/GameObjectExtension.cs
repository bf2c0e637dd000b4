using UnityEngine;

/// <summary>
/// Provides utilities for Unity 3D and helps to keep our code
/// clean.
/// </summary>
public static class GameObjectExtension
{
    /// <summary>
    /// This is a shortcut of <code>this.transform.gameObject.layer = newLayer</code> writing.
    /// </summary>
    /// <param name="go">This target gameObject.</param>
    /// <param name="newLayer">The new int layer index.</param>
    public static void SetLayer(this GameObject go, int newLayer)
    {
        go.layer = newLayer;
    }
}
