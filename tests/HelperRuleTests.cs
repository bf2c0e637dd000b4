/*
 * Checks the shared helper rules one test at a time: spline sampling, comparison and arithmetic
 * chosen by enum, delayed calls, gizmo forwarding, object and hierarchy helpers, formatting, lazy
 * values, non-repeating random draws, error logging and wind time. The class derives from
 * SceneTest, so each test starts from an empty scene out of play mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Moon;
using UnityEngine;
using Xunit;

public class HelperRuleTests : SceneTest
{
    [Fact]
    public void CatmullSplineRunsFromP1ToP2()
    {
        // With 4 subdivisions the spline yields 5 points with both ends included: the first is p1
        // and the last p2, while p0 and p3 only shape the curve between them.
        var spline = new CatmullSpline { Subdivisions = 4 };
        Vector3 p0 = new(-1f, 0f, 0f), p1 = Vector3.zero, p2 = new(1f, 2f, 0f), p3 = new(3f, 0f, 1f);

        var points = spline.GetCatmullRomSplinePoints(p0, p1, p2, p3);
        Assert.Equal(5, points.Count);
        Assert.True(points[0] == p1 && points[4] == p2);

        // For evenly spaced points on one line the curve is the straight segment, so the middle of
        // 9 samples, index 4, lies halfway from one to 2*one, at 1.5*one.
        points = spline.GetCatmullRomSplinePoints(Vector3.zero, Vector3.one, 2f * Vector3.one, 3f * Vector3.one, 8);
        Assert.Equal(9, points.Count);
        Assert.True(points[4] == 1.5f * Vector3.one);
    }

    [Fact]
    public void CompareUtilsAppliesTheMethodAndTolerance()
    {
        // Tolerance counts near values as equal: 1 and 1.05 differ by 0.05, within 0.1, so EqualTo
        // and GreaterOrEqualTo hold; 1 and 1.2 differ by 0.2 and are not equal.
        Assert.True(CompareUtils.Compare(1f, 1.05f, CompareMethod.EqualTo, 0.1f));
        Assert.False(CompareUtils.Compare(1f, 1.2f, CompareMethod.EqualTo, 0.1f));
        Assert.True(CompareUtils.Compare(1f, 1.05f, CompareMethod.GreaterOrEqualTo, 0.1f));
        Assert.True(CompareUtils.Compare(1.05f, 1f, CompareMethod.LessOrEqualTo, 0.1f));
        // The strict methods still see the 0.05 gap: 1 is less than 1.05 and not greater than it.
        Assert.False(CompareUtils.Compare(1f, 1.05f, CompareMethod.GreaterThan, 0.1f));
        Assert.True(CompareUtils.Compare(1f, 1.05f, CompareMethod.LessThan, 0.1f));

        Assert.False(CompareUtils.Compare(3, 4, CompareMethod.EqualTo));
        Assert.True(CompareUtils.Compare(4, 4, CompareMethod.GreaterOrEqualTo));
        Assert.True(CompareUtils.Compare(5, 4, CompareMethod.GreaterThan));
        Assert.False(CompareUtils.Compare(5, 4, CompareMethod.LessOrEqualTo));

        Assert.Equal(new[] { "==", ">", "<", ">=", "<=" },
            Enum.GetValues<CompareMethod>().Select(CompareUtils.GetCompareString));
    }

    [Fact]
    public void OperationUtilsAppliesTheMethod()
    {
        // Operate(a, b, method) applies b to a: Set yields b, Add gives 2+4=6, Divide 2/4=0.5 and
        // Subtract 2-4=-2, so the first argument is the left operand.
        Assert.Equal(4f, OperationUtils.Operate(2f, 4f, OperationMethod.Set));
        Assert.Equal(6f, OperationUtils.Operate(2f, 4f, OperationMethod.Add));
        Assert.Equal(4f, OperationUtils.Operate(2f, 4f, OperationMethod.Add, 0.5f));
        Assert.Equal(0.5f, OperationUtils.Operate(2f, 4f, OperationMethod.Divide));
        // Set must hand back the second value exactly, with no rounding through the first, even
        // when the magnitudes are far apart (1e9 then 3, 1000 then 0.001).
        Assert.Equal(3f, OperationUtils.Operate(1e9f, 3f, OperationMethod.Set));
        Assert.Equal(0.001f, OperationUtils.Operate(1000f, 0.001f, OperationMethod.Set));
        Assert.Equal(-2, OperationUtils.Operate(2, 4, OperationMethod.Subtract));
        Assert.Equal(8, OperationUtils.Operate(2, 4, OperationMethod.Multiply));
        Assert.True(new Vector3(2f, 6f, -3f) == OperationUtils.Operate(new Vector3(1f, 2f, 3f), new Vector3(2f, 3f, -1f), OperationMethod.Multiply));
        Assert.Equal(new[] { "=", "+", "-", "*", "/" },
            Enum.GetValues<OperationMethod>().Select(OperationUtils.GetOperationString));
    }

    [Fact]
    public void ExecuteAfterRunsOnceAfterTheTime()
    {
        var behaviour = new GameObject("timer").AddComponent<Recordable>();
        var destroyed = new GameObject("gone").AddComponent<Recordable>();
        var runs = 0;
        behaviour.ExecuteAfter(0.25f, () => runs++);
        destroyed.ExecuteAfter(0.25f, () => runs += 100);
        UnityEngine.Object.Destroy(destroyed);

        // Two 0.1 s frames reach 0.2 s, short of the 0.25 s delay; five more reach 0.7 s, by which
        // time the callback must have run exactly once, and the destroyed component's callback,
        // worth 100, not at all.
        PlayerLoop.Play(2, 0.1f);
        Assert.Equal(0, runs);
        PlayerLoop.Play(5, 0.1f);
        Assert.Equal(1, runs);
    }

    private class Resolver : IGizmoResolver
    {
        public readonly List<object> Rendered = new();
        public void Render<T>(T subject, GameObject context = null) => Rendered.AddRange([subject, context]);
    }

    [Fact]
    public void GizmoSystemHandsTheSubjectToTheResolver()
    {
        var resolver = new Resolver();
        GizmoSystem.Resolver = resolver;
        var context = new GameObject("context");

        GizmoSystem.Render("subject", context);

        Assert.Equal(new object[] { "subject", context }, resolver.Rendered);
    }

    private class Recordable : MonoBehaviour, IRecordable
    {
        public RecordableParsingGroup ParsingGroup => RecordableParsingGroup.Default;
    }

    [Fact]
    public void ObjectHelpersReachTheUnderlyingObjects()
    {
        var recordable = new GameObject("recorded").AddComponent<Recordable>();
        IRecordable asInterface = recordable;
        Assert.Same(recordable, asInterface.AsComponent());
        Assert.Equal(recordable.GetInstanceID(), IRecordableExtensions.GetInstanceID(asInterface));
        Assert.Same(recordable.gameObject, asInterface.GetGameObject());

        recordable.gameObject.SetLayer(5);
        Assert.Equal(5, recordable.gameObject.layer);

        var provider = new GameObject("provider").AddComponent<TransformProvider>();
        provider.Transform = new MoonReference<Transform>(recordable.transform);
        Assert.Same(recordable.transform, provider.GetTransform());

        // GetDirectoryName keeps whichever separator the path uses, a slash or a backslash, and
        // gives an empty string, not null, for a bare file name.
        Assert.Equal("a/b", NET4Fix.GetDirectoryName("a/b/c.txt"));
        Assert.Equal(@"a\b", NET4Fix.GetDirectoryName(@"a\b\c.txt"));
        Assert.Equal("", NET4Fix.GetDirectoryName("c.txt"));
    }

    [Fact]
    public void UnityEngineApiMakesAndClonesObjects()
    {
        var made = UnityEngineApi.Object.New("made", typeof(Rigidbody));
        Assert.Equal("made", made.name);
        Assert.NotNull(made.GetComponent<Rigidbody>());

        var parent = new GameObject("parent").transform;
        parent.localPosition = new Vector3(10f, 0f, 0f);
        // The clone is placed at (1,2,3) in world space even though its parent sits at (10,0,0),
        // and the call returns the clone's Rigidbody, not the original's.
        var body = UnityEngineApi.Object.Instantiate(made.GetComponent<Rigidbody>(), new Vector3(1f, 2f, 3f), Quaternion.identity, parent);
        Assert.NotSame(made, body.gameObject);
        Assert.Same(parent, body.transform.parent);
        Assert.True(new Vector3(1f, 2f, 3f) == body.transform.position);

        var child = UnityEngineApi.Object.Instantiate(made, parent);
        Assert.True(new Vector3(10f, 0f, 0f) == child.transform.position);
    }

    [Fact]
    public void UtilsCoreFormatsEachStep()
    {
        // Units step by 1024 with no trailing zeros: 1536 = 1.5*1024 gives 1.5 KB, and 2<<20 gives
        // 2 MB.
        Assert.Equal("512 B", UtilsCore.FormatBytes(512));
        Assert.Equal("1.5 KB", UtilsCore.FormatBytes(1536));
        Assert.Equal("2 MB", UtilsCore.FormatBytes(2L << 20));
        Assert.Equal("3 GB", UtilsCore.FormatBytes(3L << 30));
        Assert.Equal("4 TB", UtilsCore.FormatBytes(4L << 40));
        Assert.Equal("1024 TB", UtilsCore.FormatBytes(1L << 50));
        Assert.Equal("1 Mpx", UtilsCore.FormatPixels(1L << 20));

        var body = new GameObject("body").AddComponent<Rigidbody>();
        UtilsCore.SetKinematic(body, true);
        Assert.True(body.isKinematic);
        UtilsCore.TimeScale = 0.5f;
        Assert.Equal(0.5f, Time.timeScale);
    }

    [Fact]
    public void UtilsCoreFindsChildrenAndParents()
    {
        var root = new GameObject("root");
        var branch = new GameObject("branch");
        branch.transform.SetParent(root.transform);
        var target = new GameObject("target").AddComponent<Rigidbody>();
        target.transform.SetParent(branch.transform);
        // A second object named target sits directly under root without a Rigidbody, yet the
        // deeper one that has the component must be returned, so a name match lacking the
        // component is passed over.
        new GameObject("target").transform.SetParent(root.transform);
        Assert.Same(target, UtilsCore.FindFirstChildOfNameRecursively<Rigidbody>(root, "target"));
        new GameObject("knob").transform.SetParent(root.transform);
        var knob = new GameObject("knob").AddComponent<Rigidbody>();
        knob.transform.SetParent(root.transform);
        Assert.Same(knob, UtilsCore.FindFirstChildOfNameRecursively<Rigidbody>(root, "knob"));

        var rootBody = root.AddComponent<Rigidbody>();
        var branchBody = branch.AddComponent<Rigidbody>();
        Assert.Same(target, target.transform.GetComponentInParent<Rigidbody>());
        Assert.Same(branchBody, target.transform.GetComponentInParent<Rigidbody>(includeSelf: false));
        branch.SetActive(false);
        Assert.Same(rootBody, target.transform.GetComponentInParent<Rigidbody>(includeSelf: false));
        Assert.Same(branchBody, target.transform.GetComponentInParent<Rigidbody>(includeSelf: false, includeInactive: true));
        branch.SetActive(true);
        root.SetActive(false);
        // Deactivating root leaves both ancestors inactive in the hierarchy, so nothing is found.
        Assert.Null(target.transform.GetComponentInParent<Rigidbody>(includeSelf: false));
    }

    [Fact]
    public void LazyInitializationCachesOnlyNonNullValues()
    {
        var calls = 0;
        string value = null;
        var lazy = new LazyInitialization<string>(() => { calls++; return value; });

        // The factory runs on each read while it returns null: two reads, two calls.
        Assert.Null(lazy.Value);
        Assert.Null(lazy.Value);
        Assert.Equal(2, calls);
        value = "made";
        Assert.Equal("made", lazy.Value);
        // Once it returns a value that value is cached, so the second read of made adds no call
        // and the count stays at 3.
        Assert.Equal("made", lazy.Value);
        Assert.Equal(3, calls);
        lazy.Refresh();
        Assert.Equal(4, calls);
    }

    [Fact]
    public void FilteredRandomRangeNeverRepeatsWithinTheRun()
    {
        var range = new FilteredRandomRange(new LehmerRng());
        range.SetMax(5);
        var draws = Enumerable.Range(0, 500).Select(_ => range.GetNext()).ToList();

        // Each draw must differ from the three draws before it.
        for (var i = 3; i < draws.Count; ++i) Assert.DoesNotContain(draws[i], draws.GetRange(i - 3, 3));
        Assert.Superset(new HashSet<uint> { 0, 1, 2, 3, 4 }, draws.ToHashSet());

        // Passing false must still keep the new draw out of the last three.
        var redrawn = range.GetNext(false);
        Assert.DoesNotContain(redrawn, draws.GetRange(draws.Count - 3, 3));
    }

    [Fact]
    public void LogExceptionWritesTheMessageAndException()
    {
        var output = new StringWriter();
        var error = Console.Error;
        // Console.Error is redirected to capture the log and restored in finally, so a failure
        // here cannot leave later tests writing into this buffer.
        Console.SetError(output);
        try
        {
            MoonDebugUtils.LogException("while loading", new InvalidOperationException("broken"), null);
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.Contains("while loading", output.ToString());
        Assert.Contains("broken", output.ToString());
    }

    [Fact]
    public void AdvanceWindCountsOncePerFrame()
    {
        ShaderTimeUtils.SetWindTime(1f);
        PlayerLoop.Frame(0.1f);
        ShaderTimeUtils.AdvanceWind(0.5f);
        // A second call within the same frame must not add again: the wind time ends at 1.5, not
        // 2, and the last wind time keeps the 1 it held before the step.
        ShaderTimeUtils.AdvanceWind(0.5f);

        Assert.Equal(1.5f, Shader.GetGlobalFloat(ShaderTimeUtils._WindTime));
        Assert.Equal(1f, Shader.GetGlobalFloat(ShaderTimeUtils._LastWindTime));
    }
}
