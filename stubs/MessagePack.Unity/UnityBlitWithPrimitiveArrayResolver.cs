// Stand-in for MessagePack's engine blit resolver: writes arrays of the engine's structs and of primitives as one extension block of their raw bytes.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MessagePack.Formatters;
using UnityEngine;

namespace MessagePack.Unity.Extension
{
	/// <summary>
	/// Only the five array types listed get a formatter here, and others get null. The library's
	/// resolver also covers arrays such as Vector3[].
	/// </summary>
	public sealed class UnityBlitWithPrimitiveArrayResolver : IFormatterResolver
	{
		public static readonly UnityBlitWithPrimitiveArrayResolver Instance = new UnityBlitWithPrimitiveArrayResolver();

		// Each element type has its own extension type code, so a block is never read as another type.
		static readonly Dictionary<Type, object> s_formatters = new Dictionary<Type, object>
		{
			{ typeof(Vector3Int[]), new BlitArrayFormatter<Vector3Int>(39) },
			{ typeof(short[]), new BlitArrayFormatter<short>(40) },
			{ typeof(int[]), new BlitArrayFormatter<int>(41) },
			{ typeof(long[]), new BlitArrayFormatter<long>(42) },
			{ typeof(float[]), new BlitArrayFormatter<float>(43) },
		};

		UnityBlitWithPrimitiveArrayResolver()
		{
		}

		public IMessagePackFormatter<T> GetFormatter<T>()
		{
			return s_formatters.TryGetValue(typeof(T), out object formatter) ? (IMessagePackFormatter<T>)formatter : null;
		}
	}

	sealed class BlitArrayFormatter<T> : IMessagePackFormatter<T[]> where T : unmanaged
	{
		readonly sbyte typeCode;

		public BlitArrayFormatter(sbyte typeCode)
		{
			this.typeCode = typeCode;
		}

		public void Serialize(ref MessagePackWriter writer, T[] value, MessagePackSerializerOptions options)
		{
			if (value == null)
			{
				writer.WriteNil();
				return;
			}
			ReadOnlySpan<byte> bytes = MemoryMarshal.AsBytes(new ReadOnlySpan<T>(value));
			writer.WriteExtensionFormatHeader(new ExtensionHeader(typeCode, bytes.Length));
			writer.WriteRaw(bytes);
		}

		public T[] Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
		{
			if (reader.TryReadNil())
				return null;
			ExtensionHeader header = reader.ReadExtensionFormatHeader();
			if (header.TypeCode != typeCode)
				throw new MessagePackSerializationException("Extension type code " + header.TypeCode + " is not the " + typeof(T).Name + " array code " + typeCode + ".");
			T[] result = new T[header.Length / Unsafe.SizeOf<T>()];
			reader.ReadRaw(header.Length).CopyTo(MemoryMarshal.AsBytes(new Span<T>(result)));
			return result;
		}
	}
}
