// Stand-in for the engine's textures: nothing is uploaded to a GPU, the pixels are kept as data.
using System;
using System.Runtime.InteropServices;
using Unity.Collections;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Texture : Object
	{
		/// <summary>
		/// These counters are fixed at zero, whereas Unity reports the actual texture memory and
		/// counts.
		/// </summary>
		public static ulong currentTextureMemory => 0;
		public static ulong desiredTextureMemory => 0;
		public static ulong nonStreamingTextureCount => 0;
		public static ulong nonStreamingTextureMemory => 0;
		public static ulong streamingMipmapUploadCount => 0;
		public static ulong streamingRendererCount => 0;
		public static ulong streamingTextureCount => 0;
		public static ulong targetTextureMemory => 0;
		public static ulong totalTextureMemory => 0;
		public static bool streamingTextureDiscardUnusedMips { get; set; }

		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public virtual GraphicsFormat graphicsFormat { get; protected set; }
		public int mipmapCount { get; protected set; } = 1;
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;

		// The pixels of the textures that hold some on the CPU.
		internal virtual PixelStore Pixels => null;

		internal static int MipCount(int w, int h, int d) => 1 + (int)Math.Floor(Math.Log(Math.Max(Math.Max(w, h), Math.Max(d, 1)), 2));
	}

	// The pixels of a texture as bytes, in its format; held by the 2D, 3D and array textures.
	internal sealed class PixelStore
	{
		public NativeArray<byte> data;
		public TextureFormat format;
		public int width, height, depth = 1;
		public bool readable = true;

		public void Allocate(int w, int h, int d, TextureFormat fmt)
		{
			if (data.IsCreated)
				data.Dispose();
			width = w;
			height = h;
			depth = d;
			format = fmt;
			data = NativeViews.Allocate(ByteCount(w, h, d, fmt));
		}

		public static int ByteCount(int w, int h, int d, TextureFormat fmt)
		{
			switch (fmt)
			{
				case TextureFormat.DXT1:
				case TextureFormat.BC4:
					return ((w + 3) / 4) * ((h + 3) / 4) * 8 * d;
				case TextureFormat.DXT5:
				case TextureFormat.BC5:
				case TextureFormat.BC7:
					return ((w + 3) / 4) * ((h + 3) / 4) * 16 * d;
				default:
					return w * h * d * BytesPerPixel(fmt);
			}
		}

		static int BytesPerPixel(TextureFormat fmt)
		{
			switch (fmt)
			{
				case TextureFormat.Alpha8:
				case TextureFormat.R8: return 1;
				case TextureFormat.RGB24: return 3;
				case TextureFormat.RFloat: return 4;
				case TextureFormat.RGBAFloat: return 16;
				default: return 4;
			}
		}

		public static TextureFormat FormatOf(GraphicsFormat fmt) => fmt == GraphicsFormat.RGBA_DXT1_SRGB ? TextureFormat.DXT1 : TextureFormat.RGBA32;

		public Color ReadPixel(int index)
		{
			int o = index * BytesPerPixel(format);
			switch (format)
			{
				case TextureFormat.Alpha8: return new Color(1f, 1f, 1f, data[o] / 255f);
				case TextureFormat.R8: return new Color(data[o] / 255f, 0f, 0f, 1f);
				case TextureFormat.RGB24: return new Color(data[o] / 255f, data[o + 1] / 255f, data[o + 2] / 255f, 1f);
				case TextureFormat.RGBA32: return new Color(data[o] / 255f, data[o + 1] / 255f, data[o + 2] / 255f, data[o + 3] / 255f);
				case TextureFormat.ARGB32: return new Color(data[o + 1] / 255f, data[o + 2] / 255f, data[o + 3] / 255f, data[o] / 255f);
				case TextureFormat.RFloat: return new Color(ReadFloat(o), 0f, 0f, 1f);
				case TextureFormat.RGBAFloat: return new Color(ReadFloat(o), ReadFloat(o + 4), ReadFloat(o + 8), ReadFloat(o + 12));
				// Compressed formats such as DXT1 or BC7 read as clear black here, whereas Unity's
				// GetPixels decompresses them; WritePixel also silently drops writes to them,
				// where Unity's SetPixels fails.
				default: return default;
			}
		}

		public void WritePixel(int index, Color c)
		{
			int o = index * BytesPerPixel(format);
			switch (format)
			{
				case TextureFormat.Alpha8: data[o] = ToByte(c.a); break;
				case TextureFormat.R8: data[o] = ToByte(c.r); break;
				case TextureFormat.RGB24: data[o] = ToByte(c.r); data[o + 1] = ToByte(c.g); data[o + 2] = ToByte(c.b); break;
				case TextureFormat.RGBA32: data[o] = ToByte(c.r); data[o + 1] = ToByte(c.g); data[o + 2] = ToByte(c.b); data[o + 3] = ToByte(c.a); break;
				case TextureFormat.ARGB32: data[o] = ToByte(c.a); data[o + 1] = ToByte(c.r); data[o + 2] = ToByte(c.g); data[o + 3] = ToByte(c.b); break;
				case TextureFormat.RFloat: WriteFloat(o, c.r); break;
				case TextureFormat.RGBAFloat: WriteFloat(o, c.r); WriteFloat(o + 4, c.g); WriteFloat(o + 8, c.b); WriteFloat(o + 12, c.a); break;
			}
		}

		static byte ToByte(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);

		float ReadFloat(int o) => BitConverter.ToSingle(NativeViews.Bytes(data).Slice(o, 4));

		void WriteFloat(int o, float v) => BitConverter.TryWriteBytes(NativeViews.Bytes(data).Slice(o, 4), v);

		public NativeArray<T> View<T>(string textureName) where T : struct
		{
			if (!readable)
				throw new InvalidOperationException("Texture '" + textureName + "' is not readable.");
			return NativeViews.View<T>(data);
		}

		public void SetBytes(ReadOnlySpan<byte> bytes)
		{
			Span<byte> dst = NativeViews.Bytes(data);
			bytes.Slice(0, Math.Min(bytes.Length, dst.Length)).CopyTo(dst);
		}

		// Once no longer readable, the pixels can't be read or written from the CPU, as the engine's.
		public void Apply(bool makeNoLongerReadable)
		{
			if (makeNoLongerReadable)
				readable = false;
		}
	}

	public class Texture2D : Texture
	{
		internal readonly PixelStore pixels = new PixelStore();

		internal override PixelStore Pixels => pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear = false)
		{
			Allocate(width, height, textureFormat, mipChain);
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear)
		{
			Allocate(width, height, textureFormat, mipCount != 1);
		}

		internal void Allocate(int w, int h, TextureFormat fmt, bool mipChain)
		{
			pixels.Allocate(w, h, 1, fmt);
			width = w;
			height = h;
			mipmapCount = mipChain ? MipCount(w, h, 1) : 1;
		}

		public TextureFormat format => pixels.format;

		public void SetPixels(Color[] colors)
		{
			for (int i = 0; i < colors.Length && i < width * height; i++)
				pixels.WritePixel(i, colors[i]);
		}

		// A block of pixels, row by row from its lower left corner.
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int by = 0; by < blockHeight; by++)
				for (int bx = 0; bx < blockWidth; bx++)
					pixels.WritePixel((y + by) * width + x + bx, colors[by * blockWidth + bx]);
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < colors.Length && i < width * height; i++)
				pixels.WritePixel(i, colors[i]);
		}

		public Color[] GetPixels()
		{
			var result = new Color[width * height];
			for (int i = 0; i < result.Length; i++)
				result[i] = pixels.ReadPixel(i);
			return result;
		}

		public Color32[] GetPixels32() => Array.ConvertAll(GetPixels(), c => (Color32)c);

		/// <summary>
		/// mipLevel is ignored: the buffer of the full-size level is returned for any level, while
		/// Unity returns only the requested mip.
		/// </summary>
		public NativeArray<T> GetPixelData<T>(int mipLevel) where T : struct => pixels.View<T>(name);

		public void SetPixelData<T>(T[] data, int mipLevel, int sourceDataStartIndex = 0) where T : struct => pixels.SetBytes(MemoryMarshal.AsBytes(new ReadOnlySpan<T>(data, sourceDataStartIndex, data.Length - sourceDataStartIndex)));


		/// <summary>
		/// Copies only as many bytes as fit; when too few are given, the rest is left as it was.
		/// Unity throws when the data is shorter than the texture needs.
		/// </summary>
		public void LoadRawTextureData(byte[] bytes) => pixels.SetBytes(bytes);


		/// <summary>
		/// updateMipmaps is ignored, since only the full-size level is kept; Unity regenerates the
		/// smaller levels from it.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) => pixels.Apply(makeNoLongerReadable);


		// Mip streaming: the level asked for is kept; every level is always there.
		public bool streamingMipmaps => false;
		public int requestedMipmapLevel { get; set; }

		// The pixels stay as they are: there is no GPU format to compress them into.
		public void Compress(bool highQuality) { }

		// Reads from the active render target: there is no GPU, so the pixels read are clear.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					if (destX + x < width && destY + y < height)
						pixels.WritePixel((destY + y) * width + destX + x, Color.clear);
		}
	}

	public sealed class Texture3D : Texture
	{
		readonly PixelStore pixels = new PixelStore();

		internal override PixelStore Pixels => pixels;

		public Texture3D(int width, int height, int depth, TextureFormat format, bool mipChain)
		{
			pixels.Allocate(width, height, depth, format);
			this.width = width;
			this.height = height;
			mipmapCount = mipChain ? MipCount(width, height, depth) : 1;
		}


		public NativeArray<T> GetPixelData<T>(int mipLevel) where T : struct => pixels.View<T>(name);

		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) => pixels.Apply(makeNoLongerReadable);
	}

	public sealed class Texture2DArray : Texture
	{
		readonly PixelStore pixels = new PixelStore();

		internal override PixelStore Pixels => pixels;

		public Texture2DArray(int width, int height, int depth, GraphicsFormat format, TextureCreationFlags flags)
		{
			// Any format but DXT1 sRGB is stored as RGBA32, so the byte size can differ from
			// Unity's for the same format.
			pixels.Allocate(width, height, depth, PixelStore.FormatOf(format));
			this.width = width;
			this.height = height;
			graphicsFormat = format;
			mipmapCount = (flags & TextureCreationFlags.MipChain) != 0 ? MipCount(width, height, 1) : 1;
		}

		public Texture2DArray(int width, int height, int depth, GraphicsFormat format, TextureCreationFlags flags, int mipCount) : this(width, height, depth, format, flags)
		{
			mipmapCount = mipCount;
		}


		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) => pixels.Apply(makeNoLongerReadable);
	}

	public sealed class Cubemap : Texture
	{
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public RenderTexture(int width, int height, int depth, GraphicsFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			graphicsFormat = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		// There is no GPU: the texture is there as soon as it is made.
		public bool Create() => true;
	}
}
