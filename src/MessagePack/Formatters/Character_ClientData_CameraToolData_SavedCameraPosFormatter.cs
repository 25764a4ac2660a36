/*
 * Converts a saved camera position to and from a nine-element MessagePack array. It holds a nested
 * settings object, a name and its ulong hash, an int camera type, a flag, a Vector3 position and
 * three float arrays. Most values go through formatters from the options' resolver, so the nested
 * settings are handled by whatever formatter the resolver supplies for that type. Deserialize
 * assigns each element by index to a fresh instance.
 */
namespace MessagePack.Formatters
{
    using System;
    using System.Buffers;

    public sealed class Character_ClientData_CameraToolData_SavedCameraPosFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.ClientData.CameraToolData.SavedCameraPos>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.ClientData.CameraToolData.SavedCameraPos value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(9);
            // If the resolver returns the settings formatter shown above, a null settings object
            // is written as nil and comes back as null.
            formatterResolver.GetFormatterWithVerify<global::Character.ClientData.CameraToolData.CameraSettingsData>().Serialize(ref writer, value.settings, options);
            formatterResolver.GetFormatterWithVerify<global::System.String>().Serialize(ref writer, value.name, options);
            writer.Write(value.nameHash);
            writer.Write(value.camType);
            writer.Write(value.includePosData);
            // The position is written whether or not includePosData is set, so the element count
            // stays at nine.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3>().Serialize(ref writer, value.pos, options);
            // The three float arrays go through the resolver's array formatter, which writes nil
            // for a null array.
            formatterResolver.GetFormatterWithVerify<global::System.Single[]>().Serialize(ref writer, value.rot_base, options);
            formatterResolver.GetFormatterWithVerify<global::System.Single[]>().Serialize(ref writer, value.rot_sublevel, options);
            formatterResolver.GetFormatterWithVerify<global::System.Single[]>().Serialize(ref writer, value.poiMarkerPos, options);
        }

        public global::Character.ClientData.CameraToolData.SavedCameraPos Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Reading the nested settings steps the depth once more inside this object, which
            // counts toward the same limit.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // As in the settings formatter, fields not present in a short array keep the values
            // the parameterless constructor gave them.
            var ____result = new global::Character.ClientData.CameraToolData.SavedCameraPos();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.settings = formatterResolver.GetFormatterWithVerify<global::Character.ClientData.CameraToolData.CameraSettingsData>().Deserialize(ref reader, options);
                        continue;
                    case 1:
                        ____result.name = formatterResolver.GetFormatterWithVerify<global::System.String>().Deserialize(ref reader, options);
                        continue;
                    case 2:
                        ____result.nameHash = reader.ReadUInt64();
                        continue;
                    case 3:
                        ____result.camType = reader.ReadInt32();
                        continue;
                    case 4:
                        ____result.includePosData = reader.ReadBoolean();
                        continue;
                    case 5:
                        ____result.pos = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3>().Deserialize(ref reader, options);
                        continue;
                    case 6:
                        ____result.rot_base = formatterResolver.GetFormatterWithVerify<global::System.Single[]>().Deserialize(ref reader, options);
                        continue;
                    case 7:
                        ____result.rot_sublevel = formatterResolver.GetFormatterWithVerify<global::System.Single[]>().Deserialize(ref reader, options);
                        continue;
                    case 8:
                        // Index 8 is the last known element; anything after it is skipped by the
                        // default case.
                        ____result.poiMarkerPos = formatterResolver.GetFormatterWithVerify<global::System.Single[]>().Deserialize(ref reader, options);
                        continue;
                    default:
                        reader.Skip();
                        continue;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }
}
