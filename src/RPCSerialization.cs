/*
 * Defines the byte format of RPC parameters as matching reader and writer pairs. The factories
 * choose an implementation from the static type. Integers, bool, float and string use BinaryReader
 * and BinaryWriter. RPCSpan is written as an Int32 count followed by raw element bytes. Other
 * non-enum value types are copied as raw memory. Arrays, enums and other reference types log an
 * error and get null. Each RPCSerializer_Params class writes the ushort id and then its parameters
 * in order, the same layout RPCDispatchSystem reads. RPCSpan is a window over part of an array.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Unity.Collections.LowLevel.Unsafe;

abstract class ParameterParser<T>
{
	public abstract T parse(BinaryReader reader);

	/// <summary>
	/// Casting through object is needed because the compiler cannot prove a concrete parser is a
	/// ParameterParser&lt;T&gt; for an open T.
	/// </summary>
	public static ParameterParser<T> createParser()
	{
		Type type = typeof(T);
		if(type == typeof(Int32))
			return (ParameterParser<T>)(object)new IntParser();
		else if(type == typeof(UInt32))
			return (ParameterParser<T>)(object)new UIntParser();
		else if(type == typeof(Int64))
			return (ParameterParser<T>)(object)new LongParser();
		else if(type == typeof(UInt64))
			return (ParameterParser<T>)(object)new ULongParser();
		else if(type == typeof(Int16))
			return (ParameterParser<T>)(object)new ShortParser();
		else if(type == typeof(UInt16))
			return (ParameterParser<T>)(object)new UShortParser();
		else if(type == typeof(byte))
			return (ParameterParser<T>)(object)new ByteParser();
		else if(type == typeof(bool))
			return (ParameterParser<T>)(object)new BoolParser();
		else if(type == typeof(float))
			return (ParameterParser<T>)(object)new FloatParser();
		else if(type == typeof(string))
			return (ParameterParser<T>)(object)new StringParser();
		else if(type.IsArray)
		{
			// The array check runs before the value-type check. An array is a reference type, so
			// without this branch it would fall through to the generic "Unhandled" error instead
			// of this hint.
			UnityEngine.Debug.LogError("RPCS do not support array parameters. Try using an RPCSpan<> instead.");
			return null;
		}
		else if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(RPCSpan<>))
			return (ParameterParser<T>)Activator.CreateInstance(typeof(RPCSpanParser<>).MakeGenericType(type.GetGenericArguments()[0]));
		else if(type.IsValueType && !type.IsEnum)
			return new StructParser<T>();

		// Reached for enums and for reference types other than string, such as class parameters.
		UnityEngine.Debug.LogError(String.Format("Unhandled rpc parameter type: {0}", type));
		return null;
	}
}

/// <summary>
/// The integer, bool and float parsers each read a fixed number of little-endian bytes.
/// </summary>
class IntParser : ParameterParser<Int32>
{
	public override Int32 parse(BinaryReader reader) { return reader.ReadInt32(); }
}
class UIntParser : ParameterParser<UInt32>
{
	public override UInt32 parse(BinaryReader reader) { return reader.ReadUInt32(); }
}
class LongParser : ParameterParser<Int64>
{
	public override Int64 parse(BinaryReader reader) { return reader.ReadInt64(); }
}
class ULongParser : ParameterParser<UInt64>
{
	public override UInt64 parse(BinaryReader reader) { return reader.ReadUInt64(); }
}
class ShortParser : ParameterParser<Int16>
{
	public override Int16 parse(BinaryReader reader) { return reader.ReadInt16(); }
}
class UShortParser : ParameterParser<UInt16>
{
	public override UInt16 parse(BinaryReader reader) { return reader.ReadUInt16(); }
}
class ByteParser : ParameterParser<byte>
{
	public override byte parse(BinaryReader reader) { return reader.ReadByte(); }
}
class BoolParser : ParameterParser<bool>
{
	public override bool parse(BinaryReader reader) { return reader.ReadBoolean(); }
}
class FloatParser : ParameterParser<float>
{
	public override float parse(BinaryReader reader) { return reader.ReadSingle(); }
}
class StringParser : ParameterParser<string>
{
	/// <summary>
	/// BinaryReader reads a string as a 7-bit encoded length prefix followed by encoded bytes,
	/// which matches BinaryWriter.Write(string).
	/// </summary>
	public override string parse(BinaryReader reader) { return reader.ReadString(); }
}
/// <summary>
/// Reinterprets sizeof(T) raw bytes as a T, so sender and receiver must share the struct's memory
/// layout. The byte buffer belongs to this parser and is reused on every call.
/// </summary>
class StructParser<T> : ParameterParser<T>
{
	byte[] buffer;
	public StructParser()
	{
		buffer = new byte[UnsafeUtility.SizeOf(typeof(T))];
	}
	public override T parse(BinaryReader reader)
	{
		reader.BaseStream.Read(buffer, 0, buffer.Length);
		unsafe
		{
			fixed(void* bufferPtr = buffer)
				return UnsafeUtility.ReadArrayElement<T>(bufferPtr, 0);
		}
	}
}

/// <summary>
/// Reads the format written by RPCSpanSerializer: an Int32 element count, then count times
/// sizeof(T) raw bytes.
/// </summary>
class RPCSpanParser<T> : ParameterParser<RPCSpan<T>>
{
	byte[] byteBuffer;
	T[] buffer;
	public override RPCSpan<T> parse(BinaryReader reader)
	{
		Int32 length = reader.ReadInt32();
		int elementSize = UnsafeUtility.SizeOf(typeof(T));
		// Multiplying as long avoids int overflow. For example, 100,000,000 elements of 32 bytes
		// is 3.2e9 bytes, which is compared exactly against the bytes remaining.
		long byteLength = (long)elementSize * length;
		// A negative count or one larger than the remaining data is rejected before any
		// allocation. The exception leaves dispatchRPCS, whose finally clears the stream.
		if(length < 0 || byteLength > reader.BaseStream.Length - reader.BaseStream.Position)
			throw new InvalidDataException(String.Format("Invalid rpc span length: {0}", length));

		// Ensure buffers are large enough
		if(buffer == null || buffer.Length < length)
		{
			// Buffers only grow and are reused, so the returned span points into this parser's
			// array and the next parse overwrites it. A callback that keeps the data must copy it.
			buffer = new T[length];
			byteBuffer = new byte[(int)byteLength];
		}

		reader.BaseStream.Read(byteBuffer, 0, (int)byteLength);
		unsafe
		{
			fixed(void* bufferPtr = byteBuffer)
				for(int i = 0; i < length; ++i)
				{
					var t = UnsafeUtility.ReadArrayElement<T>(bufferPtr, i);
					buffer[i] = t;
				}
		}

		// The span covers only the first length elements of a buffer that may be longer.
		return new RPCSpan<T>(buffer, 0, length);
	}
}

/// <summary>
/// Mirrors createParser case for case, so a type supported on one side is supported on the other.
/// </summary>
abstract class ParameterSerializer<T>
{
	public abstract void serialize(BinaryWriter writer, T param);

	public static ParameterSerializer<T> createSerializer()
	{
		Type type = typeof(T);
		if(type == typeof(Int32))
			return (ParameterSerializer<T>)(object)new IntSerializer();
		else if(type == typeof(UInt32))
			return (ParameterSerializer<T>)(object)new UIntSerializer();
		else if(type == typeof(Int64))
			return (ParameterSerializer<T>)(object)new LongSerializer();
		else if(type == typeof(UInt64))
			return (ParameterSerializer<T>)(object)new ULongSerializer();
		else if(type == typeof(Int16))
			return (ParameterSerializer<T>)(object)new ShortSerializer();
		else if(type == typeof(UInt16))
			return (ParameterSerializer<T>)(object)new UShortSerializer();
		else if(type == typeof(byte))
			return (ParameterSerializer<T>)(object)new ByteSerializer();
		else if(type == typeof(bool))
			return (ParameterSerializer<T>)(object)new BoolSerializer();
		else if(type == typeof(float))
			return (ParameterSerializer<T>)(object)new FloatSerializer();
		else if(type == typeof(string))
			return (ParameterSerializer<T>)(object)new StringSerializer();
		else if(type.IsArray)
		{
			UnityEngine.Debug.LogError("RPCS do not support array parameters. Try using an RPCSpan<> instead.");
			return null;
		}
		else if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(RPCSpan<>))
			return (ParameterSerializer<T>)Activator.CreateInstance(typeof(RPCSpanSerializer<>).MakeGenericType(type.GetGenericArguments()[0]));
		else if(type.IsValueType && !type.IsEnum)
			return new StructSerializer<T>();

		UnityEngine.Debug.LogError("Unhandled rpc parameter type: " + type.Name);
		return null;
	}
}

/// <summary>
/// Each BinaryWriter.Write overload writes the same width and encoding that the matching parser
/// reads back.
/// </summary>
class IntSerializer : ParameterSerializer<Int32>
{
	public override void serialize(BinaryWriter writer, Int32 param) { writer.Write(param); }
}
class UIntSerializer : ParameterSerializer<UInt32>
{
	public override void serialize(BinaryWriter writer, UInt32 param) { writer.Write(param); }
}
class LongSerializer : ParameterSerializer<Int64>
{
	public override void serialize(BinaryWriter writer, Int64 param) { writer.Write(param); }
}
class ULongSerializer : ParameterSerializer<UInt64>
{
	public override void serialize(BinaryWriter writer, UInt64 param) { writer.Write(param); }
}
class ShortSerializer : ParameterSerializer<Int16>
{
	public override void serialize(BinaryWriter writer, Int16 param) { writer.Write(param); }
}
class UShortSerializer : ParameterSerializer<UInt16>
{
	public override void serialize(BinaryWriter writer, UInt16 param) { writer.Write(param); }
}
class ByteSerializer : ParameterSerializer<byte>
{
	public override void serialize(BinaryWriter writer, byte param) { writer.Write(param); }
}
class BoolSerializer : ParameterSerializer<bool>
{
	public override void serialize(BinaryWriter writer, bool param) { writer.Write(param); }
}
class FloatSerializer : ParameterSerializer<float>
{
	public override void serialize(BinaryWriter writer, float param) { writer.Write(param); }
}
class StringSerializer : ParameterSerializer<string>
{
	public override void serialize(BinaryWriter writer, string param) { writer.Write(param); }
}
/// <summary>
/// Copies the struct's raw memory into a reused buffer of sizeof(T) bytes and writes it whole.
/// </summary>
class StructSerializer<T> : ParameterSerializer<T>
{
	byte[] buffer;
	public StructSerializer()
	{
		buffer = new byte[UnsafeUtility.SizeOf(typeof(T))];
	}
	public override void serialize(BinaryWriter writer, T param)
	{
		unsafe{fixed(void* bufferPtr = buffer)UnsafeUtility.WriteArrayElement(bufferPtr, 0, param);}
		writer.Write(buffer, 0, buffer.Length);
	}
}

/// <summary>
/// Writes the count, then each element's raw bytes one at a time through a one-element buffer. For
/// example, a span of three floats takes 4 + 3 × 4 = 16 bytes.
/// </summary>
class RPCSpanSerializer<T> : ParameterSerializer<RPCSpan<T>>
{
	byte[] buffer;
	public RPCSpanSerializer()
	{
		buffer = new byte[UnsafeUtility.SizeOf(typeof(T))];
	}

	public override void serialize(BinaryWriter writer, RPCSpan<T> param)
	{
		writer.Write((Int32)param.Length);
		unsafe{fixed(void* bufferPtr = buffer)for(int i = 0; i < param.Length; ++i)
		{
			UnsafeUtility.WriteArrayElement(bufferPtr, 0, param[i]);
			writer.Write(buffer, 0, buffer.Length);
		}}
	}
}

/// <summary>
/// The id is written as two bytes, which dispatchRPCS reads back with ReadUInt16.
/// </summary>
class RPCSerializer
{
	public RPCSerializer(ushort id)
	{
		this.id = id;
	}

	protected void serializeId(BinaryWriter writer)
	{
		writer.Write(id);
	}

	public ushort id { get; private set; }
}

/// <summary>
/// A call with no parameters takes just the two id bytes.
/// </summary>
class RPCSerializer_Params0 : RPCSerializer
{
	[UnityEngine.Scripting.Preserve]
	public RPCSerializer_Params0(ushort id, MethodInfo method) : base(id)
	{}

	public void serialize(BinaryWriter writer)
	{
		serializeId(writer);
	}
}
/// <summary>
/// Writes the id first, then each parameter with its own serializer, in declaration order.
/// </summary>
class RPCSerializer_Params1<T0> : RPCSerializer
{
	ParameterSerializer<T0> p0Serializer;

	[UnityEngine.Scripting.Preserve]
	public RPCSerializer_Params1(ushort id, MethodInfo method) : base(id)
	{
		p0Serializer = ParameterSerializer<T0>.createSerializer();
	}

	public void serialize(BinaryWriter writer, T0 p0)
	{
		serializeId(writer);
		p0Serializer.serialize(writer, p0);
	}
}
class RPCSerializer_Params2<T0, T1> : RPCSerializer
{
	ParameterSerializer<T0> p0Serializer;
	ParameterSerializer<T1> p1Serializer;

	[UnityEngine.Scripting.Preserve]
	public RPCSerializer_Params2(ushort id, MethodInfo method) : base(id)
	{
		p0Serializer = ParameterSerializer<T0>.createSerializer();
		p1Serializer = ParameterSerializer<T1>.createSerializer();
	}

	public void serialize(BinaryWriter writer, T0 p0, T1 p1)
	{
		serializeId(writer);
		p0Serializer.serialize(writer, p0);
		p1Serializer.serialize(writer, p1);
	}
}
class RPCSerializer_Params3<T0, T1, T2> : RPCSerializer
{
	ParameterSerializer<T0> p0Serializer;
	ParameterSerializer<T1> p1Serializer;
	ParameterSerializer<T2> p2Serializer;

	[UnityEngine.Scripting.Preserve]
	public RPCSerializer_Params3(ushort id, MethodInfo method) : base(id)
	{
		p0Serializer = ParameterSerializer<T0>.createSerializer();
		p1Serializer = ParameterSerializer<T1>.createSerializer();
		p2Serializer = ParameterSerializer<T2>.createSerializer();
	}

	public void serialize(BinaryWriter writer, T0 p0, T1 p1, T2 p2)
	{
		serializeId(writer);
		p0Serializer.serialize(writer, p0);
		p1Serializer.serialize(writer, p1);
		p2Serializer.serialize(writer, p2);
	}
}
/// <summary>
/// Creates one serializer per parameter for four-parameter RPCs.
/// </summary>
class RPCSerializer_Params4<T0, T1, T2, T3> : RPCSerializer
{
	ParameterSerializer<T0> p0Serializer;
	ParameterSerializer<T1> p1Serializer;
	ParameterSerializer<T2> p2Serializer;
	ParameterSerializer<T3> p3Serializer;

	[UnityEngine.Scripting.Preserve]
	public RPCSerializer_Params4(ushort id, MethodInfo method) : base(id)
	{
		p0Serializer = ParameterSerializer<T0>.createSerializer();
		p1Serializer = ParameterSerializer<T1>.createSerializer();
		p2Serializer = ParameterSerializer<T2>.createSerializer();
		p3Serializer = ParameterSerializer<T3>.createSerializer();
	}
}

/// <summary>
/// A view of length elements starting at startIdx in an array. For example, startIdx 2 makes
/// this[0] read array[2].
/// </summary>
public struct RPCSpan<T>
	{
		public RPCSpan(T[] array, int startIdx, int length)
		{
			this.startIdx = startIdx;
			this.buffer = array;
			this.Length = length;
		}

		/// <summary>
		/// The Span constructor checks that startIdx and Length fit inside the array.
		/// </summary>
		public Span<T> ToSpan()
		{
			return new Span<T>(buffer, startIdx, Length);
		}

		public T this[int idx]
		{
			get {{ return buffer[idx + startIdx]; }}
		}

		public int Length { get; private set; }

		T[] buffer;
		int startIdx;
	}
