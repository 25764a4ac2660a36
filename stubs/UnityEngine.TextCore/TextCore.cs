// Stand-in for the engine's UnityEngine.TextCore glyph types and font engine: plain data; no font is read or rendered.
using System;

namespace UnityEngine.TextCore
{
	[Serializable]
	public class Glyph
	{
	}

	[Serializable]
	public struct GlyphRect
	{
	}
}

namespace UnityEngine.TextCore.LowLevel
{
	public enum GlyphRenderMode
	{
		SDFAA = 4165
	}

	public enum GlyphPackingMode
	{
		BestShortSideFit,
		ContactPointRule
	}

	[Flags]
	public enum GlyphLoadFlags
	{
		LOAD_DEFAULT = 0,
		LOAD_NO_HINTING = 2,
		LOAD_RENDER = 4
	}

	public enum FontEngineError
	{
		Success = 0
	}

	[Serializable]
	public struct GlyphAdjustmentRecord
	{
		public uint glyphIndex;
	}

	[Serializable]
	public struct GlyphPairAdjustmentRecord
	{
		public GlyphAdjustmentRecord firstAdjustmentRecord;
		public GlyphAdjustmentRecord secondAdjustmentRecord;
	}

	// The font engine: no font file is read here, so it holds no method to call.
	public sealed class FontEngine
	{
	}
}
