/*
 * Converts a character relocation event to and from a four-element MessagePack array: the ulong
 * character hash followed by x, y and z as separate floats. Deserialize collects them by array
 * index and builds the event through its constructor. Null maps to nil in both directions.
 */
namespace MessagePack.Formatters
{
    using System.Buffers;

    public sealed class Character_CharacterRelocateEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.CharacterRelocateEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.CharacterRelocateEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            // The coordinates are written as three separate elements, at indices 1, 2 and 3,
            // rather than as one vector value.
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
        }

        public global::Character.CharacterRelocateEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            // A shorter array leaves the missing coordinates at 0, and extra elements are skipped.
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __x__ = default(float);
            var __y__ = default(float);
            var __z__ = default(float);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        continue;
                    case 1:
                        __x__ = reader.ReadSingle();
                        continue;
                    case 2:
                        __y__ = reader.ReadSingle();
                        continue;
                    case 3:
                        __z__ = reader.ReadSingle();
                        continue;
                    default:
                        reader.Skip();
                        continue;
                }
            }

            // The constructor receives hash, x, y, z in array order, so the three coordinates must
            // not be reordered on one side only.
            var ____result = new global::Character.CharacterRelocateEvent(__characterHash__, __x__, __y__, __z__);
            reader.Depth--;
            return ____result;
        }
    }
}
