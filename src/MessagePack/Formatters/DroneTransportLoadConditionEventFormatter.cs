/*
 * Converts DroneTransportLoadConditionEvent to and from a six-element MessagePack array: two
 * 64-bit values, two bytes, a UInt32 and a final byte. Null and nil map to each other. Because the
 * event is built through its six-argument constructor, Deserialize first gathers positions into
 * locals and constructs the event once, after the loop.
 */
using System;
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters {
    
    public sealed class DroneTransportLoadConditionEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DroneTransportLoadConditionEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::DroneTransportLoadConditionEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Six must match the writes below, and their order is the order Deserialize assigns by
            // position.
            writer.WriteArrayHeader(6);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            writer.Write(value.loadConditionFlags);
            writer.Write(value.loadCondition_fillRatePercentage);
            writer.Write(value.loadCondition_seconds);
            writer.Write(value.loadCondition_comparisonType);
        }

        public global::DroneTransportLoadConditionEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // The locals start at zero, so positions missing from a shorter array reach the
            // constructor as zero. A four-element array, for instance, passes 0 for
            // loadCondition_seconds and loadCondition_comparisonType.
            var __characterHash__ = default(System.UInt64);
            var __entityId__ = default(System.UInt64);
            var __loadConditionFlags__ = default(System.Byte);
            var __loadCondition_fillRatePercentage__ = default(System.Byte);
            var __loadCondition_seconds__ = default(System.UInt32);
            var __loadCondition_comparisonType__ = default(System.Byte);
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
                        // The byte-sized values throw on read if the stored integer exceeds 255.
                        __loadConditionFlags__ = reader.ReadByte();
                        break;
                    case 3:
                        __loadCondition_fillRatePercentage__ = reader.ReadByte();
                        break;
                    case 4:
                        // ReadUInt32 throws on a negative value or one above the UInt32 range.
                        __loadCondition_seconds__ = reader.ReadUInt32();
                        break;
                    case 5:
                        __loadCondition_comparisonType__ = reader.ReadByte();
                        break;
                    default:
                        // Extra trailing elements are skipped, so the reader ends just past this
                        // array.
                        reader.Skip();
                        break;
                }
            }

            // The argument order must match the constructor's parameters, which is separate from
            // wire order. Here both follow the same sequence.
            var ____result = new DroneTransportLoadConditionEvent(__characterHash__, __entityId__, __loadConditionFlags__, __loadCondition_fillRatePercentage__, __loadCondition_seconds__, __loadCondition_comparisonType__);
            // Restores the depth raised by DepthStep before returning.
            reader.Depth--;
            return ____result;
        }
    }

}
