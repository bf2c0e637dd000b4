/*
 * Drives SelvoRa trails frame by frame and reads back what they render. Each test gets a camera at
 * z = -10 and a target, and Trail() makes a red, emitting trail of thickness 0.5 that follows it.
 * Play moves the target 0.1 along x before each 1/60 s frame, and Rendered copies
 * TrailParticleCount particles from the renderer's property block.
 */
using System.Linq;
using Moon;
using UnityEditor;
using UnityEngine;
using Xunit;

public class SelvoRaTests : SceneTest
{
    private readonly Transform m_target;

    public SelvoRaTests()
    {
        new GameObject("camera", typeof(Camera)).transform.position = new Vector3(0f, 0f, -10f);
        m_target = new GameObject("target").transform;
    }

    private SelvoRa Trail()
    {
        var trail = new GameObject("trail").AddComponent<SelvoRa>();
        trail.Target = new MoonReference<Transform>(m_target);
        trail.Emit = true;
        trail.InitialThickness = 0.5f;
        trail.InitialColor = Color.red;
        return trail;
    }

    private void Play(int frames)
    {
        for (var i = 0; i < frames; ++i)
        {
            m_target.position += new Vector3(0.1f, 0f, 0f);
            PlayerLoop.Frame(1f / 60f);
        }
    }

    private static SelvoRa.SelvoRaParticle[] Rendered(SelvoRa trail)
    {
        var block = new MaterialPropertyBlock();
        trail.GetComponent<Renderer>().GetPropertyBlock(block);
        var particles = new SelvoRa.SelvoRaParticle[trail.TrailParticleCount];
        block.GetBuffer(Shader.PropertyToID("_SelvoRaParticles")).GetData(particles);
        return particles;
    }

    [Fact]
    public void ReInitBuildsMeshesThatCoverAnyTrail()
    {
        new GameObject("trail").AddComponent<SelvoRa>();

        Assert.NotNull(SelvoRaSystem.GetInstance());
        foreach (var count in new[] { 2, 5, SelvoRa.MaxParticleCount })
        {
            // The shared mesh for count particles must reference vertex index 2*count-1 or higher,
            // for example at least 9 for 5 particles.
            Assert.True(SelvoRaSystem.GetUniversalRenderMesh(count).GetTriangles(0).Max() >= count * 2 - 1);
        }
    }

    [Fact]
    public void EmitsAlongTheTargetPathThenDies()
    {
        var trail = Trail();
        Play(10);

        var particles = Rendered(trail);
        // Ten frames give more than ten particles, all on y = 0 between x = 0.1 (after the first
        // move) and 1; the 1.0001 bound allows for float drift from adding 0.1 ten times.
        Assert.True(particles.Length > 10);
        Assert.All(particles, p => Assert.True(p.Position.y == 0f && p.Position.x >= 0.1f && p.Position.x <= 1.0001f));
        // With UseThicknessOverTime off, every particle keeps Thickness 1 beside its
        // InitialThickness of 0.5.
        Assert.All(particles, p => Assert.True(p.InitialThickness == 0.5f && p.Thickness == 1f && p.Color.r == 1f && p.Color.g == 0f));
        Assert.Equal(1f, particles.Last().Position.x, 4);
        Assert.Equal(0.1f, trail.Bounds.min.x, 4);
        Assert.Equal(1f, trail.Bounds.max.x, 4);

        trail.Emit = false;
        // 61 frames, just over one second, must leave no particle once emission stops.
        Play(61);
        Assert.Equal(0, trail.TrailParticleCount);

        trail.Emit = true;
        Play(5);
        trail.ClearTrailData();
        Assert.Equal(0, trail.TrailParticleCount);

        // A turned target away from the trail emits at the target itself.
        m_target.rotation = Quaternion.Euler(0f, 90f, 0f);
        trail.transform.position = Vector3.forward;
        // TargetPosition is compared with the target's offset from the trail object,
        // m_target.position minus (0,0,1), so it is measured from the trail's position.
        Play(1);
        Assert.True(Vector3.Distance(m_target.position - Vector3.forward, trail.TargetPosition) < 1e-4f);
    }

    [Fact]
    public void ThicknessOverTimeThinsOlderParticles()
    {
        var trail = Trail();
        trail.UseThicknessOverTime = true;
        Play(30);

        var particles = Rendered(trail);
        // With thickness over time on, the oldest particle must be thinner than 0.9 and thinner
        // than the newest.
        Assert.True(particles[0].Thickness < 0.9f);
        Assert.True(particles[0].Thickness < particles[^1].Thickness);
    }

    [Fact]
    public void TightFollowMovesTheTargetPosition()
    {
        var trail = Trail();
        trail.SecondaryTarget = new MoonReference<Transform>(new GameObject("second").transform);
        trail.SecondaryTarget.transform.position = Vector3.up;
        Play(3);
        // A secondary target alone leaves TargetPosition on the primary target; TightFollow must
        // move it off.
        Assert.True(trail.TargetPosition == m_target.position);

        trail.TwoTargetsMode = SelvoRa.TwoTargetsFolowMode.TightFollow;
        Play(3);
        Assert.False(trail.TargetPosition == m_target.position);
    }

    private class Path : MonoBehaviour, TrailPathProvider
    {
        public Vector3 Direction = Vector3.right;
        public float Duration => 1f;
        public Vector3 GetPoint(ref Matrix4x4 worldToLocal, float time) => worldToLocal.MultiplyPoint3x4(4f * time * Direction);
        public Matrix4x4 GetWorldToLocal() => transform.worldToLocalMatrix;
    }

    [Fact]
    public void BakedPathDrivesTheTrail()
    {
        var trail = Trail();
        trail.BakedPathProviderSourceFirstTarget = new GameObject("path").AddComponent<Path>();
        trail.PathSampleInterval = 0.01f;

        // 31 frames of 1/60 s cover a little over half of the path's one-second Duration.
        PlayerLoop.Play(31, 1f / 60f);

        Assert.Equal(1f, trail.TargetPosition.x, 1);
        Assert.True(trail.Bounds.max.x - trail.Bounds.min.x > 0.9f);

        // Two baked targets emit at the midpoint of their recorded points.
        trail.SecondaryTarget = new MoonReference<Transform>(new GameObject("second").transform);
        var second = new GameObject("path2").AddComponent<Path>();
        second.Direction = Vector3.up;
        trail.BakedPathProviderSourceSecondTarget = second;
        trail.ReInit();
        PlayerLoop.Play(31, 1f / 60f);
        // With one path along x and one along y, their midpoint has equal x and y, checked to four
        // decimals.
        Assert.Equal(trail.TargetPosition.x, trail.TargetPosition.y, 4);
        Assert.Equal(1f, trail.TargetPosition.x, 1);
    }

    private static GameObject Prefab()
    {
        var trail = new GameObject("prefab").AddComponent<SelvoRa>();
        trail.Emit = trail.FollowTransform = true;
        // Saving as a prefab asset takes the object out of the scene, so it is neither played nor
        // found by ordinary searches.
        return PrefabUtility.SaveAsPrefabAsset(trail.gameObject, "Assets/trail.prefab");
    }

    [Fact]
    public void StressTesterSpawnsAndMovesTrails()
    {
        var tester = new GameObject("tester").AddComponent<SelvoRaStressTester>();
        tester.StressTestTrailPrefabTarget = tester.StressTestTrailPrefabSpline = Prefab();
        tester.AmountTarget = 2;
        tester.AmountSpline = 3;

        PlayerLoop.Play(60, 1f / 60f);

        var trails = Enumerable.Range(0, 5).Select(i => tester.transform.GetChild(i).GetComponent<SelvoRa>()).ToArray();
        Assert.Equal(5, trails.Length);
        Assert.All(trails, trail => Assert.True(trail.TrailParticleCount > 0));
        // Skipping the first two assumes the two target trails come first; the three spline trails
        // must stay within Radius of the origin, plus 0.001 for float error.
        Assert.All(trails.Skip(2).SelectMany(Rendered), p => Assert.True(p.Position.magnitude <= tester.Radius + 0.001f));
    }
}
