/*
 * Converts a ConstructionWarehouseToggleEmptyEvent to and from a two-element MessagePack array of
 * entityId followed by characterHash, mapping nil to null.
 */
namespace MessagePack.Formatters {
    public sealed class ConstructionWarehouseToggleEmptyEventFormatter : MessagePack.Formatters.IMessagePackFormatter<global::ConstructionWarehouseToggleEmptyEvent>, MessagePack.Formatters.IMessagePackFormatter
    {
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::ConstructionWarehouseToggleEmptyEvent value, MessagePack.MessagePackSerializerOptions options) {
            if (value == null) {
                writer.WriteNil();
                return;
            }

            // This layout is identical to the destroy-content event, so the receiving side must
            // already know which of the two message types it expects; the bytes alone do not tell
            // them apart.
            writer.WriteArrayHeader(2);
            writer.Write(value.entityId);
            writer.Write(value.characterHash);
        }

        public global::ConstructionWarehouseToggleEmptyEvent Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
            if (reader.TryReadNil()) {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong _entityId = default(ulong);
            ulong _characterHash = default(ulong);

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

            // Missing elements reach the constructor as 0, and extra elements were already skipped
            // in the loop above.
            var ____result = new global::ConstructionWarehouseToggleEmptyEvent(_entityId, _characterHash);
            reader.Depth--;
            return ____result;
        }
    }
}
