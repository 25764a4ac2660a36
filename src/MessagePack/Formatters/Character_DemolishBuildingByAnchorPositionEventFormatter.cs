/*
 * Converts a demolish-by-anchor-position event to and from a five-element MessagePack array. It
 * holds the character hash, the Vector3Int anchor position, a ulong bot id and two int placeholder
 * ids. Only the anchor uses a resolver formatter; the rest are written directly. Deserialize
 * collects values by index and builds the event through its constructor.
 */
namespace MessagePack.Formatters
{
    using System.Buffers;
    using UnityEngine;

    public sealed class Character_DemolishBuildingByAnchorPositionEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.DemolishBuildingByAnchorPositionEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.DemolishBuildingByAnchorPositionEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            writer.Write(value.characterHash);
            // The anchor position sits at index 1 and is written through the resolver's Vector3Int
            // formatter.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.anchorPosition, options);
            writer.Write(value.botId);
            writer.Write(value.triggeringFadeInPlaceholderId);
            writer.Write(value.demolishPlaceholderId);
        }

        public global::Character.DemolishBuildingByAnchorPositionEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __anchorPosition__ = default(global::UnityEngine.Vector3Int);
            var __botId__ = default(ulong);
            var __triggeringFadeInPlaceholderId__ = default(int);
            var __demolishPlaceholderId__ = default(int);

            // Each element is matched by index. A short array leaves later ids at 0, and elements
            // after index 4 are skipped.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        continue;
                    case 1:
                        __anchorPosition__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        continue;
                    case 2:
                        __botId__ = reader.ReadUInt64();
                        continue;
                    case 3:
                        // The two placeholder ids at indices 3 and 4 are 32-bit ints, unlike the
                        // ulong bot id at index 2. Each read method must keep matching its field's
                        // type.
                        __triggeringFadeInPlaceholderId__ = reader.ReadInt32();
                        continue;
                    case 4:
                        __demolishPlaceholderId__ = reader.ReadInt32();
                        continue;
                    default:
                        reader.Skip();
                        continue;
                }
            }

            // Constructor arguments follow array indices 0 to 4.
            var ____result = new global::Character.DemolishBuildingByAnchorPositionEvent(__characterHash__, __anchorPosition__, __botId__, __triggeringFadeInPlaceholderId__, __demolishPlaceholderId__);
            reader.Depth--;
            return ____result;
        }
    }
}
