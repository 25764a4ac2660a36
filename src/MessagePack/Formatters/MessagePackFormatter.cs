/*
 * Converts the savegame's character, crafting, waypoint, color, camera-tool, character-manager and
 * chunk records to and from MessagePack. Each record is stored as a positional array, and an
 * element's index alone identifies its field. Every Serialize writes an array header with a fixed
 * count, then the fields in index order. The matching Deserialize reads the header, walks the
 * elements by index through a switch, and skips any index it does not map. Nested records and
 * collections go to formatters fetched from options.Resolver, which is how CharacterData reaches
 * the crafting, waypoint, color and camera formatters defined alongside it.
 */
using MessagePack;
using System;

namespace MessagePack.Formatters
{
    using global::System.Buffers;

    /// <summary>
    /// Writes CharacterData as a 44-element array. Positions 8, 9, 12, 13, 22 and 26 carry nil on
    /// write and are skipped on read, so every later field keeps a fixed index and a record written
    /// here reads back field for field.
    /// </summary>
    public sealed class CubeSavegame_CharacterDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.CharacterData>
    {
        /// <summary>
        /// Produces either a single nil or the full 44-value array. The write order below is the
        /// only thing that ties a value to its index, so it must match the case numbers in
        /// Deserialize.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.CharacterData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                // A null record becomes one nil rather than an array. Deserialize turns it back
                // into null through TryReadNil.
                writer.WriteNil();
                return;
            }

            // The resolver is fetched once and reused for every nested field below.
            // GetFormatterWithVerify fails, rather than returning null, when no formatter is
            // registered for the requested type.
            var formatterResolver = options.Resolver;
            // The header count must equal the number of values written after it: 44 here, counting
            // the six nil placeholders. Writing more or fewer values than announced misaligns
            // everything the outer stream holds after this record.
            writer.WriteArrayHeader(44);
            // Index 0. ServerJoinData always takes exactly one element, an empty array or nil, so
            // it cannot shift username off index 1.
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.CharacterData.ServerJoinData>().Serialize(ref writer, value.serverJoinData, options);
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.username, options);
            // Primitive fields go straight to the writer, which picks the smallest integer
            // encoding for the value. For example, a usernameHash of 5 fits in a single byte and
            // still reads back as a long.
            writer.Write(value.usernameHash);
            formatterResolver.GetFormatterWithVerify<float[]>().Serialize(ref writer, value.pos, options);
            writer.Write(value.rotY);
            writer.Write(value.inventoryEntityId);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.CraftingActionData>>().Serialize(ref writer, value.list_craftingQueue, options);
            writer.Write(value.spotlightEnabled);
            // Indices 8 and 9 hold no field. The nils keep hotkeyBar_slots at index 10, and
            // Deserialize sends both to its default Skip branch.
            writer.WriteNil();
            writer.WriteNil();
            formatterResolver.GetFormatterWithVerify<long[]>().Serialize(ref writer, value.hotkeyBar_slots, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<long, int>>().Serialize(ref writer, value.dict_itemModes, options);
            // Indices 12 and 13 are placeholders in the same way, which puts tabletMode at index
            // 14.
            writer.WriteNil();
            writer.WriteNil();
            writer.Write(value.tabletMode);
            writer.Write(value.handheld_mouseDown);
            writer.Write(value.miningHitState);
            formatterResolver.GetFormatterWithVerify<float[]>().Serialize(ref writer, value.miningHitPoint, options);
            formatterResolver.GetFormatterWithVerify<float[]>().Serialize(ref writer, value.miningHitNormal, options);
            writer.Write(value.miningTargetId);
            writer.Write(value.miningTargetType);
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.CharacterData.CharacterWaypointData>().Serialize(ref writer, value.waypointManagerData, options);
            // Index 22 is a placeholder between waypointManagerData at 21 and
            // hotkeyBar_currentBarIdx at 23.
            writer.WriteNil();
            writer.Write(value.hotkeyBar_currentBarIdx);
            writer.Write(value.toggleSprint);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Serialize(ref writer, value.list_unlockedInfoDbMessages, options);
            // Index 26 is the last placeholder, so inventoryId follows at 27.
            writer.WriteNil();
            writer.Write(value.inventoryId);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Serialize(ref writer, value.dict_dragModes, options);
            writer.Write(value.autoClimbMode);
            writer.Write(value.equippedItemTemplateId);
            writer.Write(value.equipmentMode);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Serialize(ref writer, value.list_readInfoDbPages, options);
            writer.Write(value.preConsumedFuel_kj);
            writer.Write(value.isJetpackActive);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Serialize(ref writer, value.list_seenRecipes, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, ulong>>().Serialize(ref writer, value.dict_selectedSkinPerSkinGroup, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, uint>>().Serialize(ref writer, value.dict_selectedSkinColorPerSkin, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.HashSet<ulong>>().Serialize(ref writer, value.set_mutedCharacters, options);
            writer.Write(value.lastSetPlatformId);
            // Color is a Unity struct, so it goes through a resolver formatter instead of a writer
            // overload, and a null check does not apply to it.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Color>().Serialize(ref writer, value.lastSetColorToolColor, options);
            // Each ColorEntry in the list is written by the ColorEntry formatter further down,
            // which has no nil form for individual entries.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.ColorEntry>>().Serialize(ref writer, value.list_customColors, options);
            writer.Write(value.colorSystemIdGenerator);
            // Index 43 is the last of the 44 announced values.
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.CharacterData.CameraToolData>().Serialize(ref writer, value.cameraToolData, options);
        }

        /// <summary>
        /// Rebuilds a CharacterData by index. Indices present in the data overwrite the new
        /// instance's fields, and everything else is left as the parameterless constructor set it.
        /// </summary>
        public global::CubeSavegame.CharacterData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A nil in place of the array means the record was written as null. Null is returned
            // before the depth counter is touched, so no Depth-- is needed on this path.
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep counts this nesting level against the configured security limit and throws
            // once the limit is exceeded, which bounds recursion on deeply nested input. The
            // Depth-- before the return undoes it.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // The length comes from the data, not from the 44 that Serialize writes. A shorter
            // array leaves trailing fields untouched, and a longer one has its extra elements
            // skipped.
            var length = reader.ReadArrayHeader();
            // Fields are assigned directly onto this instance as their elements arrive, so any
            // index missing from the data keeps its constructor value.
            var ____result = new global::CubeSavegame.CharacterData();

            // Example: a 12-element array assigns indices 0 to 7, 10 and 11, skips 8 and 9, and
            // never reaches tabletMode or any later field.
            for (int i = 0; i < length; i++)
            {
                // Each iteration must consume exactly one element, through a case or through Skip,
                // or the reader loses its place in the array.
                switch (i)
                {
                    case 0:
                        ____result.serverJoinData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.CharacterData.ServerJoinData>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        ____result.username = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        // ReadInt64 accepts any MessagePack integer encoding whose value fits in a
                        // long, so the compact forms chosen by Serialize read back unchanged.
                        ____result.usernameHash = reader.ReadInt64();
                        break;
                    case 3:
                        ____result.pos = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        // rotY was written as a float and is read back as a 32-bit float.
                        ____result.rotY = reader.ReadSingle();
                        break;
                    case 5:
                        ____result.inventoryEntityId = reader.ReadInt64();
                        break;
                    case 6:
                        ____result.list_craftingQueue = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.CraftingActionData>>().Deserialize(ref reader, options);
                        break;
                    case 7:
                        ____result.spotlightEnabled = reader.ReadBoolean();
                        break;
                    case 10:
                        ____result.hotkeyBar_slots = formatterResolver.GetFormatterWithVerify<long[]>().Deserialize(ref reader, options);
                        break;
                    case 11:
                        ____result.dict_itemModes = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<long, int>>().Deserialize(ref reader, options);
                        break;
                    case 14:
                        ____result.tabletMode = reader.ReadInt32();
                        break;
                    case 15:
                        ____result.handheld_mouseDown = reader.ReadBoolean();
                        break;
                    case 16:
                        ____result.miningHitState = reader.ReadBoolean();
                        break;
                    case 17:
                        ____result.miningHitPoint = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                        break;
                    case 18:
                        ____result.miningHitNormal = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                        break;
                    case 19:
                        ____result.miningTargetId = reader.ReadInt64();
                        break;
                    case 20:
                        ____result.miningTargetType = reader.ReadInt32();
                        break;
                    case 21:
                        // Waypoint settings are decoded by their own formatter, which takes its
                        // own depth step inside this one.
                        ____result.waypointManagerData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.CharacterData.CharacterWaypointData>().Deserialize(ref reader, options);
                        break;
                    case 23:
                        ____result.hotkeyBar_currentBarIdx = reader.ReadUInt32();
                        break;
                    case 24:
                        ____result.toggleSprint = reader.ReadBoolean();
                        break;
                    case 25:
                        ____result.list_unlockedInfoDbMessages = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Deserialize(ref reader, options);
                        break;
                    case 27:
                        ____result.inventoryId = reader.ReadUInt64();
                        break;
                    case 28:
                        ____result.dict_dragModes = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Deserialize(ref reader, options);
                        break;
                    case 29:
                        ____result.autoClimbMode = reader.ReadInt32();
                        break;
                    case 30:
                        ____result.equippedItemTemplateId = reader.ReadUInt64();
                        break;
                    case 31:
                        ____result.equipmentMode = reader.ReadInt32();
                        break;
                    case 32:
                        ____result.list_readInfoDbPages = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Deserialize(ref reader, options);
                        break;
                    case 33:
                        ____result.preConsumedFuel_kj = reader.ReadSingle();
                        break;
                    case 34:
                        ____result.isJetpackActive = reader.ReadBoolean();
                        break;
                    case 35:
                        ____result.list_seenRecipes = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<ulong>>().Deserialize(ref reader, options);
                        break;
                    case 36:
                        ____result.dict_selectedSkinPerSkinGroup = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, ulong>>().Deserialize(ref reader, options);
                        break;
                    case 37:
                        ____result.dict_selectedSkinColorPerSkin = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, uint>>().Deserialize(ref reader, options);
                        break;
                    case 38:
                        ____result.set_mutedCharacters = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.HashSet<ulong>>().Deserialize(ref reader, options);
                        break;
                    case 39:
                        ____result.lastSetPlatformId = reader.ReadUInt64();
                        break;
                    case 40:
                        ____result.lastSetColorToolColor = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Color>().Deserialize(ref reader, options);
                        break;
                    case 41:
                        ____result.list_customColors = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.ColorEntry>>().Deserialize(ref reader, options);
                        break;
                    case 42:
                        ____result.colorSystemIdGenerator = reader.ReadInt32();
                        break;
                    case 43:
                        ____result.cameraToolData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.CharacterData.CameraToolData>().Deserialize(ref reader, options);
                        break;
                    // Indices 8, 9, 12, 13, 22 and 26 end up here, along with anything at 44 or
                    // above. Skip consumes the whole element whatever its type, including a nested
                    // array or map.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Restores the depth raised by DepthStep before the record goes back to the caller.
            reader.Depth--;
            return ____result;
        }
    }


    /// <summary>
    /// Writes camera-tool settings as a 7-element array with no placeholders: three flags, two
    /// distances, an array of camera settings and a dictionary of saved positions keyed by ulong.
    /// </summary>
    public sealed class CubeSavegame_CharacterData_CameraToolDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.CharacterData.CameraToolData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.CharacterData.CameraToolData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // Seven values follow, with the two collections at indices 5 and 6. A new field needs
            // both a higher count here and a matching case in Deserialize.
            writer.WriteArrayHeader(7);
            writer.Write(value.showUI);
            writer.Write(value.showCharacters);
            writer.Write(value.showWaterMark);
            // The distances are written as 32-bit floats and read back with ReadSingle.
            writer.Write(value.lastSetFogDistance);
            writer.Write(value.lastSetShadowDistance);
            // Element formatters for the settings array and the saved-position dictionary come
            // from the resolver, so their layouts are decided outside this class.
            formatterResolver.GetFormatterWithVerify<global::Character.ClientData.CameraToolData.CameraSettingsData[]>().Serialize(ref writer, value.cameraSettingsData, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, global::Character.ClientData.CameraToolData.SavedCameraPos>>().Serialize(ref writer, value.dict_savedCamPositions, options);
        }

        public global::CubeSavegame.CharacterData.CameraToolData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // The data's own length drives the loop. For example, a 5-element array sets the three
            // flags and both distances and leaves both collections as the constructor made them.
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.CharacterData.CameraToolData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.showUI = reader.ReadBoolean();
                        break;
                    case 1:
                        ____result.showCharacters = reader.ReadBoolean();
                        break;
                    case 2:
                        ____result.showWaterMark = reader.ReadBoolean();
                        break;
                    case 3:
                        ____result.lastSetFogDistance = reader.ReadSingle();
                        break;
                    case 4:
                        ____result.lastSetShadowDistance = reader.ReadSingle();
                        break;
                    case 5:
                        ____result.cameraSettingsData = formatterResolver.GetFormatterWithVerify<global::Character.ClientData.CameraToolData.CameraSettingsData[]>().Deserialize(ref reader, options);
                        break;
                    case 6:
                        ____result.dict_savedCamPositions = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, global::Character.ClientData.CameraToolData.SavedCameraPos>>().Deserialize(ref reader, options);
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


    /// <summary>
    /// Holds the waypoint display flags and the waypoint list as three elements: the HUD flag at 0,
    /// the list at 1 and the map flag at 2, so the two flags are not adjacent.
    /// </summary>
    public sealed class CubeSavegame_CharacterData_CharacterWaypointDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.CharacterData.CharacterWaypointData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.CharacterData.CharacterWaypointData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(3);
            writer.Write(value.displayWaypointsAtHud);
            // Each waypoint in the list is written by the WaypointData formatter below, which
            // emits nil for a null entry.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.WaypointData>>().Serialize(ref writer, value.list_waypoints, options);
            writer.Write(value.displayWaypointsAtMap);
        }

        public global::CubeSavegame.CharacterData.CharacterWaypointData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // A one-element array sets only displayWaypointsAtHud. The list and the map flag keep
            // their constructor values.
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.CharacterData.CharacterWaypointData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.displayWaypointsAtHud = reader.ReadBoolean();
                        break;
                    case 1:
                        ____result.list_waypoints = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.WaypointData>>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        ____result.displayWaypointsAtMap = reader.ReadBoolean();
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


    /// <summary>
    /// Treats ColorEntry as a value type. Serialize has no null check and Deserialize throws on
    /// nil. The values are gathered into locals and passed to a five-argument constructor once the
    /// whole array has been read.
    /// </summary>
    public sealed class CubeSavegame_CharacterData_ColorEntryFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.CharacterData.ColorEntry>
    {

        /// <summary>
        /// With no null branch, every entry, even an all-default one, produces the full 5-element
        /// array of id, title, r, g and b.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.CharacterData.ColorEntry value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            writer.Write(value.id);
            // A null title goes through the string formatter and is written as nil, which reads
            // back as null.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.title, options);
            // The three channels are written as 32-bit floats in the fixed order r, g, b.
            writer.Write(value.r);
            writer.Write(value.g);
            writer.Write(value.b);
        }

        public global::CubeSavegame.CharacterData.ColorEntry Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil cannot become a struct, so it is rejected with an exception instead of being
            // turned into a default entry.
            if (reader.TryReadNil())
            {
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Locals start at their defaults. For example, a 2-element array builds the entry from
            // its id and title, with r, g and b all 0.
            var __id__ = default(int);
            var __title__ = default(string);
            var __r__ = default(float);
            var __g__ = default(float);
            var __b__ = default(float);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __id__ = reader.ReadInt32();
                        break;
                    case 1:
                        __title__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        __r__ = reader.ReadSingle();
                        break;
                    case 3:
                        __g__ = reader.ReadSingle();
                        break;
                    case 4:
                        __b__ = reader.ReadSingle();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The constructor is called once, after every element has been consumed, with the five
            // values in index order.
            var ____result = new global::CubeSavegame.CharacterData.ColorEntry(__id__, __title__, __r__, __g__, __b__);
            reader.Depth--;
            return ____result;
        }
    }


    /// <summary>
    /// Writes crafting-queue entries as 8 elements. The last element is raw MessagePack binary
    /// rather than a nested MessagePack value.
    /// </summary>
    public sealed class CubeSavegame_CharacterData_CraftingActionDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.CharacterData.CraftingActionData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.CharacterData.CraftingActionData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // Eight values: six scalars, the sub-action list at index 6 and the byte payload at
            // index 7.
            writer.WriteArrayHeader(8);
            writer.Write(value.id);
            writer.Write(value.recipeId);
            writer.Write(value.amount);
            writer.Write(value.timeLeftMs);
            writer.Write(value.timeOverallMs);
            writer.Write(value.inventoryFull);
            // Sub-actions are written element by element through the SubCraftingActionData
            // formatter below.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.CraftingActionData.SubCraftingActionData>>().Serialize(ref writer, value.list_subcraftingData, options);
            // The byte-array overload writes the bytes as a binary value, or nil when the array is
            // null.
            writer.Write(value.inputItemSetData);
        }

        public global::CubeSavegame.CharacterData.CraftingActionData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Values are collected in locals and copied onto a new instance only after the loop.
            // Indices missing from the data are still copied, as 0, false or null, so they replace
            // whatever the constructor set. The per-field formatters above instead leave
            // constructor values in place.
            var __id__ = default(long);
            var __recipeId__ = default(long);
            var __amount__ = default(int);
            var __timeLeftMs__ = default(int);
            var __timeOverallMs__ = default(int);
            var __inventoryFull__ = default(bool);
            var __list_subcraftingData__ = default(global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.CraftingActionData.SubCraftingActionData>);
            var __inputItemSetData__ = default(byte[]);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __id__ = reader.ReadInt64();
                        break;
                    case 1:
                        __recipeId__ = reader.ReadInt64();
                        break;
                    case 2:
                        __amount__ = reader.ReadInt32();
                        break;
                    case 3:
                        __timeLeftMs__ = reader.ReadInt32();
                        break;
                    case 4:
                        __timeOverallMs__ = reader.ReadInt32();
                        break;
                    case 5:
                        __inventoryFull__ = reader.ReadBoolean();
                        break;
                    case 6:
                        __list_subcraftingData__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.CraftingActionData.SubCraftingActionData>>().Deserialize(ref reader, options);
                        break;
                    case 7:
                        // ReadBytes yields no sequence for nil and a byte sequence otherwise. The
                        // helper turns that into null or a new array, so a null payload reads back
                        // as null.
                        __inputItemSetData__ = global::MessagePack.Internal.CodeGenHelpers.GetArrayFromNullableSequence(reader.ReadBytes());
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The instance is created only here, after the whole array has been read.
            var ____result = new global::CubeSavegame.CharacterData.CraftingActionData();
            ____result.id = __id__;
            ____result.recipeId = __recipeId__;
            ____result.amount = __amount__;
            ____result.timeLeftMs = __timeLeftMs__;
            ____result.timeOverallMs = __timeOverallMs__;
            ____result.inventoryFull = __inventoryFull__;
            ____result.list_subcraftingData = __list_subcraftingData__;
            ____result.inputItemSetData = __inputItemSetData__;
            reader.Depth--;
            return ____result;
        }
    }


    /// <summary>
    /// Writes one crafting sub-step as seven primitive fields with no nested formatters, which is
    /// why no resolver is fetched in either direction.
    /// </summary>
    public sealed class CubeSavegame_CharacterData_CraftingActionData_SubCraftingActionDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.CharacterData.CraftingActionData.SubCraftingActionData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.CharacterData.CraftingActionData.SubCraftingActionData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Seven values: type, recipeId, amount, the two millisecond timings and two flags.
            writer.WriteArrayHeader(7);
            writer.Write(value.type);
            writer.Write(value.recipeId);
            writer.Write(value.amount);
            writer.Write(value.timeOverallPerRecipeMs);
            writer.Write(value.timeLeftForCurrentMs);
            writer.Write(value.hasStarted);
            writer.Write(value.inventoryFull);
        }

        public global::CubeSavegame.CharacterData.CraftingActionData.SubCraftingActionData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            // The data's own length drives the loop, so the shorter or longer arrays handled by
            // the other formatters here are handled the same way.
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.CharacterData.CraftingActionData.SubCraftingActionData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.type = reader.ReadInt32();
                        break;
                    case 1:
                        ____result.recipeId = reader.ReadInt64();
                        break;
                    case 2:
                        ____result.amount = reader.ReadInt32();
                        break;
                    case 3:
                        ____result.timeOverallPerRecipeMs = reader.ReadInt32();
                        break;
                    case 4:
                        ____result.timeLeftForCurrentMs = reader.ReadInt32();
                        break;
                    case 5:
                        ____result.hasStarted = reader.ReadBoolean();
                        break;
                    case 6:
                        ____result.inventoryFull = reader.ReadBoolean();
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


    /// <summary>
    /// Gives ServerJoinData no serialized fields. It is written as an empty array and read back as
    /// a fresh instance.
    /// </summary>
    public sealed class CubeSavegame_CharacterData_ServerJoinDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.CharacterData.ServerJoinData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.CharacterData.ServerJoinData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // An empty array header with nothing after it. It still takes exactly one element of
            // the outer CharacterData array, which keeps the later indices aligned.
            writer.WriteArrayHeader(0);
        }

        public global::CubeSavegame.CharacterData.ServerJoinData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // The header is never read: Skip discards the whole array, elements included, so an
            // array that carries fields is accepted and ignored. No DepthStep is taken because
            // nothing nested is decoded.
            reader.Skip();
            return new global::CubeSavegame.CharacterData.ServerJoinData();
        }
    }


    /// <summary>
    /// Writes a single waypoint as five elements in this order: id, integer position array,
    /// description, visibility flag and color hex string.
    /// </summary>
    public sealed class CubeSavegame_CharacterData_WaypointDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.CharacterData.WaypointData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.CharacterData.WaypointData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            writer.Write(value.id);
            // The position array's length is whatever the caller stored. Neither direction checks
            // it.
            formatterResolver.GetFormatterWithVerify<int[]>().Serialize(ref writer, value.waypointPosition, options);
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.waypointDescription, options);
            writer.Write(value.isVisible);
            // The color is kept as a string and passed through untouched. Nothing here parses or
            // validates it.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.colorHexCode, options);
        }

        public global::CubeSavegame.CharacterData.WaypointData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // Elements missing from the data leave the instance's constructor values. For example,
            // a 4-element array leaves colorHexCode as constructed.
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.CharacterData.WaypointData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.id = reader.ReadInt64();
                        break;
                    case 1:
                        ____result.waypointPosition = formatterResolver.GetFormatterWithVerify<int[]>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        ____result.waypointDescription = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        ____result.isVisible = reader.ReadBoolean();
                        break;
                    case 4:
                        ____result.colorHexCode = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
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


    /// <summary>
    /// Writes the character manager as a one-element array holding a single long.
    /// </summary>
    public sealed class CubeSavegame_CharacterManagerDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.CharacterManagerData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.CharacterManagerData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Even one field is wrapped in an array, so extra elements can follow at later indices
            // while this one stays at index 0.
            writer.WriteArrayHeader(1);
            writer.Write(value.characterCraftingSpeed_additionalDecrementPercentage_fpm);
        }

        public global::CubeSavegame.CharacterManagerData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            // An empty array, with length 0, returns an instance whose field keeps its constructor
            // value.
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.CharacterManagerData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.characterCraftingSpeed_additionalDecrementPercentage_fpm = reader.ReadInt64();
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


    /// <summary>
    /// Writes a chunk as 10 elements: the id and the x/z coordinates at 0 to 2, nil placeholders at
    /// 3 to 8, and the dynamite list at 9.
    /// </summary>
    public sealed class CubeSavegame_ChunkDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.ChunkData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.ChunkData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(10);
            writer.Write(value.id);
            writer.Write(value.x);
            writer.Write(value.z);
            // Six nils fill indices 3 to 8 so that list_dynamites stays at index 9. Deserialize
            // skips all six through its default branch.
            writer.WriteNil();
            writer.WriteNil();
            writer.WriteNil();
            writer.WriteNil();
            writer.WriteNil();
            writer.WriteNil();
            // Dynamite entries are written by a formatter taken from the resolver, so their layout
            // is not set here.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.DynamiteEntityData>>().Serialize(ref writer, value.list_dynamites, options);
        }

        public global::CubeSavegame.ChunkData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // For example, a 3-element array yields id, x and z, and list_dynamites stays as
            // constructed.
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.ChunkData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.id = reader.ReadInt64();
                        break;
                    case 1:
                        ____result.x = reader.ReadInt32();
                        break;
                    case 2:
                        ____result.z = reader.ReadInt32();
                        break;
                    // Only index 9 is mapped after the coordinates, which matches the six
                    // placeholders Serialize writes.
                    case 9:
                        ____result.list_dynamites = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.DynamiteEntityData>>().Deserialize(ref reader, options);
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
}
