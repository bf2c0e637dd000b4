/*
 * Drives UberTransformFollow through single player-loop frames and checks how it places and turns
 * its transform from a set of target transforms. A helper puts the follower at (0, 0, 7) and
 * registers one target per given position. The tests vary the followed axes, the per-axis position
 * modifier, interpolation and the rotation mode. They compare the resulting position or Euler
 * angle with hand-computed values.
 */
using Moon;
using UnityEngine;
using Xunit;

public class UberTransformFollowTests : SceneTest
{
    private static UberTransformFollow Follower(params Vector3[] targets)
    {
        var follow = new GameObject("follower").AddComponent<UberTransformFollow>();
        follow.transform.position = new Vector3(0f, 0f, 7f);
        foreach (var position in targets)
        {
            var target = new GameObject("target").transform;
            target.position = position;
            follow.AddTarget(target);
        }
        return follow;
    }

    [Fact]
    public void FollowsTheModifiedMidPointOnFollowedAxes()
    {
        var follow = Follower(new Vector3(0f, 1f, 0f), new Vector3(4f, 3f, 2f));
        follow.FollowX = follow.FollowY = true;
        follow.FollowPositionModifierY = FollowPositionModifier.Max;
        follow.RefreshCache();

        // With targets at x 0 and 4, the midpoint x is 2. The Max modifier picks y 3 out of 1 and
        // 3, and z stays 7 because it is not followed.
        PlayerLoop.Frame(0.1f);
        Assert.True(new Vector3(2f, 3f, 7f) == follow.transform.position);

        // Find returns one of the two objects named target, and the expected (4, 3, 7) is what the
        // (4, 3, 2) target gives alone.
        Object.Destroy(GameObject.Find("target"));
        PlayerLoop.Frame(0.1f);
        Assert.True(new Vector3(4f, 3f, 7f) == follow.transform.position);

        follow.PositionFollowMode = FollowMode.Interpolated;
        follow.PositionInterpolationSpeed = 10f;
        follow.ClearTargets();
        follow.AddTarget(new GameObject("far").transform);
        // A new GameObject sits at the origin. From (4, 3, 7), one 0.1 s frame at speed 10 covers
        // a fifth of the gap, giving (3.2, 2.4, 7).
        PlayerLoop.Frame(0.1f);
        Assert.True(new Vector3(3.2f, 2.4f, 7f) == follow.transform.position);
    }

    [Fact]
    public void RotatesAlongTheRegressionLineOrTowardTheLookTarget()
    {
        var follow = Follower(new Vector3(1f, 1f, 0f), new Vector3(2f, 2f, 0f), new Vector3(3f, 3f, 0f));
        follow.FollowRotation = true;
        follow.FollowRotationModifier = FollowRotationModifier.LinearRegression;

        // The three targets lie on the line y = x, so the fitted line's slope is 1 and the
        // follower turns 45 degrees about z.
        PlayerLoop.Frame(0.1f);
        Assert.Equal(45f, follow.transform.eulerAngles.z, 3);

        follow.LootAtTarget = new GameObject("look").transform;
        follow.LootAtTarget.position = new Vector3(0f, 2f, 7f);
        // Once the look target is set at (0, 2, 7), the expected z angle changes from 45 to 90.
        PlayerLoop.Frame(0.1f);
        Assert.Equal(90f, follow.transform.eulerAngles.z, 3);
    }

    [Fact]
    public void AveragesTargetRotationsAcrossZero()
    {
        var follow = Follower();
        var left = new GameObject("left").transform;
        var right = new GameObject("right").transform;
        follow.AddTarget(left);
        follow.AddTarget(right);
        follow.FollowRotation = true;
        left.eulerAngles = new Vector3(0f, 0f, -30f);
        right.eulerAngles = new Vector3(0f, 0f, 50f);
        // Unity reads -30 back as 330, so averaging the raw Euler values would give 190. The
        // expected 10 is the mean of -30 and 50 taken across zero.
        PlayerLoop.Frame(0.1f);
        Assert.Equal(10f, follow.transform.eulerAngles.z, 3);

        follow.RotationSpace = RotationSpace.Rotation3D;
        left.eulerAngles = new Vector3(0f, -40f, 0f);
        right.eulerAngles = new Vector3(0f, 60f, 0f);
        // In Rotation3D the same averaging must hold for yaw: -40 and 60 give 10.
        PlayerLoop.Frame(0.1f);
        Assert.Equal(10f, follow.transform.eulerAngles.y, 3);
    }
}
