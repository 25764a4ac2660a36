// Stand-in for MessagePack's engine resolver: writes and reads the engine's structs as arrays of their components.
using System;
using System.Collections.Generic;
using MessagePack.Formatters;
using UnityEngine;

namespace MessagePack.Unity
{
	public sealed class UnityResolver : IFormatterResolver
	{
		public static readonly UnityResolver Instance = new UnityResolver();

		/// <summary>
		/// Only these four engine structs resolve in this stub and any other type gives null,
		/// whereas MessagePack's Unity resolver also has formatters for types such as Vector2,
		/// Vector4, Rect and Bounds.
		/// </summary>
		static readonly Dictionary<Type, object> s_formatters = new Dictionary<Type, object>
		{
			{ typeof(Vector3), new Vector3Formatter() },
			{ typeof(Vector3Int), new Vector3IntFormatter() },
			{ typeof(Quaternion), new QuaternionFormatter() },
			{ typeof(Color), new ColorFormatter() },
		};

		UnityResolver()
		{
		}

		public IMessagePackFormatter<T> GetFormatter<T>()
		{
			return s_formatters.TryGetValue(typeof(T), out object formatter) ? (IMessagePackFormatter<T>)formatter : null;
		}

		internal static void ReadHeader(ref MessagePackReader reader, int count)
		{
			int length = reader.ReadArrayHeader();
			// This stub throws on any length other than the expected count, whereas MessagePack's
			// Unity formatters accept an array of any length, leave missing components at zero and
			// skip extra ones.
			if (length != count)
				throw new MessagePackSerializationException("Expected an array of " + count + " but found " + length + ".");
		}
	}

	sealed class Vector3Formatter : IMessagePackFormatter<Vector3>
	{
		public void Serialize(ref MessagePackWriter writer, Vector3 value, MessagePackSerializerOptions options)
		{
			writer.WriteArrayHeader(3);
			writer.Write(value.x);
			writer.Write(value.y);
			writer.Write(value.z);
		}

		public Vector3 Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
		{
			UnityResolver.ReadHeader(ref reader, 3);
			return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}
	}

	sealed class Vector3IntFormatter : IMessagePackFormatter<Vector3Int>
	{
		public void Serialize(ref MessagePackWriter writer, Vector3Int value, MessagePackSerializerOptions options)
		{
			writer.WriteArrayHeader(3);
			writer.Write(value.x);
			writer.Write(value.y);
			writer.Write(value.z);
		}

		public Vector3Int Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
		{
			UnityResolver.ReadHeader(ref reader, 3);
			return new Vector3Int(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
		}
	}

	sealed class QuaternionFormatter : IMessagePackFormatter<Quaternion>
	{
		public void Serialize(ref MessagePackWriter writer, Quaternion value, MessagePackSerializerOptions options)
		{
			writer.WriteArrayHeader(4);
			writer.Write(value.x);
			writer.Write(value.y);
			writer.Write(value.z);
			writer.Write(value.w);
		}

		public Quaternion Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
		{
			UnityResolver.ReadHeader(ref reader, 4);
			return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}
	}

	sealed class ColorFormatter : IMessagePackFormatter<Color>
	{
		public void Serialize(ref MessagePackWriter writer, Color value, MessagePackSerializerOptions options)
		{
			writer.WriteArrayHeader(4);
			writer.Write(value.r);
			writer.Write(value.g);
			writer.Write(value.b);
			writer.Write(value.a);
		}

		public Color Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
		{
			UnityResolver.ReadHeader(ref reader, 4);
			return new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}
	}
}
