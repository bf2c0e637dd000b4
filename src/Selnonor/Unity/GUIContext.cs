/*
 * Snapshot of global GUI state that is restored on disposal, so changes made inside a using block
 * do not leak out.
 */
using System;
using UnityEngine;

namespace Selnonor.Unity
{
	/// <summary>
	/// The field initializers read the current GUI values when an instance is created, so Push must
	/// be called before the state is changed.
	/// </summary>
	public class GUIContext : IDisposable
	{
		public static IDisposable Push()
		{
			return new GUIContext();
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

		private readonly Color m_backgroundColor = GUI.backgroundColor;

		private readonly Color m_color = GUI.color;

		private readonly Color m_contentColor = GUI.contentColor;

		private readonly int m_depth = GUI.depth;

		private readonly Matrix4x4 m_matrix = GUI.matrix;

		private readonly GUISkin m_skin = GUI.skin;

		private readonly string m_tooltip = GUI.tooltip;

		private bool m_enabled = GUI.enabled;
	}
}
