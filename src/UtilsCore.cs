using System;

using UnityEngine;

using Object = UnityEngine.Object;

public static class UtilsCore
{
    /// <summary>
    /// Unit labels for FormatBytes, filled in the static constructor so formatting never rebuilds
    /// the arrays.
    /// </summary>
    private static readonly string[] byteSizes;
    /// <summary>
    /// Unit labels for FormatPixels, kept separate because pixel units differ from byte units.
    /// </summary>
    private static readonly string[] pixelSizes;

    public static void SetKinematic(Rigidbody rb, bool kinematic)
    {
    }

    public static void SetKinematic2D(Rigidbody2D rb, bool kinematic)
    {
    }

    public static float TimeScale
    {
        get => default;
        set
        {
        }
    }
    /// <summary>
    /// Public entry point that picks byteSizes as the label set for the private overload.
    /// </summary>
    public static string FormatBytes(long _size)
    {
        return default;
    }

    /// <summary>
    /// Shared by byte and pixel formatting; only the label array differs between the two.
    /// </summary>
    private static string FormatBytes(long _size, string[] _orderLabels)
    {
        return default;
    }
    /// <summary>
    /// Formats an arbitrary large integer of pixels in a human readable form.
    /// </summary>
    public static string FormatPixels(long _pixelCount)
    {
        return default;
    }

    public static T FindFirstChildOfNameRecursively<T>(Component rootComponent, string searchedObjectName)
        where T : Component
    {
        return default;
    }

    /// <summary>
    /// Overload for a GameObject root, alongside the Component and Transform forms below.
    /// </summary>
    public static T FindFirstChildOfNameRecursively<T>(GameObject rootGameObject, string searchedObjectName)
        where T : Component { return default; }

    public static T FindFirstChildOfNameRecursively<T>(Transform root, string searchedObjectName)
        where T : Component
    {
        return default;
    }

    /// <summary>
    /// includeSelf defaults to true, so a component on the starting object itself counts as a
    /// match; inactive parents are skipped unless includeInactive is set.
    /// </summary>
    public static T GetComponentInParent<T>(this Transform @this, bool includeSelf = true, bool includeInactive = false)
        where T : Component
    {
        return default;
    }

    public static T GetComponentInParent<T>(this GameObject @this, bool includeSelf = true, bool includeInactive = false)
        where T : Component
    {
        return default;
    }

    public static T GetComponentInParent<T>(this MonoBehaviour @this, bool includeSelf = true, bool includeInactive = false)
        where T : Component
    {
        return default;
    }

    static UtilsCore()
    {
    }
}
