/*
 * Converts a conveyor item pickup event to and from a three-element MessagePack array: the
 * character hash, the entity id and a byte hit position. Deserialize reads each by index into a
 * local and creates the event through its constructor. Null maps to nil in both directions.
 */
namespace MessagePack.Formatters
{
    using System.Buffers;

    public sealed class Character_ConveyorItemPickupEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.ConveyorItemPickupEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.ConveyorItemPickupEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            // The hit position is written at index 2 and read back with ReadByte.
            writer.Write(value.hitPos);
        }

        public global::Character.ConveyorItemPickupEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __entityId__ = default(ulong);
            var __hitPos__ = default(byte);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        continue;
                    case 1:
                        __entityId__ = reader.ReadUInt64();
                        continue;
                    case 2:
                        // ReadByte fails on an integer outside 0 to 255, so a wider value at index
                        // 2 stops deserialization.
                        __hitPos__ = reader.ReadByte();
                        continue;
                    default:
                        reader.Skip();
                        continue;
                }
            }

            // Constructor arguments follow array order: hash, entity id, hit position.
            var ____result = new global::Character.ConveyorItemPickupEvent(__characterHash__, __entityId__, __hitPos__);
            reader.Depth--;
            return ____result;
        }
    }
}
