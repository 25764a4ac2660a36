/*
 * Converts AcceptQuestEvent to and from a two-element MessagePack array of clientCharacterHash and
 * questId. The values are read into locals by position and then given to the two-argument
 * constructor. A null event maps to nil and back.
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
    public sealed class AcceptQuestEventFormatter : IMessagePackFormatter<global::AcceptQuestEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::AcceptQuestEvent value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Two elements are written, and their order matches cases 0 and 1 below.
            writer.WriteArrayHeader(2);
            writer.Write(value.clientCharacterHash);
            writer.Write(value.questId);
        }

        public global::AcceptQuestEvent Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // Both locals default to 0, so an empty array produces an event built with 0 and 0.
            var __clientCharacterHash__ = default(ulong);
            var __questId__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __clientCharacterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __questId__ = reader.ReadUInt64();
                        break;
                    default:
                        // Elements beyond the second are skipped to keep the reader aligned.
                        reader.Skip();
                        break;
                }
            }

            // Construction happens after the loop, once both values are known.
            var ____result = new global::AcceptQuestEvent(__clientCharacterHash__, __questId__);
            // Undoes DepthStep.
            reader.Depth--;
            return ____result;
        }
    }
}
