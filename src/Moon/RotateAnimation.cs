/*
 * Turns TargetTransform about the world-space RotationAxis by RotateSpeed degrees per second,
 * every frame.
 */
namespace Moon;

using UnityEngine;

internal class RotateAnimation : MonoBehaviour
{
    public Vector3 RotationAxis;
    public float RotateSpeed;
    public Transform TargetTransform;

    private void Update()
    {
        TargetTransform.Rotate(RotationAxis, Time.deltaTime * RotateSpeed, Space.World);
    }
}
