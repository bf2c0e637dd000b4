/*
 * Converts between hex color strings, Unity colors and packed 32-bit integers.
 */
using System.Globalization;
using UnityEngine;

namespace Selnonor.Unity
{
	public static class ColorUtils
	{
		/// <summary>
		/// The character at index 0 is skipped. Two hex digits each follow for red, green and blue,
		/// with optional alpha that defaults to 255. For example, "#FF8000" gives roughly (1,
		/// 0.502, 0, 1).
		/// </summary>
		public static Color FromRGB(string color)
		{
			byte red = byte.Parse(color[1..3], NumberStyles.HexNumber);
			byte green = byte.Parse(color[3..5], NumberStyles.HexNumber);
			byte blue = byte.Parse(color[5..7], NumberStyles.HexNumber);
			byte alpha = color.Length > 7 ? byte.Parse(color[7..9], NumberStyles.HexNumber) : byte.MaxValue;
			return new Color(red / 255f, green / 255f, blue / 255f, alpha / 255f);
		}

		/// <summary>
		/// Packs the channels as RRGGBBAA, red in the top byte. Opaque pure red gives 0xFF0000FF.
		/// </summary>
		public static uint ColorToInt(Color32 color)
		{
			return (uint)((color.r << 24) | (color.g << 16) | (color.b << 8) | color.a);
		}
	}
}
