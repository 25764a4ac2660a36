/*
 * Converts ActiveRegion to and from a two-element MessagePack array holding pos and size, each a
 * Vector3Int handled by the resolver's formatter. Serialize writes the value without any null
 * check. Deserialize rejects nil with an exception instead of returning a null result. The read
 * values are assigned to a new ActiveRegion only after the loop has finished.
 */
using System;
using System.Buffers;
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168
#pragma warning disable CS1591 

namespace MessagePack.Formatters
{
    public sealed class ActiveRegionFormatter : IMessagePackFormatter<global::ActiveRegion>
    {

        public void Serialize(ref MessagePackWriter writer, global::ActiveRegion value, MessagePackSerializerOptions options)
        {
            IFormatterResolver formatterResolver = options.Resolver;
            // pos is written first and size second; Deserialize relies on that order.
            writer.WriteArrayHeader(2);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.pos, options);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.size, options);
        }

        public global::ActiveRegion Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                // A nil element cannot yield a usable ActiveRegion here, so reading fails
                // outright.
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            // The nested Vector3Int reads are counted one level below this one.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Both vectors start at their defaults (0, 0, 0), which is what they keep if the array
            // is shorter.
            var __pos__ = default(global::UnityEngine.Vector3Int);
            var __size__ = default(global::UnityEngine.Vector3Int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __pos__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        __size__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        break;
                    default:
                        // Extra elements are skipped.
                        reader.Skip();
                        break;
                }
            }

            // The values are assigned after construction, so only pos and size are overwritten;
            // any other field keeps its constructed value.
            var ____result = new global::ActiveRegion();
            ____result.pos = __pos__;
            ____result.size = __size__;
            // Balances DepthStep.
            reader.Depth--;
            return ____result;
        }
    }
}
