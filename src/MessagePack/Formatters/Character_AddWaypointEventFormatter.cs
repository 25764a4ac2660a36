/*
 * Converts a character's add-waypoint event to and from a four-element MessagePack array: a ulong
 * character hash, an int array of position values, and two strings. The event is built through its
 * constructor, so Deserialize first gathers each element into a local by array index and passes
 * them all in at the end. A null event is written as nil and read back as null.
 */
namespace MessagePack.Formatters
{
    using System;
    using System.Buffers;

    public sealed class Character_AddWaypointEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.AddWaypointEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.AddWaypointEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            // The int array and both strings go through the resolver's built-in formatters, which
            // write nil for a null reference. A null position or description therefore comes back
            // as null rather than failing.
            formatterResolver.GetFormatterWithVerify<global::System.Int32[]>().Serialize(ref writer, value.position, options);
            formatterResolver.GetFormatterWithVerify<global::System.String>().Serialize(ref writer, value.description, options);
            formatterResolver.GetFormatterWithVerify<global::System.String>().Serialize(ref writer, value.colorHexCode, options);
        }

        public global::Character.AddWaypointEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // Elements are matched by index only. A three-element array leaves colorHexCode null,
            // and anything past index 3 is skipped.
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __position__ = default(int[]);
            var __description__ = default(string);
            var __colorHexCode__ = default(string);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        continue;
                    case 1:
                        __position__ = formatterResolver.GetFormatterWithVerify<global::System.Int32[]>().Deserialize(ref reader, options);
                        continue;
                    case 2:
                        __description__ = formatterResolver.GetFormatterWithVerify<global::System.String>().Deserialize(ref reader, options);
                        continue;
                    case 3:
                        __colorHexCode__ = formatterResolver.GetFormatterWithVerify<global::System.String>().Deserialize(ref reader, options);
                        continue;
                    default:
                        reader.Skip();
                        continue;
                }
            }

            // Constructor arguments follow array index order, so reordering fields means changing
            // Serialize, the switch cases and this call together.
            var ____result = new global::Character.AddWaypointEvent(__characterHash__, __position__, __description__, __colorHexCode__);
            reader.Depth--;
            return ____result;
        }
    }
}
