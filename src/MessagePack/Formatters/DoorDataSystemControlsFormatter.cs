/*
 * Reads and writes DoorDataSystemControls as a four-element MessagePack array: an IOBool handled
 * by the resolver's formatter, then a byte operator and two Int32 slots, in that fixed order.
 */
using System;
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters {
    
    public sealed class DoorDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DoorDataSystemControls>
    {

        /// <summary>
        /// There is no nil branch, so output starts with a four-element header whatever the value
        /// holds.
        /// </summary>
        public void Serialize(ref MessagePackWriter writer, global::DoorDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            IFormatterResolver formatterResolver = options.Resolver;
            writer.WriteArrayHeader(4);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.overrideIsEnabled, options);
            writer.Write(value.dsOperator);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
        }

        public global::DoorDataSystemControls Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil is rejected with InvalidOperationException rather than turned into a default
            // value, so a caller that may meet nil must check before calling.
            if (reader.TryReadNil())
            {
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Starts from the parameterless value, so a two-element array, for example, leaves
            // leftSlot and rightSlot unset.
            var ____result = new global::DoorDataSystemControls();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.overrideIsEnabled = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // ReadByte throws if the stored integer does not fit in a byte, for
                        // example 300.
                        ____result.dsOperator = reader.ReadByte();
                        break;
                    case 2:
                        ____result.leftSlot = reader.ReadInt32();
                        break;
                    case 3:
                        ____result.rightSlot = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Undoes the DepthStep above so values read later are not counted one level deeper.
            reader.Depth--;
            return ____result;
        }
    }

}
