/*
 * Converts the building-mode drag sync data to and from a seven-element MessagePack array. Each
 * value is identified by its position in the array, not by a name. Serialize writes the fields in
 * a fixed order and Deserialize reads them back by index, so the two lists must stay aligned:
 * element 4 is dragWallLock on both sides. Vector, quaternion and orientation values go through
 * formatters taken from the options' resolver, and the two int fields are written directly. A null
 * object is written as a single nil and read back as null.
 */
namespace MessagePack.Formatters
{
    using System.Buffers;

    public sealed class BuildingModeHelpers_DragModeWorkingData_SyncDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::BuildingModeHelpers.DragModeWorkingData.SyncData>
    {

        /// <summary>
        /// For a non-null object, writes a header of 7 and then the fields in index order 0 to 6.
        /// Adding a field means raising that count and appending a matching case in Deserialize at
        /// the same index.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::BuildingModeHelpers.DragModeWorkingData.SyncData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // This count must equal the number of values written below. Otherwise a reader would
            // take the following data as elements of this object.
            writer.WriteArrayHeader(7);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.dragStartPos, options);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.dragPlaceholderSizeAfterRotation, options);
            formatterResolver.GetFormatterWithVerify<global::BuildingManager.BuildOrientation>().Serialize(ref writer, value.dragStartOrientationY, options);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Quaternion>().Serialize(ref writer, value.dragStartOrientationUnlocked, options);
            writer.Write(value.dragWallLock);
            writer.Write(value.dragSlopeOrientationY);
            // The slope quaternion is the last element, index 6. New fields belong after it so
            // that older data, which stops here, still lines up.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Quaternion>().Serialize(ref writer, value.dragSlopeOrientationUnlocked, options);
        }

        public global::BuildingModeHelpers.DragModeWorkingData.SyncData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the reader's nesting depth and throws once it passes the limit in the
            // options' security settings. The decrement just before returning restores the depth
            // for the next sibling value.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // The loop runs over however many elements the array really holds. With 5 elements,
            // indices 5 and 6 are never read and those two fields keep their type defaults. With 9
            // elements, the last two are skipped.
            var length = reader.ReadArrayHeader();
            var __dragStartPos__ = default(global::UnityEngine.Vector3Int);
            var __dragPlaceholderSizeAfterRotation__ = default(global::UnityEngine.Vector3Int);
            var __dragStartOrientationY__ = default(global::BuildingManager.BuildOrientation);
            var __dragStartOrientationUnlocked__ = default(global::UnityEngine.Quaternion);
            var __dragWallLock__ = default(int);
            var __dragSlopeOrientationY__ = default(int);
            var __dragSlopeOrientationUnlocked__ = default(global::UnityEngine.Quaternion);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __dragStartPos__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        continue;
                    case 1:
                        __dragPlaceholderSizeAfterRotation__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        continue;
                    case 2:
                        __dragStartOrientationY__ = formatterResolver.GetFormatterWithVerify<global::BuildingManager.BuildOrientation>().Deserialize(ref reader, options);
                        continue;
                    case 3:
                        __dragStartOrientationUnlocked__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Quaternion>().Deserialize(ref reader, options);
                        continue;
                    case 4:
                        __dragWallLock__ = reader.ReadInt32();
                        continue;
                    case 5:
                        __dragSlopeOrientationY__ = reader.ReadInt32();
                        continue;
                    case 6:
                        __dragSlopeOrientationUnlocked__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Quaternion>().Deserialize(ref reader, options);
                        continue;
                    default:
                        // Skips an element past index 6 whole, nested content included, so data
                        // carrying extra trailing fields still reads.
                        reader.Skip();
                        continue;
                }
            }

            // The fields are assigned only after the loop, and every one of them is assigned. An
            // element missing from the input therefore ends up as its type default, overriding
            // whatever the constructor may have set.
            var ____result = new global::BuildingModeHelpers.DragModeWorkingData.SyncData();
            ____result.dragStartPos = __dragStartPos__;
            ____result.dragPlaceholderSizeAfterRotation = __dragPlaceholderSizeAfterRotation__;
            ____result.dragStartOrientationY = __dragStartOrientationY__;
            ____result.dragStartOrientationUnlocked = __dragStartOrientationUnlocked__;
            ____result.dragWallLock = __dragWallLock__;
            ____result.dragSlopeOrientationY = __dragSlopeOrientationY__;
            ____result.dragSlopeOrientationUnlocked = __dragSlopeOrientationUnlocked__;
            reader.Depth--;
            return ____result;
        }
    }
}
