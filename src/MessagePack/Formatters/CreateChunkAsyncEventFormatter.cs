/*
 * Converts a CreateChunkAsyncEvent to and from a one-element MessagePack array holding the ulong
 * chunkId, with nil meaning a null event.
 */
namespace MessagePack.Formatters {
    public sealed class CreateChunkAsyncEventFormatter : MessagePack.Formatters.IMessagePackFormatter<global::CreateChunkAsyncEvent>, MessagePack.Formatters.IMessagePackFormatter
    {
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::CreateChunkAsyncEvent value, MessagePack.MessagePackSerializerOptions options) {
            if (value == null) {
                writer.WriteNil();
                return;
            }

            // Even this single field is wrapped in an array, so a later sender can append elements
            // that this Deserialize will skip.
            writer.WriteArrayHeader(1);
            writer.Write(value.chunkId);
        }

        public global::CreateChunkAsyncEvent Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
            if (reader.TryReadNil()) {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong _chunkId = default(ulong);

            for (int i = 0; i < length; i++) {
                switch (i) {
                    case 0:
                        _chunkId = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // An empty array gives chunkId 0 rather than an error.
            var ____result = new global::CreateChunkAsyncEvent(_chunkId);
            reader.Depth--;
            return ____result;
        }
    }
}
