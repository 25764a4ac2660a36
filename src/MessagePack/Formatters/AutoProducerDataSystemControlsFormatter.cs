/*
 * Converts AutoProducerDataSystemControls to and from a five-element MessagePack array. The two
 * IOBool fields go through the resolver's formatter, while dsOperator, leftSlot and rightSlot are
 * written as plain integers. Serialize does not check for null. Deserialize throws on nil, and
 * otherwise reads the values into locals and copies them onto a fresh instance after the loop.
 * Position alone ties each element to its field, so the write order and the case numbers must
 * change together.
 */
using System;
using System.Buffers;
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168
#pragma warning disable CS1591 

namespace MessagePack.Formatters
{
    public sealed class AutoProducerDataSystemControlsFormatter : IMessagePackFormatter<global::AutoProducerDataSystemControls>
    {

        public void Serialize(ref MessagePackWriter writer, global::AutoProducerDataSystemControls value, MessagePackSerializerOptions options)
        {
            IFormatterResolver formatterResolver = options.Resolver;
            // The order is sleepStateCondition_isEnabled, dsOperator, leftSlot, rightSlot,
            // itemsProducedPulseEnabled.
            writer.WriteArrayHeader(5);
            // IOBool is not written as a MessagePack boolean but through whatever formatter the
            // resolver supplies for it.
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.dsOperator);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.itemsProducedPulseEnabled, options);
        }

        public global::AutoProducerDataSystemControls Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                // A nil element is refused rather than turned into a default instance.
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Each local holds its default until its element is read. For example, an array of
            // length 3 leaves rightSlot at 0 and itemsProducedPulseEnabled at default.
            var __sleepStateCondition_isEnabled__ = default(global::IOBool);
            var __dsOperator__ = default(byte);
            var __leftSlot__ = default(int);
            var __rightSlot__ = default(int);
            var __itemsProducedPulseEnabled__ = default(global::IOBool);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __sleepStateCondition_isEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // ReadByte fails on an integer outside 0 to 255.
                        __dsOperator__ = reader.ReadByte();
                        break;
                    case 2:
                        // leftSlot and rightSlot are signed 32-bit, so negative values round-trip
                        // unchanged.
                        __leftSlot__ = reader.ReadInt32();
                        break;
                    case 3:
                        __rightSlot__ = reader.ReadInt32();
                        break;
                    case 4:
                        // The second IOBool is read by the same resolved formatter as the first.
                        __itemsProducedPulseEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    default:
                        // Anything past index 4 is skipped.
                        reader.Skip();
                        break;
                }
            }

            // All five fields are assigned after construction, so each one ends up with the read
            // or defaulted value, never with the constructor's own value.
            var ____result = new global::AutoProducerDataSystemControls();
            ____result.sleepStateCondition_isEnabled = __sleepStateCondition_isEnabled__;
            ____result.dsOperator = __dsOperator__;
            ____result.leftSlot = __leftSlot__;
            ____result.rightSlot = __rightSlot__;
            ____result.itemsProducedPulseEnabled = __itemsProducedPulseEnabled__;
            // Undoes DepthStep.
            reader.Depth--;
            return ____result;
        }
    }
}
