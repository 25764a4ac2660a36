/*
 * Converts a CritterPlaceEvent to and from a four-element MessagePack array and back: three
 * unsigned 64-bit ids at positions 0 to 2, and the position at 3, which is encoded by whatever
 * formatter the options' resolver supplies for v3i. The reader matches elements by array index,
 * not by name, so Serialize and Deserialize must keep the same order.
 */
using System;
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters
{
    public sealed class CritterPlaceEventFormatter : IMessagePackFormatter<global::CritterPlaceEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::CritterPlaceEvent value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            IFormatterResolver formatterResolver = options.Resolver;
            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            writer.Write(value.critterTemplateId);
            writer.Write(value.itemTemplateId);
            // GetFormatterWithVerify throws if the resolver has no formatter for v3i, so an
            // unregistered type fails here rather than writing a short array.
            formatterResolver.GetFormatterWithVerify<global::v3i>().Serialize(ref writer, value.pos, options);
        }

        public global::CritterPlaceEvent Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises the reader's nesting depth and throws once it exceeds the limit in
            // the security options; the Depth-- before returning undoes it.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Values are held in locals because the object is built through its constructor only
            // after the whole array is read. Any position the array lacks keeps zero or
            // default(v3i); for example, a two-element array gives itemTemplateId 0.
            var __characterHash__ = default(System.UInt64);
            var __critterTemplateId__ = default(System.UInt64);
            var __itemTemplateId__ = default(System.UInt64);
            var __pos__ = default(global::v3i);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __critterTemplateId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        __itemTemplateId__ = reader.ReadUInt64();
                        break;
                    case 3:
                        __pos__ = formatterResolver.GetFormatterWithVerify<global::v3i>().Deserialize(ref reader, options);
                        break;
                    default:
                        // Elements past index 3 are read over and discarded, so the reader stays
                        // positioned after this array.
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::CritterPlaceEvent(__characterHash__, __critterTemplateId__, __itemTemplateId__, __pos__);
            reader.Depth--;
            return ____result;
        }
    }
}


#pragma warning restore 168, 219, 414
