using System;

using UnityEngine;

namespace RENMETIX
{
	/// <summary>
	/// Draws the systems' and assets' editors; each backend (EditorGUI_DearImGui) draws the fields.
	/// The Auto* helpers return scopes that undo their layout change when disposed.
	/// </summary>
	public abstract class EditorGUI
	{
		public abstract void BeginHorizontal();

		public abstract void EndHorizontal();

		public abstract bool Button(string txt);

		public abstract bool Checkbox(string txt, ref bool value, UnityEngine.Object asset = null);

		public abstract void DrawTexture(Texture2D texture, int width, int height);

		public abstract int GetIndent();

		public abstract void SetIndent(int indent);

		public abstract bool Color(string txt, ref Color value);

		public abstract bool Vector3(string txt, ref Vector3 value);

		public abstract bool Float(string txt, ref float value, UnityEngine.Object asset = null);

		public abstract bool Int(string label, ref int param, UnityEngine.Object asset = null);

		public abstract bool ObjectField<T>(string txt, ref T obj, UnityEngine.Object asset = null) where T : UnityEngine.Object;

		public abstract bool Object<T>(string txt, T obj) where T : UnityEngine.Object;

		public abstract void Select(UnityEngine.Object obj);

		public abstract void Space(float width = 6f);

		public abstract void Text(string txt);

		public abstract bool InputText(string txt, ref string inputText);

		public abstract bool TreeNode(string txt);

		public abstract void TreePop();

		public abstract void SetDirty(UnityEngine.Object asset);

		/// <summary>
		/// Draws the content under a tree node, only while the node is open.
		/// </summary>
		public void TreeNode(string txt, Action content)
		{
			if (TreeNode(txt))
			{
				content();
				TreePop();
			}
		}

		/// <summary>
		/// Shows the object under its own name.
		/// </summary>
		public bool Object<T>(T obj) where T : UnityEngine.Object
		{
			return Object(obj != null ? obj.name : "None", obj);
		}

		public IndentScope AutoIndent(int indent = 1)
		{
			return new IndentScope(this, indent);
		}

		public HorizontalScope AutoHorizontal()
		{
			BeginHorizontal();
			return new HorizontalScope(this);
		}

		/// <summary>
		/// Adds to the indent and sets it back when disposed.
		/// </summary>
		public readonly struct IndentScope : IDisposable
		{
			private readonly EditorGUI m_gui;

			private readonly int m_previousIndent;

			public IndentScope(EditorGUI gui, int indent)
			{
				m_gui = gui;
				m_previousIndent = gui.GetIndent();
				gui.SetIndent(m_previousIndent + indent);
			}

			public void Dispose()
			{
				m_gui.SetIndent(m_previousIndent);
			}
		}

		public readonly struct HorizontalScope : IDisposable
		{
			private readonly EditorGUI m_gui;

			public HorizontalScope(EditorGUI gui)
			{
				m_gui = gui;
			}

			public void Dispose()
			{
				m_gui.EndHorizontal();
			}
		}
	}
}
