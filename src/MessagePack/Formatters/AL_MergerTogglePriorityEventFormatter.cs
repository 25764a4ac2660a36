/*
 * Converts AL_MergerTogglePriorityEvent to and from a three-element MessagePack array:
 * characterHash, entityId, then laneIdx. Deserialize collects the values into locals and builds
 * the event with its three-argument constructor only after the whole array has been consumed, so
 * the type needs no settable fields.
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
    public sealed class AL_MergerTogglePriorityEventFormatter : IMessagePackFormatter<global::AL_MergerTogglePriorityEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::AL_MergerTogglePriorityEvent value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Position is the only link between a value and its field, so these writes must stay
            // in the same order as the cases in Deserialize.
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            writer.Write(value.laneIdx);
        }

        public global::AL_MergerTogglePriorityEvent Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // The locals start at their defaults so that a shorter array still reaches the
            // constructor. For example, a two-element array gives laneIdx 0.
            var __characterHash__ = default(ulong);
            var __entityId__ = default(ulong);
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
                        // ReadByte fails if the stored integer does not fit in a byte, for example
                        // 300.
                        __laneIdx__ = reader.ReadByte();
                        break;
                    default:
                        // Extra trailing elements are skipped so that the reader ends exactly
                        // after this array.
                        reader.Skip();
                        break;
                }
            }

            // The constructor runs after the loop, so it always receives all three values, whether
            // they were read or left at their defaults.
            var ____result = new global::AL_MergerTogglePriorityEvent(__characterHash__, __entityId__, __laneIdx__);
            // Undoes the DepthStep taken on entry.
            reader.Depth--;
            return ____result;
        }
    }
}
