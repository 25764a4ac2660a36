/*
 * Converts a CritterInteractionEvent to and from a four-element MessagePack array: characterHash
 * and critterEntityId as ulong, then tickTimer and interactionType as int. Serialize writes nil
 * for null. Deserialize reads by position, skips any extra elements, builds the event through its
 * constructor, and restores the reader depth afterwards.
 */
namespace MessagePack.Formatters {
    public sealed class CritterInteractionEventFormatter : MessagePack.Formatters.IMessagePackFormatter<global::CritterInteractionEvent>, MessagePack.Formatters.IMessagePackFormatter
    {
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::CritterInteractionEvent value, MessagePack.MessagePackSerializerOptions options) {
            if (value == null) {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            writer.Write(value.critterEntityId);
            // Both trailing fields are signed ints, so negative values round-trip as MessagePack
            // negative integers.
            writer.Write(value.tickTimer);
            writer.Write(value.interactionType);
        }

        public global::CritterInteractionEvent Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
            if (reader.TryReadNil()) {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong _characterHash = default(ulong);
            ulong _critterEntityId = default(ulong);
            int _tickTimer = default(int);
            int _interactionType = default(int);

            for (int i = 0; i < length; i++) {
                switch (i) {
                    case 0:
                        _characterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        _critterEntityId = reader.ReadUInt64();
                        break;
                    case 2:
                        // ReadInt32 throws an OverflowException if the element holds an integer
                        // outside the int range, for example 3000000000.
                        _tickTimer = reader.ReadInt32();
                        break;
                    case 3:
                        _interactionType = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // A two-element array leaves tickTimer and interactionType at 0.
            var ____result = new global::CritterInteractionEvent(_characterHash, _critterEntityId, _tickTimer, _interactionType);
            reader.Depth--;
            return ____result;
        }
    }
}
