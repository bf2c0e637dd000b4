using UnityEngine;

public static class OperationUtils
{
    /// <summary>
    /// delta defaults to 1, so callers that do not pass one get the plain result of a and b.
    /// </summary>
    public static float Operate(float a, float b, OperationMethod om, float delta = 1)
    {
        return default(float);
    }

    public static int Operate(int a, int b, OperationMethod om)
    {
        return default(int);
    }

    public static Vector3 Operate(Vector3 a, Vector3 b, OperationMethod om)
    {
        return default(Vector3);
    }

    public static string GetOperationString(OperationMethod om)
    {
        return null;
    }
}
