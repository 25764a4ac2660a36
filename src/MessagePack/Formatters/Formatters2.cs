/*
 * Converts savegame objects to and from MessagePack, with one formatter for each type. Each object
 * is stored as an array whose element positions stand for fields. Serialize writes nil for a null
 * object. Otherwise it writes an array header with the field count, then each field in a fixed
 * order. Strings, arrays, lists, dictionaries, sets, Vector3 and nested objects go through
 * formatters taken from options.Resolver. Deserialize turns nil back into null. Otherwise it takes
 * a depth step, builds a fresh object, assigns each element by its index, skips unknown indexes
 * and lowers reader.Depth at the end. The write order in each Serialize and the case numbers in
 * its Deserialize must stay in step.
 */
using System.Collections.Generic;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Internal;
namespace MessagePack.Formatters
{
    // CubeSavegame.DynamiteEntityData
    public sealed class CubeSavegame_DynamiteEntityDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.DynamiteEntityData>
    {
        /// <summary>
        /// Writes a six-element array in this order: the three unsigned ids, the long array, the
        /// float array, then chunkId. Positions 0 to 5 match the case numbers in Deserialize.
        /// Reordering only one side would put values into the wrong fields on load, or make a typed
        /// read fail when it meets an array instead of an integer.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.DynamiteEntityData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null object becomes a single nil instead of an array. Deserialize checks for this
            // first with TryReadNil and returns null for it.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            var formatterResolver = options.Resolver;
            // The header count must equal the number of values written after it. If it were larger
            // or smaller, the reader would run past this object or stop inside it, and everything
            // after it in the stream would be misread.
            writer.WriteArrayHeader(6);
            writer.Write(value.id);
            writer.Write(value.relatedCharacterHash);
            writer.Write(value.relatedItemTemplateId);
            // Array fields are handed to the formatter the resolver supplies for long[]. How the
            // array is encoded, including when it is null, is decided there and not in this
            // method.
            formatterResolver.GetFormatterWithVerify<long[]>()
                .Serialize(ref writer, value.positionAfterLanding_fpm, options);
            formatterResolver.GetFormatterWithVerify<float[]>()
                .Serialize(ref writer, value.rotation, options);
            writer.Write(value.chunkId);
        }
        /// <summary>
        /// Reads back the array that Serialize writes, one index at a time. Fields with no element
        /// in the data keep the values the parameterless constructor gave them. For example, a
        /// stored length of 4 fills id, relatedCharacterHash, relatedItemTemplateId and
        /// positionAfterLanding_fpm, and leaves rotation and chunkId unchanged.
        /// </summary>
        public global::CubeSavegame.DynamiteEntityData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            // DepthStep raises the reader's nesting depth and checks it against the security depth
            // limit in the options. The decrement just before the return undoes it.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // The stored value must be a MessagePack array. ReadArrayHeader does not accept a map
            // here, so data written with named keys cannot be read by this formatter.
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.DynamiteEntityData();
            // The loop runs over the count stored in the data, not over the six fields this type
            // has. Data with fewer elements still loads, and data with more elements is read
            // without losing its place.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The first three slots are all read as unsigned 64-bit integers. A
                        // negative stored integer cannot be read this way.
                        ____result.id = reader.ReadUInt64();
                        break;
                    case 1:
                        ____result.relatedCharacterHash = reader.ReadUInt64();
                        break;
                    case 2:
                        ____result.relatedItemTemplateId = reader.ReadUInt64();
                        break;
                    case 3:
                        ____result.positionAfterLanding_fpm = formatterResolver.GetFormatterWithVerify<long[]>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        ____result.rotation = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        ____result.chunkId = reader.ReadUInt64();
                        break;
                    // Skip consumes one whole element, including any nested arrays or maps inside
                    // it. Indexes past 5 are therefore dropped, and the value that follows this
                    // object is still read from the right position.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Undoes the DepthStep increment from the start of the method. Without it, the next
            // values read at the same level would be checked as though they were one level deeper.
            reader.Depth--;
            return ____result;
        }
    }

    // CubeSavegame.GhostCameraCircle
    public sealed class CubeSavegame_GhostCameraCircleFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.GhostCameraCircle>
    {
        /// <summary>
        /// Writes 17 elements: name, camType, four floats, seven booleans, then pos, rot,
        /// poiMarkerPos and poiVisible. The first 14 use the same positions as the
        /// GhostCameraDefault and GhostCameraPOI layouts.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.GhostCameraCircle value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            var formatterResolver = options.Resolver;
            // The count 17 covers every Write call and every formatter call below, each of which
            // adds exactly one element to the array.
            writer.WriteArrayHeader(17);
            // name goes through the string formatter from the resolver, not through a direct write
            // call.
            formatterResolver.GetFormatterWithVerify<string>()
                .Serialize(ref writer, value.name, options);
            writer.Write(value.camType);
            writer.Write(value.camSpeed);
            writer.Write(value.camSpeedAdjustInterval);
            writer.Write(value.mouseXSensitivity);
            writer.Write(value.mouseYSensitivity);
            writer.Write(value.charactersVisible);
            writer.Write(value.autoSpeedUp);
            writer.Write(value.autoSpeedDown);
            writer.Write(value.autoSpeedLeft);
            writer.Write(value.autoSpeedRight);
            writer.Write(value.autoSpeedFwd);
            writer.Write(value.autoSpeedBwd);
            // pos is a Unity Vector3 struct, so its encoding comes from whatever formatter the
            // resolver returns for Vector3. GetFormatterWithVerify throws if the resolver in
            // options has no formatter for that type.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3>()
                .Serialize(ref writer, value.pos, options);
            formatterResolver.GetFormatterWithVerify<float[]>()
                .Serialize(ref writer, value.rot, options);
            formatterResolver.GetFormatterWithVerify<float[]>()
                .Serialize(ref writer, value.poiMarkerPos, options);
            writer.Write(value.poiVisible);
        }
        /// <summary>
        /// Reads the 17-element layout back by index. Data that ends after 16 elements, the length
        /// of the GhostCameraDefault layout, leaves poiVisible at its constructor value.
        /// </summary>
        public global::CubeSavegame.GhostCameraCircle Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.GhostCameraCircle();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.name = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // camType is read as a 32-bit signed integer. A stored integer outside
                        // that range makes the read throw instead of being cut down to fit.
                        ____result.camType = reader.ReadInt32();
                        break;
                    case 2:
                        ____result.camSpeed = reader.ReadSingle();
                        break;
                    case 3:
                        ____result.camSpeedAdjustInterval = reader.ReadSingle();
                        break;
                    case 4:
                        ____result.mouseXSensitivity = reader.ReadSingle();
                        break;
                    case 5:
                        ____result.mouseYSensitivity = reader.ReadSingle();
                        break;
                    case 6:
                        // Indexes 6 to 12 are the seven booleans, in the order Serialize writes
                        // them: charactersVisible, then up, down, left, right, forward and
                        // backward.
                        ____result.charactersVisible = reader.ReadBoolean();
                        break;
                    case 7:
                        ____result.autoSpeedUp = reader.ReadBoolean();
                        break;
                    case 8:
                        ____result.autoSpeedDown = reader.ReadBoolean();
                        break;
                    case 9:
                        ____result.autoSpeedLeft = reader.ReadBoolean();
                        break;
                    case 10:
                        ____result.autoSpeedRight = reader.ReadBoolean();
                        break;
                    case 11:
                        ____result.autoSpeedFwd = reader.ReadBoolean();
                        break;
                    case 12:
                        ____result.autoSpeedBwd = reader.ReadBoolean();
                        break;
                    case 13:
                        // The Vector3 is read with the same resolver formatter that Serialize
                        // used, so the encoding must be understood by both sides.
                        ____result.pos = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3>().Deserialize(ref reader, options);
                        break;
                    case 14:
                        ____result.rot = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                        break;
                    case 15:
                        ____result.poiMarkerPos = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                        break;
                    // Index 16 is the last index this formatter knows. Any element at 17 or later
                    // reaches the default case.
                    case 16:
                        ____result.poiVisible = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

    // CubeSavegame.GhostCameraDefault
    public sealed class CubeSavegame_GhostCameraDefaultFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.GhostCameraDefault>
    {
        /// <summary>
        /// Has the same first 14 elements as the circle and POI layouts. Indexes 14 and 15 hold two
        /// float arrays for orientation, and there is no trailing visibility flag, so the array has
        /// 16 elements.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.GhostCameraDefault value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            var formatterResolver = options.Resolver;
            // The count is 16, one less than the circle and POI formatters write, because there is
            // no poiVisible element.
            writer.WriteArrayHeader(16);
            formatterResolver.GetFormatterWithVerify<string>()
                .Serialize(ref writer, value.name, options);
            writer.Write(value.camType);
            writer.Write(value.camSpeed);
            writer.Write(value.camSpeedAdjustInterval);
            writer.Write(value.mouseXSensitivity);
            writer.Write(value.mouseYSensitivity);
            writer.Write(value.charactersVisible);
            writer.Write(value.autoSpeedUp);
            writer.Write(value.autoSpeedDown);
            writer.Write(value.autoSpeedLeft);
            writer.Write(value.autoSpeedRight);
            writer.Write(value.autoSpeedFwd);
            writer.Write(value.autoSpeedBwd);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3>()
                .Serialize(ref writer, value.pos, options);
            formatterResolver.GetFormatterWithVerify<float[]>()
                .Serialize(ref writer, value.orientationTopLevel, options);
            formatterResolver.GetFormatterWithVerify<float[]>()
                .Serialize(ref writer, value.orientationSubLevel, options);
        }
        /// <summary>
        /// Reads the 16-element layout back by index. Data of any other length is also accepted:
        /// missing fields keep their constructor values and extra elements are skipped.
        /// </summary>
        public global::CubeSavegame.GhostCameraDefault Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.GhostCameraDefault();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.name = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        ____result.camType = reader.ReadInt32();
                        break;
                    case 2:
                        ____result.camSpeed = reader.ReadSingle();
                        break;
                    case 3:
                        ____result.camSpeedAdjustInterval = reader.ReadSingle();
                        break;
                    case 4:
                        ____result.mouseXSensitivity = reader.ReadSingle();
                        break;
                    case 5:
                        ____result.mouseYSensitivity = reader.ReadSingle();
                        break;
                    case 6:
                        ____result.charactersVisible = reader.ReadBoolean();
                        break;
                    case 7:
                        ____result.autoSpeedUp = reader.ReadBoolean();
                        break;
                    case 8:
                        ____result.autoSpeedDown = reader.ReadBoolean();
                        break;
                    case 9:
                        ____result.autoSpeedLeft = reader.ReadBoolean();
                        break;
                    case 10:
                        ____result.autoSpeedRight = reader.ReadBoolean();
                        break;
                    case 11:
                        ____result.autoSpeedFwd = reader.ReadBoolean();
                        break;
                    case 12:
                        ____result.autoSpeedBwd = reader.ReadBoolean();
                        break;
                    case 13:
                        ____result.pos = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3>().Deserialize(ref reader, options);
                        break;
                    case 14:
                        // Indexes 14 and 15 hold the same kind of float arrays that the circle and
                        // POI layouts use for rot and poiMarkerPos. Here they are stored as
                        // orientationTopLevel and orientationSubLevel.
                        ____result.orientationTopLevel = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                        break;
                    case 15:
                        ____result.orientationSubLevel = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                        break;
                    // An element at index 16, such as the poiVisible flag at the end of a
                    // 17-element layout, is skipped here without being read as a field.
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

    // CubeSavegame.GhostCameraPOI
    public sealed class CubeSavegame_GhostCameraPOIFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.GhostCameraPOI>
    {
        /// <summary>
        /// Writes field by field the same 17-element layout as the GhostCameraCircle formatter.
        /// Both formatters use the same index for each field name, so changes to one layout have to
        /// be made in the other as well if they are to stay alike.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.GhostCameraPOI value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            var formatterResolver = options.Resolver;
            // The count is 17, the same as the circle layout: fourteen shared elements followed by
            // rot, poiMarkerPos and poiVisible.
            writer.WriteArrayHeader(17);
            formatterResolver.GetFormatterWithVerify<string>()
                .Serialize(ref writer, value.name, options);
            writer.Write(value.camType);
            writer.Write(value.camSpeed);
            writer.Write(value.camSpeedAdjustInterval);
            writer.Write(value.mouseXSensitivity);
            writer.Write(value.mouseYSensitivity);
            writer.Write(value.charactersVisible);
            writer.Write(value.autoSpeedUp);
            writer.Write(value.autoSpeedDown);
            writer.Write(value.autoSpeedLeft);
            writer.Write(value.autoSpeedRight);
            writer.Write(value.autoSpeedFwd);
            writer.Write(value.autoSpeedBwd);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3>()
                .Serialize(ref writer, value.pos, options);
            formatterResolver.GetFormatterWithVerify<float[]>()
                .Serialize(ref writer, value.rot, options);
            formatterResolver.GetFormatterWithVerify<float[]>()
                .Serialize(ref writer, value.poiMarkerPos, options);
            writer.Write(value.poiVisible);
        }
        /// <summary>
        /// Reads the 17-element layout into a new GhostCameraPOI, one index at a time. Missing
        /// trailing elements leave their fields at constructor values.
        /// </summary>
        public global::CubeSavegame.GhostCameraPOI Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.GhostCameraPOI();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.name = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        ____result.camType = reader.ReadInt32();
                        break;
                    case 2:
                        ____result.camSpeed = reader.ReadSingle();
                        break;
                    case 3:
                        ____result.camSpeedAdjustInterval = reader.ReadSingle();
                        break;
                    case 4:
                        ____result.mouseXSensitivity = reader.ReadSingle();
                        break;
                    case 5:
                        ____result.mouseYSensitivity = reader.ReadSingle();
                        break;
                    case 6:
                        ____result.charactersVisible = reader.ReadBoolean();
                        break;
                    case 7:
                        ____result.autoSpeedUp = reader.ReadBoolean();
                        break;
                    case 8:
                        ____result.autoSpeedDown = reader.ReadBoolean();
                        break;
                    case 9:
                        ____result.autoSpeedLeft = reader.ReadBoolean();
                        break;
                    case 10:
                        ____result.autoSpeedRight = reader.ReadBoolean();
                        break;
                    case 11:
                        ____result.autoSpeedFwd = reader.ReadBoolean();
                        break;
                    case 12:
                        ____result.autoSpeedBwd = reader.ReadBoolean();
                        break;
                    case 13:
                        ____result.pos = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3>().Deserialize(ref reader, options);
                        break;
                    case 14:
                        ____result.rot = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                        break;
                    case 15:
                        // poiMarkerPos is read through the resolver's float[] formatter, the same
                        // one used for rot at index 14.
                        ____result.poiMarkerPos = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                        break;
                    case 16:
                        // poiVisible is read last. A 16-element array never reaches this case.
                        ____result.poiVisible = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

    // CubeSavegame.InfoDatabaseData
    public sealed class CubeSavegame_InfoDatabaseDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.InfoDatabaseData>
    {
        /// <summary>
        /// Wraps the one list in a one-element array instead of writing the list on its own. This
        /// keeps the same index-based shape as the other formatters and leaves room for fields to
        /// be added at later indexes.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.InfoDatabaseData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(1);
            // The list of unsigned ids is encoded by the resolver's formatter for List<ulong>,
            // which also decides how a null list is written.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>()
                .Serialize(ref writer, value.list_globallyUnlockedMessages, options);
        }
        /// <summary>
        /// An empty stored array of length 0 produces a new object whose list is left as the
        /// constructor sets it, because the loop body never runs.
        /// </summary>
        public global::CubeSavegame.InfoDatabaseData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.InfoDatabaseData();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The list is replaced as a whole by the deserialized one. Nothing from
                        // any list the constructor made is kept.
                        ____result.list_globallyUnlockedMessages = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

    // CubeSavegame.LibData
    public sealed class CubeSavegame_LibDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.LibData>
    {
        /// <summary>
        /// Uses no resolver. Both byte arrays and the flag are written straight through
        /// MessagePackWriter.Write, so the byte arrays are stored as MessagePack binary values, and
        /// a null array as nil.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.LibData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            // Three elements: chunkData at 0, globalRawData at 1, and the compression flag at 2.
            writer.WriteArrayHeader(3);
            writer.Write(value.chunkData);
            writer.Write(value.globalRawData);
            writer.Write(value.isGlobalRawDataCompressed);
        }
        /// <summary>
        /// Reads the three-element layout back without fetching a resolver, because every element
        /// is read directly from the reader.
        /// </summary>
        public global::CubeSavegame.LibData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.LibData();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadBytes returns a nullable sequence, which is null when the stored
                        // value is nil. GetArrayFromNullableSequence copies the sequence into a
                        // new byte array, or gives null, so a null array written as nil comes back
                        // as null.
                        ____result.chunkData = CodeGenHelpers.GetArrayFromNullableSequence(reader.ReadBytes());
                        break;
                    case 1:
                        ____result.globalRawData = CodeGenHelpers.GetArrayFromNullableSequence(reader.ReadBytes());
                        break;
                    case 2:
                        // The flag is only stored and loaded here. Nothing in this method changes
                        // globalRawData based on its value.
                        ____result.isGlobalRawDataCompressed = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

    // CubeSavegame.MixedGeneralData
    public sealed class CubeSavegame_MixedGeneralDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.MixedGeneralData>
    {
        /// <summary>
        /// Four elements: an int, a bool, a long, then the bool array through the resolver, which
        /// is why this formatter fetches a resolver and LibData's does not.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.MixedGeneralData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(4);
            writer.Write(value.droneMiner_pathfindingCallsPerFrame);
            writer.Write(value.isDayNightCycleActive);
            // Write picks the shortest MessagePack integer encoding for the long. For example, a
            // stored value of 50 takes one byte as a positive fixint, and ReadInt64 reads it back
            // as 50.
            writer.Write(value.dayPercentageWhenDayNightCycleDisabled);
            formatterResolver.GetFormatterWithVerify<bool[]>()
                .Serialize(ref writer, value.debugModeState, options);
        }
        /// <summary>
        /// Reads the four elements back by index into a new MixedGeneralData. Missing trailing
        /// elements keep their constructor values.
        /// </summary>
        public global::CubeSavegame.MixedGeneralData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.MixedGeneralData();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The pathfinding count is read as a 32-bit integer. A stored value
                        // outside the int range throws here.
                        ____result.droneMiner_pathfindingCallsPerFrame = reader.ReadInt32();
                        break;
                    case 1:
                        ____result.isDayNightCycleActive = reader.ReadBoolean();
                        break;
                    case 2:
                        ____result.dayPercentageWhenDayNightCycleDisabled = reader.ReadInt64();
                        break;
                    case 3:
                        // debugModeState is rebuilt through the resolver's bool[] formatter, so
                        // its length comes from the stored data and not from any fixed size.
                        ____result.debugModeState = formatterResolver.GetFormatterWithVerify<bool[]>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

    // CubeSavegame.NarrativeData
    public sealed class CubeSavegame_NarrativeDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.NarrativeData>
    {
        /// <summary>
        /// Writes two elements: the trigger dictionary at 0 and the nested quest data at 1. The
        /// nested object is written inside slot 1 as its own value, not spread out into this array.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.NarrativeData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(2);
            // The dictionary maps unsigned keys to strings. It is encoded by the resolver's
            // formatter, which writes each key and its string as a pair.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, string>>()
                .Serialize(ref writer, value.dict_activatedTriggers, options);
            // The resolver supplies the formatter for the nested type. When that is the
            // QuestSystemData formatter further down in this document, slot 1 holds a
            // seven-element array, or nil for a null value.
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.NarrativeData.QuestSystemData>()
                .Serialize(ref writer, value.questSystemData, options);
        }
        /// <summary>
        /// Reads the dictionary and the nested object back by index. With a stored length of 1,
        /// questSystemData keeps its constructor value.
        /// </summary>
        public global::CubeSavegame.NarrativeData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.NarrativeData();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.dict_activatedTriggers = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, string>>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // The nested read happens while this object's own depth step is still
                        // active. A nested formatter that calls DepthStep, as the QuestSystemData
                        // formatter here does, is therefore checked one level deeper against the
                        // security limit.
                        ____result.questSystemData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.NarrativeData.QuestSystemData>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

    // CubeSavegame.NarrativeData.QuestSystemData
    public sealed class CubeSavegame_NarrativeData_QuestSystemDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.NarrativeData.QuestSystemData>
    {
        /// <summary>
        /// Writes seven collections in index order: available, unavailable, accepted, completed,
        /// open milestone and completed milestone quest lists, then the set at index 6. All seven
        /// hold unsigned ids.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.NarrativeData.QuestSystemData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            var formatterResolver = options.Resolver;
            // The count is seven, one for each collection. Each resolver call below writes exactly
            // one element, whether it is a list, a set or nil.
            writer.WriteArrayHeader(7);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>()
                .Serialize(ref writer, value.list_availableQuests, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>()
                .Serialize(ref writer, value.list_unavailableQuests, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>()
                .Serialize(ref writer, value.list_acceptedQuests, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>()
                .Serialize(ref writer, value.list_completedQuests, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>()
                .Serialize(ref writer, value.list_openMilestoneQuests, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>()
                .Serialize(ref writer, value.list_completedMilestoneQuests, options);
            // The HashSet is written in whatever order it enumerates its items, so the order of
            // ids in the stored data is not fixed from one save to the next.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.HashSet<ulong>>()
                .Serialize(ref writer, value.hs_acceptedQuestsComplete, options);
        }
        /// <summary>
        /// Reads the seven collections back by index. Each one is rebuilt by the resolver's
        /// formatter for its type, and any element past index 6 is skipped.
        /// </summary>
        public global::CubeSavegame.NarrativeData.QuestSystemData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.NarrativeData.QuestSystemData();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.list_availableQuests = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        ____result.list_unavailableQuests = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        ____result.list_acceptedQuests = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        ____result.list_completedQuests = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        ____result.list_openMilestoneQuests = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        ____result.list_completedMilestoneQuests = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Deserialize(ref reader, options);
                        break;
                    case 6:
                        // The ids are read back into a new HashSet, where repeated ids in the
                        // stored data collapse into a single entry.
                        ____result.hs_acceptedQuestsComplete = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.HashSet<ulong>>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

    // CubeSavegame.ResearchData
    public sealed class CubeSavegame_ResearchDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.ResearchData>
    {
        /// <summary>
        /// Writes seven slots, but slot 2 holds no field. A nil is written there so that the
        /// dictionary, the flag, the mining level and the tutorial id stay at indexes 3 to 6.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.ResearchData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(7);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<long>>()
                .Serialize(ref writer, value.list_researchedTechnology, options);
            writer.Write(value.currentlyResearchingTemplateId);
            // This nil keeps index 2 taken. Without it, the dictionary would land at index 2 and
            // be skipped on load, and index 3 would then hold the boolean, which the dictionary
            // formatter would try to read.
            writer.WriteNil();
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<long, int>>()
                .Serialize(ref writer, value.dict_endlessResearchLevels, options);
            writer.Write(value.researchSystemIsUnlocked);
            writer.Write(value.unlockedMiningHardnessLevel);
            // nextResearchIdToSkipForTutorial is the last element, at index 6, and matches case 6
            // in Deserialize.
            writer.Write(value.nextResearchIdToSkipForTutorial);
        }
        /// <summary>
        /// Reads the seven-slot layout back. Every index with a case is assigned to its field, and
        /// index 2 has no field to fill.
        /// </summary>
        public global::CubeSavegame.ResearchData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.ResearchData();

            // There is no case 2, so whatever is stored at index 2 falls to the default case and
            // is skipped. The nil placeholder is consumed without touching any field.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.list_researchedTechnology = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<long>>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // The id being researched is read as a signed 64-bit integer, because the
                        // same slot in Serialize comes from a field read back as long.
                        ____result.currentlyResearchingTemplateId = reader.ReadInt64();
                        break;
                    case 3:
                        // The endless research levels map signed keys to int levels and are
                        // rebuilt through the resolver's Dictionary<long, int> formatter.
                        ____result.dict_endlessResearchLevels = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<long, int>>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        ____result.researchSystemIsUnlocked = reader.ReadBoolean();
                        break;
                    case 5:
                        // The mining hardness level is read as a 32-bit integer. A stored value
                        // outside the int range throws instead of being cut down.
                        ____result.unlockedMiningHardnessLevel = reader.ReadInt32();
                        break;
                    case 6:
                        // The tutorial research id at index 6 is read as an unsigned 64-bit
                        // integer, so a negative stored integer would fail here.
                        ____result.nextResearchIdToSkipForTutorial = reader.ReadUInt64();
                        break;
                    default:
                        // This default case handles index 2 as well as any index past 6. In both
                        // cases Skip moves past the whole element so the next index is read from
                        // the right place.
                        reader.Skip();
                        break;
                }
            }

            // Undoes the DepthStep increment taken before the array header was read, so the caller
            // continues at its own nesting depth.
            reader.Depth--;
            return ____result;
        }
    }
}
