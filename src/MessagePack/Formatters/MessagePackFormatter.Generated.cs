/*
 * Reads and writes save-game types in MessagePack form. The two enum formatters store only the
 * numeric value: an int for BuildOrientation and a byte for IOBool. They cast the number back on
 * read. The two union formatters write a base-typed value as a two-element array of [key, body].
 * They pick the key from the exact runtime type and hand the body to the resolver's formatter for
 * that subtype. Deserialize reverses this: it reads the key, maps it to a switch case and lets the
 * matching subtype formatter read the body. After construction a formatter only reads its lookup
 * maps.
 */
using System;
using MessagePack;

#pragma warning disable 168, 219, 414

namespace MessagePack.Formatters
{
    /// <summary>
    /// Member names are not stored, only their numbers, so saved data stays readable only while the
    /// numeric values of BuildOrientation stay the same.
    /// </summary>
    public sealed class BuildingManager_BuildOrientationFormatter : IMessagePackFormatter<global::BuildingManager.BuildOrientation>
    {
        public void Serialize(ref MessagePackWriter writer, global::BuildingManager.BuildOrientation value, MessagePackSerializerOptions options)
        {
            // Write(int) picks the smallest MessagePack integer encoding that holds the value.
            writer.Write((int)value);
            return;
        }

        public global::BuildingManager.BuildOrientation Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            // The cast does not check the number against the defined members, so an unknown number
            // comes back as an undefined enum value rather than an error.
            return (global::BuildingManager.BuildOrientation)reader.ReadInt32();
        }
    }

}

#pragma warning restore 168, 219, 414
namespace MessagePack.Formatters
{
    public sealed class IOBoolFormatter : IMessagePackFormatter<global::IOBool>
    {
        public void Serialize(ref MessagePackWriter writer, global::IOBool value, MessagePackSerializerOptions options)
        {
            writer.Write((byte)value);
            return;
        }

        /// <summary>
        /// The value is cast straight back without checking that it is a defined member.
        /// </summary>
        public global::IOBool Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::IOBool)reader.ReadByte();
        }
    }

}

#pragma warning restore 168, 219, 414
namespace MessagePack.Formatters
{
    /// <summary>
    /// The key on the wire is 0 for GhostCameraDefault, 1 for GhostCameraCircle and 2 for
    /// GhostCameraPOI. The same key is used in both directions.
    /// </summary>
    public sealed class GhostCameraBaseFormatter : IMessagePackFormatter<global::CubeSavegame.GhostCameraBase>
    {
        /// <summary>
        /// Maps an exact runtime type to (wire key, switch case); here both numbers are equal. The
        /// lookup is by type handle, so a subclass of a listed type is not found and is written as
        /// nil.
        /// </summary>
        private readonly global::System.Collections.Generic.Dictionary<global::System.RuntimeTypeHandle, global::System.Collections.Generic.KeyValuePair<int, int>> typeToKeyAndJumpMap;
        /// <summary>
        /// Maps a wire key read back to the switch case in Deserialize; a key not in the map takes
        /// the default branch.
        /// </summary>
        private readonly global::System.Collections.Generic.Dictionary<int, int> keyToJumpMap;

        public GhostCameraBaseFormatter()
        {
            this.typeToKeyAndJumpMap = new global::System.Collections.Generic.Dictionary<global::System.RuntimeTypeHandle, global::System.Collections.Generic.KeyValuePair<int, int>>(3, global::MessagePack.Internal.RuntimeTypeHandleEqualityComparer.Default)
            {
                { typeof(global::CubeSavegame.GhostCameraDefault).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(0, 0) },
                { typeof(global::CubeSavegame.GhostCameraCircle).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(1, 1) },
                { typeof(global::CubeSavegame.GhostCameraPOI).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(2, 2) },
            };
            this.keyToJumpMap = new global::System.Collections.Generic.Dictionary<int, int>(3)
            {
                { 0, 0 },
                { 1, 1 },
                { 2, 2 },
            };
        }

        public void Serialize(ref MessagePackWriter writer, global::CubeSavegame.GhostCameraBase value, MessagePackSerializerOptions options)
        {
            global::System.Collections.Generic.KeyValuePair<int, int> keyValuePair;
            // A null value, or a runtime type not in the map, falls through to WriteNil, so that
            // value reads back as null.
            if (value != null && this.typeToKeyAndJumpMap.TryGetValue(value.GetType().TypeHandle, out keyValuePair))
            {
                // Example: a GhostCameraPOI becomes an array header of 2, then int 2, then the POI
                // formatter's own encoding.
                writer.WriteArrayHeader(2);
                writer.WriteInt32(keyValuePair.Key);
                // These cases must use the same numbers as the map values. A new subtype needs an
                // entry in both maps and in both switches.
                switch (keyValuePair.Value)
                {
                    case 0:
                        options.Resolver.GetFormatterWithVerify<global::CubeSavegame.GhostCameraDefault>().Serialize(ref writer, (global::CubeSavegame.GhostCameraDefault)value, options);
                        return;
                    case 1:
                        options.Resolver.GetFormatterWithVerify<global::CubeSavegame.GhostCameraCircle>().Serialize(ref writer, (global::CubeSavegame.GhostCameraCircle)value, options);
                        return;
                    case 2:
                        options.Resolver.GetFormatterWithVerify<global::CubeSavegame.GhostCameraPOI>().Serialize(ref writer, (global::CubeSavegame.GhostCameraPOI)value, options);
                        return;
                    default:
                        return;
                }
            }

            writer.WriteNil();
        }

        public global::CubeSavegame.GhostCameraBase Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            // Nil is the form Serialize writes for null or unlisted types, and it reads back as
            // null.
            if (reader.TryReadNil())
            {
                return null;
            }

            // Only [key, body] is accepted. For example, [2] or [2, x, y] throws before any body
            // is read.
            if (reader.ReadArrayHeader() != 2)
            {
                throw new global::System.InvalidOperationException("Invalid Union data was detected. Type:global::CubeSavegame.GhostCameraBase");
            }

            // DepthStep raises reader.Depth and checks it against the security depth limit. The
            // Depth-- below undoes it so that sibling values don't add up toward the limit.
            options.Security.DepthStep(ref reader);
            var key = reader.ReadInt32();
            // TryGetValue writes its out value even on failure. An unknown key such as 7 leaves
            // key at 0, so without the -1 below it would be read as a GhostCameraDefault.
            if (!keyToJumpMap.TryGetValue(key, out key))
            {
                key = -1;
            }

            global::CubeSavegame.GhostCameraBase result = null;
            switch (key)
            {
                case 0:
                    result = options.Resolver.GetFormatterWithVerify<global::CubeSavegame.GhostCameraDefault>().Deserialize(ref reader, options);
                    break;
                case 1:
                    result = options.Resolver.GetFormatterWithVerify<global::CubeSavegame.GhostCameraCircle>().Deserialize(ref reader, options);
                    break;
                case 2:
                    result = options.Resolver.GetFormatterWithVerify<global::CubeSavegame.GhostCameraPOI>().Deserialize(ref reader, options);
                    break;
                // Skip consumes the whole unknown body so the reader ends just after the union
                // array. The result stays null instead of throwing.
                default:
                    reader.Skip();
                    break;
            }

            // Balances the DepthStep above once the body is read.
            reader.Depth--;
            return result;
        }
    }
}

#pragma warning restore 168, 219, 414
#pragma warning disable 168, 219, 414

namespace MessagePack.Formatters
{
    /// <summary>
    /// Same union layout for TaskData with seven subtypes. The keys run from 0 for
    /// TaskData_ItemRequirement to 6 for TaskData_StatsRequirement, in the order listed below.
    /// </summary>
    public sealed class TaskDataFormatter : IMessagePackFormatter<global::CubeSavegame.TaskSystemData.TaskData>
    {
        private readonly global::System.Collections.Generic.Dictionary<global::System.RuntimeTypeHandle, global::System.Collections.Generic.KeyValuePair<int, int>> typeToKeyAndJumpMap;
        private readonly global::System.Collections.Generic.Dictionary<int, int> keyToJumpMap;

        public TaskDataFormatter()
        {
            // Capacity 7 matches the entry count, and the handle comparer matches types exactly.
            this.typeToKeyAndJumpMap = new global::System.Collections.Generic.Dictionary<global::System.RuntimeTypeHandle, global::System.Collections.Generic.KeyValuePair<int, int>>(7, global::MessagePack.Internal.RuntimeTypeHandleEqualityComparer.Default)
            {
                { typeof(global::CubeSavegame.TaskSystemData.TaskData_ItemRequirement).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(0, 0) },
                { typeof(global::CubeSavegame.TaskSystemData.TaskData_BuildingRequirement).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(1, 1) },
                { typeof(global::CubeSavegame.TaskSystemData.TaskData_ResearchRequirement).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(2, 2) },
                { typeof(global::CubeSavegame.TaskSystemData.TaskData_SuperBuildingRequirement).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(3, 3) },
                { typeof(global::CubeSavegame.TaskSystemData.TaskData_ItemEquipped).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(4, 4) },
                { typeof(global::CubeSavegame.TaskSystemData.TaskData_NarrativeRequirement).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(5, 5) },
                { typeof(global::CubeSavegame.TaskSystemData.TaskData_StatsRequirement).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(6, 6) },
            };
            this.keyToJumpMap = new global::System.Collections.Generic.Dictionary<int, int>(7)
            {
                { 0, 0 },
                { 1, 1 },
                { 2, 2 },
                { 3, 3 },
                { 4, 4 },
                { 5, 5 },
                { 6, 6 },
            };
        }

        public void Serialize(ref MessagePackWriter writer, global::CubeSavegame.TaskSystemData.TaskData value, MessagePackSerializerOptions options)
        {
            global::System.Collections.Generic.KeyValuePair<int, int> keyValuePair;
            // Any runtime type not listed here, including a subclass of a listed type, skips the
            // array and is written as nil.
            if (value != null && this.typeToKeyAndJumpMap.TryGetValue(value.GetType().TypeHandle, out keyValuePair))
            {
                writer.WriteArrayHeader(2);
                // WriteInt32 always uses the fixed five-byte int32 form, unlike Write(int) in the
                // enum formatter; ReadInt32 on the read side accepts either form.
                writer.WriteInt32(keyValuePair.Key);
                switch (keyValuePair.Value)
                {
                    case 0:
                        // GetFormatterWithVerify throws if the resolver has no formatter for the
                        // subtype, so every listed subtype needs one registered.
                        options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_ItemRequirement>().Serialize(ref writer, (global::CubeSavegame.TaskSystemData.TaskData_ItemRequirement)value, options);
                        return;
                    case 1:
                        options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_BuildingRequirement>().Serialize(ref writer, (global::CubeSavegame.TaskSystemData.TaskData_BuildingRequirement)value, options);
                        return;
                    case 2:
                        options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_ResearchRequirement>().Serialize(ref writer, (global::CubeSavegame.TaskSystemData.TaskData_ResearchRequirement)value, options);
                        return;
                    case 3:
                        options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_SuperBuildingRequirement>().Serialize(ref writer, (global::CubeSavegame.TaskSystemData.TaskData_SuperBuildingRequirement)value, options);
                        return;
                    case 4:
                        options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_ItemEquipped>().Serialize(ref writer, (global::CubeSavegame.TaskSystemData.TaskData_ItemEquipped)value, options);
                        return;
                    case 5:
                        options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_NarrativeRequirement>().Serialize(ref writer, (global::CubeSavegame.TaskSystemData.TaskData_NarrativeRequirement)value, options);
                        return;
                    case 6:
                        options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_StatsRequirement>().Serialize(ref writer, (global::CubeSavegame.TaskSystemData.TaskData_StatsRequirement)value, options);
                        return;
                    default:
                        return;
                }
            }

            writer.WriteNil();
        }

        public global::CubeSavegame.TaskSystemData.TaskData Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // The array must hold exactly the key and the body.
            if (reader.ReadArrayHeader() != 2)
            {
                throw new global::System.InvalidOperationException("Invalid Union data was detected. Type:global::CubeSavegame.TaskSystemData.TaskData");
            }

            options.Security.DepthStep(ref reader);
            var key = reader.ReadInt32();
            // On a miss the out value becomes 0, which would select TaskData_ItemRequirement, so
            // the -1 reset is what routes unknown keys to the default branch.
            if (!keyToJumpMap.TryGetValue(key, out key))
            {
                key = -1;
            }

            global::CubeSavegame.TaskSystemData.TaskData result = null;
            switch (key)
            {
                case 0:
                    result = options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_ItemRequirement>().Deserialize(ref reader, options);
                    break;
                case 1:
                    result = options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_BuildingRequirement>().Deserialize(ref reader, options);
                    break;
                case 2:
                    result = options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_ResearchRequirement>().Deserialize(ref reader, options);
                    break;
                case 3:
                    result = options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_SuperBuildingRequirement>().Deserialize(ref reader, options);
                    break;
                case 4:
                    result = options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_ItemEquipped>().Deserialize(ref reader, options);
                    break;
                case 5:
                    result = options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_NarrativeRequirement>().Deserialize(ref reader, options);
                    break;
                case 6:
                    result = options.Resolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData.TaskData_StatsRequirement>().Deserialize(ref reader, options);
                    break;
                default:
                    // An unknown task kind is skipped whole, and null is returned for it.
                    reader.Skip();
                    break;
            }

            // Restores the depth raised by DepthStep.
            reader.Depth--;
            return result;
        }
    }
}

#pragma warning restore 168, 219, 414
