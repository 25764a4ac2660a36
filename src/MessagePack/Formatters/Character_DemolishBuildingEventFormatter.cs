/*
 * Converts a demolish-building event to and from a four-element MessagePack array: character hash,
 * entity id, an int client placeholder id and a ulong terrain-removal placeholder id. Deserialize
 * reads them by position into locals and passes them to the event's constructor.
 */
namespace MessagePack.Formatters
{
    using System.Buffers;

    public sealed class Character_DemolishBuildingEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.DemolishBuildingEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.DemolishBuildingEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            // The two placeholder ids have different widths: index 2 is an int and index 3 a
            // ulong. The reads in Deserialize mirror that.
            writer.Write(value.clientPlaceholderId);
            writer.Write(value.clientTerrainRemovalPlaceholderId);
        }

        public global::Character.DemolishBuildingEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __entityId__ = default(ulong);
            var __clientPlaceholderId__ = default(int);
            var __clientTerrainRemovalPlaceholderId__ = default(ulong);

            // A shorter array leaves the later ids at 0, and elements past index 3 are skipped.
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
                        __clientPlaceholderId__ = reader.ReadInt32();
                        continue;
                    case 3:
                        __clientTerrainRemovalPlaceholderId__ = reader.ReadUInt64();
                        continue;
                    default:
                        reader.Skip();
                        continue;
                }
            }

            // Constructor arguments follow array order, so field order changes must be made in all
            // three places at once.
            var ____result = new global::Character.DemolishBuildingEvent(__characterHash__, __entityId__, __clientPlaceholderId__, __clientTerrainRemovalPlaceholderId__);
            reader.Depth--;
            return ____result;
        }
    }
}
