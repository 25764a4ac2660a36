/*
 * Converts a jetpack fuel-consumption event to and from a three-element MessagePack array: the
 * character hash, the target inventory id (both ulong) and a float with the fuel left when the
 * event was created. Deserialize collects these by array index and builds the event through its
 * constructor.
 */
namespace MessagePack.Formatters
{
    using System.Buffers;

    public sealed class Character_ConsumeFuelForJetpackEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.ConsumeFuelForJetpackEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.ConsumeFuelForJetpackEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.targetInventoryId);
            // Written as a float, which Deserialize reads back with ReadSingle at index 2.
            writer.Write(value.fuelLeftOnEventCreation);
        }

        public global::Character.ConsumeFuelForJetpackEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __targetInventoryId__ = default(ulong);
            var __fuelLeftOnEventCreation__ = default(float);

            // Elements are taken by position. A two-element array leaves the fuel value at 0, and
            // extras beyond index 2 are skipped.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        continue;
                    case 1:
                        __targetInventoryId__ = reader.ReadUInt64();
                        continue;
                    case 2:
                        __fuelLeftOnEventCreation__ = reader.ReadSingle();
                        continue;
                    default:
                        reader.Skip();
                        continue;
                }
            }

            // Arguments match array indices 0, 1 and 2 in order.
            var ____result = new global::Character.ConsumeFuelForJetpackEvent(__characterHash__, __targetInventoryId__, __fuelLeftOnEventCreation__);
            reader.Depth--;
            return ____result;
        }
    }
}
