using Moon;
using UnityEngine;
using Xunit;

public class SelvoRaTests : SceneTest
{
    [Fact]
    public void ReInitBuildsMeshesThatCoverAnyTrail()
    {
        new GameObject("trail").AddComponent<SelvoRa>();

        Assert.NotNull(SelvoRaSystem.GetInstance());
        foreach (var count in new[] { 0, 1, 5, SelvoRa.MaxParticleCount })
        {
            var mesh = SelvoRaSystem.GetUniversalRenderMesh(count);
            var triangles = mesh.GetTriangles(0);
            Assert.True(count < 2 || System.Linq.Enumerable.Max(triangles) >= count * 2 - 1);
        }
    }
}
