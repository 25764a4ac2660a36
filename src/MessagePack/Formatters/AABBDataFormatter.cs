/*
 * Converts AABBData to and from a one-element MessagePack array holding its list_aabbs field. The
 * list, and each AABB3D inside it, is handed to formatters obtained from the options' resolver. A
 * null AABBData maps to nil and back.
 */
using System.Buffers;
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168
#pragma warning disable CS1591 

namespace MessagePack.Formatters
{
    public sealed class AABBDataFormatter : IMessagePackFormatter<global::AABBData>
    {

        public void Serialize(ref MessagePackWriter writer, global::AABBData value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver formatterResolver = options.Resolver;
            // Even a single field is wrapped in an array, so the reader can apply the same
            // positional loop and the same skipping of extra elements as for wider types.
            writer.WriteArrayHeader(1);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::AABB3D>>().Serialize(ref writer, value.list_aabbs, options);
        }

        public global::AABBData Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Counts one level of nesting against the security depth limit; the list's own
            // elements add further levels as they are read.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            // An empty array (length 0) gives an AABBData whose list_aabbs keeps its constructed
            // value.
            var length = reader.ReadArrayHeader();
            var ____result = new global::AABBData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.list_aabbs = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::AABB3D>>().Deserialize(ref reader, options);
                        break;
                    default:
                        // Any element after the first is skipped.
                        reader.Skip();
                        break;
                }
            }

            // Restores the depth raised by DepthStep before returning.
            reader.Depth--;
            return ____result;
        }
    }
}
