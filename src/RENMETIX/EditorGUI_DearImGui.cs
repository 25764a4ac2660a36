/*
 * Implements the EditorGUI drawing calls on top of Dear ImGui through ImGuiNET. Each value widget
 * returns true only on the frame ImGui reports an edit, and only then calls SetDirty. Compound
 * widgets such as Color and Vector3 print a label and then draw one indented float input per
 * component. Layout, texture, selection, spacing and dirty-marking calls do nothing in this
 * backend, and ObjectField never reports a change.
 */
using ImGuiNET;

using UnityEngine;

namespace RENMETIX
{
	public sealed class EditorGUI_DearImGui : EditorGUI
	{
		/// <summary>
		/// Current indent in units; SetIndent turns each unit into 20 pixels of ImGui indent.
		/// </summary>
		private int indentLevel;

		/// <summary>
		/// Counts TreeNode calls not yet matched by TreePop; TreePop logs an error once this drops
		/// below zero.
		/// </summary>
		private int treeStackDepth;

		public override void BeginHorizontal() { }

		public override void EndHorizontal() { }

		public override bool Button(string txt)
		{
			return ImGui.Button(txt);
		}

		public override bool Checkbox(string txt, ref bool value, Object asset = null)
		{
			if (ImGui.Checkbox(txt, ref value))
			{
				SetDirty(asset);
				return true;
			}

			return false;
		}

		public override void DrawTexture(Texture2D texture, int width, int height) { }

		public override int GetIndent()
		{
			return indentLevel;
		}

		/// <summary>
		/// The old indent is removed before the new one is applied, so ImGui's indent tracks
		/// indentLevel instead of piling up. For example, going from 2 to 3 unindents 40 pixels and
		/// then indents 60.
		/// </summary>
		public override void SetIndent(int indent)
		{
			ImGui.Unindent(indentLevel * 20f);
			indentLevel = indent;
			ImGui.Indent(indentLevel * 20f);
		}

		public override bool Color(string txt, ref Color value)
		{
			Text(txt);

			bool hasChanged = false;

			// ImGui builds widget IDs from labels, so pushing the field label keeps the shared
			// "R:" to "A:" labels of two Color fields from clashing.
			ImGui.PushID(txt);

			using (AutoIndent(1))
			{
				if (Float("R:", ref value.r))
				{
					hasChanged = true;
				}

				if (Float("G:", ref value.g))
				{
					hasChanged = true;
				}

				if (Float("B:", ref value.b))
				{
					hasChanged = true;
				}

				if (Float("A:", ref value.a))
				{
					hasChanged = true;
				}
			}

			ImGui.PopID();

			return hasChanged;
		}

		public override bool Vector3(string txt, ref Vector3 value)
		{
			Text(txt);

			bool hasChanged = false;

			ImGui.PushID(txt);

			using (AutoIndent(1))
			{
				if (Float("x:", ref value.x))
				{
					hasChanged = true;
				}

				if (Float("y:", ref value.y))
				{
					hasChanged = true;
				}

				if (Float("z:", ref value.z))
				{
					hasChanged = true;
				}
			}

			ImGui.PopID();

			return hasChanged;
		}

		/// <summary>
		/// No asset is passed from Color or Vector3, so their component edits call SetDirty with
		/// null.
		/// </summary>
		public override bool Float(string txt, ref float value, Object asset = null)
		{
			if (ImGui.InputFloat(txt, ref value))
			{
				SetDirty(asset);
				return true;
			}

			return false;
		}

		public override bool Int(string txt, ref int value, Object asset = null)
		{
			if (ImGui.InputInt(txt, ref value))
			{
				SetDirty(asset);
				return true;
			}

			return false;
		}

		public override bool ObjectField<T>(string txt, ref T obj, Object asset = null)
		{
			return false;
		}

		/// <summary>
		/// Draws the object as a button labelled txt; a click passes it to Select and returns true.
		/// </summary>
		public override bool Object<T>(string txt, T obj)
		{
			if (Button(txt))
			{
				Select(obj);
				return true;
			}

			return false;
		}

		public override void Select(Object obj) { }

		public override void Space(float width) { }

		public override void Text(string txt)
		{
			ImGui.Text(txt);
		}

		/// <summary>
		/// Edits are limited to a 64-byte buffer by ImGui.
		/// </summary>
		public override bool InputText(string txt, ref string inputText)
		{
			return ImGui.InputText(txt, ref inputText, 64);
		}

		/// <summary>
		/// The depth is raised whether or not ImGui reports the node as open.
		/// </summary>
		public override bool TreeNode(string txt)
		{
			++treeStackDepth;
			return ImGui.TreeNode(txt);
		}

		public override void TreePop()
		{
			ImGui.TreePop();
			--treeStackDepth;

			if (treeStackDepth < 0)
			{
				Dbg.LogError("Mismatched TreeNode/TreePop calls.");
			}
		}

		public override void SetDirty(Object asset) { }
	}
}
