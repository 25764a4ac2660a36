/*
 * Reads and writes DroneMinerDataSystemControls as a five-element MessagePack array: an IOBool, a
 * byte operator, two Int32 slots and a second IOBool, both IOBools going through the resolver's
 * formatter.
 */
using System;
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters {
    
    public sealed class DroneMinerDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DroneMinerDataSystemControls>
    {

        /// <summary>
        /// Written without a nil branch, so the header is five whatever the value. The count must
        /// match the five writes that follow.
        /// </summary>
        public void Serialize(ref MessagePackWriter writer, global::DroneMinerDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            IFormatterResolver formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.dsOperator);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
            // broadcastOreMinedLastMinute is last, at position 4, so a four-element array still
            // reads and simply leaves this field unset.
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.broadcastOreMinedLastMinute, options);
        }

        public global::DroneMinerDataSystemControls Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil raises InvalidOperationException instead of producing a default value.
            if (reader.TryReadNil())
            {
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Fields are assigned on this value as positions arrive. Positions beyond the array's
            // length keep what the parameterless construction gave them.
            var ____result = new global::DroneMinerDataSystemControls();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.sleepStateCondition_isEnabled = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // ReadByte throws if the stored operator is above 255.
                        ____result.dsOperator = reader.ReadByte();
                        break;
                    case 2:
                        ____result.leftSlot = reader.ReadInt32();
                        break;
                    case 3:
                        ____result.rightSlot = reader.ReadInt32();
                        break;
                    case 4:
                        ____result.broadcastOreMinedLastMinute = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Pairs with DepthStep so the depth counter returns to its previous level for the
            // caller.
            reader.Depth--;
            return ____result;
        }
    }

}
