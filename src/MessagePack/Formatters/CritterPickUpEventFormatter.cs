/*
 * Converts a CritterPickUpEvent to and from a two-element MessagePack array of characterHash
 * followed by critterEntityId, with nil standing for a null event.
 */
namespace MessagePack.Formatters {
    public sealed class CritterPickUpEventFormatter : MessagePack.Formatters.IMessagePackFormatter<global::CritterPickUpEvent>, MessagePack.Formatters.IMessagePackFormatter
    {
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::CritterPickUpEvent value, MessagePack.MessagePackSerializerOptions options) {
            if (value == null) {
                writer.WriteNil();
                return;
            }

            // The count in the array header must equal the number of Write calls that follow, or
            // readers would misalign on the next value.
            writer.WriteArrayHeader(2);
            writer.Write(value.characterHash);
            writer.Write(value.critterEntityId);
        }

        public global::CritterPickUpEvent Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
            if (reader.TryReadNil()) {
                return null;
            }

            // DepthStep throws once the maximum depth in options.Security is passed, and the
            // paired reader.Depth-- before returning keeps nested reads balanced.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong _characterHash = default(ulong);
            ulong _critterEntityId = default(ulong);

            for (int i = 0; i < length; i++) {
                switch (i) {
                    case 0:
                        _characterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        _critterEntityId = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // A one-element array yields critterEntityId 0, and an empty array gives both fields
            // 0.
            var ____result = new global::CritterPickUpEvent(_characterHash, _critterEntityId);
            reader.Depth--;
            return ____result;
        }
    }
}
