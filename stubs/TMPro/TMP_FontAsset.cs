// Stand-in for TextMesh Pro's font assets, kerning tables and shader property ids: they keep what is set; no glyph is rendered.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TextCore.LowLevel;

namespace TMPro
{
	[Serializable]
	public struct TMP_FontWeightPair
	{
		/// <summary>
		/// Only the regular face is kept, while TextMesh Pro's pair also holds an italic typeface.
		/// </summary>
		public TMP_FontAsset regularTypeface;
	}

	public class TMP_FontAsset : ScriptableObject
	{
		public TMP_FontWeightPair[] fontWeightTable = new TMP_FontWeightPair[10];
		public Texture2D[] atlasTextures = new Texture2D[0];
		public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();
		public float normalStyle;
		public float boldStyle = 0.75f;
	}

	[Serializable]
	public class TMP_GlyphPairAdjustmentRecord
	{
		public GlyphPairAdjustmentRecord record;
	}

	[Serializable]
	public class TMP_FontFeatureTable
	{
		public List<TMP_GlyphPairAdjustmentRecord> glyphPairAdjustmentRecords = new List<TMP_GlyphPairAdjustmentRecord>();

		// Ordered by the first glyph, then the second, for lookup.
		public void SortGlyphPairAdjustmentRecords()
		{
			// List.Sort is not stable, so records for the same two glyphs may come out in any
			// order here, while TextMesh Pro keeps them in their old order.
			glyphPairAdjustmentRecords.Sort((a, b) =>
			{
				int first = a.record.firstAdjustmentRecord.glyphIndex.CompareTo(b.record.firstAdjustmentRecord.glyphIndex);
				return first != 0 ? first : a.record.secondAdjustmentRecord.glyphIndex.CompareTo(b.record.secondAdjustmentRecord.glyphIndex);
			});
		}
	}

	public static class ShaderUtilities
	{
		public static readonly int ID_MainTex = Shader.PropertyToID("_MainTex");
		public static readonly int ID_UnderlayColor = Shader.PropertyToID("_UnderlayColor");
		public static readonly int ID_UnderlayOffset = Shader.PropertyToID("_UnderlayOffset");
		public static readonly int ID_UnderlaySoftness = Shader.PropertyToID("_UnderlaySoftness");
		public static readonly int ID_UnderlayDilate = Shader.PropertyToID("_UnderlayDilate");
		public static readonly int ID_TextureWidth = Shader.PropertyToID("_TextureWidth");
		public static readonly int ID_TextureHeight = Shader.PropertyToID("_TextureHeight");
		public static readonly int ID_GradientScale = Shader.PropertyToID("_GradientScale");
		public static readonly int ID_WeightNormal = Shader.PropertyToID("_WeightNormal");
		public static readonly int ID_WeightBold = Shader.PropertyToID("_WeightBold");
		public static readonly string Keyword_Underlay = "UNDERLAY_ON";
	}
}
