using UnityEngine;

namespace Moon
{
    public partial class SelvoRa
    {
        /// <summary>
        /// The universal render mesh: a strip of two vertices per particle, for MaxParticleCount
        /// particles. A vertex holds its particle's index in x and its side of the strip in y; the
        /// shader places it from that particle.
        /// </summary>
        public static readonly Vector3[] universalVertices = new Vector3[MaxParticleCount * 2];
        public static readonly Vector3[] universalNormals = new Vector3[MaxParticleCount * 2];
        public static readonly Color[] universalColors = new Color[MaxParticleCount * 2];

        /// <summary>
        /// Two triangles between each pair of neighbouring particles.
        /// </summary>
        public static readonly int[] universalTriangles = new int[(MaxParticleCount - 1) * 6];

        /// <summary>
        /// Mesh i spans universalTriangles from universalIndices[2^i - 1] to universalIndices[2^i].
        /// One mesh covers the whole strip, which serves any particle count that a trail holds.
        /// </summary>
        public const int universalIndicesLength = 0;
        public static readonly int[] universalIndices = { 0, universalTriangles.Length };

        static SelvoRa()
        {
            for (var i = 0; i < MaxParticleCount; ++i)
            {
                universalVertices[i * 2] = new Vector3(i, 0f, 0f);
                universalVertices[i * 2 + 1] = new Vector3(i, 1f, 0f);
                universalNormals[i * 2] = universalNormals[i * 2 + 1] = Vector3.forward;
                universalColors[i * 2] = universalColors[i * 2 + 1] = Color.white;
            }

            for (var i = 0; i < MaxParticleCount - 1; ++i)
            {
                var vertex = i * 2;
                universalTriangles[i * 6] = vertex;
                universalTriangles[i * 6 + 1] = vertex + 1;
                universalTriangles[i * 6 + 2] = vertex + 2;
                universalTriangles[i * 6 + 3] = vertex + 1;
                universalTriangles[i * 6 + 4] = vertex + 3;
                universalTriangles[i * 6 + 5] = vertex + 2;
            }
        }

        public bool UsingTwoTargets => Target.IsSet() && SecondaryTarget.IsSet();

        public float EffectiveInitialThickness => InitialThickness;

        /// <summary>
        /// The live particles, from m_trailParticlesBufferIdx0 up to m_trailParticlesBufferIdx1.
        /// </summary>
        public int TrailParticleCount => m_trailParticlesBufferIdx1 - m_trailParticlesBufferIdx0;

        /// <summary>
        /// The target position of the last update, in this object's space.
        /// </summary>
        public Vector3 TargetPosition { get; private set; }

        private SimulationFrameData CurrentSimulationFrame => m_simulationFrames[m_simulationFrameIndex];

        public void ReInit()
        {
            m_meshFilter = GetComponent<MeshFilter>();
            m_renderer = GetComponent<Renderer>();
            m_materialPropertyBlock = new MaterialPropertyBlock();

            SelvoRaSystem.InitInstance();
            InitializeTrail();
            ClearTrailData();
        }
    }
}
