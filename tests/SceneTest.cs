using UnityEngine;
using Xunit;

// The engine's scene and clock are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene, out of play mode.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest() => PlayerLoop.Reset();
}
