/*
 * Checks three editor hooks. A selection change must reach only the SelectionUtility clients still
 * registered. A scene-view repaint must draw only registered, undestroyed warning sources, and
 * nothing after ResetStatics. SmartGUIText must reuse one string for a repeated number.
 */
using UnityEditor;
using UnityEngine;
using Xunit;

public class EditorHookTests : SceneTest
{
    [Fact]
    public void SelectionChangesReachRegisteredClients()
    {
        int registered = 0, unregistered = 0;
        System.Action client = () => registered++, removed = () => unregistered++;
        SelectionUtility.Register(client);
        SelectionUtility.Register(removed);
        SelectionUtility.Unregister(removed);

        // The setter raises selectionChanged only when the reference changes, and a fresh
        // GameObject differs from the last one, so exactly one notification goes out.
        Selection.activeObject = new GameObject("selected");

        SelectionUtility.Unregister(client);
        Assert.Equal(1, registered);
        Assert.Equal(0, unregistered);
    }

    private class Warning : MonoBehaviour, ISceneWarningSource
    {
        public int Draws;
        public void DrawSceneWarning() => Draws++;
    }

    [Fact]
    public void SceneViewDrawsRegisteredLiveWarnings()
    {
        var drawn = new GameObject("drawn").AddComponent<Warning>();
        var removed = new GameObject("removed").AddComponent<Warning>();
        var destroyed = new GameObject("destroyed").AddComponent<Warning>();
        SceneWarningManager.Register(drawn);
        SceneWarningManager.Register(removed);
        SceneWarningManager.Register(destroyed);
        SceneWarningManager.Unregister(removed);
        Object.Destroy(destroyed);

        SceneView.RepaintAll();
        SceneWarningManager.ResetStatics();
        // After ResetStatics this repaint must draw nothing, so drawn keeps the single draw from
        // the first repaint.
        SceneView.RepaintAll();

        Assert.Equal(1, drawn.Draws);
        Assert.Equal(0, removed.Draws + destroyed.Draws);
    }

    [Fact]
    public void SmartGUITextDrawsCachedNumbers()
    {
        var rect = new Rect(0, 0, 50, 20);
        SmartGUIText.Label(rect, 42);
        var first = GUI.lastLabel;
        SmartGUIText.Label(rect, 42);
        Assert.Equal("42", first);
        // Assert.Same demands the identical string instance for the repeated 42, not merely an
        // equal one.
        Assert.Same(first, GUI.lastLabel);

        SmartGUIText.Label(rect, -7);
        Assert.Equal("-7", GUI.lastLabel);
        SmartGUIText.Label(rect, 3.14159f);
        // Floats are expected rounded to two decimals: 3.14159 becomes 3.14.
        Assert.Equal("3.14", GUI.lastLabel);
    }
}
