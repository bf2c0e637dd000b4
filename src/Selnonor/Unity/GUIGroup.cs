/*
 * Scoped GUILayout area with a vertical group inside it. Dispose closes the group and then the
 * area, reversing the order in which they were opened.
 */
using System;
using UnityEngine;

namespace Selnonor.Unity
{
	public struct GUIGroup : IDisposable
	{
		public GUIGroup(Rect rect)
		{
			GUILayout.BeginArea(rect);
			GUILayout.BeginVertical();
		}

		public static GUIGroup Push(Rect rect)
		{
			return new GUIGroup(rect);
		}

		public void Dispose()
		{
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}
}
