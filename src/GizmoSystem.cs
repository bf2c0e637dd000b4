using System.Runtime.InteropServices;

using UnityEngine;

/// <summary>
/// The GizmoSystem is a static class which provides us confortable access to
/// the Gizmo rendering functions of our gizmo system.
/// </summary>
public static class GizmoSystem
{
    /// <summary>
    /// Responsible for finding specific gizmo resolver instances depending on
    /// the set gizmo subjects.
    /// </summary>
    public static IGizmoResolver Resolver;

    /// <summary>
    /// Render the specified gizmo, without resolving its representation.
    /// </summary>
    /// <typeparam name="T">The gizmo type to render.</typeparam>
    /// <param name="subject">The gizmo subject to render.</param>
    /// <param name="context">
    /// The gizmo's game object reference.
    /// This is handed to the gizmo renderer method to allow for
    /// additional transformations such as in- and out-view testing.
    /// </param>
    public static void Render<T>(T subject, [Optional] GameObject context)
    {
        Resolver.Render(subject, context);
    }
}
