/*
 * Converts AL_SplitterTogglePriorityEvent to and from a three-element MessagePack array of
 * characterHash, entityId and laneIdx. The layout and read strategy are the same as for the merger
 * event: the values are read into locals by position and the event is built through its
 * constructor after the loop.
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
    public sealed class AL_SplitterTogglePriorityEventFormatter : IMessagePackFormatter<global::AL_SplitterTogglePriorityEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::AL_SplitterTogglePriorityEvent value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The three writes below must keep this count and the same order as the Deserialize
            // cases.
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            writer.Write(value.laneIdx);
        }

        public global::AL_SplitterTogglePriorityEvent Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __entityId__ = default(ulong);
            // laneIdx stays 0 when the array has fewer than three elements.
            var __laneIdx__ = default(byte);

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
                        // A stored integer above 255 or below 0 makes ReadByte fail rather than
                        // wrap around.
                        __laneIdx__ = reader.ReadByte();
                        break;
                    default:
                        // Trailing elements are consumed so that the next value in the stream
                        // starts in the right place.
                        reader.Skip();
                        break;
                }
            }

            // The constructor is the only place where values enter the event.
            var ____result = new global::AL_SplitterTogglePriorityEvent(__characterHash__, __entityId__, __laneIdx__);
            // Undoes DepthStep.
            reader.Depth--;
            return ____result;
        }
    }
}
