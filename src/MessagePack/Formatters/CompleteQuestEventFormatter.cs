/*
 * Converts a CompleteQuestEvent to and from a two-element MessagePack array of clientCharacterHash
 * followed by questId, both ulong, with nil standing for a null event.
 */
namespace MessagePack.Formatters {
    public sealed class CompleteQuestEventFormatter : MessagePack.Formatters.IMessagePackFormatter<global::CompleteQuestEvent>, MessagePack.Formatters.IMessagePackFormatter
    {
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::CompleteQuestEvent value, MessagePack.MessagePackSerializerOptions options) {
            if (value == null) {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(2);
            // Fields are identified by position, not by name: swapping these two writes without
            // also swapping the reads would silently exchange the character hash and the quest id.
            writer.Write(value.clientCharacterHash);
            writer.Write(value.questId);
        }

        public global::CompleteQuestEvent Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
            if (reader.TryReadNil()) {
                return null;
            }

            // DepthStep and the later reader.Depth-- bracket the read, so the nesting depth limit
            // in options.Security is enforced here and then restored.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong _clientCharacterHash = default(ulong);
            ulong _questId = default(ulong);

            for (int i = 0; i < length; i++) {
                switch (i) {
                    case 0:
                        _clientCharacterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        _questId = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // An empty array yields an event with both ids 0 rather than raising an exception.
            var ____result = new global::CompleteQuestEvent(_clientCharacterHash, _questId);
            reader.Depth--;
            return ____result;
        }
    }
}
