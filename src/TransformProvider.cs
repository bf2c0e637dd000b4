using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// This class provides access to any transform to the gizmo classes inside the editor.
/// This is considered when the transform holds target properties which are necessary
/// to be rendered inside the scene.
/// </summary>
public class TransformProvider : MonoBehaviour
{
    /// <summary>
    /// Wrapped in a MoonReference, so the reference goes through that type rather than a plain
    /// Transform field.
    /// </summary>
    public Moon.MoonReference<Transform> Transform;

    /// <summary>
    /// Returns the transform this provider holds.
    /// </summary>
    public Transform GetTransform()
    {
        return Transform.transform;
    }
}
