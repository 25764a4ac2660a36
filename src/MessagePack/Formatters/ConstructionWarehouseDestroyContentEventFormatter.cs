/*
 * Converts a ConstructionWarehouseDestroyContentEvent to and from a two-element MessagePack array
 * with entityId first and characterHash second. This is the reverse of the character-first order
 * used by the character messages.
 */
namespace MessagePack.Formatters {
    public sealed class ConstructionWarehouseDestroyContentEventFormatter : MessagePack.Formatters.IMessagePackFormatter<global::ConstructionWarehouseDestroyContentEvent>, MessagePack.Formatters.IMessagePackFormatter
    {
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::ConstructionWarehouseDestroyContentEvent value, MessagePack.MessagePackSerializerOptions options) {
            if (value == null) {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(2);
            // Write(ulong) picks the shortest integer encoding, so a small id costs one byte while
            // a value above the uint range takes nine bytes.
            writer.Write(value.entityId);
            writer.Write(value.characterHash);
        }

        public global::ConstructionWarehouseDestroyContentEvent Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
            if (reader.TryReadNil()) {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong _entityId = default(ulong);
            ulong _characterHash = default(ulong);

            // A one-element array leaves characterHash at 0, and any elements after the second are
            // skipped, so the reader ends up positioned after the whole array.
            for (int i = 0; i < length; i++) {
                switch (i) {
                    case 0:
                        _entityId = reader.ReadUInt64();
                        break;
                    case 1:
                        _characterHash = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::ConstructionWarehouseDestroyContentEvent(_entityId, _characterHash);
            reader.Depth--;
            return ____result;
        }
    }
}
