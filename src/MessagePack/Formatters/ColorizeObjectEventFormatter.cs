/*
 * Converts a ColorizeObjectEvent to and from a six-element MessagePack array holding
 * characterHash, entityId, three color channels and an isReset flag. Serialize writes nil for
 * null. Deserialize reads each element by position into locals, skips any unknown extra elements,
 * and builds the event through its constructor.
 */
namespace MessagePack.Formatters {
    public sealed class ColorizeObjectEventFormatter : MessagePack.Formatters.IMessagePackFormatter<global::ColorizeObjectEvent>, MessagePack.Formatters.IMessagePackFormatter
    {
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::ColorizeObjectEvent value, MessagePack.MessagePackSerializerOptions options) {
            if (value == null) {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(6);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            // Each channel is a byte, so values from 0 to 255 are written as positive integers; a
            // red value of 200 takes two bytes on the wire, a marker byte followed by the value.
            writer.Write(value.color_r);
            writer.Write(value.color_g);
            writer.Write(value.color_b);
            writer.Write(value.isReset);
        }

        public global::ColorizeObjectEvent Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
            if (reader.TryReadNil()) {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong _characterHash = default(ulong);
            ulong _entityId = default(ulong);
            byte _color_r = default(byte);
            byte _color_g = default(byte);
            byte _color_b = default(byte);
            bool _isReset = default(bool);

            for (int i = 0; i < length; i++) {
                switch (i) {
                    case 0:
                        _characterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        _entityId = reader.ReadUInt64();
                        break;
                    case 2:
                        // ReadByte accepts any integer encoding but throws an OverflowException
                        // for a value outside 0 to 255, such as 256.
                        _color_r = reader.ReadByte();
                        break;
                    case 3:
                        _color_g = reader.ReadByte();
                        break;
                    case 4:
                        _color_b = reader.ReadByte();
                        break;
                    case 5:
                        _isReset = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // A four-element array leaves color_b at 0 and isReset false instead of failing.
            var ____result = new global::ColorizeObjectEvent(_characterHash, _entityId, _color_r, _color_g, _color_b, _isReset);
            reader.Depth--;
            return ____result;
        }
    }
}
