/*
 * Converts game events, configuration records and saved settings to and from MessagePack, with one
 * formatter per type implementing the library's IMessagePackFormatter interface. Each formatter
 * encodes its object as a MessagePack array, and element positions identify the members, so
 * Serialize and Deserialize must list members in the same order. Deserialize reads the array
 * length and fills members by index. It skips trailing elements it does not know and leaves absent
 * ones at their defaults, so arrays with more or fewer elements still decode. Non-primitive
 * members are handed to the formatter that the options' resolver returns, which is how nested
 * types, strings and lists reach other formatters. Each Deserialize wraps its work in a depth step
 * and a matching decrement.
 */
namespace MessagePack.Formatters
{
    /// <summary>
    /// Writes a SetLoaderConfig as a five-element array: three integers read back as unsigned
    /// 64-bit values, a boolean, and the nested dcs member, which the resolver's
    /// LoaderDataSystemControls formatter encodes in place as the fifth element.
    /// </summary>
    public sealed class SetLoaderConfigFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetLoaderConfig>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetLoaderConfig value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null object becomes a single MessagePack nil token (the byte 0xc0) instead of an
            // array, and Deserialize turns that nil back into null through TryReadNil.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The resolver is fetched because the nested dcs member needs a formatter from it; the
            // other four members are written directly by the writer.
            var formatterResolver = options.Resolver;
            // The header count must equal the number of values written after it. With 5 the header
            // is the single byte 0x95 (fixarray, 0x90 plus the count). A mismatch would shift
            // every later value in the stream for whoever reads it.
            writer.WriteArrayHeader(5);
            // MessagePack integers take the smallest form that fits, so a hash of 42 costs one
            // byte, while a value above 4294967295 takes nine bytes (0xcf plus eight bytes).
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            writer.Write(value.filterItemTemplateId);
            writer.Write(value.isInput);
            // GetFormatterWithVerify throws if the resolver has no formatter for
            // LoaderDataSystemControls. Otherwise dcs is written as one element, whatever internal
            // shape that formatter gives it.
            formatterResolver.GetFormatterWithVerify<global::LoaderDataSystemControls>().Serialize(ref writer, value.dcs, options);
        }

        /// <summary>
        /// Rebuilds the object through its five-argument constructor, so the object is created only
        /// after the whole array has been read into locals.
        /// </summary>
        public global::SetLoaderConfig Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // TryReadNil consumes the token only when it is nil; otherwise the reader stays
            // positioned at the array header.
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises reader.Depth and throws once it passes the maximum depth set in
            // options.Security. This bounds recursion through nested formatters such as the one
            // for dcs; the decrement before returning undoes the step.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // ReadArrayHeader throws if the next token is not an array, so a record encoded in
            // another shape, such as a map, is rejected here.
            var length = reader.ReadArrayHeader();
            // The locals start at their defaults so that a shorter array still constructs the
            // object; with length 3, isInput reaches the constructor as false and dcs as its
            // default.
            var characterHash = default(ulong);
            var entityId = default(ulong);
            var filterItemTemplateId = default(ulong);
            var isInput = default(bool);
            var dcs = default(global::LoaderDataSystemControls);

            // The loop follows the length read from the stream, not the five known members. With
            // length 7, indices 5 and 6 fall to the default branch and are skipped.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        characterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        entityId = reader.ReadUInt64();
                        break;
                    case 2:
                        filterItemTemplateId = reader.ReadUInt64();
                        break;
                    case 3:
                        isInput = reader.ReadBoolean();
                        break;
                    case 4:
                        dcs = formatterResolver.GetFormatterWithVerify<global::LoaderDataSystemControls>().Deserialize(ref reader, options);
                        break;
                    default:
                        // Skip consumes one whole element, including any arrays or maps nested
                        // inside it, which keeps the reader aligned with the next index.
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::SetLoaderConfig(characterHash, entityId, filterItemTemplateId, isInput, dcs);
            // Restores the depth raised by DepthStep, so values read after this one are measured
            // from the same level as before.
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes a SetMapLayerLockstepEvent as a three-element array of userName, layerId and
    /// isEnabled, with layerId passed to the resolver's HashId formatter.
    /// </summary>
    public sealed class SetMapLayerLockstepEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetMapLayerLockstepEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetMapLayerLockstepEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // userName is read back with ReadUInt64, so it has to be written as a non-negative
            // integer for the round trip to work. isEnabled is the one-byte token 0xc3 for true or
            // 0xc2 for false.
            writer.WriteArrayHeader(3);
            writer.Write(value.userName);
            formatterResolver.GetFormatterWithVerify<global::RENMETIX.HashId>().Serialize(ref writer, value.layerId, options);
            writer.Write(value.isEnabled);
        }

        public global::SetMapLayerLockstepEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // The instance is created first with its parameterless constructor, and members are
            // assigned as their indices arrive. Any member absent from a short array keeps
            // whatever value that constructor gave it, rather than a plain zero.
            var ____result = new global::SetMapLayerLockstepEvent();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadUInt64 throws if the element is not an integer or is negative, so a
                        // malformed userName fails here instead of wrapping around.
                        ____result.userName = reader.ReadUInt64();
                        break;
                    case 1:
                        // The HashId formatter must consume exactly one element, whatever its
                        // internal shape, so that index 2 still lines up with isEnabled.
                        ____result.layerId = formatterResolver.GetFormatterWithVerify<global::RENMETIX.HashId>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        ____result.isEnabled = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Pairs with the DepthStep at the top of this method.
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes the event as four elements: characterHash, type, relatedEntityId and list_nodeData.
    /// The last one is a List of SerializedMBMFData, written through the resolver.
    /// </summary>
    public sealed class SetModularEntityConstructionStateDataEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetModularEntityConstructionStateDataEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetModularEntityConstructionStateDataEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // Four values follow, and the list counts as a single element however many nodes it
            // holds. A list of 10 nodes is one nested array of 10 inside this outer array of 4.
            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            writer.Write(value.type);
            writer.Write(value.relatedEntityId);
            // With the library's standard List formatter, the list is written as an array header
            // carrying its count, followed by each element. A null list is written as nil, so null
            // and empty lists stay distinct on the wire.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::SetModularEntityConstructionStateDataEvent.SerializedMBMFData>>().Serialize(ref writer, value.list_nodeData, options);
        }

        public global::SetModularEntityConstructionStateDataEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var characterHash = default(ulong);
            var type = default(uint);
            var relatedEntityId = default(ulong);
            // list_nodeData defaults to null, so an array of length 3 constructs the event with a
            // null list rather than an empty one.
            var list_nodeData = default(global::System.Collections.Generic.List<global::SetModularEntityConstructionStateDataEvent.SerializedMBMFData>);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        characterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        // ReadUInt32 throws an OverflowException for values above 4294967295 or
                        // below zero, so type cannot silently wrap.
                        type = reader.ReadUInt32();
                        break;
                    case 2:
                        relatedEntityId = reader.ReadUInt64();
                        break;
                    case 3:
                        // The list's elements are decoded by whatever formatter the resolver
                        // returns for SerializedMBMFData, which is the type handled by the next
                        // formatter.
                        list_nodeData = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::SetModularEntityConstructionStateDataEvent.SerializedMBMFData>>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::SetModularEntityConstructionStateDataEvent(characterHash, type, relatedEntityId, list_nodeData);
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes a SerializedMBMFData as four elements: id, botId, parentNodeId and
    /// parentAttachmentPointIdx. They are read back as 32-bit, 64-bit, 32-bit and 32-bit unsigned
    /// integers respectively.
    /// </summary>
    public sealed class SetModularEntityConstructionStateDataEvent_SerializedMBMFDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetModularEntityConstructionStateDataEvent.SerializedMBMFData>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetModularEntityConstructionStateDataEvent.SerializedMBMFData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Serialize has no null branch and never writes nil for this type. The header count of
            // four must still match the four writes below.
            writer.WriteArrayHeader(4);
            writer.Write(value.id);
            writer.Write(value.botId);
            writer.Write(value.parentNodeId);
            writer.Write(value.parentAttachmentPointIdx);
        }

        public global::SetModularEntityConstructionStateDataEvent.SerializedMBMFData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A nil token cannot be turned into a value of this type, so Deserialize throws
            // instead of returning null. This happens when a list element or member of this type
            // was written as nil by some other writer.
            if (reader.TryReadNil())
            {
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            // No resolver is fetched here, because all four members are plain integers read
            // directly.
            var length = reader.ReadArrayHeader();
            var id = default(uint);
            var botId = default(ulong);
            var parentNodeId = default(uint);
            var parentAttachmentPointIdx = default(uint);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        id = reader.ReadUInt32();
                        break;
                    case 1:
                        botId = reader.ReadUInt64();
                        break;
                    case 2:
                        parentNodeId = reader.ReadUInt32();
                        break;
                    case 3:
                        parentAttachmentPointIdx = reader.ReadUInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Built through the four-argument constructor. With a two-element array, parentNodeId
            // and parentAttachmentPointIdx reach it as 0.
            var ____result = new global::SetModularEntityConstructionStateDataEvent.SerializedMBMFData(id, botId, parentNodeId, parentAttachmentPointIdx);
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes a SetPipeLoaderConfig as four elements in the same order and with the same read
    /// types as the first four of SetLoaderConfig, and has no nested member. Because positions
    /// match, a four-element array is accepted by both formatters, with dcs left at its default by
    /// the other one.
    /// </summary>
    public sealed class SetPipeLoaderConfigFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetPipeLoaderConfig>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetPipeLoaderConfig value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The header is the single byte 0x94, and exactly four writes must follow it.
            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            writer.Write(value.filterItemTemplateId);
            writer.Write(value.isInput);
        }

        public global::SetPipeLoaderConfig Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Pairs with the decrement before the return below.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var characterHash = default(ulong);
            var entityId = default(ulong);
            var filterItemTemplateId = default(ulong);
            var isInput = default(bool);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        characterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        entityId = reader.ReadUInt64();
                        break;
                    case 2:
                        filterItemTemplateId = reader.ReadUInt64();
                        break;
                    case 3:
                        // ReadBoolean throws if the token is not true or false, so an integer 1
                        // written in this position is rejected rather than treated as true.
                        isInput = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Absent trailing elements reach the constructor as 0 or false, as set by the locals
            // above.
            var ____result = new global::SetPipeLoaderConfig(characterHash, entityId, filterItemTemplateId, isInput);
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes a SetSoftLockForInventory as three elements: characterHash, inventoryId and
    /// firstSoftLockedSlotIdx. The last one is read back as an unsigned 32-bit integer.
    /// </summary>
    public sealed class SetSoftLockForInventoryFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetSoftLockForInventory>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetSoftLockForInventory value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Three writes follow, and their order here is the index order that Deserialize
            // expects.
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.inventoryId);
            writer.Write(value.firstSoftLockedSlotIdx);
        }

        public global::SetSoftLockForInventory Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var characterHash = default(ulong);
            var inventoryId = default(ulong);
            var firstSoftLockedSlotIdx = default(uint);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        characterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        inventoryId = reader.ReadUInt64();
                        break;
                    case 2:
                        // ReadUInt32 rejects a negative slot index with an OverflowException
                        // rather than wrapping it to a large slot number.
                        firstSoftLockedSlotIdx = reader.ReadUInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Constructor-based, so an array of length 2 yields firstSoftLockedSlotIdx of 0.
            var ____result = new global::SetSoftLockForInventory(characterHash, inventoryId, firstSoftLockedSlotIdx);
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes SettingsSaveData as a 56-element array of fifty-four integers and two strings:
    /// mp_name at index 13 and language at index 32.
    /// </summary>
    public sealed class SettingsSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SettingsSaveData>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SettingsSaveData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // 56 exceeds the 15-element limit of a fixarray, so the header is written as array16:
            // the byte 0xdc followed by 0x00 0x38. A new member needs this count raised, a write
            // appended at the end and a matching case in Deserialize. Inserting a member in the
            // middle would shift every later index and misread data written earlier.
            writer.WriteArrayHeader(56);
            writer.Write(value.vsyncCount);
            writer.Write(value.shadows);
            writer.Write(value.shadowCascades);
            writer.Write(value.shadowResolution);
            writer.Write(value.shadowDistance);
            writer.Write(value.textureQuality);
            writer.Write(value.softParticles);
            writer.Write(value.windowMode);
            writer.Write(value.terrainRenderDistance);
            writer.Write(value.vegetationRenderDistance);
            writer.Write(value.itemRenderDistance);
            writer.Write(value.autoSaveInterval);
            writer.Write(value.audioSpeakerMode);
            // Strings go through the resolver's string formatter; the library's standard one
            // writes a null string as nil and reads nil back as null.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.mp_name, options);
            writer.Write(value.audio_master);
            writer.Write(value.audio_music);
            writer.Write(value.audio_sfx);
            writer.Write(value.audio_ui);
            writer.Write(value.resolution_width);
            writer.Write(value.resolution_height);
            writer.Write(value.gameVersion_major);
            writer.Write(value.gameVersion_minor);
            writer.Write(value.gameVersion_revision);
            writer.Write(value.terrain_block_shattering);
            writer.Write(value.terrain_block_shattering_speed);
            writer.Write(value.host_port);
            writer.Write(value.lpdbg);
            writer.Write(value.verboseDesyncChecks);
            writer.Write(value.vegetation_shadows);
            writer.Write(value.enabledHotkeyBars);
            writer.Write(value.desyncDebugging);
            writer.Write(value.frameCap);
            // The second string sits at index 32, between integer members, so its position in this
            // list and in the switch below must move together.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.language, options);
            writer.Write(value.world_decor_shattering);
            writer.Write(value.auto_climb);
            writer.Write(value.camera_movement_screenshake);
            writer.Write(value.camera_movement_head_bob);
            writer.Write(value.hide_autosaves);
            writer.Write(value.invert_mouse_x);
            writer.Write(value.invert_mouse_y);
            writer.Write(value.look_sense);
            writer.Write(value.loader_auto_snap);
            writer.Write(value.cloud_quality);
            writer.Write(value.uiScale);
            writer.Write(value.horizontal_field_of_view);
            writer.Write(value.gameVersion_changelist);
            writer.Write(value.enableCopyPastSettingsWithoutTablet);
            writer.Write(value.audio_voice);
            writer.Write(value.enableChat);
            writer.Write(value.modelQuality);
            writer.Write(value.terrainQuality);
            writer.Write(value.audio_tts);
            writer.Write(value.enable_tts);
            writer.Write(value.stt_device);
            writer.Write(value.enable_stt);
            writer.Write(value.audio_sfx_footstep);
        }

        public global::SettingsSaveData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Pairs with the decrement just before the return.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Members are assigned onto an instance from the parameterless constructor. Data
            // written with fewer elements, say 45, leaves indices 45 to 55 (gameVersion_changelist
            // through audio_sfx_footstep) at the values that constructor set.
            var ____result = new global::SettingsSaveData();

            // Indices above 55 from a longer array reach the default branch and are skipped, so
            // the remaining members still load.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadInt32 accepts any MessagePack integer form. It throws an
                        // OverflowException for values outside the signed 32-bit range, and throws
                        // for non-integer tokens such as booleans.
                        ____result.vsyncCount = reader.ReadInt32();
                        break;
                    case 1:
                        ____result.shadows = reader.ReadInt32();
                        break;
                    case 2:
                        ____result.shadowCascades = reader.ReadInt32();
                        break;
                    case 3:
                        ____result.shadowResolution = reader.ReadInt32();
                        break;
                    case 4:
                        ____result.shadowDistance = reader.ReadInt32();
                        break;
                    case 5:
                        ____result.textureQuality = reader.ReadInt32();
                        break;
                    case 6:
                        ____result.softParticles = reader.ReadInt32();
                        break;
                    case 7:
                        ____result.windowMode = reader.ReadInt32();
                        break;
                    case 8:
                        ____result.terrainRenderDistance = reader.ReadInt32();
                        break;
                    case 9:
                        ____result.vegetationRenderDistance = reader.ReadInt32();
                        break;
                    case 10:
                        ____result.itemRenderDistance = reader.ReadInt32();
                        break;
                    case 11:
                        ____result.autoSaveInterval = reader.ReadInt32();
                        break;
                    case 12:
                        ____result.audioSpeakerMode = reader.ReadInt32();
                        break;
                    case 13:
                        // mp_name comes back null when nil was stored. A member set by the
                        // constructor is overwritten with that null, because this case runs
                        // whenever index 13 is present.
                        ____result.mp_name = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 14:
                        ____result.audio_master = reader.ReadInt32();
                        break;
                    case 15:
                        ____result.audio_music = reader.ReadInt32();
                        break;
                    case 16:
                        ____result.audio_sfx = reader.ReadInt32();
                        break;
                    case 17:
                        ____result.audio_ui = reader.ReadInt32();
                        break;
                    case 18:
                        ____result.resolution_width = reader.ReadInt32();
                        break;
                    case 19:
                        ____result.resolution_height = reader.ReadInt32();
                        break;
                    case 20:
                        ____result.gameVersion_major = reader.ReadInt32();
                        break;
                    case 21:
                        ____result.gameVersion_minor = reader.ReadInt32();
                        break;
                    case 22:
                        ____result.gameVersion_revision = reader.ReadInt32();
                        break;
                    case 23:
                        ____result.terrain_block_shattering = reader.ReadInt32();
                        break;
                    case 24:
                        ____result.terrain_block_shattering_speed = reader.ReadInt32();
                        break;
                    case 25:
                        ____result.host_port = reader.ReadInt32();
                        break;
                    case 26:
                        ____result.lpdbg = reader.ReadInt32();
                        break;
                    case 27:
                        ____result.verboseDesyncChecks = reader.ReadInt32();
                        break;
                    case 28:
                        ____result.vegetation_shadows = reader.ReadInt32();
                        break;
                    case 29:
                        ____result.enabledHotkeyBars = reader.ReadInt32();
                        break;
                    case 30:
                        ____result.desyncDebugging = reader.ReadInt32();
                        break;
                    case 31:
                        ____result.frameCap = reader.ReadInt32();
                        break;
                    case 32:
                        // Index 32 is read as a string; a ReadInt32 call in this case would throw
                        // on the string token.
                        ____result.language = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 33:
                        ____result.world_decor_shattering = reader.ReadInt32();
                        break;
                    case 34:
                        ____result.auto_climb = reader.ReadInt32();
                        break;
                    case 35:
                        ____result.camera_movement_screenshake = reader.ReadInt32();
                        break;
                    case 36:
                        ____result.camera_movement_head_bob = reader.ReadInt32();
                        break;
                    case 37:
                        ____result.hide_autosaves = reader.ReadInt32();
                        break;
                    case 38:
                        ____result.invert_mouse_x = reader.ReadInt32();
                        break;
                    case 39:
                        ____result.invert_mouse_y = reader.ReadInt32();
                        break;
                    case 40:
                        ____result.look_sense = reader.ReadInt32();
                        break;
                    case 41:
                        ____result.loader_auto_snap = reader.ReadInt32();
                        break;
                    case 42:
                        ____result.cloud_quality = reader.ReadInt32();
                        break;
                    case 43:
                        ____result.uiScale = reader.ReadInt32();
                        break;
                    case 44:
                        ____result.horizontal_field_of_view = reader.ReadInt32();
                        break;
                    case 45:
                        ____result.gameVersion_changelist = reader.ReadInt32();
                        break;
                    case 46:
                        ____result.enableCopyPastSettingsWithoutTablet = reader.ReadInt32();
                        break;
                    case 47:
                        ____result.audio_voice = reader.ReadInt32();
                        break;
                    case 48:
                        ____result.enableChat = reader.ReadInt32();
                        break;
                    case 49:
                        ____result.modelQuality = reader.ReadInt32();
                        break;
                    case 50:
                        ____result.terrainQuality = reader.ReadInt32();
                        break;
                    case 51:
                        ____result.audio_tts = reader.ReadInt32();
                        break;
                    case 52:
                        ____result.enable_tts = reader.ReadInt32();
                        break;
                    case 53:
                        ____result.stt_device = reader.ReadInt32();
                        break;
                    case 54:
                        ____result.enable_stt = reader.ReadInt32();
                        break;
                    case 55:
                        // Index 55 is the last known position, so anything after it is handled by
                        // the default branch.
                        ____result.audio_sfx_footstep = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Pairs with the DepthStep near the top of this method.
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes a SignSetTextEvent as six elements: two identifiers, signText, useAutoTextSize, and
    /// the two text size limits read back as floats.
    /// </summary>
    public sealed class SignSetTextEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SignSetTextEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SignSetTextEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // The header is the single byte 0x96, and the six writes below must keep this order.
            writer.WriteArrayHeader(6);
            writer.Write(value.clientCharacterHash);
            writer.Write(value.signEntitytId);
            // signText is the only member that needs the resolver; null text round-trips as nil.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.signText, options);
            writer.Write(value.useAutoTextSize);
            writer.Write(value.textMaxSize);
            writer.Write(value.textMinSize);
        }

        public global::SignSetTextEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            // The resolver is needed only for the string at index 2.
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var clientCharacterHash = default(ulong);
            var signEntitytId = default(ulong);
            // signText defaults to null, so a two-element array yields a sign whose text is null
            // rather than an empty string.
            var signText = default(string);
            var useAutoTextSize = default(bool);
            var textMaxSize = default(float);
            var textMinSize = default(float);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        clientCharacterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        signEntitytId = reader.ReadUInt64();
                        break;
                    case 2:
                        signText = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        useAutoTextSize = reader.ReadBoolean();
                        break;
                    case 4:
                        // ReadSingle accepts float32, float64 and integer tokens and converts them
                        // to float, so a size stored as the integer 12 reads back as 12.0 and a
                        // float64 loses precision.
                        textMaxSize = reader.ReadSingle();
                        break;
                    case 5:
                        textMinSize = reader.ReadSingle();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Constructor-based: all six values are gathered before the object exists.
            var ____result = new global::SignSetTextEvent(clientCharacterHash, signEntitytId, signText, useAutoTextSize, textMaxSize, textMinSize);
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes a SkyPlatformStartUpgradeEvent as two elements, characterHash then
    /// upgradeTemplateId, both read back as unsigned 64-bit integers.
    /// </summary>
    public sealed class SkyPlatformStartUpgradeEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SkyPlatformStartUpgradeEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SkyPlatformStartUpgradeEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The header is the single byte 0x92.
            writer.WriteArrayHeader(2);
            writer.Write(value.characterHash);
            writer.Write(value.upgradeTemplateId);
        }

        public global::SkyPlatformStartUpgradeEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Pairs with the decrement before the return.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var characterHash = default(ulong);
            var upgradeTemplateId = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        characterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        upgradeTemplateId = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // With an empty array, both identifiers reach the constructor as 0.
            var ____result = new global::SkyPlatformStartUpgradeEvent(characterHash, upgradeTemplateId);
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes SolarPanelDataSystemControls as two elements: broadcastSolarAngle through the
    /// resolver's IOBool formatter, and outputSlot_solarAngle as an integer.
    /// </summary>
    public sealed class SolarPanelDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SolarPanelDataSystemControls>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SolarPanelDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Serialize has no null branch, so nil is never written for this type.
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(2);
            // The IOBool formatter writes broadcastSolarAngle as one element, whatever its shape,
            // and index 1 follows it directly.
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.broadcastSolarAngle, options);
            writer.Write(value.outputSlot_solarAngle);
        }

        public global::SolarPanelDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                // Nil cannot be turned into a value of this type, so Deserialize throws instead of
                // returning null.
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Created with its parameterless constructor and filled by index. A one-element array
            // leaves outputSlot_solarAngle at whatever that constructor set.
            var ____result = new global::SolarPanelDataSystemControls();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.broadcastSolarAngle = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // ReadInt32 throws for values outside the signed 32-bit range.
                        ____result.outputSlot_solarAngle = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Pairs with the DepthStep above.
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes a StartResearchEvent as two elements, researchTemplateId then skipForTutorial.
    /// Unlike most events here, it carries no characterHash element.
    /// </summary>
    public sealed class StartResearchEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::StartResearchEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::StartResearchEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The header is 0x92, followed by an integer and a boolean token.
            writer.WriteArrayHeader(2);
            writer.Write(value.researchTemplateId);
            writer.Write(value.skipForTutorial);
        }

        public global::StartResearchEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var researchTemplateId = default(ulong);
            var skipForTutorial = default(bool);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        researchTemplateId = reader.ReadUInt64();
                        break;
                    case 1:
                        // ReadBoolean accepts only the true and false tokens.
                        skipForTutorial = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Constructor-based; a one-element array gives skipForTutorial false.
            var ____result = new global::StartResearchEvent(researchTemplateId, skipForTutorial);
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes a StrutManagerCommandEvent as three elements: characterHash, entityId and a one-byte
    /// command.
    /// </summary>
    public sealed class StrutManagerCommandEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::StrutManagerCommandEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::StrutManagerCommandEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            // A command such as 3 is written as the single positive fixint byte 0x03.
            writer.Write(value.command);
        }

        public global::StrutManagerCommandEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var characterHash = default(ulong);
            var entityId = default(ulong);
            // command is a byte, so reading it is range-checked below.
            var command = default(byte);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        characterHash = reader.ReadUInt64();
                        break;
                    case 1:
                        entityId = reader.ReadUInt64();
                        break;
                    case 2:
                        // ReadByte accepts any integer form but throws an OverflowException for
                        // values above 255 or below zero, so a wider value from another writer
                        // fails instead of truncating.
                        command = reader.ReadByte();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Constructor-based; absent trailing elements reach the constructor as 0.
            var ____result = new global::StrutManagerCommandEvent(characterHash, entityId, command);
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes a SuperBuildingAddResourcesEvent as three elements with entityId first, then
    /// characterHash, then itemTemplateId, which is a different order from the loader configs.
    /// </summary>
    public sealed class SuperBuildingAddResourcesEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SuperBuildingAddResourcesEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SuperBuildingAddResourcesEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // entityId and characterHash are both read as unsigned 64-bit integers. If their
            // writes were swapped, reading would not throw; the two values would simply trade
            // places.
            writer.WriteArrayHeader(3);
            writer.Write(value.entityId);
            writer.Write(value.characterHash);
            writer.Write(value.itemTemplateId);
        }

        public global::SuperBuildingAddResourcesEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Pairs with the decrement before the return.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var entityId = default(ulong);
            var characterHash = default(ulong);
            var itemTemplateId = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        entityId = reader.ReadUInt64();
                        break;
                    case 1:
                        characterHash = reader.ReadUInt64();
                        break;
                    case 2:
                        itemTemplateId = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Constructor arguments follow the wire order: entityId, characterHash,
            // itemTemplateId.
            var ____result = new global::SuperBuildingAddResourcesEvent(entityId, characterHash, itemTemplateId);
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes a SuperBuildingQuickInsertEvent as two elements, entityId then characterHash, in the
    /// same order as the first two elements of the add and remove events.
    /// </summary>
    public sealed class SuperBuildingQuickInsertEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SuperBuildingQuickInsertEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SuperBuildingQuickInsertEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The header is 0x92, and entityId must come first.
            writer.WriteArrayHeader(2);
            writer.Write(value.entityId);
            writer.Write(value.characterHash);
        }

        public global::SuperBuildingQuickInsertEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var entityId = default(ulong);
            var characterHash = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        entityId = reader.ReadUInt64();
                        break;
                    case 1:
                        characterHash = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // With a one-element array, characterHash reaches the constructor as 0.
            var ____result = new global::SuperBuildingQuickInsertEvent(entityId, characterHash);
            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters
{
    /// <summary>
    /// Encodes a SuperBuildingRemoveResourcesEvent with the same three-element layout as the add
    /// event: entityId, characterHash, itemTemplateId. The bytes alone do not tell the two events
    /// apart; only the formatter chosen to read them does.
    /// </summary>
    public sealed class SuperBuildingRemoveResourcesEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SuperBuildingRemoveResourcesEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SuperBuildingRemoveResourcesEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The header is 0x93, followed by three integers in the order Deserialize reads them.
            writer.WriteArrayHeader(3);
            writer.Write(value.entityId);
            writer.Write(value.characterHash);
            writer.Write(value.itemTemplateId);
        }

        public global::SuperBuildingRemoveResourcesEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Pairs with the decrement before the return.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var entityId = default(ulong);
            var characterHash = default(ulong);
            var itemTemplateId = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        entityId = reader.ReadUInt64();
                        break;
                    case 1:
                        characterHash = reader.ReadUInt64();
                        break;
                    case 2:
                        itemTemplateId = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Constructor-based; any element past index 2 has already been skipped by the default
            // branch.
            var ____result = new global::SuperBuildingRemoveResourcesEvent(entityId, characterHash, itemTemplateId);
            reader.Depth--;
            return ____result;
        }
    }
}
