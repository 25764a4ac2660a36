/*
 * Converts the camera tool's settings to and from a thirteen-element MessagePack array of floats,
 * booleans and one int, each identified by its position. Deserialize fills a fresh instance field
 * by field as it reads, so Serialize's write order and the case numbers must match. Null maps to
 * nil in both directions.
 */
namespace MessagePack.Formatters
{
    using System.Buffers;

    public sealed class Character_ClientData_CameraToolData_CameraSettingsDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.ClientData.CameraToolData.CameraSettingsData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.ClientData.CameraToolData.CameraSettingsData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Thirteen matches the thirteen writes below, indices 0 to 12. A new setting needs
            // this count raised and a case 13 added.
            writer.WriteArrayHeader(13);
            writer.Write(value.camSpeed);
            writer.Write(value.adjustInterval);
            writer.Write(value.hideCharacters);
            writer.Write(value.tiltSpeed);
            writer.Write(value.movementType);
            writer.Write(value.moveCharacterWithCamera);
            writer.Write(value.showPOI);
            writer.Write(value.autoSpeedUp);
            writer.Write(value.autoSpeedDown);
            writer.Write(value.autoSpeedLeft);
            writer.Write(value.autoSpeedRight);
            writer.Write(value.autoSpeedFwd);
            writer.Write(value.autoSpeedBwd);
        }

        public global::Character.ClientData.CameraToolData.CameraSettingsData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // Fields are set directly on this instance. Settings missing from a shorter array keep
            // whatever the parameterless constructor assigned, not necessarily their type
            // defaults.
            var ____result = new global::Character.ClientData.CameraToolData.CameraSettingsData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.camSpeed = reader.ReadSingle();
                        continue;
                    case 1:
                        ____result.adjustInterval = reader.ReadSingle();
                        continue;
                    case 2:
                        ____result.hideCharacters = reader.ReadBoolean();
                        continue;
                    case 3:
                        ____result.tiltSpeed = reader.ReadSingle();
                        continue;
                    case 4:
                        // Index 4 is the only int in this layout; the other values are floats at
                        // indices 0, 1 and 3 and booleans elsewhere.
                        ____result.movementType = reader.ReadInt32();
                        continue;
                    case 5:
                        ____result.moveCharacterWithCamera = reader.ReadBoolean();
                        continue;
                    case 6:
                        ____result.showPOI = reader.ReadBoolean();
                        continue;
                    case 7:
                        ____result.autoSpeedUp = reader.ReadBoolean();
                        continue;
                    case 8:
                        ____result.autoSpeedDown = reader.ReadBoolean();
                        continue;
                    case 9:
                        ____result.autoSpeedLeft = reader.ReadBoolean();
                        continue;
                    case 10:
                        ____result.autoSpeedRight = reader.ReadBoolean();
                        continue;
                    case 11:
                        ____result.autoSpeedFwd = reader.ReadBoolean();
                        continue;
                    case 12:
                        ____result.autoSpeedBwd = reader.ReadBoolean();
                        continue;
                    default:
                        // Elements past index 12 are skipped, so data carrying extra settings
                        // still reads.
                        reader.Skip();
                        continue;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }
}
