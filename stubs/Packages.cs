// A stand-in for the Unity engine's editor API and its Jobs, Mathematics and Profiling packages.
// Written from the calls that the project makes.
using System;
using UnityEngine;

namespace UnityEditor
{
    public static class Selection
    {
        private static UnityEngine.Object s_activeObject;

        public static Action selectionChanged;

        public static UnityEngine.Object activeObject
        {
            get => s_activeObject;
            set
            {
                if (ReferenceEquals(s_activeObject, value)) return;
                s_activeObject = value;
                selectionChanged?.Invoke();
            }
        }
    }

    public class SceneView
    {
        public static event Action<SceneView> duringSceneGui;

        /// <summary>
        /// Draws the one scene view, raising duringSceneGui.
        /// </summary>
        public static void RepaintAll() => duringSceneGui?.Invoke(new SceneView());
    }

    public static class PrefabUtility
    {
        /// <summary>
        /// Turns the object into a prefab asset: outside the scene, neither played nor found but by
        /// Resources.FindObjectsOfTypeAll.
        /// </summary>
        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath)
        {
            instanceRoot.LeaveScene();
            PlayerLoop.Assets.Add(instanceRoot);
            return instanceRoot;
        }
    }
}

namespace Unity.Jobs
{
    public interface IJobParallelFor
    {
        void Execute(int index);
    }

    public struct JobHandle
    {
        public void Complete() { }
    }

    public static class IJobParallelForExtensions
    {
        /// <summary>
        /// Runs each index in order on the calling thread, which is one valid schedule.
        /// </summary>
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount) where T : struct, IJobParallelFor
        {
            for (var i = 0; i < arrayLength; ++i) jobData.Execute(i);
            return default;
        }
    }
}

namespace Unity.Mathematics
{
    public struct float3
    {
        public float x, y, z;

        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static float3 operator +(float3 a, float3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator -(float a, float3 b) => new(a - b.x, a - b.y, a - b.z);
        public static float3 operator *(float3 a, float3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float3 operator *(float3 a, float b) => new(a.x * b, a.y * b, a.z * b);
        public static float3 operator *(float a, float3 b) => b * a;
        public static implicit operator Vector3(float3 v) => new(v.x, v.y, v.z);
        public static implicit operator float3(Vector3 v) => new(v.x, v.y, v.z);
    }

    public static class math
    {
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float3 cross(float3 a, float3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float length(float3 v) => MathF.Sqrt(dot(v, v));
        public static float3 normalize(float3 v) => v * (1f / length(v));
    }
}

namespace Unity.Profiling
{
    public struct ProfilerMarker { }
}
