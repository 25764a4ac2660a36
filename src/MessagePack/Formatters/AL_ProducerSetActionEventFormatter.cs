/*
 * Converts AL_ProducerSetActionEvent to and from a three-element MessagePack array: characterHash,
 * producerEntityId and actionId, all unsigned 64-bit. Values are gathered into locals during the
 * positional read and passed to the event's constructor once the array has been fully consumed. A
 * null event maps to nil and back.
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
    public sealed class AL_ProducerSetActionEventFormatter : IMessagePackFormatter<global::AL_ProducerSetActionEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::AL_ProducerSetActionEvent value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Three writes follow, and their order must match the case numbers in Deserialize.
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.producerEntityId);
            writer.Write(value.actionId);
        }

        public global::AL_ProducerSetActionEvent Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // Defaults of 0 stand in for any element a shorter array lacks. For example, an array
            // of length 1 yields producerEntityId 0 and actionId 0.
            var __characterHash__ = default(ulong);
            var __producerEntityId__ = default(ulong);
            var __actionId__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadUInt64 fails if the stored value is negative.
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __producerEntityId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        __actionId__ = reader.ReadUInt64();
                        break;
                    default:
                        // Extra elements beyond index 2 are skipped without being stored.
                        reader.Skip();
                        break;
                }
            }

            // All three arguments come from the locals, so the constructor sees the same values
            // whether they were read or defaulted.
            var ____result = new global::AL_ProducerSetActionEvent(__characterHash__, __producerEntityId__, __actionId__);
            // Pairs with DepthStep so that sibling objects are measured from the correct depth.
            reader.Depth--;
            return ____result;
        }
    }
}
