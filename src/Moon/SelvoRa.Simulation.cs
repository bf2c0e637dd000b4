/*
 * Simulates a trail as a buffer of particles, oldest first, and hands it to a strip mesh that
 * every trail shares and a shader shapes. A static constructor builds that strip once, with two
 * vertices per particle slot. Each frame, SelvoRaSystem has FillUpdateContext read the targets,
 * camera and transforms into a context with flags, then has ApplyUpdateContext run Simulate and
 * UpdateMesh as those flags allow. Simulate steps any baked path frames, ages the particles and
 * packs the survivors to the front, emits spline points toward the target, then remeasures length
 * and bounds. ReInit has to run first, since it fetches the components and property block that
 * UpdateMesh uses.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// The static constructor fills this with forward for every vertex, and universalColors
        /// with white, so neither depends on which particle a vertex stands for.
        /// </summary>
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
        /// <summary>
        /// Holds 0 and (MaxParticleCount - 1) * 6; with 4 particle slots it would hold 0 and 18,
        /// the indices of three quads.
        /// </summary>
        public static readonly int[] universalIndices = { 0, universalTriangles.Length };

        /// <summary>
        /// Runs once, after the field initializers and before SelvoRa is first used, so the shared
        /// arrays are full before any trail builds a mesh.
        /// </summary>
        static SelvoRa()
        {
            for (var i = 0; i < MaxParticleCount; ++i)
            {
                // Particle 3, for example, gets vertex 6 at (3, 0, 0) and vertex 7 at (3, 1, 0).
                universalVertices[i * 2] = new Vector3(i, 0f, 0f);
                universalVertices[i * 2 + 1] = new Vector3(i, 1f, 0f);
                universalNormals[i * 2] = universalNormals[i * 2 + 1] = Vector3.forward;
                universalColors[i * 2] = universalColors[i * 2 + 1] = Color.white;
            }

            // Stops one short of MaxParticleCount because each quad joins particle i to particle i
            // + 1.
            for (var i = 0; i < MaxParticleCount - 1; ++i)
            {
                var vertex = i * 2;
                // For i = 0 this writes 0, 1, 2 and then 1, 3, 2, so both triangles of a quad wind
                // the same way.
                universalTriangles[i * 6] = vertex;
                universalTriangles[i * 6 + 1] = vertex + 1;
                universalTriangles[i * 6 + 2] = vertex + 2;
                universalTriangles[i * 6 + 3] = vertex + 1;
                universalTriangles[i * 6 + 4] = vertex + 3;
                universalTriangles[i * 6 + 5] = vertex + 2;
            }
        }

        /// <summary>
        /// False when either target is unset, so a secondary target without a main one is not used.
        /// </summary>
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

        /// <summary>
        /// Only Simulate reads this, under the same provider check that guards baking in ReInit, so
        /// the frame list exists wherever it is read.
        /// </summary>
        private SimulationFrameData CurrentSimulationFrame => m_simulationFrames[m_simulationFrameIndex];

        public void ReInit()
        {
            m_meshFilter = GetComponent<MeshFilter>();
            m_renderer = GetComponent<Renderer>();
            m_materialPropertyBlock = new MaterialPropertyBlock();
            // Emission compares plain distances, so the squared setting is turned into a distance
            // once here.
            m_minDistance = Mathf.Sqrt(m_minDistanceSqr);
            // A source that is not a TrailPathProvider gives null, which skips baking here and the
            // stepping of baked frames in Simulate.
            m_firstTargetPathProvider = BakedPathProviderSourceFirstTarget as TrailPathProvider;
            m_secondTargetPathProvider = BakedPathProviderSourceSecondTarget as TrailPathProvider;

            if (m_firstTargetPathProvider != null)
            {
                BakeSimulationFrames();
            }

            SelvoRaSystem.InitInstance();
            InitializeTrail();
            ClearTrailData();
        }

        private void Start()
        {
            // Outside play mode, Start leaves the components and property block unset; ReInit has
            // to run before UpdateMesh can use them.
            if (Application.isPlaying)
            {
                ReInit();
            }
        }

        protected void OnDisable()
        {
            All.Remove(this);
            // Gives the particle buffer back to the pool and empties the trail.
            ClearTrailData(TargetPosition);
        }

        /// <summary>
        /// Records the path providers' points, one frame every PathSampleInterval (which must be
        /// above zero) over the first provider's Duration.
        /// </summary>
        private void BakeSimulationFrames()
        {
            // The matrices are taken once, so moving a provider after baking does not change the
            // recorded points.
            var firstWorldToLocal = m_firstTargetPathProvider.GetWorldToLocal();
            var secondWorldToLocal = m_secondTargetPathProvider?.GetWorldToLocal() ?? Matrix4x4.identity;

            m_simulationFrames = new List<SimulationFrameData>();
            // With a Duration of 1 and a PathSampleInterval of 0.25 this records the times 0,
            // 0.25, 0.5, 0.75 and 1, five frames; a Duration of 0 records one frame.
            for (var time = 0f; time <= m_firstTargetPathProvider.Duration; time += PathSampleInterval)
            {
                // Without a second provider, every frame holds zero for the second target.
                m_simulationFrames.Add(new SimulationFrameData
                {
                    TargetALocalPosition = m_firstTargetPathProvider.GetPoint(ref firstWorldToLocal, time),
                    TargetBLocalPosition = m_secondTargetPathProvider?.GetPoint(ref secondWorldToLocal, time) ?? Vector3.zero,
                    DeltaTime = PathSampleInterval
                });
            }

            // Playback restarts at the first frame with no time carried over.
            m_simulationFrameIndex = 0;
            m_pathProviderTimer = 0f;
        }

        /// <summary>
        /// Fills this frame's context for SelvoRaSystem, before its job runs.
        /// </summary>
        internal void FillUpdateContext(ref SelvoRaUpdateContext ctx)
        {
            // Read once so that the values and the flags below come from the same answer.
            var usingTwoTargets = UsingTwoTargets;
            var targetPosition = GetTargetPosition(usingTwoTargets);
            var mainCamera = Camera.main;

            // Position carries the target position of the last simulated frame and TargetPosition
            // the new one, so the job sees both ends of this frame's step.
            ctx = new SelvoRaUpdateContext
            {
                DeltaTime = Time.deltaTime,
                InitialThickness = GetEffectiveInitialThickness(usingTwoTargets),
                Position = TargetPosition,
                TargetPosition = targetPosition,
                TargetNormal = Force2DNormals ? Vector3.forward : GetTargetNormal(usingTwoTargets, targetPosition),
                MainTargetToSecondaryTargetDirection = usingTwoTargets ? SecondaryTarget.position - Target.position : Vector3.zero,
                CameraPosition = mainCamera ? mainCamera.transform.position : null,
                MainCamera = mainCamera,
                WorldToLocal = transform.worldToLocalMatrix,
                FirstTargetPathProvider = m_firstTargetPathProvider,
                SecondTargetPathProvider = m_secondTargetPathProvider,
                FirstTargetPathProviderWorldToLocal = m_firstTargetPathProvider?.GetWorldToLocal() ?? Matrix4x4.identity,
                SecondTargetPathProviderWorldToLocal = m_secondTargetPathProvider?.GetWorldToLocal() ?? Matrix4x4.identity,
                LocalTransformDelta = m_transformDelta,
                Flags = SelvoRaUpdateFlags.Enabled
            };

            // A positive FramesToSkip withholds Simulate for that many calls: with 2, the first
            // two calls only count down and the third simulates. The mesh can still be updated
            // meanwhile.
            if (FramesToSkip > 0)
            {
                FramesToSkip--;
            }
            else
            {
                ctx.SetFlag(SelvoRaUpdateFlags.Simulate);
            }

            // Without an enabled main camera the mesh is left as it was.
            if (mainCamera)
            {
                ctx.SetFlag(SelvoRaUpdateFlags.UpdateMesh);
            }

            // The secondary target only reaches the job in TightFollow mode, and only when both
            // targets are set.
            if (usingTwoTargets && TwoTargetsMode == TwoTargetsFolowMode.TightFollow)
            {
                ctx.SetFlag(SelvoRaUpdateFlags.UseSecondaryTarget);
            }
        }

        /// <summary>
        /// Takes this frame's context back from SelvoRaSystem, after its job ran.
        /// </summary>
        internal void ApplyUpdateContext(ref SelvoRaUpdateContext ctx)
        {
            // Simulate runs before UpdateMesh so that the mesh gets this frame's particles.
            if (ctx.HasFlag(SelvoRaUpdateFlags.Simulate))
            {
                Simulate(ref ctx);
            }

            if (ctx.HasFlag(SelvoRaUpdateFlags.UpdateMesh))
            {
                UpdateMesh(ref ctx);
            }
        }

        private void Simulate(ref SelvoRaUpdateContext ctx)
        {
            // TargetPosition only changes on simulated frames, so skipped frames leave it at its
            // last value.
            TargetPosition = ctx.TargetPosition;

            if (m_firstTargetPathProvider != null)
            {
                // Steps through the baked frames by their own duration, wrapping at the end.
                m_pathProviderTimer += ctx.DeltaTime;
                // A long frame can pass several baked frames: with frames of 0.1 and a timer of
                // 0.25, the index moves on twice and 0.05 is kept.
                while (m_pathProviderTimer >= CurrentSimulationFrame.DeltaTime)
                {
                    m_pathProviderTimer -= CurrentSimulationFrame.DeltaTime;
                    m_simulationFrameIndex = (m_simulationFrameIndex + 1) % m_simulationFrames.Count;
                }
            }

            m_transformDelta = transform.position - m_originalTransformPosition;
            m_targetDelta = TargetPosition - m_previusTargetPosition;
            // A zero DeltaTime gives zero speed rather than a division by zero.
            m_targetSpeed = ctx.DeltaTime > 0f ? m_targetDelta / ctx.DeltaTime : Vector3.zero;
            // Keeps the last real movement so that particles emitted while the target rests still
            // get a direction.
            if (m_targetDelta != Vector3.zero)
            {
                m_lastNonZeroDelta = m_targetDelta;
            }
            m_previusTargetPosition = TargetPosition;

            // The buffer is taken on the first simulated frame, not in ReInit.
            if (m_trailParticlesBuffer == null)
            {
                m_trailParticlesBuffer = AcquireParticleBuffer();
            }

            AgeParticles(ctx.DeltaTime);

            // && binds tighter than ||, so EmitAtStart on its own emits only while no control
            // points exist, which means only the first point.
            var emitting = Emit || TimelineEditorEmit || EmitAtStart && !m_hasControlPoints;
            // The first emission always runs; later ones wait until the target is more than
            // m_minDistance from where it last emitted.
            if (emitting && (!m_hasControlPoints || Vector3.Distance(TargetPosition, m_lastEmissionTargetPosition) > m_minDistance))
            {
                EmitParticles(ref ctx);
            }
            m_wasEmiting = emitting;

            UpdateTrailShape();
        }

        /// <summary>
        /// Ages the live particles, then moves those still alive to the front of the buffer.
        /// </summary>
        private void AgeParticles(float deltaTime)
        {
            // alive never passes i, so each write lands on a slot already read, and the
            // oldest-first order is kept.
            var alive = 0;
            // If, of three particles, only the first fails IsAlive after aging, the other two move
            // to slots 0 and 1 and m_trailParticlesBufferIdx1 becomes 2.
            for (var i = m_trailParticlesBufferIdx0; i < m_trailParticlesBufferIdx1; ++i)
            {
                var particle = m_trailParticlesBuffer[i];
                particle.Lifetime -= deltaTime;
                if (!particle.IsAlive)
                {
                    continue;
                }

                if (UseThicknessOverTime)
                {
                    particle.Thickness = ThicknessOverTime.Evaluate(particle.NormalizedLifetime);
                }

                if (UseColorOverTime)
                {
                    // The gradient's result replaces the whole colour, not just its alpha.
                    particle.Color = AlphaOverTime.Evaluate(particle.NormalizedLifetime);
                }

                m_trailParticlesBuffer[alive++] = particle;
            }

            // From here on the live range starts at 0, which AddParticle and UpdateTrailShape rely
            // on when they index from 0.
            m_trailParticlesBufferIdx0 = 0;
            m_trailParticlesBufferIdx1 = alive;
        }

        /// <summary>
        /// Adds the spline points from the last control point to the target position; the first
        /// emission adds the target position alone.
        /// </summary>
        private void EmitParticles(ref SelvoRaUpdateContext ctx)
        {
            var targetPosition = ctx.TargetPosition;
            m_lastEmissionTargetPosition = targetPosition;

            if (!m_hasControlPoints)
            {
                m_hasControlPoints = true;
                // Filling all four control points with the first position lets the next spline
                // start there without a jump.
                for (var i = 0; i < m_controlPoints.Length; ++i)
                {
                    m_controlPoints[i] = targetPosition;
                }
                AddParticle(targetPosition, m_lastNonZeroDelta.normalized, ref ctx);
                return;
            }

            // The point after the target is not known yet, so it is taken one step further along.
            m_controlPoints[0] = m_controlPoints[1];
            m_controlPoints[1] = m_controlPoints[2];
            m_controlPoints[2] = targetPosition;
            // The target is mirrored about the previous point: a previous point at (0, 0, 0) and a
            // target at (1, 0, 0) give (2, 0, 0).
            m_controlPoints[3] = targetPosition + (targetPosition - m_controlPoints[1]);

            // Resolution is truncated to an int. The first returned point is not added; each later
            // one takes its direction from the point before it, or from the last movement when the
            // two coincide.
            var points = m_spline.GetCatmullRomSplinePoints(m_controlPoints[0], m_controlPoints[1], m_controlPoints[2], m_controlPoints[3], (int)Resolution);
            for (var i = 1; i < points.Count; ++i)
            {
                var tangent = (points[i] - points[i - 1]).normalized;
                AddParticle(points[i], tangent == Vector3.zero ? m_lastNonZeroDelta.normalized : tangent, ref ctx);
            }
        }

        private void AddParticle(Vector3 position, Vector3 tangent, ref SelvoRaUpdateContext ctx)
        {
            // A full buffer shifts all particles down by one: with 4 slots, slots 1 to 3 move to 0
            // to 2 and the new particle lands in slot 3. This assumes the live range starts at 0.
            if (m_trailParticlesBufferIdx1 == MaxParticleCount)
            {
                // A full buffer drops its oldest particle.
                Array.Copy(m_trailParticlesBuffer, 1, m_trailParticlesBuffer, 0, MaxParticleCount - 1);
                m_trailParticlesBufferIdx1--;
            }

            // The binormal lies across both the tangent and the target normal.
            var particle = new SelvoRaParticle(position, ctx.TargetNormal, InitialColor, Lifetime, 1f)
            {
                InitialThickness = ctx.InitialThickness,
                Tangent = tangent,
                Binormal = Vector3.Cross(tangent, ctx.TargetNormal).normalized
            };
            m_trailParticlesBuffer[m_trailParticlesBufferIdx1++] = particle;
        }

        /// <summary>
        /// Measures the trail from its oldest particle and bounds the live particles.
        /// </summary>
        private void UpdateTrailShape()
        {
            var count = TrailParticleCount;
            // An empty trail gets a zero-size box at the target position.
            var bounds = new Bounds(count > 0 ? m_trailParticlesBuffer[0].Position : TargetPosition, Vector3.zero);
            m_trailLenght = 0f;

            for (var i = 0; i < count; ++i)
            {
                ref var particle = ref m_trailParticlesBuffer[i];
                if (i > 0)
                {
                    // Distances add up along the trail: points at (0, 0, 0), (3, 0, 0) and (3, 4,
                    // 0) get 0, 3 and 8, and the trail is 8 long.
                    m_trailLenght += Vector3.Distance(m_trailParticlesBuffer[i - 1].Position, particle.Position);
                }
                // Written through the ref, so the value stays in the buffer that UpdateMesh
                // uploads.
                particle.TempLenghtFromStart = m_trailLenght;
                bounds.Encapsulate(particle.Position);
            }

            // Five particles give a step of 0.25; one particle or none gives 0.
            m_uvStep = count > 1 ? 1f / (count - 1) : 0f;
            Bounds = bounds;
        }

        /// <summary>
        /// Hands the live particles, the mesh and the rendering parameters to the renderer.
        /// </summary>
        private void UpdateMesh(ref SelvoRaUpdateContext ctx)
        {
            if (m_materialPropertyBlockProvider != null)
            {
                // A provider's block replaces this trail's own block on every mesh update.
                m_materialPropertyBlock = m_materialPropertyBlockProvider.GetMaterialPropertyBlock(0);
            }

            var count = TrailParticleCount;
            // The compute buffer comes from SelvoRaSystem on every update; with no particles
            // nothing is written to it, but it is still bound.
            var computeBuffer = SelvoRaSystem.GetFreeComputeBuffer();
            if (count > 0)
            {
                computeBuffer.SetData(m_trailParticlesBuffer, m_trailParticlesBufferIdx0, 0, count);
            }
            m_materialPropertyBlock.SetBuffer(PropertyIdSelvoRaParticles, computeBuffer);
            // The mesh is chosen by particle count.
            m_meshFilter.sharedMesh = SelvoRaSystem.GetUniversalRenderMesh(count);

            UpdateRenderingData(ref ctx);
            // Applied last, after UpdateRenderingData has added its values to the block.
            m_renderer.SetPropertyBlock(m_materialPropertyBlock);
        }
    }
}
