/*
 * Allocation-free struct version of the GUI state snapshot. The constructor copies the global GUI
 * settings, and Dispose writes them back when a using block ends.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Selnonor.Unity
{
	public struct GUIContextNonAlloc : IDisposable
	{
		/// <summary>
		/// The unused bool parameter exists so a struct constructor can be declared at all. A
		/// default instance captures nothing, and disposing it would reset GUI to zeroed colors,
		/// depth 0, a null skin and a zero matrix.
		/// </summary>
		private GUIContextNonAlloc(bool capture = true)
		{
			this.m_color = GUI.color;
			this.m_backgroundColor = GUI.backgroundColor;
			this.m_contentColor = GUI.contentColor;
			this.m_depth = GUI.depth;
			this.m_enabled = GUI.enabled;
			this.m_skin = GUI.skin;
			this.m_tooltip = GUI.tooltip;
			this.m_matrix = GUI.matrix;
		}

		public static GUIContextNonAlloc Push()
		{
			return new GUIContextNonAlloc(true);
		}

		public void Dispose()
		{
			GUI.color = this.m_color;
			GUI.backgroundColor = this.m_backgroundColor;
			GUI.contentColor = this.m_contentColor;
			GUI.depth = this.m_depth;
			GUI.enabled = this.m_enabled;
			GUI.skin = this.m_skin;
			GUI.tooltip = this.m_tooltip;
			GUI.matrix = this.m_matrix;
		}

		private readonly Color m_backgroundColor;

		private readonly Color m_color;

		private readonly Color m_contentColor;

		private readonly int m_depth;

		private readonly Matrix4x4 m_matrix;

		private readonly GUISkin m_skin;

		private readonly string m_tooltip;

		private bool m_enabled;
	}
}
