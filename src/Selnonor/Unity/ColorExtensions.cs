/*
 * Extension methods that return modified copies of a Unity Color, mostly by converting to HSV,
 * scaling value and sometimes saturation, and converting back. The hue always passes through
 * unchanged. Color is a struct, so WithAlpha changes only its own copy of the caller's color.
 */
using UnityEngine;

namespace Selnonor.Unity
{
	public static class ColorExtensions
	{
		public static Color WithAlpha(this Color color, float alpha)
		{
			color.a = alpha;
			return color;
		}

		/// <summary>
		/// Doubles saturation but caps it at 0.5, and halves value but caps it at 0.1. For example,
		/// value 0.8 halves to 0.4 and is then capped to 0.1.
		/// </summary>
		public static Color Darkest(this Color color)
		{
			Color.RGBToHSV(color, out float hue, out float saturation, out float value);
			return Color.HSVToRGB(hue, Mathf.Min(saturation * 2f, 0.5f), Mathf.Min(value * 0.5f, 0.1f));
		}

		/// <summary>
		/// Applies the 0.5 factor twice, so value ends at a quarter, e.g. 0.8 becomes 0.2.
		/// </summary>
		public static Color EvenDarker(this Color color)
		{
			return color.Darker().Darker();
		}

		public static Color Darker(this Color color)
		{
			return color.Darker(0.5f);
		}

		public static Color Darker(this Color color, float factor)
		{
			Color.RGBToHSV(color, out float hue, out float saturation, out float value);
			return Color.HSVToRGB(hue, saturation, value * factor);
		}

		public static Color Brighter(this Color color)
		{
			return color.Brighter(1.5f);
		}

		public static Color Brighter(this Color color, float factor)
		{
			Color.RGBToHSV(color, out float hue, out float saturation, out float value);
			return Color.HSVToRGB(hue, saturation, value * factor);
		}

		/// <summary>
		/// Halves saturation with a cap of 0.1, and doubles value but never lets it fall below 0.9.
		/// For example, value 0.3 doubles to 0.6 and is raised to 0.9.
		/// </summary>
		public static Color Brightest(this Color color)
		{
			Color.RGBToHSV(color, out float hue, out float saturation, out float value);
			return Color.HSVToRGB(hue, Mathf.Min(saturation * 0.5f, 0.1f), Mathf.Max(value * 2f, 0.9f));
		}

		public static Color Desaturate(this Color color, float desaturationAmount = 0.5f, float darkeningAmount = 0.5f)
		{
			Color.RGBToHSV(color, out float hue, out float saturation, out float value);
			return Color.HSVToRGB(hue, saturation * desaturationAmount, value * darkeningAmount);
		}
	}
}
