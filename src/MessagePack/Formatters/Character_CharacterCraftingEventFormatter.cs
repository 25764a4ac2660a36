/*
 * Converts a character crafting event to and from a five-element MessagePack array: character
 * hash, recipe id, amount, lag-comp flag and lag-comp data. Deserialize gathers these by array
 * index into locals and hands them to the event's five-argument constructor.
 */
namespace MessagePack.Formatters
{
    using System.Buffers;

    public sealed class Character_CharacterCraftingEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.CharacterCraftingEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.CharacterCraftingEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            writer.Write(value.characterHash);
            writer.Write(value.recipeId);
            writer.Write(value.amount);
            writer.Write(value.hasLagCompData);
            // The lag-comp data is written at index 4 even when hasLagCompData is false, so the
            // element count stays fixed at five.
            formatterResolver.GetFormatterWithVerify<global::NativeCraftingQueue.NativeCraftingLagCompData>().Serialize(ref writer, value.lagCompData, options);
        }

        public global::Character.CharacterCraftingEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // Elements are matched by position only. Reading stops at the actual array length,
            // leaving later fields at their defaults, and skips anything past index 4.
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __recipeId__ = default(ulong);
            var __amount__ = default(int);
            var __hasLagCompData__ = default(bool);
            var __lagCompData__ = default(global::NativeCraftingQueue.NativeCraftingLagCompData);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        continue;
                    case 1:
                        // Index 1 is the recipe id here. The crafting-cancel formatter uses the
                        // same slot for a crafting action id, so the two layouts share shape but
                        // not meaning.
                        __recipeId__ = reader.ReadUInt64();
                        continue;
                    case 2:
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

            // Constructor arguments follow array indices 0 to 4.
            var ____result = new global::Character.CharacterCraftingEvent(__characterHash__, __recipeId__, __amount__, __hasLagCompData__, __lagCompData__);
            reader.Depth--;
            return ____result;
        }
    }
}
