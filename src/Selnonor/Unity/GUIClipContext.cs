/*
 * Scoped GUI clip region: construction begins a clip and Dispose ends it, so a using block keeps
 * the calls paired.
 */
using System;
using UnityEngine;

namespace Selnonor.Unity
{
	public struct GUIClipContext : IDisposable
	{
		public GUIClipContext(Rect rect, Vector2 scroll)
		{
			// Scroll is negated so content moves up and left as scroll grows.
			GUI.BeginClip(rect, -scroll, Vector2.zero, false);
		}

		public static GUIClipContext Shift(Rect rect, Vector2 scroll)
		{
			return new GUIClipContext(rect, scroll);
		}

		public void Dispose()
		{
			GUI.EndClip();
		}
	}
}
