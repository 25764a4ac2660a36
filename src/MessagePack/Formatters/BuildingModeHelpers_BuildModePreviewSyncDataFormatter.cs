/*
 * Converts BuildingModeHelpers.BuildModePreviewSyncData to and from a fourteen-element MessagePack
 * array. Vector3, Quaternion, DragModeWorkingData.SyncData and Vector3Int fields are delegated to
 * the resolver's formatters, and the remaining fields are plain integers and booleans. Serialize
 * writes the value without a null check, and Deserialize throws on nil. Unlike the
 * constructor-based formatters, Deserialize stores each element straight into a new instance as
 * soon as it is read. Element positions tie the writes to the read cases, so the two must change
 * together.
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
    public sealed class BuildingModeHelpers_BuildModePreviewSyncDataFormatter : IMessagePackFormatter<global::BuildingModeHelpers.BuildModePreviewSyncData>
    {

        public void Serialize(ref MessagePackWriter writer, global::BuildingModeHelpers.BuildModePreviewSyncData value, MessagePackSerializerOptions options)
        {
            IFormatterResolver formatterResolver = options.Resolver;
            // The count of 14 covers characterHash at index 0 through dragMode_hasEnoughItems at
            // index 13.
            writer.WriteArrayHeader(14);
            writer.Write(value.characterHash);
            writer.Write(value.itemTemplateId);
            writer.Write(value.botId);
            writer.Write(value.itemMode);
            writer.Write(value.regularPlaceholderVisible);
            // The regular_ fields for position, orientation and buildability occupy indices 5 to
            // 9.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3>().Serialize(ref writer, value.regular_position, options);
            writer.Write(value.regular_buildOrientationY);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Quaternion>().Serialize(ref writer, value.regular_buildOrientationUnlocked, options);
            writer.Write(value.regular_isBuildable);
            writer.Write(value.regular_isUpgrade);
            writer.Write(value.dragModeActive);
            // The nested drag-mode data is written by its own resolved formatter, which adds one
            // array level inside this one.
            formatterResolver.GetFormatterWithVerify<global::BuildingModeHelpers.DragModeWorkingData.SyncData>().Serialize(ref writer, value.dragModeSyncData, options);
            // dragMode_targetCube is written as a Vector3Int through the resolver, right after the
            // drag-mode data.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.dragMode_targetCube, options);
            writer.Write(value.dragMode_hasEnoughItems);
        }

        public global::BuildingModeHelpers.BuildModePreviewSyncData Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                // A nil element is refused with an exception rather than returned as a default
                // instance.
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            // The nested formatters for the vector, quaternion and drag-mode data each add a level
            // below this one against the depth limit.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Fields are filled directly as they are read, so any element missing from a shorter
            // array leaves the value from the parameterless constructor. For example, with length
            // 11, dragModeSyncData, dragMode_targetCube and dragMode_hasEnoughItems keep their
            // defaults.
            var ____result = new global::BuildingModeHelpers.BuildModePreviewSyncData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.characterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        ____result.itemTemplateId = reader.ReadUInt64();
                        break;
                    case 2:
                        ____result.botId = reader.ReadUInt64();
                        break;
                    case 3:
                        // itemMode is a signed 32-bit integer, and ReadInt32 fails on a value
                        // outside that range.
                        ____result.itemMode = reader.ReadInt32();
                        break;
                    case 4:
                        ____result.regularPlaceholderVisible = reader.ReadBoolean();
                        break;
                    case 5:
                        // The Vector3 formatter reads one nested value here.
                        ____result.regular_position = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3>().Deserialize(ref reader, options);
                        break;
                    case 6:
                        ____result.regular_buildOrientationY = reader.ReadInt32();
                        break;
                    case 7:
                        ____result.regular_buildOrientationUnlocked = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Quaternion>().Deserialize(ref reader, options);
                        break;
                    case 8:
                        ____result.regular_isBuildable = reader.ReadBoolean();
                        break;
                    case 9:
                        ____result.regular_isUpgrade = reader.ReadBoolean();
                        break;
                    case 10:
                        ____result.dragModeActive = reader.ReadBoolean();
                        break;
                    case 11:
                        // The drag-mode data is read by the same resolved formatter type that
                        // Serialize used, so the two stay symmetric.
                        ____result.dragModeSyncData = formatterResolver.GetFormatterWithVerify<global::BuildingModeHelpers.DragModeWorkingData.SyncData>().Deserialize(ref reader, options);
                        break;
                    case 12:
                        ____result.dragMode_targetCube = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        break;
                    case 13:
                        ____result.dragMode_hasEnoughItems = reader.ReadBoolean();
                        break;
                    default:
                        // Elements beyond index 13 are skipped.
                        reader.Skip();
                        break;
                }
            }

            // Undoes DepthStep.
            reader.Depth--;
            return ____result;
        }
    }
}
