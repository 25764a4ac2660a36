/*
 * Converts a ConfigureDataSourceEvent to and from a three-element MessagePack array. The first
 * element is the ulong entityId, followed by signalIdxArray and signalValueArray, each passed to
 * the resolver's int[] formatter. Serialize writes nil for a null event. Deserialize reads by
 * position, skips any extra elements, and constructs the event from the three values.
 */
namespace MessagePack.Formatters {
    public sealed class ConfigureDataSourceEventFormatter : MessagePack.Formatters.IMessagePackFormatter<global::ConfigureDataSourceEvent>, MessagePack.Formatters.IMessagePackFormatter
    {
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::ConfigureDataSourceEvent value, MessagePack.MessagePackSerializerOptions options) {
            if (value == null) {
                writer.WriteNil();
                return;
            }

            MessagePack.IFormatterResolver formatterResolver = options.Resolver;
            writer.WriteArrayHeader(3);
            writer.Write(value.entityId);
            // Each array goes through the int[] formatter on its own, so each one carries its own
            // length in its own array header.
            formatterResolver.GetFormatterWithVerify<int[]>().Serialize(ref writer, value.signalIdxArray, options);
            formatterResolver.GetFormatterWithVerify<int[]>().Serialize(ref writer, value.signalValueArray, options);
        }

        public global::ConfigureDataSourceEvent Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
            if (reader.TryReadNil()) {
                return null;
            }

            options.Security.DepthStep(ref reader);
            MessagePack.IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            ulong _entityId = default(ulong);
            int[] _signalIdxArray = default(int[]);
            // Both arrays start as null, so an input array with only one element leaves them null
            // rather than empty.
            int[] _signalValueArray = default(int[]);

            for (int i = 0; i < length; i++) {
                switch (i) {
                    case 0:
                        _entityId = reader.ReadUInt64();
                        break;
                    case 1:
                        _signalIdxArray = formatterResolver.GetFormatterWithVerify<int[]>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        // If the resolver has no int[] formatter, GetFormatterWithVerify throws at
                        // the first array read, here or at index 1.
                        _signalValueArray = formatterResolver.GetFormatterWithVerify<int[]>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::ConfigureDataSourceEvent(_entityId, _signalIdxArray, _signalValueArray);
            reader.Depth--;
            return ____result;
        }
    }
}
