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
        m_cache = new Dictionary<int, string>();
        m_tempStyle = new GUIStyle(GUI.skin.label);
        m_tempContent = new GUIContent();
        m_initialized = true;
    }

    private static void AssertInitialized()
    {
        if (!m_initialized)
        {
            Initialize();
        }
    }

    /// <summary>
    /// n is the number about to be drawn; the cache has to cover its digit count before a lookup.
    /// </summary>
    private static void AssertEnoughCache(int n)
    {
        if (GetDigitAmount(n) > m_cacheMaxDigitSize)
        {
            EnlargeCache(n);
        }
    }

    /// <summary>
    /// Enlarges the cache dictionary.
    /// </summary>
    private static void EnlargeCache(int n)
    {
        // Adds every number, and its negative, with more digits than the cache held, up to n's.
        int digits = GetDigitAmount(n);
        int from = m_cacheMaxDigitSize == 0 ? 0 : (int)System.Math.Pow(10, m_cacheMaxDigitSize);
        int to = (int)System.Math.Pow(10, digits);
        for (int i = from; i < to; i++)
        {
            m_cache[i] = i.ToString();
            m_cache[-i] = (-i).ToString();
        }
        m_cacheMaxDigitSize = digits;
    }

    private static int GetDigitAmount(int n)
    {
        int amount = 1;
        while (n >= 10 || n <= -10)
        {
            n /= 10;
            amount++;
        }
        return amount;
    }
    /// <summary>
    /// Renders an integer as GUI text object.
    /// </summary>
    public static void Label(Rect rect, int n)
    {
        AssertInitialized();
        AssertEnoughCache(n);
        m_tempContent.text = m_cache[n];
        GUI.Label(rect, m_tempContent, m_tempStyle);
    }

    /// <summary>
    /// Renders a float as GUI text object.
    /// </summary>
    public static void Label(Rect rect, float f, int digits = 2)
    {
        AssertInitialized();
        m_tempContent.text = f.ToString("F" + digits);
        GUI.Label(rect, m_tempContent, m_tempStyle);
    }

    static SmartGUIText()
    {
    }
}
