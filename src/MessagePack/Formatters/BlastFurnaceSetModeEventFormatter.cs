/*
 * Converts BlastFurnaceSetModeEvent to and from a three-element MessagePack array of
 * characterHash, bfEntityId and modeTemplateId. The elements are read by position into locals, and
 * the event is built through its three-argument constructor after the loop. A null event maps to
 * nil and back.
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
    public sealed class BlastFurnaceSetModeEventFormatter : IMessagePackFormatter<global::BlastFurnaceSetModeEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::BlastFurnaceSetModeEvent value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // This count and the order of the three writes define the layout that Deserialize
            // expects.
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.bfEntityId);
            writer.Write(value.modeTemplateId);
        }

        public global::BlastFurnaceSetModeEvent Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // The locals default to 0, so an array of length 2 produces modeTemplateId 0.
            var __characterHash__ = default(ulong);
            var __bfEntityId__ = default(ulong);
            var __modeTemplateId__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __bfEntityId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        // ReadUInt64 fails on a negative stored integer.
                        __modeTemplateId__ = reader.ReadUInt64();
                        break;
                    default:
                        // Extra trailing elements are skipped so the reader ends exactly after
                        // this array.
                        reader.Skip();
                        break;
                }
            }

            // The constructor is called once, after every element has been read or defaulted.
            var ____result = new global::BlastFurnaceSetModeEvent(__characterHash__, __bfEntityId__, __modeTemplateId__);
            // Undoes DepthStep.
            reader.Depth--;
            return ____result;
        }
    }
}
