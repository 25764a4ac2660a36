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

		static readonly Dictionary<Type, object> s_formatters = new Dictionary<Type, object>
		{
			{ typeof(Vector2), new Vector2Formatter() },
			{ typeof(Vector3), new Vector3Formatter() },
			{ typeof(Vector4), new Vector4Formatter() },
			{ typeof(Vector2Int), new Vector2IntFormatter() },
			{ typeof(Vector3Int), new Vector3IntFormatter() },
			{ typeof(Quaternion), new QuaternionFormatter() },
			{ typeof(Color), new ColorFormatter() },
			{ typeof(Color32), new Color32Formatter() },
			{ typeof(Bounds), new BoundsFormatter() },
			{ typeof(Rect), new RectFormatter() },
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
			if (length != count)
				throw new MessagePackSerializationException("Expected an array of " + count + " but found " + length + ".");
		}
	}

	sealed class Vector2Formatter : IMessagePackFormatter<Vector2>
	{
		public void Serialize(ref MessagePackWriter writer, Vector2 value, MessagePackSerializerOptions options)
		{
			writer.WriteArrayHeader(2);
			writer.Write(value.x);
			writer.Write(value.y);
		}

		public Vector2 Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
		{
			UnityResolver.ReadHeader(ref reader, 2);
			return new Vector2(reader.ReadSingle(), reader.ReadSingle());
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

	sealed class Vector4Formatter : IMessagePackFormatter<Vector4>
	{
		public void Serialize(ref MessagePackWriter writer, Vector4 value, MessagePackSerializerOptions options)
		{
			writer.WriteArrayHeader(4);
			writer.Write(value.x);
			writer.Write(value.y);
			writer.Write(value.z);
			writer.Write(value.w);
		}

		public Vector4 Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
		{
			UnityResolver.ReadHeader(ref reader, 4);
			return new Vector4(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}
	}

	sealed class Vector2IntFormatter : IMessagePackFormatter<Vector2Int>
	{
		public void Serialize(ref MessagePackWriter writer, Vector2Int value, MessagePackSerializerOptions options)
		{
			writer.WriteArrayHeader(2);
			writer.Write(value.x);
			writer.Write(value.y);
		}

		public Vector2Int Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
		{
			UnityResolver.ReadHeader(ref reader, 2);
			return new Vector2Int(reader.ReadInt32(), reader.ReadInt32());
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

	sealed class Color32Formatter : IMessagePackFormatter<Color32>
	{
		public void Serialize(ref MessagePackWriter writer, Color32 value, MessagePackSerializerOptions options)
		{
			writer.WriteArrayHeader(4);
			writer.Write(value.r);
			writer.Write(value.g);
			writer.Write(value.b);
			writer.Write(value.a);
		}

		public Color32 Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
		{
			UnityResolver.ReadHeader(ref reader, 4);
			return new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
		}
	}

	sealed class BoundsFormatter : IMessagePackFormatter<Bounds>
	{
		public void Serialize(ref MessagePackWriter writer, Bounds value, MessagePackSerializerOptions options)
		{
			IMessagePackFormatter<Vector3> vector = options.Resolver.GetFormatterWithVerify<Vector3>();
			writer.WriteArrayHeader(2);
			vector.Serialize(ref writer, value.center, options);
			vector.Serialize(ref writer, value.size, options);
		}

		public Bounds Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
		{
			IMessagePackFormatter<Vector3> vector = options.Resolver.GetFormatterWithVerify<Vector3>();
			UnityResolver.ReadHeader(ref reader, 2);
			Vector3 center = vector.Deserialize(ref reader, options);
			return new Bounds(center, vector.Deserialize(ref reader, options));
		}
	}

	sealed class RectFormatter : IMessagePackFormatter<Rect>
	{
		public void Serialize(ref MessagePackWriter writer, Rect value, MessagePackSerializerOptions options)
		{
			writer.WriteArrayHeader(4);
			writer.Write(value.x);
			writer.Write(value.y);
			writer.Write(value.width);
			writer.Write(value.height);
		}

		public Rect Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
		{
			UnityResolver.ReadHeader(ref reader, 4);
			return new Rect(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}
	}
}
