/*
 * Converts AL_StartSetAlotEvent to and from a three-element MessagePack array of characterHash,
 * producerEntityId and alotId. Each element is read into a local by position, and the event is
 * constructed from those locals after the array is consumed. Null maps to nil and back.
 */
using System.Buffers;
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168
#pragma warning disable CS1591 

namespace MessagePack.Formatters
{
    public sealed class AL_StartSetAlotEventFormatter : IMessagePackFormatter<global::AL_StartSetAlotEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::AL_StartSetAlotEvent value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The element order is fixed by these writes and must match the cases in Deserialize.
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.producerEntityId);
            writer.Write(value.alotId);
        }

        public global::AL_StartSetAlotEvent Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // Missing trailing elements leave these locals at 0. For example, a one-element array
            // gives producerEntityId 0 and alotId 0.
            var __characterHash__ = default(ulong);
            var __producerEntityId__ = default(ulong);
            var __alotId__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __producerEntityId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        // ReadUInt64 accepts any non-negative integer encoding and fails on a
                        // negative one.
                        __alotId__ = reader.ReadUInt64();
                        break;
                    default:
                        // Unknown extra elements are skipped.
                        reader.Skip();
                        break;
                }
            }

            // The event is built after every element has been read, so the order of the
            // constructor arguments, not the read order, decides which field gets which value.
            var ____result = new global::AL_StartSetAlotEvent(__characterHash__, __producerEntityId__, __alotId__);
            // Returns the reader depth to its value before this object.
            reader.Depth--;
            return ____result;
        }
    }
}
