// Stand-in for the engine's ImageConversion: PNG files are read and written for real (8-bit, not interlaced), JPEG files written (baseline).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public static class ImageConversion
	{
		static readonly uint[] crcTable = MakeCrcTable();

		static uint[] MakeCrcTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		static uint Crc(byte[] type, byte[] data)
		{
			uint c = 0xFFFFFFFFu;
			foreach (byte b in type)
				c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
			foreach (byte b in data)
				c = crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
			return ~c;
		}

		static void WriteBE(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24));
			s.WriteByte((byte)(v >> 16));
			s.WriteByte((byte)(v >> 8));
			s.WriteByte((byte)v);
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
			WriteBE(s, (uint)data.Length);
			s.Write(t, 0, 4);
			s.Write(data, 0, data.Length);
			WriteBE(s, Crc(t, data));
		}

		// Rows are written top first, as PNG wants; the texture's first row is its bottom.
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			int w = tex.width, h = tex.height;
			Color32[] pixels = tex.GetPixels32();
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + w * 4];
				for (int y = h - 1; y >= 0; y--)
				{
					for (int x = 0; x < w; x++)
					{
						Color32 c = pixels[y * w + x];
						row[1 + x * 4] = c.r;
						row[2 + x * 4] = c.g;
						row[3 + x * 4] = c.b;
						row[4 + x * 4] = c.a;
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new MemoryStream();
			WriteBE(header, (uint)w);
			WriteBE(header, (uint)h);
			header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			WriteChunk(png, "IHDR", header.ToArray());
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static uint ReadBE(byte[] d, int o) => (uint)(d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3]);

		// Reads a PNG into the texture, which takes the image's size; false where the data is not a PNG that can be read.
		public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
		{
			// JPEG data gives false in this stub, as does any format but PNG, unlike Unity, whose
			// LoadImage also reads JPEG files.
			if (data == null || data.Length < 33 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71)
				return false;
			int w = 0, h = 0, colorType = 0, depth = 0, interlace = 0;
			byte[] palette = null;
			var idat = new MemoryStream();
			for (int o = 8; o + 8 <= data.Length;)
			{
				int len = (int)ReadBE(data, o);
				string type = System.Text.Encoding.ASCII.GetString(data, o + 4, 4);
				int start = o + 8;
				if (start + len > data.Length)
					return false;
				if (type == "IHDR")
				{
					w = (int)ReadBE(data, start);
					h = (int)ReadBE(data, start + 4);
					depth = data[start + 8];
					colorType = data[start + 9];
					interlace = data[start + 12];
				}
				else if (type == "PLTE")
				{
					palette = new byte[len];
					Array.Copy(data, start, palette, 0, len);
				}
				else if (type == "IDAT")
					idat.Write(data, start, len);
				else if (type == "IEND")
					break;
				o = start + len + 4;
			}
			int channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
			if (w <= 0 || h <= 0 || depth != 8 || interlace != 0 || channels == 0 || (colorType == 3 && palette == null))
				return false;
			idat.Position = 0;
			var inflated = new MemoryStream();
			try
			{
				using var z = new ZLibStream(idat, CompressionMode.Decompress);
				z.CopyTo(inflated);
			}
			catch (InvalidDataException)
			{
				return false;
			}
			byte[] raw = inflated.ToArray();
			int stride = w * channels;
			if (raw.Length < h * (stride + 1))
				return false;
			var prev = new byte[stride];
			var cur = new byte[stride];
			var pixels = new Color32[w * h];
			for (int y = 0; y < h; y++)
			{
				int filter = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? cur[i - channels] : 0;
					int b = prev[i];
					int c = i >= channels ? prev[i - channels] : 0;
					int add = filter switch
					{
						1 => a,
						2 => b,
						3 => (a + b) / 2,
						4 => Paeth(a, b, c),
						_ => 0,
					};
					cur[i] = (byte)(cur[i] + add);
				}
				for (int x = 0; x < w; x++)
				{
					int i = x * channels;
					Color32 p = colorType switch
					{
						0 => new Color32(cur[i], cur[i], cur[i], 255),
						2 => new Color32(cur[i], cur[i + 1], cur[i + 2], 255),
						3 => new Color32(palette[cur[i] * 3], palette[cur[i] * 3 + 1], palette[cur[i] * 3 + 2], 255),
						4 => new Color32(cur[i], cur[i], cur[i], cur[i + 1]),
						_ => new Color32(cur[i], cur[i + 1], cur[i + 2], cur[i + 3]),
					};
					pixels[(h - 1 - y) * w + x] = p;
				}
				(prev, cur) = (cur, prev);
			}
			tex.Allocate(w, h, TextureFormat.RGBA32, tex.mipmapCount > 1);
			tex.SetPixels32(pixels);
			tex.Apply(false, markNonReadable);
			return true;
		}

		static readonly byte[] zigzag = { 0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28, 35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
		static readonly byte[] lumaQuant = { 16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62, 18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
		static readonly byte[] chromaQuant = { 17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };
		// The standard Huffman tables of the JPEG specification (annex K): counts per code length, then the symbols.
		static readonly byte[] dcLumaBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
		static readonly byte[] dcChromaBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
		static readonly byte[] dcValues = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		static readonly byte[] acLumaBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
		static readonly byte[] acLumaValues = {
			0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07, 0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08,
			0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0, 0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
			0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59,
			0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
			0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6,
			0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
			0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };
		static readonly byte[] acChromaBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
		static readonly byte[] acChromaValues = {
			0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71, 0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91,
			0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0, 0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
			0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58,
			0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
			0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4,
			0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
			0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };

		// Code and length of each symbol, from the counts per length.
		static (int code, int length)[] HuffmanCodes(byte[] bits, byte[] values)
		{
			var table = new (int, int)[256];
			int code = 0, k = 0;
			for (int length = 1; length <= 16; length++)
			{
				for (int i = 0; i < bits[length - 1]; i++)
					table[values[k++]] = (code++, length);
				code <<= 1;
			}
			return table;
		}

		sealed class BitWriter
		{
			public readonly MemoryStream stream = new MemoryStream();
			int buffer, count;

			public void Write(int code, int length)
			{
				for (int i = length - 1; i >= 0; i--)
				{
					buffer = (buffer << 1) | ((code >> i) & 1);
					if (++count == 8)
					{
						stream.WriteByte((byte)buffer);
						if (buffer == 0xFF)
							stream.WriteByte(0);
						buffer = 0;
						count = 0;
					}
				}
			}

			public void Flush()
			{
				while (count != 0)
					Write(1, 1);
			}
		}

		// A baseline JPEG with full-resolution colour (4:4:4) and the standard tables scaled by the quality.
		public static byte[] EncodeToJPG(this Texture2D tex, int quality = 75)
		{
			quality = Math.Clamp(quality, 1, 100);
			int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
			byte[] QuantTable(byte[] basis) => Array.ConvertAll(basis, q => (byte)Math.Clamp((q * scale + 50) / 100, 1, 255));
			byte[] qLuma = QuantTable(lumaQuant), qChroma = QuantTable(chromaQuant);
			int w = tex.width, h = tex.height;
			Color32[] pixels = tex.GetPixels32();
			var output = new MemoryStream();
			void Segment(int marker, byte[] body)
			{
				output.WriteByte(0xFF);
				output.WriteByte((byte)marker);
				output.WriteByte((byte)((body.Length + 2) >> 8));
				output.WriteByte((byte)(body.Length + 2));
				output.Write(body, 0, body.Length);
			}
			output.WriteByte(0xFF);
			output.WriteByte(0xD8);
			Segment(0xE0, new byte[] { 0x4A, 0x46, 0x49, 0x46, 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
			var dqt = new List<byte> { 0 };
			foreach (int z in zigzag) dqt.Add(qLuma[z]);
			dqt.Add(1);
			foreach (int z in zigzag) dqt.Add(qChroma[z]);
			Segment(0xDB, dqt.ToArray());
			Segment(0xC0, new byte[] { 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
			var dht = new List<byte>();
			void Table(int id, byte[] bits, byte[] values) { dht.Add((byte)id); dht.AddRange(bits); dht.AddRange(values); }
			Table(0x00, dcLumaBits, dcValues);
			Table(0x10, acLumaBits, acLumaValues);
			Table(0x01, dcChromaBits, dcValues);
			Table(0x11, acChromaBits, acChromaValues);
			Segment(0xC4, dht.ToArray());
			Segment(0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });
			var dcL = HuffmanCodes(dcLumaBits, dcValues); var acL = HuffmanCodes(acLumaBits, acLumaValues);
			var dcC = HuffmanCodes(dcChromaBits, dcValues); var acC = HuffmanCodes(acChromaBits, acChromaValues);
			var bits = new BitWriter();
			var block = new float[3][];
			for (int c = 0; c < 3; c++) block[c] = new float[64];
			var previousDc = new int[3];
			for (int by = 0; by < h; by += 8)
			{
				for (int bx = 0; bx < w; bx += 8)
				{
					for (int y = 0; y < 8; y++)
					{
						for (int x = 0; x < 8; x++)
						{
							// The file's rows run top first; the texture's first row is its bottom.
							Color32 p = pixels[(h - 1 - Math.Min(by + y, h - 1)) * w + Math.Min(bx + x, w - 1)];
							block[0][y * 8 + x] = 0.299f * p.r + 0.587f * p.g + 0.114f * p.b - 128f;
							block[1][y * 8 + x] = -0.168736f * p.r - 0.331264f * p.g + 0.5f * p.b;
							block[2][y * 8 + x] = 0.5f * p.r - 0.418688f * p.g - 0.081312f * p.b;
						}
					}
					for (int c = 0; c < 3; c++)
						EncodeBlock(bits, block[c], c == 0 ? qLuma : qChroma, ref previousDc[c], c == 0 ? dcL : dcC, c == 0 ? acL : acC);
				}
			}
			bits.Flush();
			bits.stream.WriteTo(output);
			output.WriteByte(0xFF);
			output.WriteByte(0xD9);
			return output.ToArray();
		}

		static void EncodeBlock(BitWriter bits, float[] block, byte[] quant, ref int previousDc, (int code, int length)[] dc, (int code, int length)[] ac)
		{
			var coefficients = new int[64];
			for (int v = 0; v < 8; v++)
			{
				for (int u = 0; u < 8; u++)
				{
					double sum = 0;
					for (int y = 0; y < 8; y++)
						for (int x = 0; x < 8; x++)
							sum += block[y * 8 + x] * Math.Cos((2 * x + 1) * u * Math.PI / 16) * Math.Cos((2 * y + 1) * v * Math.PI / 16);
					double cu = u == 0 ? 1 / Math.Sqrt(2) : 1, cv = v == 0 ? 1 / Math.Sqrt(2) : 1;
					coefficients[v * 8 + u] = (int)Math.Round(0.25 * cu * cv * sum / quant[v * 8 + u]);
				}
			}
			int diff = coefficients[0] - previousDc;
			previousDc = coefficients[0];
			int size = Magnitude(diff);
			bits.Write(dc[size].code, dc[size].length);
			if (size > 0)
				bits.Write(diff < 0 ? diff + (1 << size) - 1 : diff, size);
			int zeros = 0;
			for (int k = 1; k < 64; k++)
			{
				int value = coefficients[zigzag[k]];
				if (value == 0)
				{
					zeros++;
					continue;
				}
				while (zeros > 15)
				{
					bits.Write(ac[0xF0].code, ac[0xF0].length);
					zeros -= 16;
				}
				size = Magnitude(value);
				int symbol = (zeros << 4) | size;
				bits.Write(ac[symbol].code, ac[symbol].length);
				bits.Write(value < 0 ? value + (1 << size) - 1 : value, size);
				zeros = 0;
			}
			if (zeros > 0)
				bits.Write(ac[0].code, ac[0].length);
		}

		static int Magnitude(int v)
		{
			v = Math.Abs(v);
			int n = 0;
			while (v > 0)
			{
				n++;
				v >>= 1;
			}
			return n;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
	}
}
