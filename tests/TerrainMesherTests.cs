/*
 * Meshes small synthetic Unity terrains with TerrainMesher.ProcessTerrain and checks the triangle
 * list it returns. A shared helper turns a normalized height grid into a 64 by 40 by 64 terrain
 * and runs the mesher on fresh lists. It also asserts the output shape every test relies on. The
 * tests then check flat, ramped and pitted grids for triangle count, vertex heights and normals.
 */
using System.Collections.Generic;
using Moon;
using UnityEngine;
using Xunit;

public class TerrainMesherTests : SceneTest
{
    /// <summary>
    /// Heights are normalized, so world y is height times 40, and the grid spans 64 units on x and
    /// z whatever its resolution.
    /// </summary>
    private static TerrainMesherData Mesh(float[,] heights, TerrainMesherSettings settings)
    {
        var terrainData = new TerrainData { heightmapResolution = heights.GetLength(0), size = new Vector3(64f, 40f, 64f) };
        terrainData.SetHeights(0, 0, heights);
        var terrain = new GameObject("terrain").AddComponent<Terrain>();
        terrain.terrainData = terrainData;
        var data = new TerrainMesherData
        {
            Terrain = terrain,
            Settings = settings,
            Rng = new LehmerRng(),
            Vertices = new List<Vector3>(),
            TriangleIndices = new List<int>(),
            Normals = new List<Vector3>()
        };

        TerrainMesher.ProcessTerrain(ref data);

        Assert.True(data.VerticesReady && data.UVsReady && data.NormalsReady);
        // The output is unindexed: every three vertices form one triangle, each vertex has its own
        // normal, and index i points at vertex i.
        Assert.Equal(0, data.Vertices.Count % 3);
        Assert.Equal(data.Vertices.Count, data.TriangleIndices.Count);
        Assert.Equal(data.Vertices.Count, data.Normals.Count);
        for (var i = 0; i < data.TriangleIndices.Count; ++i) Assert.Equal(i, data.TriangleIndices[i]);
        return data;
    }

    [Fact]
    public void FlatHighTerrainKeepsItsTwoTrianglesWithUpNormals()
    {
        var heights = new float[33, 33];
        for (var y = 0; y < 33; ++y)
            for (var x = 0; x < 33; ++x)
                heights[y, x] = 0.5f;

        var data = Mesh(heights, new TerrainMesherSettings { MaxRotateAngle = 180f, MaxPerpendicularAngle = 90f });

        // Six vertices means the flat grid stays two triangles, and 0.5 of the 40-unit height
        // gives y 20.
        Assert.Equal(6, data.Vertices.Count);
        Assert.All(data.Vertices, v => Assert.Equal(20f, v.y));
        Assert.All(data.Normals, n => Assert.True(n == Vector3.up));
    }

    [Fact]
    public void LowSlopedTerrainIsSubdividedIntoWholeTriangles()
    {
        // Column x of 33 sits at world x 2x, so height x/64 gives world y = worldX × 40 / 128.
        // That is a ramp rising 0.3125 per unit, whose normal points along (-0.3125, 1, 0).
        var heights = new float[33, 33];
        for (var y = 0; y < 33; ++y)
            for (var x = 0; x < 33; ++x)
                heights[y, x] = x / 64f;

        var data = Mesh(heights, new TerrainMesherSettings { MaxRotateAngle = 10f, MaxPerpendicularAngle = 10f });

        Assert.True(data.Vertices.Count > 6);
        Assert.All(data.Normals, n => Assert.Equal(1f, n.magnitude, 3));
        // Vertices lie on the ramp, and its normals tilt away from it, short of the far edge.
        for (var i = 0; i < data.Vertices.Count; ++i)
        {
            Assert.Equal(data.Vertices[i].x * 40f / 128f, data.Vertices[i].y, 3);
            if (data.Vertices[i].x < 63f) Assert.True(Vector3.Angle(data.Normals[i], new Vector3(-0.3125f, 1f, 0f)) < 1f);
        }

        // Low ground in the middle, under high corners, is split as well, on the terrain.
        for (var y = 0; y < 33; ++y)
            for (var x = 0; x < 33; ++x)
                heights[y, x] = x is > 8 and < 24 && y is > 8 and < 24 ? 0f : 0.5f + x / 640f;
        data = Mesh(heights, new TerrainMesherSettings { MaxRotateAngle = 180f, MaxPerpendicularAngle = 90f });
        Assert.True(data.Vertices.Count > 6);
        // GetInterpolatedHeight takes coordinates normalized to 0–1, hence v.x / 64 and v.z / 64,
        // and returns the world height to compare with v.y.
        Assert.All(data.Vertices, v => Assert.Equal(data.Terrain.terrainData.GetInterpolatedHeight(v.x / 64f, v.z / 64f), v.y, 3));
    }
}
