/*
 * Converts a bulk-demolish event to and from a three-element MessagePack array: the character
 * hash, then the demolition area's position and size as two Vector3Int values written through the
 * resolver's formatter. Deserialize holds the values in locals and constructs the event from them
 * after the loop. Null maps to nil in both directions.
 */
namespace MessagePack.Formatters
{
    using System.Buffers;
    using UnityEngine;

    public sealed class Character_BulkDemolishBuildingEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.BulkDemolishBuildingEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.BulkDemolishBuildingEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            // Position is written before size. Deserialize relies on that order, turning element 1
            // into the position and element 2 into the size.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.demolitionAreaAABB_pos, options);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.demolitionAreaAABB_size, options);
        }

        public global::Character.BulkDemolishBuildingEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __demolitionAreaAABB_pos__ = default(global::UnityEngine.Vector3Int);
            var __demolitionAreaAABB_size__ = default(global::UnityEngine.Vector3Int);

            // With a one-element array, both vectors stay at the default zero vector and the event
            // is still built from them.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        continue;
                    case 1:
                        __demolitionAreaAABB_pos__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        continue;
                    case 2:
                        __demolitionAreaAABB_size__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        continue;
                    default:
                        // Elements after index 2 are skipped without being decoded.
                        reader.Skip();
                        continue;
                }
            }

            // Arguments go to the constructor in array order: hash, position, size.
            var ____result = new global::Character.BulkDemolishBuildingEvent(__characterHash__, __demolitionAreaAABB_pos__, __demolitionAreaAABB_size__);
            reader.Depth--;
            return ____result;
        }
    }
}
