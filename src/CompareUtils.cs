/*
 * Evaluates a comparison between two floats or two ints, chosen by a CompareMethod value, and
 * gives the operator text for that choice. Only the float version uses a tolerance, and only its
 * equality-based cases use it.
 */
using System;
using UnityEngine;

public static class CompareUtils
{
    public static bool Compare(float a, float b, CompareMethod cm, float floatingPoint)
    {
        // For example, with a = 1.0, b = 1.05 and floatingPoint = 0.1, equal is true, so EqualTo
        // and GreaterOrEqualTo hold, while GreaterThan and LessThan stay strict and LessThan is
        // also true.
        bool equal = Mathf.Abs(a - b) <= floatingPoint;
        switch (cm)
        {
            case CompareMethod.EqualTo: return equal;
            case CompareMethod.GreaterThan: return a > b;
            case CompareMethod.LessThan: return a < b;
            case CompareMethod.GreaterOrEqualTo: return a > b || equal;
            case CompareMethod.LessOrEqualTo: return a < b || equal;
            // Any value outside the five named cases throws, here and in the other two switches.
            default: throw new ArgumentOutOfRangeException(nameof(cm));
        }
    }

    public static bool Compare(int a, int b, CompareMethod cm)
    {
        switch (cm)
        {
            case CompareMethod.EqualTo: return a == b;
            case CompareMethod.GreaterThan: return a > b;
            case CompareMethod.LessThan: return a < b;
            case CompareMethod.GreaterOrEqualTo: return a >= b;
            case CompareMethod.LessOrEqualTo: return a <= b;
            default: throw new ArgumentOutOfRangeException(nameof(cm));
        }
    }

    public static string GetCompareString(CompareMethod cm)
    {
        switch (cm)
        {
            case CompareMethod.EqualTo: return "==";
            case CompareMethod.GreaterThan: return ">";
            case CompareMethod.LessThan: return "<";
            case CompareMethod.GreaterOrEqualTo: return ">=";
            case CompareMethod.LessOrEqualTo: return "<=";
            default: throw new ArgumentOutOfRangeException(nameof(cm));
        }
    }
}
