/*
 * Keeps a static list of scene warning sources. On each Scene view GUI pass, it drops null or
 * destroyed entries and asks every remaining source to draw its warning. ResetStatics empties the
 * list.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;

public class SceneWarningManager
{
    private static List<ISceneWarningSource> s_allWarningSources;

    public static void ResetStatics()
    {
        s_allWarningSources.Clear();
    }

    public static void Register(ISceneWarningSource source)
    {
        // Registering the same source twice makes it draw twice; Unregister removes one entry per
        // call.
        s_allWarningSources.Add(source);
    }

    public static void Unregister(ISceneWarningSource source)
    {
        s_allWarningSources.Remove(source);
    }

    private static void RemoveNulls()
    {
        // A destroyed component is not null as a reference, only through UnityEngine.Object's ==.
        s_allWarningSources.RemoveAll(source => source == null || (source is UnityEngine.Object o && o == null));
    }

    /// <summary>
    /// Runs once, before the class is first used, so the list exists and the Scene view hook is
    /// added a single time.
    /// </summary>
    static SceneWarningManager()
    {
        s_allWarningSources = new List<ISceneWarningSource>();
        UnityEditor.SceneView.duringSceneGui += OnSceneGUI;
    }

    private static void OnSceneGUI(UnityEditor.SceneView sceneView)
    {
        RemoveNulls();
        foreach (ISceneWarningSource source in s_allWarningSources)
        {
            source.DrawSceneWarning();
        }
    }
}
