/*
 * Each frame, Update gathers the enabled, non-suspended trails from SelvoRa.All and has each one
 * fill a context at its own index. LateUpdate then runs SimulateJob over those contexts. When
 * UseSecondaryTarget is set, the job moves the target position toward a secondary target, and
 * afterwards each context goes back to its trail through ApplyUpdateContext. Static state is built
 * by InitInstance and torn down by ResetStatics: one hidden, persistent instance, a ring of
 * compute buffers handed out in turn, and shared meshes, each holding one power-of-two slice of
 * the SelvoRa universal triangle list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Unity.Jobs;
using Unity.Mathematics;
using static Unity.Mathematics.math;

namespace Moon;

public class SelvoRaSystem : MonoBehaviour
{
    /// <summary>
    /// Reallocated only when the trail count changes. Otherwise the same array is reused from frame
    /// to frame.
    /// </summary>
    private SelvoRaUpdateContext[] m_updateContexts = null!;
    // The trails of m_updateContexts, at the same indices.
    private readonly List<SelvoRa> m_updatedTrails = new();

    /// <summary>
    /// Execute edits the context in place through a ref. LateUpdate must assign the static
    /// UpdateContexts field before the job is scheduled.
    /// </summary>
    private struct SimulateJob : IJobParallelFor
    {
        public static SelvoRaUpdateContext[] UpdateContexts = null!;

        public void Execute(int index)
        {
            ref var c = ref UpdateContexts[index];

            if (c.HasFlag(SelvoRaUpdateFlags.UseSecondaryTarget)) {
                if (!c.CameraPosition.HasValue) {
                    var positionDirection = normalize(c.TargetPosition - c.Position);
                    var secondaryTargetDirection = c.MainTargetToSecondaryTargetDirection;
                    // Removes the part of the direction that lies along TargetNormal, which
                    // flattens it onto the target's plane when TargetNormal has unit length.
                    secondaryTargetDirection = secondaryTargetDirection - c.TargetNormal * dot(c.TargetNormal, secondaryTargetDirection);
                    var cross = math.cross(secondaryTargetDirection, positionDirection);
                    var crossLength = length(cross);

                    // A zero cross product means the two directions are parallel or one of them is
                    // zero. The shift is skipped there, so normalize is never given a zero vector.
                    if (crossLength > float.Epsilon)
                    {
                        // This is the sine of the angle between the two directions. Perpendicular
                        // directions give 1, so there is no shift. At 30 degrees it gives 0.5, so
                        // the target moves 0.5 units against the normalized cross direction.
                        var sina = crossLength / (length(secondaryTargetDirection) * length(positionDirection));
                        c.TargetPosition -= (Vector3)(normalize(cross) * (1 - sina));
                    }
                } else {
                    // Builds a basis around the camera-to-target line: up points from the camera
                    // to the target, forward is perpendicular to both up and the secondary
                    // direction, and right completes the set.
                    var cameraUpDirection = normalize(c.TargetPosition - c.CameraPosition.Value);
                    var cameraForwardDirection = normalize(cross(c.MainTargetToSecondaryTargetDirection, cameraUpDirection));
                    var cameraRight = cross(cameraUpDirection, cameraForwardDirection);
                    float3 projectedTargetDirection = c.TargetPosition - c.Position;
                    // Drops the component along the camera's up direction, so only the part seen
                    // across the view is kept.
                    projectedTargetDirection = projectedTargetDirection - dot(projectedTargetDirection, cameraUpDirection) * cameraUpDirection;
                    float3 targetOffset = c.MainTargetToSecondaryTargetDirection;
                    // Scales the secondary direction so that its component along cameraRight
                    // matches the projected direction's. For example, 2 over 0.5 scales it by 4.
                    targetOffset *= dot(projectedTargetDirection, cameraRight) / dot(targetOffset, cameraRight);

                    // With Unity.Mathematics, both the subtraction from 1 and the product are
                    // taken per component.
                    c.TargetPosition = (float3)c.Position + projectedTargetDirection * (1 - targetOffset);
                }
            }

            // Runs after the secondary-target step, so the previous context gets this context's
            // position as adjusted by earlier work. Index 0 has no previous context. The job runs
            // as one batch, so Execute(index - 1) has finished before this write.
            if (index != 0) UpdateContexts[index - 1].Position = c.Position;
        }
    }

    /// <summary>
    /// Pairs a pooled buffer with the frame on which GetFreeComputeBuffer last handed it out.
    /// </summary>
    private class ComputeBufferWrapper
    {
        public ComputeBuffer ComputeBuffer = null!;
        public int LastUsedFrameIndex;
    }

    /// <summary>
    /// Size of the pool. Each buffer holds SelvoRa.MaxParticleCount elements, with a stride of
    /// SelvoRaParticle.Size.
    /// </summary>
    public static readonly int InitialComputeBufferCount = 128;
    public static readonly int MaxCpuGpuGap = 128;

    private static SelvoRaSystem m_instance = null!;
    private static List<ComputeBufferWrapper> m_computeBuffers = null!;
    private static int m_nextComputeBufferIndex;

    /// <summary>
    /// One more than universalIndicesLength, because Allocate fills slots 0 through
    /// universalIndicesLength inclusive.
    /// </summary>
    private static readonly Mesh[] m_universalRenderMeshes = new Mesh[SelvoRa.universalIndicesLength + 1];
    /// <summary>
    /// Returned for particle counts that fall past the last slice.
    /// </summary>
    private static readonly Mesh m_emptyMesh = new();

    public static Mesh GetUniversalRenderMesh(int particleCount)
    {
        // Integer division counts whole blocks of 65535 particles. For example, 100000 particles
        // gives 1 and 1000 gives 0.
        var index = IMath.NextPowerOfTwoExp(particleCount / ushort.MaxValue);
        var meshes = m_universalRenderMeshes;

        return index < meshes.Length ? meshes[index] : m_emptyMesh;
    }

    /// <summary>
    /// Hands out buffers in ring order, so the same buffer comes back after every 128 calls
    /// whatever the frame. InitInstance must have run first, or the list is null.
    /// </summary>
    public static ComputeBuffer GetFreeComputeBuffer()
    {
        var computeBuffers = m_computeBuffers;
        var buffer = computeBuffers[m_nextComputeBufferIndex];

        buffer.LastUsedFrameIndex = Time.frameCount;
        m_nextComputeBufferIndex = (m_nextComputeBufferIndex + 1) % computeBuffers.Count;

        return buffer.ComputeBuffer;
    }

    /// <summary>
    /// Releases the buffers and meshes and clears the static state, so that InitInstance builds
    /// everything again.
    /// </summary>
    public static void ResetStatics()
    {
        // The list is null when InitInstance never ran.
        if (m_computeBuffers != null) FreeComputeBuffers();
        // Unity's bool conversion skips slots that are null or already destroyed.
        foreach (var mesh in m_universalRenderMeshes) if (mesh) DestroyImmediate(mesh);
        m_instance = null!;
        m_computeBuffers = null!;
        m_nextComputeBufferIndex = 0;

        System.Array.Clear(m_universalRenderMeshes, 0, m_universalRenderMeshes.Length);
    }

    public static void InitInstance()
    {
        void Allocate()
        {
            var indicesLength = SelvoRa.universalIndicesLength;
            var indices = SelvoRa.universalIndices;

            for (var i = 0; i <= indicesLength; ++i)
            {
                var triangles = SelvoRa.universalTriangles;
                // The slice bounds are 2^i - 1: i = 0, 1, 2, 3 read indices[0], [1], [3], [7] as
                // the start. universalIndices therefore needs at least 2^universalIndicesLength +
                // 1 entries.
                var index = (1 << i) - 1;

                // Every mesh shares the same vertex data and uses a fixed box 10000 units wide,
                // centered on the origin, instead of bounds computed from its vertices.
                m_universalRenderMeshes[i] = new Mesh
                {
                    indexFormat = IndexFormat.UInt32,
                    vertices = SelvoRa.universalVertices,
                    normals = SelvoRa.universalNormals,
                    colors = SelvoRa.universalColors,
                    bounds = new(new(0, 0, 0), new(1e4f, 1e4f, 1e4f)),
                    subMeshCount = 1,
                    hideFlags = HideFlags.HideAndDontSave
                };
                // The last argument, false, keeps SetTriangles from recalculating the fixed
                // bounds.
                m_universalRenderMeshes[i].SetTriangles(triangles, indices[index], indices[index + 1] - indices[index], 0, false);
            }
        }

        // A second call returns early, so only one hidden object and one pool ever exist until
        // ResetStatics runs.
        if (m_instance) return;

        var gameObject = new GameObject(nameof(SelvoRaSystem));

        gameObject.AddComponent<SelvoRaSystem>();
        AllocateComputeBuffers();
        Allocate();
        // DontDestroyOnLoad keeps the object across scene loads, and HideAndDontSave later hides
        // it from the hierarchy and from saving.
        GameObject.DontDestroyOnLoad(gameObject);

        m_instance = gameObject.GetComponent<SelvoRaSystem>();
        gameObject.hideFlags = HideFlags.HideAndDontSave;
    }

    public static SelvoRaSystem GetInstance()
    {
        return m_instance;
    }

    private static void AllocateComputeBuffers()
    {
        var computeBuffers = new ComputeBufferWrapper[InitialComputeBufferCount];

        for (var i = 0; i < InitialComputeBufferCount; ++i)
        {
            computeBuffers[i] = new()
            {
                ComputeBuffer = new(SelvoRa.MaxParticleCount, SelvoRa.SelvoRaParticle.Size),
                LastUsedFrameIndex = 0
            };
        }

        m_computeBuffers = [.. computeBuffers];
    }

    private static void FreeComputeBuffers()
    {
        foreach (var buffer in m_computeBuffers)
        {
            buffer.ComputeBuffer.Release();
        }

        m_computeBuffers.Clear();
    }

    protected void LateUpdate()
    {
        // Before the first Update the array is null. With no trails it is empty, and the job is
        // not scheduled.
        if (m_updateContexts == null || m_updateContexts.Length == 0) return;

        SimulateJob.UpdateContexts = m_updateContexts;
        // Completed immediately, so the contexts are final before LateUpdate returns. The static
        // field is how the job reaches the managed array. One batch runs the indices in order on
        // one worker, since each index writes its neighbour's context.
        new SimulateJob().Schedule(m_updateContexts.Length, m_updateContexts.Length).Complete();

        // Update sizes m_updateContexts to m_updatedTrails.Count, so both share indices and length
        // here.
        for (var i = 0; i < m_updateContexts.Length; ++i)
        {
            m_updatedTrails[i].ApplyUpdateContext(ref m_updateContexts[i]);
        }
    }

    /// <summary>
    /// Each enabled trail that is not suspended fills its context for this frame.
    /// </summary>
    protected void Update()
    {
        // Rebuilt every frame, so a trail that is disabled or suspended drops out on the next
        // Update.
        m_updatedTrails.Clear();
        foreach (var trail in SelvoRa.All)
        {
            if (trail.enabled && !trail.IsSuspended) m_updatedTrails.Add(trail);
        }

        // When the count is unchanged, FillUpdateContext receives the previous frame's entry at
        // that index by ref.
        if (m_updateContexts == null || m_updateContexts.Length != m_updatedTrails.Count)
        {
            m_updateContexts = new SelvoRaUpdateContext[m_updatedTrails.Count];
        }
        for (var i = 0; i < m_updateContexts.Length; ++i)
        {
            m_updatedTrails[i].FillUpdateContext(ref m_updateContexts[i]);
        }
    }

    internal static int br(int n)
    {
        return n;
    }
}

/// <summary>
/// Written by FillUpdateContext in Update, adjusted by SimulateJob in LateUpdate, and read back by
/// ApplyUpdateContext.
/// </summary>
public struct SelvoRaUpdateContext
{
    public float DeltaTime;
    public float InitialThickness;
    public Vector3 Position;
    public Vector3 TargetPosition;
    public Vector3 MainTargetToSecondaryTargetDirection;
    public Vector3 TargetNormal;
    /// <summary>
    /// Null selects the TargetNormal branch of SimulateJob, and a value selects the camera branch.
    /// </summary>
    public Vector3? CameraPosition;
    public Camera MainCamera;
    public Matrix4x4 WorldToLocal;
    public TrailPathProvider? FirstTargetPathProvider;
    public TrailPathProvider? SecondTargetPathProvider;
    public Matrix4x4 FirstTargetPathProviderWorldToLocal;
    public Matrix4x4 SecondTargetPathProviderWorldToLocal;
    public Vector3 LocalTransformDelta;
    public SelvoRaUpdateFlags Flags;

    /// <summary>
    /// True only when every bit of flag is set. A zero flag always returns true.
    /// </summary>
    public bool HasFlag(SelvoRaUpdateFlags flag)
    {
        return (Flags & flag) == flag;
    }

    /// <summary>
    /// Only adds bits and never clears them.
    /// </summary>
    public void SetFlag(SelvoRaUpdateFlags flag)
    {
        Flags |= flag;
    }
}
