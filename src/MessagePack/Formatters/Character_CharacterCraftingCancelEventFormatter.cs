/*
 * Converts a character crafting-cancel event to and from a five-element MessagePack array. It
 * holds the character hash, the crafting action id, the amount, a lag-comp flag and the lag-comp
 * data. Plain values are written directly and the lag-comp data goes through the resolver. The
 * event is constructed from locals once the array has been read.
 */
namespace MessagePack.Formatters
{
    using System.Buffers;

    public sealed class Character_CharacterCraftingCancelEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.CharacterCraftingCancelEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.CharacterCraftingCancelEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            writer.Write(value.characterHash);
            writer.Write(value.craftingActionId);
            writer.Write(value.amount);
            writer.Write(value.hasLagCompData);
            // The lag-comp data is written whether or not hasLagCompData is true. A non-null event
            // therefore always yields five elements, and the flag travels as its own element
            // beside the data.
            formatterResolver.GetFormatterWithVerify<global::NativeCraftingQueue.NativeCraftingLagCompData>().Serialize(ref writer, value.lagCompData, options);
        }

        public global::Character.CharacterCraftingCancelEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __craftingActionId__ = default(ulong);
            var __amount__ = default(int);
            var __hasLagCompData__ = default(bool);
            var __lagCompData__ = default(global::NativeCraftingQueue.NativeCraftingLagCompData);

            // Index decides each field. A four-element array leaves lagCompData at the default for
            // its type, even if hasLagCompData came through as true.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        continue;
                    case 1:
                        __craftingActionId__ = reader.ReadUInt64();
                        continue;
                    case 2:
                        // The amount is read as a 32-bit int; an integer at index 2 that does not
                        // fit fails the read.
                        __amount__ = reader.ReadInt32();
                        continue;
                    case 3:
                        __hasLagCompData__ = reader.ReadBoolean();
                        continue;
                    case 4:
                        __lagCompData__ = formatterResolver.GetFormatterWithVerify<global::NativeCraftingQueue.NativeCraftingLagCompData>().Deserialize(ref reader, options);
                        continue;
                    default:
                        reader.Skip();
                        continue;
                }
            }

            // Argument order matches array indices 0 to 4, so a change to the field order must
            // touch Serialize, the cases and this call.
            var ____result = new global::Character.CharacterCraftingCancelEvent(__characterHash__, __craftingActionId__, __amount__, __hasLagCompData__, __lagCompData__);
            reader.Depth--;
            return ____result;
        }
    }
}
