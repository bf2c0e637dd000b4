/*
 * Bundles terrain meshing inputs, the growing vertex, index and normal lists, a random source, and
 * flags for finished stages.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Moon
{
    public struct TerrainMesherData
    {
        public TerrainMesherSettings Settings;
        public Terrain Terrain;
        public List<Vector3> Vertices;
        public List<int> TriangleIndices;
        public List<Vector3> Normals;
        public IRng Rng;
        /// <summary>
        /// Because this is a struct, copies share the lists but each copy keeps its own flags.
        /// </summary>
        public bool VerticesReady;
        public bool UVsReady;
        public bool NormalsReady;
    }
}
