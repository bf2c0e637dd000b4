using System;
using System.Collections.Generic;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.Serialization;

namespace Moon
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    [ExecuteInEditMode]
    public partial class SelvoRa : MonoBehaviour
    {
        /// <summary>
        /// Stores the currently initialized SelvoRa components.
        /// </summary>
        public static readonly List<SelvoRa> All = new List<SelvoRa>();
        
        public const int MaxParticleCount = 1024;
        public const int RasterizedGradientsSampleCount = 1024;
        
        //Debug Variables
        public static bool debug_enable = false;

        public static bool EnableJobification = false;

        // The trail's target (or source) of motion
        public MoonReference<Transform> Target;
        public MoonReference<Transform> SecondaryTarget;
        public TwoTargetsFolowMode TwoTargetsMode = TwoTargetsFolowMode.DistanceIsThickness;
        public int TightFollowTangentSmoothness;
        
        /// <summary>
        /// How trail texture and gradients are mapped onto the mesh.
        /// <br/>- Default is an efficient but lower-quality method that is good for static trails.
        /// <br/>- HighQuality has better UV accuracy at certain thickness values but is more computationally intensive.
        /// </summary>
        [Header("UVs")]
        public UVMode UVMappingMode = UVMode.Default;
        
        /// <summary>
        /// The amount of how many Moving Particle would be.
        /// <br/>- In order for this to work, the trail must use TightFowllow.
        /// <br/>- The actually dynamic particles would be this value * 4.
        /// </summary>
        [Header("DynamicParticles")]
        [Range(0, 20)]
        public int AmountOfDynamicParticles;
        
        /// <summary>
        /// Should be set to "false" in between time steps where you don't intend to emit more points.
        /// </summary>
        [Header("Emission")]
        public bool Emit = false;

        /// <summary>
        /// Initial thickness of trail points when they are first spawned.
        /// </summary>
        [Tooltip("Initial thickness of trail points when they are first spawned.")]
        public float InitialThickness = 1f;

        /// <summary>
        /// Initial color of trail points when they are first spawned.
        /// </summary>
        [Tooltip("Initial color of trail points when they are first spawned.")]
        public Color InitialColor = Color.white;

        /// <summary>
        /// Should emit points for one frame (after affected by AIR's Start method)
        /// </summary>
        public bool EmitAtStart = false;

        /// <summary>
        /// Mesh resolution.
        /// </summary>
        [Range(1f, 20f)]
        [Tooltip("Mesh resolution.")]
        public float Resolution = 6.0f;

        /// <summary>
        /// Duration of the trail (in seconds).
        /// </summary>
        [Tooltip("Duration of the trail (in seconds).")]
        public float Lifetime = 1f;

        /// <summary>
        /// How fast should the trail re-arrange itself when the mesh is rotated with the transform. The default value is 2.
        /// <br/>- 0 means no re-arrangement at all.
        /// <br/>- 1 has an undesirable behaviour when trail width is zero. You might prefer 0 instead.
        /// <br/>- If you use "Second Target" 0 responds to similar undesirable behaviour than 1. Increasing the value should deal with this issue.
        /// </summary>
        public float NormalInterpolationSpeed = 2f;

        /// <summary>
        /// How should the thickness of trail points evolve with their lifetime.
        /// </summary>
        [Header("Time")]
        public bool UseThicknessOverTime = false;

        /// <summary>
        /// How should the thickness of the curve evolve with its lifetime. The horizontal axis is normalized lifetime (in the [0,1] range) and the vertical axis is a thickness multiplier.
        /// </summary>
        [Tooltip("How should the thickness of the curve evolve with its lifetime. The horizontal axis is normalized lifetime (in the [0,1] range) and the vertical axis is a thickness multiplier.")]
        public AnimationCurve ThicknessOverTime = new AnimationCurve( new Keyframe(0f, 1f, 0f, 0f), new Keyframe(1f, 0f, 0f, 0f));

        /// <summary>
        /// How should the vertex color of trail points evolve with their lifetime. Values greater than 1 (i.e. HDR) are mapped to vertex color.
        /// </summary>
        public bool UseColorOverTime = false;

        /// <summary>
        /// How should vertex color evolve over the trail's lifetime.
        /// </summary>
        [FormerlySerializedAs("ColorOverTime")]
        [Tooltip("How should vertex color evolve over the trail's lifetime.")]
        public Gradient AlphaOverTime = new Gradient { colorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) } };

        /// <summary>
        /// Auxiliary A Gradient Parameter.
        /// </summary>
        public Gradient AuxiliaryAOverTime = new Gradient { colorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) } };

        /// <summary>
        /// Auxiliary B Gradient Parameter.
        /// </summary>
        public Gradient AuxiliaryBOverTime = new Gradient { colorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) } };
        
        /// <summary>
        /// Use it for trails traveling in 3D with high quality uvs
        /// </summary>
        [Tooltip("Use it for trails traveling in 3D with high quality uvs")]
        [Header("Quality")]
        public bool FlattenVerticesForUvInterpolation = false;
        
        /// <summary>
        /// A Component That implements IPathProvider interface, this source will provide the path to follow.
        /// <br/>- If you use it remember you also have to filling the "PathSampleInterval" variable in order to get a 'Smooth movement'.
        /// </summary>
        public MonoBehaviour BakedPathProviderSourceFirstTarget;
        public MonoBehaviour BakedPathProviderSourceSecondTarget;

        /// <summary>
        /// How often will the path provider sample a position
        /// </summary>
        [FormerlySerializedAs("PathSampleIntervalFirstTarget")] 
        [Range(0f, 0.0160f)]
        public float PathSampleInterval;
        
        /// <summary>
        /// In the case of 2D, it can present problems in the rest of some calculations.
        /// This parameter serves forcing the normals to be "forward" so all calculations are valid.
        /// </summary>
        public bool Force2DNormals = false;
        
        [Space]
        [Header("Misc")]
        public bool FollowTransform = false;
        [Space]
        public bool Debug = false;

        [HideInInspector] public bool TimelineEditorEmit;

        private float m_splineBendAmount;
        private float m_splineBendSpeed;
        
        [SerializeField, HideInInspector]
        private CatmullSpline m_spline = new CatmullSpline();
        
        [SerializeField, HideInInspector]
        private float m_minDistanceSqr = 0f;
        
        private float m_minDistance = 0f;
        private readonly Vector3[] m_controlPoints = new Vector3[4];
        private bool m_hasControlPoints;
        private Vector3 m_previusTargetPosition;
        private Vector3 m_targetDelta;
        private Vector3 m_targetSpeed;
        private Vector3 m_lastNonZeroDelta;
        private Vector3 m_lastEmissionTargetPosition;
        private Vector3 m_originalTransformPosition;
        private Vector3 m_transformDelta;
        private bool m_wasEmiting;
        private float m_randomOffset;
        
        // Buffer we actually render with.
        private SelvoRaParticle[] m_trailParticlesBuffer;
        private int m_trailParticlesBufferIdx0;
        private int m_trailParticlesBufferIdx1;
        
        private readonly Color[] m_rasterizedGradients;
        private bool m_useRasterizedGradients;
        private Vector3 m_lastControllPointOffset;
        private float m_uvStep;
        private float m_trailLenght;
        private TrailPathProvider m_firstTargetPathProvider;
        private TrailPathProvider m_secondTargetPathProvider;
        private float m_pathProviderTimer;
        
        // It's used to create a particle buffer in order to play back from.
        private List<SimulationFrameData> m_simulationFrames;
        // Current playback position(?)
        private int m_simulationFrameIndex;
        
        private Renderer m_renderer;
        private MeshFilter m_meshFilter;
        private MaterialPropertyBlock m_materialPropertyBlock;
        
        private Bounds m_localRotationInvariantBounds;

        public Bounds Bounds { get; private set; }

        public bool IsSuspended { get; set; }

        public int FramesToSkip { get; set; }

        #region Shader Properties
        private static readonly int PropertyIdSelvoRaParticles = Shader.PropertyToID("_SelvoRaParticles");
        private static readonly int PropertyIdSelvoRaTransformDelta = Shader.PropertyToID("_SelvoRaTransformDelta");
        private static readonly int PropertyIdSelvoRaParameters1 = Shader.PropertyToID("_SelvoRaParameters1");
        private static readonly int PropertyIdSelvoRaParameters2 = Shader.PropertyToID("_SelvoRaParameters2");

        private static readonly int PropertyIdSelvoRaCameraPosition = Shader.PropertyToID("_SelvoRaCameraPosition");
        #endregion

        // Used for PreRender.
        private IMaterialPropertyBlockProvider m_materialPropertyBlockProvider;
        /// <summary>
        /// Shared pool of particle arrays, each MaxParticleCount long, reused across all trails to
        /// avoid allocating a new array per trail.
        /// </summary>
        private static readonly Stack<SelvoRaParticle[]> s_particleBuffers = new Stack<SelvoRaParticle[]>();

        #region Static Methods
        private static SelvoRaParticle[] AcquireParticleBuffer()
        {
            // A popped buffer is reused as is, so its elements still hold whatever the previous
            // owner left in them; callers must not assume zeroed particles.
            var buf = s_particleBuffers.Count == 0 ? null : s_particleBuffers.Pop();
            if (buf == null)
                buf = new SelvoRaParticle[MaxParticleCount];

            return buf;
        }

        /// <summary>
        /// Passing null pushes a null entry onto the pool; AcquireParticleBuffer handles this by
        /// allocating a fresh array when it pops null.
        /// </summary>
        private static void ReturnParticleBuffer(ref SelvoRaParticle[] buffer)
        {
            // The caller's reference is nulled after the push, so the same array cannot be used by
            // this trail and handed out to another one at once.
            s_particleBuffers.Push(buffer);

            buffer = null;
        }

        /// <summary>
        /// Buffers currently held by trails are not in the stack, so this only drops the idle ones;
        /// held buffers stay valid.
        /// </summary>
        private static void ClearAllParticleBuffers()
        {
            s_particleBuffers.Clear();
        }
        #endregion
        
        public void SetMaterialPropertyBlockProvider(IMaterialPropertyBlockProvider materialPropertyBlockProvider)
        {
            m_materialPropertyBlockProvider = materialPropertyBlockProvider;
        }

        protected void OnEnable()
        {
            All.Add(this);

            if (!Application.isPlaying)
            {
                ReInit();
            }
        }

        private Vector3 GetTargetPosition(bool usingTwoTargets)
        {
            var localPosition = FollowTransform ? transform.localPosition : Vector3.zero;

            if (Target.IsNull())
            {
                return localPosition;
            }

            if(BakedPathProviderSourceFirstTarget == null)
            {
                // using target rotation 
                var targetRotation = Target.transform.rotation;
                var localRotatedPosition = targetRotation * localPosition;
                // The target's offset from this object, taken into this object's rotation space.
                var targetOffset = Quaternion.Inverse(transform.rotation) * (Target.transform.position - transform.position);

               return localRotatedPosition + targetOffset;
            }

            var frameData = CurrentSimulationFrame;

            if (usingTwoTargets)
            {
                // The midpoint of the two recorded target positions becomes the trail's emission
                // point when both targets are driven by baked paths.
                return Vector3.Lerp(frameData.TargetALocalPosition, frameData.TargetBLocalPosition, 0.5f);
            }
            
             // With no second target the result is the point halfway between target A and the
             // local origin, so a single baked target trails at half its recorded offset.
             return Vector3.Slerp(frameData.TargetALocalPosition, Vector3.zero, 0.5f);
        }

        private Vector3 GetTargetNormal(bool usingTwoTargets, Vector3 targetPosition)
        {
            var normal = Vector3.up;

            if (Target.IsSet())
            {
                normal = Target.transform.rotation * Vector3.up;
            }

            if (!usingTwoTargets)
            {
                return normal;
            }
            
            // Lets handle 2 Targets.
            switch (TwoTargetsMode)
            {
                case TwoTargetsFolowMode.DistanceIsThickness:
                    // Just sum the normal direction. Likely for close thickness of trail start and end.
                    return normal + (SecondaryTarget.transform.rotation * Vector3.up);
                case TwoTargetsFolowMode.TightFollow:
                    // In TightFollow the returned vector is the target position minus the up
                    // direction, not a unit normal, so callers get a position-dependent value
                    // here.
                    return targetPosition - normal;
                default:
                    // Any mode value outside the two enum members throws, so adding a new mode
                    // requires a case here and in GetEffectiveInitialThickness.
                    throw new ArgumentException();
            }
        }

        private float GetEffectiveInitialThickness(bool usingTwoTargets)
        {
            // If we are using a single target lets return the thickness as the edge target.
            if (!usingTwoTargets)
            {
                return EffectiveInitialThickness;
            }
            
            // Two Targets.
            switch (TwoTargetsMode)
            {
                case TwoTargetsFolowMode.DistanceIsThickness:
                    // In this mode the distance between the two targets supplies the width, so no
                    // separate initial thickness is used.
                    return 0f;
                case TwoTargetsFolowMode.TightFollow:
                    // Half of the secondary target's local X scale is used as the thickness, for
                    // example a scale of 2 gives 1.
                    return SecondaryTarget.transform.localScale.x * 0.5f;
                default:
                    throw new ArgumentException();
            }
        }

        private void InitializeTrail()
        {
            // Rasterized gradients are needed when the alpha gradient is in a mode other than
            // Fixed or Blend, or at play time whenever colour-over-time is enabled. The && binds
            // tighter than ||, so the play-mode test stands apart from the mode test.
            m_useRasterizedGradients = AlphaOverTime.mode != GradientMode.Fixed
                                       && AlphaOverTime.mode != GradientMode.Blend
                                       || Application.isPlaying && UseColorOverTime;
        }

        // Clears currently simulated trail, used when teleporting.
        public void ClearTrailData()
        {
            ClearTrailData(GetTargetPosition(UsingTwoTargets));
        }

        // Clears currently simulated trail, used when teleporting.
        private void ClearTrailData(Vector3 targetPosition)
        {
            // Reset position, normal and other trail data.
            m_hasControlPoints = false;
            // The last-emission position is set to the same point so the next emission does not
            // measure distance from the old location and draw a segment across the teleport.
            m_previusTargetPosition = targetPosition;
            m_targetDelta = Vector3.zero;
            m_targetSpeed = Vector3.zero;
            // Forward is used as the fallback direction so a trail that has not moved yet still
            // has a non-zero heading.
            m_lastNonZeroDelta = Vector3.forward;
            m_lastEmissionTargetPosition = m_previusTargetPosition;
            // Transform movement is measured from here, so resetting it stops a teleport of this
            // object from appearing as a delta.
            m_originalTransformPosition = transform.position;
            m_transformDelta = Vector3.zero;
            m_wasEmiting = false;
            m_randomOffset = 0f;

            // Repeats the rule in InitializeTrail so a cleared trail picks up any gradient changes
            // made since it was first set up.
            m_useRasterizedGradients = this.AlphaOverTime.mode != GradientMode.Fixed
                                && this.AlphaOverTime.mode != GradientMode.Blend
                                || Application.isPlaying && this.UseColorOverTime;

            // Return the trail buffers for reuse later.
            ReturnParticleBuffer(ref m_trailParticlesBuffer);

            // Both indices return to zero together because the buffer has been given back and no
            // particles remain.
            m_trailParticlesBufferIdx0 = 0;
            m_trailParticlesBufferIdx1 = 0;
        }

        public void UpdateRenderingData(ref SelvoRaUpdateContext ctx)
        {
            // Shader-side vertex movement means the mesh bounds are set by hand from the simulated
            // trail so culling matches what is drawn.
            m_meshFilter.sharedMesh.bounds = Bounds;
            m_materialPropertyBlock.SetVector(PropertyIdSelvoRaCameraPosition, ctx.MainCamera.transform.position);
            m_materialPropertyBlock.SetVector(PropertyIdSelvoRaTransformDelta, ctx.LocalTransformDelta);

            m_materialPropertyBlock.SetVector(PropertyIdSelvoRaParameters1, new Vector4(
                EffectiveInitialThickness,
                Lifetime,
                InitialColor.a,
                m_trailLenght
            ));

            // In HighQuality UV mode the starting thickness multiplier is capped at 0.99, so a
            // curve that begins at 1 or more sends 0.99 instead.
            m_materialPropertyBlock.SetVector(PropertyIdSelvoRaParameters2, new Vector4(
                0,
                m_uvStep,
                UVMappingMode == UVMode.Default
                    ? ThicknessOverTime.Evaluate(0f)
                    : Mathf.Min(ThicknessOverTime.Evaluate(0f), 0.99f),
                NormalInterpolationSpeed
            ));
        }        

        private void OnDrawGizmos()
        {
            if (!Debug)
            {
                return;
            }

            var localToWorldMatrix = transform.localToWorldMatrix;

            int count = TrailParticleCount;
            // Fewer than two particles cannot form a segment, and a returned buffer is null, so
            // nothing is drawn in either case.
            if (m_trailParticlesBuffer == null || count < 2)
            {
                return;
            }

            Gizmos.color = Color.white;

            Vector3 tn = Target.IsSet() ? Target.transform.rotation * Vector3.up : Vector3.zero;
            Gizmos.DrawSphere(localToWorldMatrix.MultiplyPoint3x4(TargetPosition), 0.03f);
            Gizmos.DrawLine(localToWorldMatrix.MultiplyPoint3x4(TargetPosition), localToWorldMatrix.MultiplyPoint3x4(TargetPosition + tn));

            for (int i = 0; i < count; ++i)
            {
                var particle = m_trailParticlesBuffer[i];
                DrawDebugParticle(particle);
            }
        }

        private void DrawDebugParticle(SelvoRaParticle particle, bool sphere = true)
        {
            Color warningColor = new Color();
            
            if (particle.IsAlive)
            {
                // Live particles are shaded blue by how far through their lifetime they are, 0
                // when new and near 1 just before death.
                warningColor.b = particle.NormalizedLifetime;//Color as Normalized Time
            }
            else
            {
                // Dead particles get a red channel far above 1 so they stand out in the scene
                // view.
                warningColor.r = (15);//Red Alert - Vertex is Related To Dynamic Vertex
            }

            var localToWorldMatrix = transform.localToWorldMatrix;
            var worldToLocalMatrix = transform.worldToLocalMatrix;

            // The particle is a copy of the struct, so converting it to world space here does not
            // touch the buffer.
            particle.Position = localToWorldMatrix.MultiplyPoint3x4(particle.Position);
            particle.Normal = localToWorldMatrix.MultiplyVector(particle.Normal);

            //Normal Line
            Gizmos.DrawLine(particle.Position, particle.Position + particle.Normal * InitialThickness);

            Gizmos.color = warningColor;
            var position = particle.Position;
            // The sphere diameter equals the particle's thickness multiplier times the initial
            // thickness, for example 1.0 × 0.4 gives a radius of 0.2.
            Gizmos.DrawSphere(position, EffectiveInitialThickness * particle.Thickness * 0.5f);

            Gizmos.color = Color.white;

            particle.Binormal = localToWorldMatrix.MultiplyVector(particle.Binormal);
            particle.Tangent = localToWorldMatrix.MultiplyVector(particle.Tangent);
            Gizmos.DrawLine(particle.Position, particle.Position + particle.Tangent * 100.25f);

            if (Target.IsSet())
            {
                Gizmos.DrawLine(particle.Position, position + worldToLocalMatrix.MultiplyPoint3x4(Target.position));
            }
        }

        [Serializable]
        public struct SelvoRaParticle
        {
            public Vector3 Position;
            public Vector3 Normal;
            public Vector3 Binormal;
            public Vector3 Tangent;

            public Color Color;

            public float Lifetime;

            public float OriginalLifetime;

            public float Thickness;

            public float InitialThickness;

            public float TempLenghtFromStart;

            /// <summary>
            /// The struct's size in bytes, the stride of the compute buffers that hold particles.
            /// </summary>
            public static readonly int Size = System.Runtime.InteropServices.Marshal.SizeOf<SelvoRaParticle>();

            /// <summary>
            /// A particle counts as alive only while its remaining lifetime is strictly above zero.
            /// </summary>
            public bool IsAlive => Lifetime > 0.0f;
            
            /// <summary>
            /// Goes from 0 at spawn to 1 at death, for example 0.25 s left of 1 s gives 0.75. An
            /// OriginalLifetime of zero yields NaN or infinity.
            /// </summary>
            public float NormalizedLifetime => 1f - Lifetime / OriginalLifetime;

            /// <summary>
            /// Both lifetime fields start equal, so a new particle has a normalized lifetime of 0.
            /// Binormal, tangent and the length-from-start are filled in later.
            /// </summary>
            public SelvoRaParticle(Vector3 position, Vector3 normal, Color color, float lifetime, float thickness)
            {
                Position = position;
                Normal = normal;
                Color = color;
                Lifetime = lifetime;
                OriginalLifetime = lifetime;
                Thickness = thickness;

                Binormal = Vector3.zero;
                Tangent = Vector3.zero;
                InitialThickness = 0;
                TempLenghtFromStart = 0;
            }
        }

        public enum UVMode
        {
            Default,
            HighQuality
        }
        
        /// <summary>
        /// Parameters that can alter the trail behaviour.
        /// </summary>
        public enum TwoTargetsFolowMode
        {
            /// <summary>
            /// The default method to follow the traget.
            /// </summary>
            DistanceIsThickness,
            
            TightFollow, // Keeps distance constant while keeping a smooth and tight path
        }
        
        [Serializable]
        public struct SimulationFrameData
        {
            public Vector3 TargetALocalPosition;
            public Vector3 TargetBLocalPosition;
            /// <summary>
            /// Frame time of the recorded step, kept alongside both target positions so baked paths
            /// can be played back.
            /// </summary>
            public float DeltaTime;
        }
    }
}
