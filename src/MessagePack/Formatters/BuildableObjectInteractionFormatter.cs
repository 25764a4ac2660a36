/*
 * Converts BuildableObjectInteraction to and from a three-element MessagePack array:
 * characterHash, entityId and a signed 32-bit idx. The values are read by position into locals and
 * passed to the three-argument constructor after the whole array has been consumed. A null object
 * maps to nil and back.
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
    public sealed class BuildableObjectInteractionFormatter : IMessagePackFormatter<global::BuildableObjectInteraction>
    {

        public void Serialize(ref MessagePackWriter writer, global::BuildableObjectInteraction value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The three writes define the layout that Deserialize expects.
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            writer.Write(value.idx);
        }

        public global::BuildableObjectInteraction Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __entityId__ = default(ulong);
            // idx defaults to 0 when the array has fewer than three elements. Because idx is
            // signed, negative values round-trip unchanged.
            var __idx__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __entityId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        // ReadInt32 fails if the stored integer is outside int range.
                        __idx__ = reader.ReadInt32();
                        break;
                    default:
                        // Extra elements are skipped to keep the stream aligned.
                        reader.Skip();
                        break;
                }
            }

            // The constructor receives all three locals, whether they were read or left at their
            // defaults.
            var ____result = new global::BuildableObjectInteraction(__characterHash__, __entityId__, __idx__);
            // Undoes DepthStep.
            reader.Depth--;
            return ____result;
        }
    }
}
