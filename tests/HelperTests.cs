/*
 * Tests the color, GUI-state, style, output-path and reflection helpers and the LehmerRng
 * generator. The class has no SceneTest base, so no scene reset runs before these tests.
 */
using System;
using System.IO;
using System.Reflection;
using Moon;
using Selnonor.Unity;
using UnityEngine;
using Xunit;

public class HelperTests
{
    /// <summary>
    /// Compares each channel to three decimals, since the color math runs in floats.
    /// </summary>
    private static void Near(Color expected, Color actual)
    {
        Assert.Equal(expected.r, actual.r, 3);
        Assert.Equal(expected.g, actual.g, 3);
        Assert.Equal(expected.b, actual.b, 3);
        Assert.Equal(expected.a, actual.a, 3);
    }

    [Fact]
    public void ColorExtensionsScaleValueAndSaturation()
    {
        var color = new Color(0.5f, 0.25f, 0.25f);
        // Darker halves the HSV value (0.5 to 0.25) and Brighter raises it by half (0.5 to 0.75),
        // both keeping saturation at 0.5; Desaturate is expected to halve saturation and value
        // alike, giving (0.25, 0.1875, 0.1875).
        Near(new Color(0.25f, 0.125f, 0.125f), color.Darker());
        Near(new Color(0.75f, 0.375f, 0.375f), color.Brighter());
        Near(new Color(0.25f, 0.1875f, 0.1875f), color.Desaturate());
        Near(new Color(0.5f, 0.25f, 0.25f, 0.3f), color.WithAlpha(0.3f));
    }

    [Fact]
    public void ColorUtilsParsesAndPacks()
    {
        // Six hex digits give an opaque color; an extra pair adds alpha, 0x40 = 64/255.
        Near(new Color(1f, 128f / 255f, 0f, 1f), ColorUtils.FromRGB("#FF8000"));
        Near(new Color(1f, 128f / 255f, 0f, 64f / 255f), ColorUtils.FromRGB("#FF800040"));
        // Channels pack as RGBA from the high byte down, so opaque red is 0xFF0000FF.
        Assert.Equal(0xFF0000FFu, ColorUtils.ColorToInt(new Color32(255, 0, 0, 255)));
    }

    [Fact]
    public void GUIContextsRestoreTheStateOnDispose()
    {
        using (GUIContext.Push())
        {
            GUI.color = Color.red;
            GUI.depth = 3;
        }
        Near(Color.white, GUI.color);
        Assert.Equal(0, GUI.depth);

        using (GUIContextNonAlloc.Push())
        {
            GUI.enabled = false;
            GUI.tooltip = "changed";
        }
        Assert.True(GUI.enabled);
        Assert.Equal("", GUI.tooltip);
    }

    [Fact]
    public void GUIClipAndGroupAreBalanced()
    {
        // Inside both scopes the test expects three open GUI scopes, and the count must fall back
        // to 0 once both are disposed.
        using (GUIClipContext.Shift(new Rect(0, 0, 10, 10), Vector2.one))
        {
            using (GUIGroup.Push(new Rect(0, 0, 5, 5)))
            {
                Assert.Equal(3, GUI.scopeDepth);
            }
        }
        Assert.Equal(0, GUI.scopeDepth);
    }

    [Fact]
    public void SetAlignmentReturnsACopy()
    {
        var style = new GUIStyle { alignment = TextAnchor.UpperLeft };
        // SetAlignment returns an aligned copy and leaves the original style as it was.
        var aligned = style.SetAlignment(TextAnchor.MiddleCenter);
        Assert.Equal(TextAnchor.MiddleCenter, aligned.alignment);
        Assert.Equal(TextAnchor.UpperLeft, style.alignment);
    }

    [Fact]
    public void OutputFolderDefaultsForcesAndResets()
    {
        var expected = Path.Combine(Application.persistentDataPath, "web_loader");
        Assert.Equal(expected, OutputFolder.BuildOutputPath);
        // A forced path overrides the default until ResetBuildOutputPath restores
        // persistentDataPath/web_loader.
        OutputFolder.ForceBuildOutputPath("/tmp/forced");
        Assert.Equal("/tmp/forced", OutputFolder.BuildOutputPath);
        OutputFolder.ResetBuildOutputPath();
        Assert.Equal(expected, OutputFolder.BuildOutputPath);
    }

    [Fact]
    public void ReflectionFindsTypesAndMakesDelegates()
    {
        Assert.Contains(typeof(LehmerRng), ReflectionExtensions.GetTypesAssignableTo<IRng>());

        var method = typeof(Mathf).GetMethod(nameof(Mathf.Max), [typeof(int), typeof(int)]);
        Assert.Equal(7, method.CreateDelegate<Func<int, int, int>>()(3, 7));

        var next = typeof(LehmerRng).GetMethod(nameof(LehmerRng.GetNext));
        // The out overload binds the delegate to the given instance, and a fresh LehmerRng's first
        // draw is 12345.
        next.CreateDelegate(new LehmerRng(), out Func<uint> bound);
        Assert.Equal(12345u, bound());
    }

    [Fact]
    public void LehmerRngStartsAt12345AndStaysInRange()
    {
        var rng = new LehmerRng();
        Assert.Equal(12345u, rng.GetNext());
        for (var i = 0; i < 100; ++i)
        {
            Assert.InRange(rng.GetInRange(3, 8), 3u, 8u);
            Assert.InRange(rng.GetFloatInRange(-2f, 2f), -2f, 2f);
        }
    }
}
