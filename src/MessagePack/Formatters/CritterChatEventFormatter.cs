/*
 * Converts a CritterChatEvent to and from a three-element MessagePack array of characterHash,
 * critterEntityId and critterTemplateId, all of them ulong. Serialize writes nil for null.
 * Deserialize reads the elements by position into locals, skips any beyond the third, and passes
 * them to the constructor.
 */
namespace MessagePack.Formatters {
    public sealed class CritterChatEventFormatter : MessagePack.Formatters.IMessagePackFormatter<global::CritterChatEvent>, MessagePack.Formatters.IMessagePackFormatter
    {
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::CritterChatEvent value, MessagePack.MessagePackSerializerOptions options) {
            if (value == null) {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            // critterEntityId and critterTemplateId have the same type, so swapping their order on
            // only one side would go unnoticed when reading and would mix up the two ids.
            writer.Write(value.critterEntityId);
            writer.Write(value.critterTemplateId);
        }

        public global::CritterChatEvent Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
            if (reader.TryReadNil()) {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong _characterHash = default(ulong);
            ulong _critterEntityId = default(ulong);
            ulong _critterTemplateId = default(ulong);

            for (int i = 0; i < length; i++) {
                switch (i) {
                    case 0:
                        _characterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        _critterEntityId = reader.ReadUInt64();
                        break;
                    case 2:
                        _critterTemplateId = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // A two-element array yields critterTemplateId 0, and an empty array leaves all three
            // ids at 0.
            var ____result = new global::CritterChatEvent(_characterHash, _critterEntityId, _critterTemplateId);
            reader.Depth--;
            return ____result;
        }
    }
}
