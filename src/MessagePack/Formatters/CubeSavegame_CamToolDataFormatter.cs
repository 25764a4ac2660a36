/*
 * Converts a CubeSavegame.CamToolData to and from an eight-element MessagePack array: booleans and
 * floats are written and read directly, and the list of saved ghost cameras goes through the
 * resolver's list formatter. Index 3 carries only nil and is skipped on read. Write order and read
 * cases must match index for index.
 */
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters
{
    public sealed class CubeSavegame_CamToolDataFormatter : IMessagePackFormatter<global::CubeSavegame.CamToolData>
    {

        public void Serialize(ref MessagePackWriter writer, global::CubeSavegame.CamToolData value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver formatterResolver = options.Resolver;
            writer.WriteArrayHeader(8);
            writer.Write(value.uiVisible);
            writer.Write(value.charactersVisible);
            writer.Write(value.charactersIdleAnim);
            // Index 3 is written as nil so that the camera list stays at index 4; the reader has
            // no case 3 and skips it.
            writer.WriteNil();
            // GetFormatterWithVerify throws if the resolver cannot supply a formatter for this
            // list type.
            formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<global::CubeSavegame.GhostCameraBase>>().Serialize(ref writer, value.list_savedGhostCameraPositions, options);
            writer.Write(value.cameraFogDistance);
            writer.Write(value.waterMarkVisible);
            writer.Write(value.shadowDistance);
        }

        public global::CubeSavegame.CamToolData Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Steps the nesting depth, with a throw past the security limit; the Depth-- below
            // restores it.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Fields are assigned in place, so any field whose index the array lacks keeps the
            // value from new CamToolData(); a five-element array leaves cameraFogDistance,
            // waterMarkVisible and shadowDistance unset.
            var ____result = new global::CubeSavegame.CamToolData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.uiVisible = reader.ReadBoolean();
                        break;
                    case 1:
                        ____result.charactersVisible = reader.ReadBoolean();
                        break;
                    case 2:
                        ____result.charactersIdleAnim = reader.ReadBoolean();
                        break;
                    // Case 4 follows case 2 because index 3 holds only the nil placeholder.
                    case 4:
                        ____result.list_savedGhostCameraPositions = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<global::CubeSavegame.GhostCameraBase>>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        // ReadSingle reads the element as a float, matching Write of a float value
                        // on the serialize side.
                        ____result.cameraFogDistance = reader.ReadSingle();
                        break;
                    case 6:
                        ____result.waterMarkVisible = reader.ReadBoolean();
                        break;
                    case 7:
                        ____result.shadowDistance = reader.ReadSingle();
                        break;
                    // Handles index 3 and any index past 7, consuming each element so the reader
                    // stays in step.
                    default:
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
