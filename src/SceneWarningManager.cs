using System.Runtime.CompilerServices;
using System.Collections.Generic;

public class SceneWarningManager
{
    /// <summary>
    /// Static list that holds every registered warning source.
    /// </summary>
    private static List<ISceneWarningSource> s_allWarningSources;

    /// <summary>
    /// Static state survives play sessions in the editor, so this is the place to clear it between
    /// runs.
    /// </summary>
    public static void ResetStatics()
    {
    }

    public static void Register(ISceneWarningSource source)
    {
    }

    public static void Unregister(ISceneWarningSource source)
    {
    }

    private static void RemoveNulls()
    {
    }

    static SceneWarningManager()
    {
    }
}
