/*
 * Converts CubeAnalyticsData to and from a six-element MessagePack array of booleans, one element
 * per labNN_built field in order 01 to 06. Every element is a primitive, so neither direction
 * looks up a formatter from the resolver.
 */
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters
{
    public sealed class CubeAnalyticsDataFormatter : IMessagePackFormatter<global::CubeAnalyticsData>
    {

        public void Serialize(ref MessagePackWriter writer, global::CubeAnalyticsData value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            
            writer.WriteArrayHeader(6);
            writer.Write(value.lab01_built);
            writer.Write(value.lab02_built);
            writer.Write(value.lab03_built);
            writer.Write(value.lab04_built);
            writer.Write(value.lab05_built);
            writer.Write(value.lab06_built);
        }

        public global::CubeAnalyticsData Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the nesting depth and checks it against the security limit; the Depth-- at
            // the end restores it for the caller.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // The object is created first and filled in place, so any flag whose position the
            // array lacks keeps the value new CubeAnalyticsData() gives it; a three-element array
            // sets only lab01 to lab03.
            var ____result = new global::CubeAnalyticsData();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadBoolean throws if the element is not a MessagePack boolean, so a nil
                        // in any of these positions fails the whole read.
                        ____result.lab01_built = reader.ReadBoolean();
                        break;
                    case 1:
                        ____result.lab02_built = reader.ReadBoolean();
                        break;
                    case 2:
                        ____result.lab03_built = reader.ReadBoolean();
                        break;
                    case 3:
                        ____result.lab04_built = reader.ReadBoolean();
                        break;
                    case 4:
                        ____result.lab05_built = reader.ReadBoolean();
                        break;
                    case 5:
                        ____result.lab06_built = reader.ReadBoolean();
                        break;
                    default:
                        // Elements past index 5 are skipped whole, so data written with more
                        // positions still reads.
                        reader.Skip();
                        break;
                }
            }
            reader.Depth--;
            return ____result;
        }
    }
}


#pragma warning restore 168, 219, 414
