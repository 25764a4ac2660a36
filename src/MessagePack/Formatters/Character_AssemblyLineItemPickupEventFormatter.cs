/*
 * Converts an assembly-line item pickup event to and from a two-element MessagePack array of ulong
 * values: the character hash at index 0 and alItemId at index 1. No resolver lookup is needed
 * because both are written directly as integers. The event is created through its two-argument
 * constructor once both values have been read.
 */
namespace MessagePack.Formatters
{
    using System.Buffers;

    public sealed class Character_AssemblyLineItemPickupEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.AssemblyLineItemPickupEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.AssemblyLineItemPickupEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(2);
            writer.Write(value.characterHash);
            writer.Write(value.alItemId);
        }

        public global::Character.AssemblyLineItemPickupEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            // If the second element is missing, alItemId stays 0; any extra trailing element is
            // skipped.
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __alItemId__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        continue;
                    case 1:
                        __alItemId__ = reader.ReadUInt64();
                        continue;
                    default:
                        reader.Skip();
                        continue;
                }
            }

            // Both locals go into the constructor in index order, so swapping them in Serialize
            // would silently swap them here too.
            var ____result = new global::Character.AssemblyLineItemPickupEvent(__characterHash__, __alItemId__);
            reader.Depth--;
            return ____result;
        }
    }
}
