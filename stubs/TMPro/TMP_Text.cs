// Stand-in for TextMesh Pro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro): they keep their text and settings; nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// Flush and Geometry are not defined here, unlike TextMesh Pro.
	/// </summary>
	public enum HorizontalAlignmentOptions
	{
		Left = 0x1,
		Center = 0x2,
		Right = 0x4,
		Justified = 0x8
	}

	/// <summary>
	/// Baseline, Geometry and Capline are not defined here, unlike TextMesh Pro.
	/// </summary>
	public enum VerticalAlignmentOptions
	{
		Top = 0x100,
		Middle = 0x200,
		Bottom = 0x400
	}

	// Each value is a horizontal flag joined with a vertical one.
	public enum TextAlignmentOptions
	{
		TopLeft = HorizontalAlignmentOptions.Left | VerticalAlignmentOptions.Top,
		Top = HorizontalAlignmentOptions.Center | VerticalAlignmentOptions.Top,
		TopRight = HorizontalAlignmentOptions.Right | VerticalAlignmentOptions.Top,
		TopJustified = HorizontalAlignmentOptions.Justified | VerticalAlignmentOptions.Top,
		Left = HorizontalAlignmentOptions.Left | VerticalAlignmentOptions.Middle,
		Center = HorizontalAlignmentOptions.Center | VerticalAlignmentOptions.Middle,
		Right = HorizontalAlignmentOptions.Right | VerticalAlignmentOptions.Middle,
		Justified = HorizontalAlignmentOptions.Justified | VerticalAlignmentOptions.Middle,
		BottomLeft = HorizontalAlignmentOptions.Left | VerticalAlignmentOptions.Bottom,
		Bottom = HorizontalAlignmentOptions.Center | VerticalAlignmentOptions.Bottom,
		BottomRight = HorizontalAlignmentOptions.Right | VerticalAlignmentOptions.Bottom,
		BottomJustified = HorizontalAlignmentOptions.Justified | VerticalAlignmentOptions.Bottom
	}

	public enum TMP_VertexDataUpdateFlags
	{
		None = 0x0,
		All = 0xFF
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		protected string m_text = "";

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public TMP_FontAsset font { get; set; }
		public float fontSize { get; set; } = 36f;
		public bool enableAutoSizing { get; set; }
		public float fontSizeMin { get; set; } = 18f;
		public float fontSizeMax { get; set; } = 72f;
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

		public HorizontalAlignmentOptions horizontalAlignment
		{
			get { return (HorizontalAlignmentOptions)((int)alignment & 0xFF); }
			set { alignment = (TextAlignmentOptions)(((int)alignment & 0xFF00) | (int)value); }
		}

		// Nothing is laid out, so no character, link or mesh comes of the text.
		public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

		public void SetText(string sourceText)
		{
			text = sourceText;
		}

		public void SetText(string sourceText, bool syncTextInputBox)
		{
			text = sourceText;
		}

		/// <summary>
		/// This does nothing here, while TextMesh Pro pushes the changed vertex data, such as
		/// colors32, to the mesh.
		/// </summary>
		public virtual void UpdateVertexData(TMP_VertexDataUpdateFlags flags)
		{
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
	}

	public class TMP_TextInfo
	{
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
		public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo() };
	}

	public struct TMP_CharacterInfo
	{
		public int materialReferenceIndex;
		public int vertexIndex;
		public bool isVisible;
	}

	public struct TMP_MeshInfo
	{
		public Color32[] colors32;
	}

	public struct TMP_LinkInfo
	{
		public int linkTextfirstCharacterIndex;
		public int linkTextLength;
		internal string linkId;

		public string GetLinkID()
		{
			return linkId;
		}
	}

	public static class TMP_TextUtilities
	{
		// Nothing is drawn, so no link lies under a point.
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			return -1;
		}
	}
}
