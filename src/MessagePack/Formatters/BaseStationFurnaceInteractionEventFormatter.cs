/*
 * Converts BaseStationFurnaceInteractionEvent to and from a five-element MessagePack array:
 * characterHash, baseStationEntityId, furnaceIdx, isInput and itemTemplateId. The fields mix
 * unsigned 64-bit, unsigned 32-bit and boolean types, and Deserialize reads each with the matching
 * reader call. The values are collected into locals and passed to the five-argument constructor
 * once the array is consumed. A null event maps to nil and back.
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
    public sealed class BaseStationFurnaceInteractionEventFormatter : IMessagePackFormatter<global::BaseStationFurnaceInteractionEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::BaseStationFurnaceInteractionEvent value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Five writes follow, and their order must match cases 0 to 4 in Deserialize.
            writer.WriteArrayHeader(5);
            writer.Write(value.characterHash);
            writer.Write(value.baseStationEntityId);
            writer.Write(value.furnaceIdx);
            writer.Write(value.isInput);
            writer.Write(value.itemTemplateId);
        }

        public global::BaseStationFurnaceInteractionEvent Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __baseStationEntityId__ = default(ulong);
            // furnaceIdx is read as a uint, so a stored value that is negative or above uint range
            // fails the read.
            var __furnaceIdx__ = default(uint);
            // isInput defaults to false when the array ends before index 3.
            var __isInput__ = default(bool);
            var __itemTemplateId__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __baseStationEntityId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        __furnaceIdx__ = reader.ReadUInt32();
                        break;
                    case 3:
                        // ReadBoolean expects a MessagePack true or false; an integer at this
                        // position fails the read.
                        __isInput__ = reader.ReadBoolean();
                        break;
                    case 4:
                        __itemTemplateId__ = reader.ReadUInt64();
                        break;
                    default:
                        // Extra elements are skipped.
                        reader.Skip();
                        break;
                }
            }

            // The constructor receives all five locals in declaration order. For example, a
            // three-element array gives isInput false and itemTemplateId 0.
            var ____result = new global::BaseStationFurnaceInteractionEvent(__characterHash__, __baseStationEntityId__, __furnaceIdx__, __isInput__, __itemTemplateId__);
            // Undoes DepthStep.
            reader.Depth--;
            return ____result;
        }
    }
}
