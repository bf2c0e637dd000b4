using UnityEngine;

namespace Selnonor.Unity
{
	public static class GUIStyleExtensions
	{
		/// <summary>
		/// Copies the style, so the original GUIStyle keeps its alignment.
		/// </summary>
		public static GUIStyle SetAlignment(this GUIStyle style, TextAnchor alignment)
		{
			return new GUIStyle(style) { alignment = alignment };
		}
	}
}
