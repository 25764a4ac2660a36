/*
 * Converts BatteryDataSystemControls to and from a one-element MessagePack array holding
 * outputSlot as a signed 32-bit integer. Serialize does not check for null, and Deserialize throws
 * on nil.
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
    public sealed class BatteryDataSystemControlsFormatter : IMessagePackFormatter<global::BatteryDataSystemControls>
    {

        public void Serialize(ref MessagePackWriter writer, global::BatteryDataSystemControls value, MessagePackSerializerOptions options)
        {
            // A single field is still wrapped in an array so that the read loop and the skipping
            // of extra elements work as for wider types.
            writer.WriteArrayHeader(1);
            writer.Write(value.outputSlot);
        }

        public global::BatteryDataSystemControls Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                // A nil element is rejected with an exception.
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // An empty array leaves outputSlot at 0.
            var __outputSlot__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __outputSlot__ = reader.ReadInt32();
                        break;
                    default:
                        // Elements after the first are skipped.
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::BatteryDataSystemControls();
            // outputSlot is assigned after construction, so it overrides any value the constructor
            // set.
            ____result.outputSlot = __outputSlot__;
            // Undoes DepthStep.
            reader.Depth--;
            return ____result;
        }
    }
}
