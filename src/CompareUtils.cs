using UnityEngine;

public static class CompareUtils
{
    /// <summary>
    /// floatingPoint is the tolerance for the float comparison; the int overload needs none.
    /// </summary>
    public static bool Compare(float a, float b, CompareMethod cm, float floatingPoint)
    {
        return default(bool);
    }

    public static bool Compare(int a, int b, CompareMethod cm)
    {
        return default(bool);
    }

    public static string GetCompareString(CompareMethod cm)
    {
        return null;
    }
}
