/*
 * Converts ConveyorDataSystemControls to and from a five-element MessagePack array. The elements
 * are an IOBool for sleepStateCondition_isEnabled, the byte dsOperator, two int slots, and an
 * IOBool for pulsePassingItems. IOBool values go through the resolver's formatter for that type,
 * so their encoding is defined there. Serialize has no nil branch and always writes the array,
 * while Deserialize refuses nil input by throwing instead of returning null.
 */
namespace MessagePack.Formatters {
    public sealed class ConveyorDataSystemControlsFormatter : MessagePack.Formatters.IMessagePackFormatter<global::ConveyorDataSystemControls>, MessagePack.Formatters.IMessagePackFormatter
    {
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::ConveyorDataSystemControls value, MessagePack.MessagePackSerializerOptions options) {
            MessagePack.IFormatterResolver formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            // The options' resolver must have an IOBool formatter registered, or
            // GetFormatterWithVerify throws.
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.dsOperator);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.pulsePassingItems, options);
        }

        public global::ConveyorDataSystemControls Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
            if (reader.TryReadNil()) {
                // Nil cannot become a value here, so a nil element makes the whole read fail with
                // an InvalidOperationException.
                throw new System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            MessagePack.IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Fields are assigned straight into the new instance, so any absent trailing element
            // keeps the value that the parameterless construction gives it.
            var ____result = new global::ConveyorDataSystemControls();

            for (int i = 0; i < length; i++) {
                switch (i) {
                    case 0:
                        ____result.sleepStateCondition_isEnabled = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // ReadByte throws an OverflowException if dsOperator was sent as a value
                        // outside 0 to 255.
                        ____result.dsOperator = reader.ReadByte();
                        break;
                    case 2:
                        ____result.leftSlot = reader.ReadInt32();
                        break;
                    case 3:
                        ____result.rightSlot = reader.ReadInt32();
                        break;
                    case 4:
                        ____result.pulsePassingItems = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }
}
