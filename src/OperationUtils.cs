/*
 * Applies an arithmetic operation, chosen by an OperationMethod value, to floats, ints or vectors,
 * and gives the operator symbol for it. Set ignores a and returns b. The float version can move
 * part of the way toward the result instead of jumping to it.
 */
using System;
using UnityEngine;

public static class OperationUtils
{
    public static float Operate(float a, float b, OperationMethod om, float delta = 1)
    {
        float result;
        switch (om)
        {
            case OperationMethod.Set: result = b; break;
            case OperationMethod.Add: result = a + b; break;
            case OperationMethod.Subtract: result = a - b; break;
            case OperationMethod.Multiply: result = a * b; break;
            case OperationMethod.Divide: result = a / b; break;
            default: throw new ArgumentOutOfRangeException(nameof(om));
        }
        // A delta of 1 or more returns the full result; smaller values interpolate from a. For
        // example, a = 10, b = 4, Add and delta = 0.5 give Lerp(10, 14, 0.5) = 12. Mathf.Lerp
        // clamps delta to 0..1, so a zero or negative delta returns a.
        return delta >= 1 ? result : Mathf.Lerp(a, result, delta);
    }

    public static int Operate(int a, int b, OperationMethod om)
    {
        switch (om)
        {
            case OperationMethod.Set: return b;
            case OperationMethod.Add: return a + b;
            case OperationMethod.Subtract: return a - b;
            case OperationMethod.Multiply: return a * b;
            // Integer division truncates toward zero and throws when b is 0; the float versions
            // give infinity or NaN instead.
            case OperationMethod.Divide: return a / b;
            default: throw new ArgumentOutOfRangeException(nameof(om));
        }
    }

    public static Vector3 Operate(Vector3 a, Vector3 b, OperationMethod om)
    {
        switch (om)
        {
            case OperationMethod.Set: return b;
            case OperationMethod.Add: return a + b;
            case OperationMethod.Subtract: return a - b;
            // Multiply and Divide work per component, so (2,3,4) times (1,2,0.5) gives (2,6,2).
            case OperationMethod.Multiply: return Vector3.Scale(a, b);
            case OperationMethod.Divide: return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
            default: throw new ArgumentOutOfRangeException(nameof(om));
        }
    }

    public static string GetOperationString(OperationMethod om)
    {
        switch (om)
        {
            case OperationMethod.Set: return "=";
            case OperationMethod.Add: return "+";
            case OperationMethod.Subtract: return "-";
            case OperationMethod.Multiply: return "*";
            case OperationMethod.Divide: return "/";
            default: throw new ArgumentOutOfRangeException(nameof(om));
        }
    }
}
