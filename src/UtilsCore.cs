/*
 * Collects small helpers: setting bodies kinematic, wrapping the global time scale, formatting
 * sizes in 1024-based unit steps, finding a named child component depth first, and walking up the
 * parent chain for a component, with options for the start point and for inactive objects.
 */
using System;

using UnityEngine;

using Object = UnityEngine.Object;

public static class UtilsCore
{
    /// <summary>
    /// Unit labels run from smallest to largest. Their count caps how often FormatBytes divides, so
    /// a value past the last label stays in that label with a large number.
    /// </summary>
    private static readonly string[] byteSizes;
    private static readonly string[] pixelSizes;

    public static void SetKinematic(Rigidbody rb, bool kinematic)
    {
        rb.isKinematic = kinematic;
    }

    public static void SetKinematic2D(Rigidbody2D rb, bool kinematic)
    {
        rb.isKinematic = kinematic;
    }

    public static float TimeScale
    {
        get => Time.timeScale;
        set
        {
            Time.timeScale = value;
        }
    }
    public static string FormatBytes(long _size)
    {
        return FormatBytes(_size, byteSizes);
    }

    private static string FormatBytes(long _size, string[] _orderLabels)
    {
        double size = _size;
        int order = 0;
        // For example, 1536 divides once to 1.5 and prints "1.5 KB", while 1023 stays "1023 B".
        // The "0.##" format drops trailing zeros, so 2048 prints "2 KB".
        while (size >= 1024 && order < _orderLabels.Length - 1)
        {
            order++;
            size /= 1024;
        }
        return string.Format("{0:0.##} {1}", size, _orderLabels[order]);
    }
    /// <summary>
    /// Formats an arbitrary large integer of pixels in a human readable form.
    /// </summary>
    public static string FormatPixels(long _pixelCount)
    {
        // Pixel counts use the same 1024 steps, so 1048576 gives "1 Mpx".
        return FormatBytes(_pixelCount, pixelSizes);
    }

    public static T FindFirstChildOfNameRecursively<T>(Component rootComponent, string searchedObjectName)
        where T : Component
    {
        return FindFirstChildOfNameRecursively<T>(rootComponent.transform, searchedObjectName);
    }

    public static T FindFirstChildOfNameRecursively<T>(GameObject rootGameObject, string searchedObjectName)
        where T : Component { return FindFirstChildOfNameRecursively<T>(rootGameObject.transform, searchedObjectName); }

    public static T FindFirstChildOfNameRecursively<T>(Transform root, string searchedObjectName)
        where T : Component
    {
        // Depth first: a child's own descendants are searched before its next sibling.
        foreach (Transform child in root)
        {
            // A child with the right name but no T component does not end the search: its subtree
            // and later siblings are still searched. The method returns null when nothing matches.
            T found = child.name == searchedObjectName ? child.GetComponent<T>() : null;
            found = found != null ? found : FindFirstChildOfNameRecursively<T>(child, searchedObjectName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static T GetComponentInParent<T>(this Transform @this, bool includeSelf = true, bool includeInactive = false)
        where T : Component
    {
        // With includeSelf false, the walk starts at the parent, so a root transform returns null
        // at once. An inactive object is skipped unless includeInactive is set, but its parents
        // are still checked.
        for (Transform current = includeSelf ? @this : @this.parent; current != null; current = current.parent)
        {
            if (!includeInactive && !current.gameObject.activeInHierarchy)
            {
                continue;
            }
            T component = current.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }

    public static T GetComponentInParent<T>(this GameObject @this, bool includeSelf = true, bool includeInactive = false)
        where T : Component
    {
        return @this.transform.GetComponentInParent<T>(includeSelf, includeInactive);
    }

    public static T GetComponentInParent<T>(this MonoBehaviour @this, bool includeSelf = true, bool includeInactive = false)
        where T : Component
    {
        return @this.transform.GetComponentInParent<T>(includeSelf, includeInactive);
    }

    static UtilsCore()
    {
        byteSizes = new[] { "B", "KB", "MB", "GB", "TB" };
        pixelSizes = new[] { "px", "Kpx", "Mpx", "Gpx", "Tpx" };
    }
}
