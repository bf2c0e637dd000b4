using System.Globalization;
using UnityEngine;

namespace Selnonor.Unity
{
	public static class ColorUtils
	{
		/// <summary>
		/// Expects a leading character, usually '#', then RRGGBB and optional AA; strings shorter
		/// than 7 throw.
		/// </summary>
		public static Color FromRGB(string color)
		{
			byte b = byte.Parse(color[1..3], NumberStyles.HexNumber);
			byte b2 = byte.Parse(color[3..5], NumberStyles.HexNumber);
			byte b3 = byte.Parse(color[5..7], NumberStyles.HexNumber);
			byte b4 = (byte)(color.Length > 7 ? int.Parse(color[7..9], NumberStyles.HexNumber) : 255);
			return new Color((float)b / 255f, (float)b2 / 255f, (float)b3 / 255f, (float)b4 / 255f);
		}

		public static uint ColorToInt(Color32 white)
		{
			// Packs as RGBA, with red in the top byte: (255,0,0,255) gives 0xFF0000FF.
			return (uint)(((int)white.r << 24) | ((int)white.g << 16) | ((int)white.b << 8) | (int)white.a);
		}
	}
}
