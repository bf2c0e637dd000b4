/*
 * Builds a triangle mesh that approximates a Unity terrain. ProcessTerrain splits the terrain
 * rectangle into two corner triangles. SubDivide refines them on a shared stack by splitting
 * triangles at random interior points lifted onto the terrain, whenever ShouldSubdivide's height
 * and angle tests on nearby terrain samples say so. The loops pop finished triangles into data's
 * lists as three unshared vertices each, until a vertex cap is reached, and a final pass replaces
 * the placeholder normals with normals from finite height differences. Random choices come from
 * data.Rng, except in GetPointBetween, which uses UnityEngine.Random.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Moon;

public static class TerrainMesher
{
    /// <summary>
    /// m_bounds is bounds.max, so fractions map to positions from 0 to the maximum. On a 1000 ×
    /// 1000 terrain, (0.5, 0.5) gives x = z = 500.
    /// </summary>
    private class TerrainProxy(TerrainData terrainData)
    {
        private readonly TerrainData m_terrainData = terrainData;
        private readonly Vector3 m_bounds = terrainData.bounds.max;

        public Vector3 Bounds => m_bounds;

        /// <summary>
        /// The parameters x and z are fractions from 0 to 1 of the terrain bounds. The height is
        /// interpolated between the heightmap samples around them.
        /// </summary>
        public float GetHeight(float x, float z) => m_terrainData.GetInterpolatedHeight(x, z);
        public Vector3 GetPointAt(float x, float z) => new(m_bounds.x * x, GetHeight(x, z), m_bounds.z * z);
        public Vector3 GetPointBetween(Vector3 p0, Vector3 p1)
        {
            // These are the minimum and maximum fractions of the two points on each axis. The
            // result is a random point in their axis-aligned rectangle, which may lie off the
            // segment between them.
            var u = new Vector2(Mathf.Min(p0.x, p1.x) / m_bounds.x, Mathf.Max(p0.x, p1.x) / m_bounds.x);
            var v = new Vector2(Mathf.Min(p0.z, p1.z) / m_bounds.z, Mathf.Max(p0.z, p1.z) / m_bounds.z);
            var du = u.y - u.x;
            var dv = v.y - v.x;

            // GetPointAt takes fractions of the bounds and gives a point on the terrain.
            return GetPointAt(u.x + du * Random.value, v.x + dv * Random.value);
        }
    }

    public static void ProcessTerrain(ref TerrainMesherData data)
    {
        // Finite-difference step in world units, used by the normal pass.
        const float bias = 0.001f;
        // Number of steps SubDivide takes in each call.
        const int subdivisionCount = 10;

        var terrainData = data.Terrain.terrainData;
        // TerrainData.GetHeight takes sample indices, and resolution - 1 is the last sample on
        // each axis.
        var resolution = terrainData.heightmapResolution;
        var settings = data.Settings;
        var random = data.Rng;
        var vertices = data.Vertices;
        var bounds = terrainData.bounds.max;
        var normals = data.Normals;
        var p0 = new Vector3(0, terrainData.GetHeight(0, 0), 0);
        var p1 = new Vector3(0, terrainData.GetHeight(0, resolution - 1), bounds.z);
        var p2 = new Vector3(bounds.x, terrainData.GetHeight(resolution - 1, 0), 0);
        var p3 = new Vector3(bounds.x, terrainData.GetHeight(resolution - 1, resolution - 1), bounds.z);
        var terrainProxy = new TerrainProxy(terrainData);
        var stack = new Stack<Vector3>();
        // Pushed in reverse, so p0 is on top and SubDivide pops p0, p1, p2 as b, a, c.
        stack.Push(p2);
        stack.Push(p1);
        stack.Push(p0);

        SubDivide(stack, terrainProxy, data.Settings, subdivisionCount, data.Rng);

        // Each pass emits the top triangle and then refines what is left on the stack. Both
        // SubDivide branches push back a multiple of three, so the stack always holds whole
        // triangles.
        do
        {
            // Stops before the vertex count passes the 16-bit index range of 65535. SubDivide stops
            // splitting once its stack holds 65530 vertices.
            if (vertices.Count >= 65533) break;

            var b = stack.Pop();
            var a = stack.Pop();
            var c = stack.Pop();

            // Indices run in order, and no vertex is shared between triangles.
            data.TriangleIndices.AddRange([vertices.Count, vertices.Count + 1, vertices.Count + 2]);
            vertices.AddRange([b, a, c]);
            // Positions are stored in normals as placeholders. The pass at the end reads them back
            // as sample points and overwrites them.
            normals.AddRange([b, a, c]);
            SubDivide(stack, terrainProxy, settings, Mathf.Max(subdivisionCount, 0), random);
        } while (stack.Count > 0);

        // The second triangle covers the other half of the rectangle and shares the p1–p2 diagonal
        // with the first.
        stack.Push(p1);
        stack.Push(p2);
        stack.Push(p3);

        do
        {
            // If the first half already reached the cap, this breaks on the first pass and the
            // second half adds nothing.
            if (vertices.Count >= 65533) break;

            var b = stack.Pop();
            var a = stack.Pop();
            var c = stack.Pop();

            data.TriangleIndices.AddRange([vertices.Count, vertices.Count + 1, vertices.Count + 2]);
            vertices.AddRange([b, a, c]);
            normals.AddRange([b, a, c]);
            SubDivide(stack, terrainProxy, settings, Mathf.Max(subdivisionCount, 0), random);
        } while (stack.Count > 0);

        // Steps through one triangle at a time. With dvX = (b, hx, 0) and dvZ = (0, hz, b),
        // Cross(dvZ, dvX) = (-b·hx, b², -b·hz), which always points upward. Flat ground gives (0,
        // 1, 0).
        for (var i = 0; i < normals.Count; i += 3)
        {
            p0 = normals[i];
            p1 = normals[i + 1];
            p2 = normals[i + 2];

            var dvX1 = new Vector3(bias, terrainProxy.GetHeight((p0.x + bias) / bounds.x, p0.z / bounds.z) - p0.y, 0f);
            var dvZ1 = new Vector3(0f, terrainProxy.GetHeight(p0.x / bounds.x, (p0.z + bias) / bounds.z) - p0.y, bias);
            var dvX2 = new Vector3(bias, terrainProxy.GetHeight((p1.x + bias) / bounds.x, p1.z / bounds.z) - p1.y, 0f);
            var dvZ2 = new Vector3(0f, terrainProxy.GetHeight(p1.x / bounds.x, (p1.z + bias) / bounds.z) - p1.y, bias);
            var dvX3 = new Vector3(bias, terrainProxy.GetHeight((p2.x + bias) / bounds.x, p2.z / bounds.z) - p2.y, 0f);
            var dvZ3 = new Vector3(0f, terrainProxy.GetHeight(p2.x / bounds.x, (p2.z + bias) / bounds.z) - p2.y, bias);

            normals[i] = Vector3.Cross(dvZ1, dvX1).normalized;
            normals[i + 1] = Vector3.Cross(dvZ2, dvX2).normalized;
            normals[i + 2] = Vector3.Cross(dvZ3, dvX3).normalized;
        }

        data.VerticesReady = true;
        data.UVsReady = true;
        data.NormalsReady = true;
    }

    /// <summary>
    /// Each step pops one triangle. It pushes it back either split into three triangles that share
    /// a new interior point on the terrain, or unchanged. The count bounds the steps, not the depth.
    /// </summary>
    private static void SubDivide(Stack<Vector3> vertices, TerrainProxy terrain, TerrainMesherSettings settings, int subdivisionCount, IRng rng)
    {
        for (var i = 0; i < subdivisionCount; ++i)
        {
            // Stops once the stack holds 65530 vertices or less than one whole triangle.
            if (vertices.Count >= 65530 || vertices.Count < 3) return;

            var b = vertices.Pop();
            var a = vertices.Pop();
            var c = vertices.Pop();

            if (ShouldSubdivide(a, b, c, terrain, settings, rng))
            {
                var point = RandomPointInsideTriangle(a, b, c, rng);
                // The random point is placed in x and z only, then lifted onto the terrain
                // surface.
                point = terrain.GetPointAt(point.x / terrain.Bounds.x, point.z / terrain.Bounds.z);

                // Three triples are pushed that together fill the old triangle around the point,
                // so nine entries replace three. The newest piece is on top, so the next step
                // examines it first.
                vertices.Push(c);
                vertices.Push(a);
                vertices.Push(point);
                vertices.Push(point);
                vertices.Push(b);
                vertices.Push(c);
                vertices.Push(point);
                vertices.Push(a);
                vertices.Push(b);
            }
            else
            {
                // Pushed back in reverse, so the next pop reads a, b, c as b, a, c.
                vertices.Push(c);
                vertices.Push(b);
                vertices.Push(a);
            }
        }
    }

    private static bool ShouldSubdivide(
        Vector3 a,
        Vector3 b,
        Vector3 c,
        TerrainProxy terrain,
        TerrainMesherSettings settings,
        IRng rng
    )
    {
        // Any one of the three tests below returning true splits the triangle.
        var point = RandomPointInsideTriangle(a, b, c, rng);
        var maxRotateAngle = settings.MaxRotateAngle;
        var maxPerpendicularAngle = settings.MaxPerpendicularAngle;

        var pointUV = new Vector2(point.x / terrain.Bounds.x, point.z / terrain.Bounds.z);
        // Each up point is the terrain point halfway between the random point and a vertex. Each
        // down point is a random terrain point in the rectangle spanned by one edge's two
        // vertices.
        var abUp = terrain.GetPointAt((point.x + a.x) / 2 / terrain.Bounds.x, (point.z + a.z) / 2 / terrain.Bounds.z);
        var abDown = terrain.GetPointBetween(a, b);
        var bcUp = terrain.GetPointAt((point.x + b.x) / 2 / terrain.Bounds.x, (point.z + b.z) / 2 / terrain.Bounds.z);
        var bcDown = terrain.GetPointBetween(b, c);
        var caUp = terrain.GetPointAt((point.x + c.x) / 2 / terrain.Bounds.x, (point.z + c.z) / 2 / terrain.Bounds.z);
        var caDown = terrain.GetPointBetween(c, a);

        // Any halfway point lower than 10 height units forces a split, whatever the angles.
        if (abUp.y < 10 || bcUp.y < 10 || caUp.y < 10) return true;

        // Angle in degrees, from 0 to 180, between straight down and the normal of the plane
        // through the point and that edge's up and down samples.
        var df0 = Vector3.Angle(
            Vector3.down,
            Vector3.Cross(abUp - point, abDown - point)
        );
        var df1 = Vector3.Angle(
            Vector3.down,
            Vector3.Cross(bcUp - point, bcDown - point)
        );
        var df2 = Vector3.Angle(
            Vector3.down,
            Vector3.Cross(caUp - point, caDown - point)
        );

        if (df0 > maxRotateAngle || df1 > maxRotateAngle || df2 > maxRotateAngle) return true;

        // Each plane passes through the point, the terrain point at the same x and z, and a unit
        // step toward one vertex.
        var xy = new Plane(point + (b - point).normalized, terrain.GetPointAt(pointUV.x, pointUV.y), point);
        var yz = new Plane(point + (c - point).normalized, terrain.GetPointAt(pointUV.x, pointUV.y), point);
        var zx = new Plane(point + (a - point).normalized, terrain.GetPointAt(pointUV.x, pointUV.y), point);
        // Deviation from a right angle between plane normals. An angle of 80 gives 10.
        var x = Mathf.Abs(90 - Vector3.Angle(yz.normal, zx.normal));
        var y = Mathf.Abs(90 - Vector3.Angle(zx.normal, xy.normal));
        var z = Mathf.Abs(90 - Vector3.Angle(xy.normal, yz.normal));

        if (x > maxPerpendicularAngle || y > maxPerpendicularAngle || z > maxPerpendicularAngle) return true;

        return false;
    }

    private static Vector3 RandomPointInsideTriangle(Vector3 a, Vector3 b, Vector3 c, IRng rng)
    {
        var uv = UniformSampleTriangle(rng.Range2D(Vector2.zero, Vector2.one));

        // Affine combination of the edges from a. For example, uv (0.5, 0.25) gives a + 0.5(b - a)
        // + 0.25(c - a).
        return uv.x * (b - a) + uv.y * (c - a) + a;
    }

    /// <summary>
    /// The square root makes the samples spread evenly over the triangle. x + y = 1 - t·s never
    /// exceeds 1. For example, u = (0.25, 0.5) gives s = 0.5 and returns (0.5, 0.25).
    /// </summary>
    private static Vector2 UniformSampleTriangle(Vector2 u)
    {
        var s = Mathf.Sqrt(u.x);
        var t = u.y;
        var x = 1 - s;
        var y = (1 - t) * s;

        return new Vector2(x, y);
    }
}
