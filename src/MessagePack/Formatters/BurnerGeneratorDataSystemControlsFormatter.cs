/*
 * Converts the burner generator's sleep-state condition settings to and from a four-element
 * MessagePack array, identifying each value by its array position. Deserialize fills a fresh
 * instance as it reads, so its cases must follow the order Serialize writes.
 */
namespace MessagePack.Formatters
{
    using System;
    using System.Buffers;

    public sealed class BurnerGeneratorDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::BurnerGeneratorDataSystemControls>
    {

        /// <summary>
        /// There is no null check here: the four values are written unconditionally. The IOBool
        /// goes through the resolver, then one byte-sized value and two ints are written directly.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::BurnerGeneratorDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(4);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.sleepStateCondition_dsOperator);
            writer.Write(value.sleepStateCondition_leftSlot);
            writer.Write(value.sleepStateCondition_rightSlot);
        }

        public global::BurnerGeneratorDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A nil in place of this object throws an InvalidOperationException instead of
            // producing a result.
            if (reader.TryReadNil())
            {
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Fields are set directly on this instance. Any element missing from a short array
            // keeps whatever value the parameterless constructor gave it.
            var ____result = new global::BurnerGeneratorDataSystemControls();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.sleepStateCondition_isEnabled = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        continue;
                    case 1:
                        // Read as a byte, so an integer outside 0 to 255 at index 1 fails the
                        // read.
                        ____result.sleepStateCondition_dsOperator = reader.ReadByte();
                        continue;
                    case 2:
                        ____result.sleepStateCondition_leftSlot = reader.ReadInt32();
                        continue;
                    case 3:
                        ____result.sleepStateCondition_rightSlot = reader.ReadInt32();
                        continue;
                    default:
                        // Elements past index 3 are skipped, so a longer array still reads.
                        reader.Skip();
                        continue;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }
}
