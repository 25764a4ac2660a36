/*
 * Converts a ConstructionWarehouseInventoryInteractionEvent to and from a five-element MessagePack
 * array holding entityId, characterHash, itemTemplateId, isInsert and modifierValue, in that
 * order. Serialize writes nil for null. Deserialize bounds the depth with DepthStep, reads each
 * element by index into locals, and passes them to the constructor.
 */
namespace MessagePack.Formatters {
    public sealed class ConstructionWarehouseInventoryInteractionEventFormatter : MessagePack.Formatters.IMessagePackFormatter<global::ConstructionWarehouseInventoryInteractionEvent>, MessagePack.Formatters.IMessagePackFormatter
    {
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::ConstructionWarehouseInventoryInteractionEvent value, MessagePack.MessagePackSerializerOptions options) {
            if (value == null) {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(5);
            writer.Write(value.entityId);
            writer.Write(value.characterHash);
            writer.Write(value.itemTemplateId);
            writer.Write(value.isInsert);
            // modifierValue is a signed int, so negative amounts are encoded as MessagePack
            // negative integers and come back unchanged through ReadInt32.
            writer.Write(value.modifierValue);
        }

        public global::ConstructionWarehouseInventoryInteractionEvent Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
            if (reader.TryReadNil()) {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong _entityId = default(ulong);
            ulong _characterHash = default(ulong);
            ulong _itemTemplateId = default(ulong);
            bool _isInsert = default(bool);
            int _modifierValue = default(int);

            for (int i = 0; i < length; i++) {
                switch (i) {
                    case 0:
                        _entityId = reader.ReadUInt64();
                        break;
                    case 1:
                        _characterHash = reader.ReadUInt64();
                        break;
                    case 2:
                        _itemTemplateId = reader.ReadUInt64();
                        break;
                    case 3:
                        // ReadBoolean throws if index 3 holds anything other than true or false,
                        // such as the integer 1, so senders must write a real boolean here.
                        _isInsert = reader.ReadBoolean();
                        break;
                    case 4:
                        _modifierValue = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // With a three-element array, isInsert stays false and modifierValue stays 0.
            var ____result = new global::ConstructionWarehouseInventoryInteractionEvent(_entityId, _characterHash, _itemTemplateId, _isInsert, _modifierValue);
            reader.Depth--;
            return ____result;
        }
    }
}
