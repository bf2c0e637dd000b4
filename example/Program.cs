using System;
using Moon;
using UnityEditor;
using UnityEngine;

// Does what the editor does when a scene is played: builds the scene, then plays 120 frames.
new GameObject("Main Camera", typeof(Camera));

var stressTester = new GameObject("Stress Tester").AddComponent<SelvoRaStressTester>();
stressTester.StressTestTrailPrefabTarget = TrailPrefab("Target Trail");
stressTester.StressTestTrailPrefabSpline = TrailPrefab("Spline Trail");

PlayerLoop.Play(120, 1f / 60f);

foreach (var trail in SelvoRa.All)
{
    Console.WriteLine($"{trail.name}: {trail.Bounds}");
}

static GameObject TrailPrefab(string name)
{
    var trail = new GameObject(name).AddComponent<SelvoRa>();
    trail.Emit = true;
    trail.FollowTransform = true;
    return PrefabUtility.SaveAsPrefabAsset(trail.gameObject, $"Assets/{name}.prefab");
}
