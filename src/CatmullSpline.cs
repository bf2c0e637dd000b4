using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class CatmullSpline
{
    /* ------- Public Variables ------- */

    /// <summary>
    /// the amount of subdivisions between each two given points.
    /// </summary>
    [Range(1, 20)]
    public int Subdivisions = 10;

    /* ------- Private Variables ------- */

    private List<Vector3> m_catmullPoints = new List<Vector3>();

    /* ------- Algorithms ------- */

    /// <summary>
    /// Gets the catmull rom spline points.
    /// </summary>
    /// <returns>The catmull spline points.</returns>
    /// <param name="p0">Point 0.</param>
    /// <param name="p1">Point 1.</param>
    /// <param name="p2">Point 2.</param>
    /// <param name="p3">Point 3.</param>
    public List<Vector3> GetCatmullRomSplinePoints(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        // Forwards to the overload below with the serialized Subdivisions value, which the
        // inspector keeps between 1 and 20.
        return GetCatmullRomSplinePoints(p0, p1, p2, p3, Subdivisions);
    }

    /// <summary>
    /// get catmull rom spline points
    /// </summary>
    public List<Vector3> GetCatmullRomSplinePoints(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, int subdivisions)
    {
        m_catmullPoints.Clear();
        for (int i = 0; i <= subdivisions; i++)
        {
            m_catmullPoints.Add(GetCatmullRomPosition(i / (float)subdivisions, p0, p1, p2, p3));
        }
        return m_catmullPoints;
    }
    private Vector3 GetCatmullRomPosition(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        // The segment runs from p1 at t = 0 to p2 at t = 1; p0 and p3 set the tangents at its ends.
        Vector3 a = 2f * p1;
        Vector3 b = p2 - p0;
        Vector3 c = 2f * p0 - 5f * p1 + 4f * p2 - p3;
        Vector3 d = -p0 + 3f * p1 - 3f * p2 + p3;
        return 0.5f * (a + b * t + c * (t * t) + d * (t * t * t));
    }
}
