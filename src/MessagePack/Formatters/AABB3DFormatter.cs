/*
 * Converts AABB3D objects to and from a ten-element MessagePack array in which position, not name,
 * identifies each field. The first nine elements are integers in a fixed order. The tenth is the
 * next AABB3D, written and read through the options' resolver, so a chain of linked boxes nests
 * one array inside the previous one. Serialize and Deserialize must keep the same element order. A
 * null box maps to MessagePack nil and back.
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
    public sealed class AABB3DFormatter : IMessagePackFormatter<global::AABB3D>
    {

        public void Serialize(ref MessagePackWriter writer, global::AABB3D value, MessagePackSerializerOptions options)
        {
            // A null box, including the end of a next chain, is written as a single nil so that
            // Deserialize can return null for it.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver formatterResolver = options.Resolver;
            // The count of 10 must match the ten writes below; if the count and the writes
            // disagree, every value after this object in the stream is misread.
            writer.WriteArrayHeader(10);
            writer.Write(value.x0);
            writer.Write(value.y0);
            writer.Write(value.z0);
            writer.Write(value.wx);
            writer.Write(value.wy);
            writer.Write(value.wz);
            writer.Write(value.x1);
            writer.Write(value.y1);
            writer.Write(value.z1);
            // The next link goes through whatever formatter the resolver holds for AABB3D, so a
            // chain is written as arrays nested one level deeper per link.
            formatterResolver.GetFormatterWithVerify<global::AABB3D>().Serialize(ref writer, value.next, options);
        }

        public global::AABB3D Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Each nested next link passes through this step again, so every link adds one to the
            // reader depth. A chain deeper than the security options' limit fails here instead of
            // recursing further.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Values are stored into a fresh instance as they are read. Any element missing from a
            // shorter array keeps whatever the parameterless constructor gave that field.
            var ____result = new global::AABB3D();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadInt32 fails when the stored integer lies outside the int range.
                        ____result.x0 = reader.ReadInt32();
                        break;
                    case 1:
                        ____result.y0 = reader.ReadInt32();
                        break;
                    case 2:
                        ____result.z0 = reader.ReadInt32();
                        break;
                    case 3:
                        ____result.wx = reader.ReadInt32();
                        break;
                    case 4:
                        ____result.wy = reader.ReadInt32();
                        break;
                    case 5:
                        ____result.wz = reader.ReadInt32();
                        break;
                    case 6:
                        ____result.x1 = reader.ReadInt32();
                        break;
                    case 7:
                        ____result.y1 = reader.ReadInt32();
                        break;
                    case 8:
                        ____result.z1 = reader.ReadInt32();
                        break;
                    case 9:
                        ____result.next = formatterResolver.GetFormatterWithVerify<global::AABB3D>().Deserialize(ref reader, options);
                        break;
                    // Elements past index 9 are skipped one at a time so the reader stays aligned
                    // with the following data.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Balances the DepthStep above. An exception thrown earlier leaves the method before
            // this line runs.
            reader.Depth--;
            return ____result;
        }
    }
}
