using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A GUI text (for those rare times smart enough to endure this pain that GUILayouts bring) that
/// implements string caching to prevent unnecessary garbage collection.
/// </summary>
public class SmartGUIText
{
    /// <summary>
    /// This dictionary provides an equivalent to UnityEngine.GUIContent instances.
    /// It uses the integer as key.
    /// </summary>
    private static Dictionary<int, string> m_cache;
    /// <summary>
    /// Flag to safely avoid calling Dictionary and GUIStyle constructors before Unity has
    /// actually initialized its internal stuff.
    /// </summary>
    private static bool m_initialized;
    /// <summary>
    /// Kept with the cache so a larger number of digits can trigger EnlargeCache instead of
    /// formatting a new string.
    /// </summary>
    private static int m_cacheMaxDigitSize;
    /// <summary>
    /// The caching GUIStyle instance.
    /// This object holds all text label rendering informations such as font type and alignment.
    /// </summary>
    private static GUIStyle m_tempStyle;
    /// <summary>
    /// A GUIContent kept alongside the style so each label draw can reuse one instance.
    /// </summary>
    private static GUIContent m_tempContent;

    private static void Initialize()
    {
    }

    private static void AssertInitialized()
    {
    }

    /// <summary>
    /// n is the number about to be drawn; the cache has to cover its digit count before a lookup.
    /// </summary>
    private static void AssertEnoughCache(int n)
    {
    }

    /// <summary>
    /// Enlarges the cache dictionary.
    /// </summary>
    private static void EnlargeCache(int n)
    {
    }

    private static int GetDigitAmount(int n)
    {
        return 0;
    }
    /// <summary>
    /// Renders an integer as GUI text object.
    /// </summary>
    public static void Label(Rect rect, int n)
    {
    }

    /// <summary>
    /// Renders a float as GUI text object.
    /// </summary>
    public static void Label(Rect rect, float f, int digits = 2)
    {
    }

    static SmartGUIText()
    {
    }
}
