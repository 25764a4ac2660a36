/*
 * Converts Character event and save-sync objects to and from MessagePack arrays, with one
 * stateless formatter class per type and no state shared between them. Serialize writes nil for a
 * null value; otherwise it writes an array header with a fixed count and then one element per
 * field, in a fixed position order that begins with characterHash. Deserialize mirrors this: nil
 * gives null, and otherwise it raises the reader depth and reads the stream's own array length. It
 * then places element i into the field whose switch case is i, skips unknown positions, passes the
 * collected values to the type's constructor and lowers the depth again. Fields that are not
 * simple scalars (strings, arrays and Unity or nested structs) are written and read through
 * formatters taken from options.Resolver.
 */
using MessagePack;
using MessagePack.Formatters;
using System;
using UnityEngine;

namespace MessagePack.Formatters
{
    /// <summary>
    /// Holds EditWaypointEvent as a five-element array: characterHash and waypointId as unsigned
    /// 64-bit integers, two strings at positions 2 and 3, and an int array at position 4.
    /// </summary>
    public sealed class Character_EditWaypointEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.EditWaypointEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.EditWaypointEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null event becomes a single nil byte, so the reader's TryReadNil check can return
            // null without reading a header or changing depth.
            if (value == null) { writer.WriteNil(); return; }
            // The resolver is needed here only for the string and int-array fields; the two ulongs
            // are written directly by the writer.
            var formatterResolver = options.Resolver;
            // The count must match the number of blocks below, because a reader told 5 reads five
            // values, and an extra or missing block would shift every later value in the stream.
            writer.WriteArrayHeader(5);
            {
                writer.Write(value.characterHash);
            }
            {
                writer.Write(value.waypointId);
            }
            {
                // Strings go through the resolver's string formatter, so a null description is
                // written as nil and comes back as null, not as an empty string.
                global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref writer, value.newDescription, options);
            }
            {
                global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref writer, value.newColorHexCode, options);
            }
            {
                // The position is written as a nested array with its own header, and no length is
                // enforced here, so a three-element or an empty array both round-trip as given.
                global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Int32[]>(formatterResolver).Serialize(ref writer, value.newPosition, options);
            }
        }

        /// <summary>
        /// Rebuilds the event by position rather than by name, so the position order in Serialize
        /// is the contract between writer and reader.
        /// </summary>
        public global::Character.EditWaypointEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            // DepthStep raises reader.Depth and throws once the limit in options.Security is
            // passed; the Depth-- after construction returns the count to the caller's level.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // The loop bound comes from the stream, not from the 5 that Serialize writes, so
            // arrays that are shorter or longer than five elements are both accepted.
            var length = reader.ReadArrayHeader();
            // Every field starts at its default, so a missing trailing element leaves it zero or
            // null. For example, a 2-element array sets both ids and leaves newDescription,
            // newColorHexCode and newPosition null.
            ulong __characterHash__ = default;
            ulong __waypointId__ = default;
            string __newDescription__ = default;
            string __newColorHexCode__ = default;
            global::System.Int32[] __newPosition__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __waypointId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        __newDescription__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(ref reader, options);
                        break;
                    case 3:
                        __newColorHexCode__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(ref reader, options);
                        break;
                    case 4:
                        __newPosition__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Int32[]>(formatterResolver).Deserialize(ref reader, options);
                        break;
                    // Positions past 4 are consumed with reader.Skip, which steps over one whole
                    // value including any nested array, keeping the reader aligned for whatever
                    // follows this object.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Arguments are matched to constructor parameters by order, so reordering those
            // parameters would silently swap same-typed fields, such as the two ulongs or the two
            // strings.
            var ____result = new global::Character.EditWaypointEvent(__characterHash__, __waypointId__, __newDescription__, __newColorHexCode__, __newPosition__);
            // The depth is lowered only after every element has been read and the object built, so
            // nested formatters called above ran one level deeper than this one.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Four scalar fields and no nested types, so neither method fetches the resolver.
    /// </summary>
    public sealed class Character_EnableCritterSimEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.EnableCritterSimEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.EnableCritterSimEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            // Array of four: hash, two int coordinates, then a ulong at position 3.
            writer.WriteArrayHeader(4);
            {
                writer.Write(value.characterHash);
            }
            {
                // Ints are written in the smallest MessagePack integer form that holds them: -3
                // takes one byte and 70000 takes five.
                writer.Write(value.worldPosX);
            }
            {
                writer.Write(value.worldPosZ);
            }
            {
                writer.Write(value.tickId);
            }
        }

        public global::Character.EnableCritterSimEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            // Like the other scalar-only formatters, this one reads without the resolver, so it
            // cannot fail on a missing registration.
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            int __worldPosX__ = default;
            int __worldPosZ__ = default;
            ulong __tickId__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // ReadInt32 accepts any stored integer form but throws when the value
                        // falls outside the int range, instead of truncating it.
                        __worldPosX__ = reader.ReadInt32();
                        break;
                    case 2:
                        __worldPosZ__ = reader.ReadInt32();
                        break;
                    case 3:
                        // A 3-element array never reaches this case, so tickId stays 0 in the
                        // built event.
                        __tickId__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // worldPosX and worldPosZ have the same type and differ only by argument order, so
            // keep this order in step with positions 1 and 2.
            var ____result = new global::Character.EnableCritterSimEvent(__characterHash__, __worldPosX__, __worldPosZ__, __tickId__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Three elements: the hash, a Vector3Int written by the resolver's formatter, and a ulong.
    /// </summary>
    public sealed class Character_RemoveTerrainEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.RemoveTerrainEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.RemoveTerrainEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            // options.Resolver must supply a formatter for UnityEngine.Vector3Int; otherwise
            // GetFormatterWithVerify throws on the first call, before anything is written for that
            // field.
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(3);
            {
                writer.Write(value.characterHash);
            }
            {
                // Vector3Int takes up exactly one element at position 1, whatever wire shape its
                // own formatter gives it inside that element.
                global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<UnityEngine.Vector3Int>(formatterResolver).Serialize(ref writer, value.worldPos, options);
            }
            {
                writer.Write(value.terrainRemovalPlaceholderId);
            }
        }

        public global::Character.RemoveTerrainEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            // Because Vector3Int is a struct, a 1-element array leaves worldPos as (0, 0, 0)
            // rather than null.
            UnityEngine.Vector3Int __worldPos__ = default;
            ulong __terrainRemovalPlaceholderId__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // The nested formatter consumes the whole Vector3Int value, so the next
                        // iteration reads position 2 from the correct spot in the stream.
                        __worldPos__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<UnityEngine.Vector3Int>(formatterResolver).Deserialize(ref reader, options);
                        break;
                    case 2:
                        __terrainRemovalPlaceholderId__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The removal id comes last in both the array and the argument list; if it were moved
            // in one place only, it would be read as the wrong field.
            var ____result = new global::Character.RemoveTerrainEvent(__characterHash__, __worldPos__, __terrainRemovalPlaceholderId__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// The smallest shape in this file: two ulongs and no nested values.
    /// </summary>
    public sealed class Character_RemoveWaypointEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.RemoveWaypointEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.RemoveWaypointEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            // The header says 2, so a reader that expects more elements gets defaults for them.
            writer.WriteArrayHeader(2);
            {
                writer.Write(value.characterHash);
            }
            {
                writer.Write(value.waypointId);
            }
        }

        public global::Character.RemoveWaypointEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            // An empty array is valid here: the loop runs zero times and the event is built with
            // both ids set to 0.
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            ulong __waypointId__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __waypointId__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Both arguments are ulong, so only their order decides which becomes characterHash
            // and which becomes waypointId.
            var ____result = new global::Character.RemoveWaypointEvent(__characterHash__, __waypointId__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Three ulongs in a fixed order: character, entity and placeholder.
    /// </summary>
    public sealed class Character_RemoveWorldDecorEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.RemoveWorldDecorEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.RemoveWorldDecorEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            writer.WriteArrayHeader(3);
            {
                writer.Write(value.characterHash);
            }
            {
                // Write(ulong) uses the compact form, so an id of 5 takes one byte while a full
                // 64-bit value takes nine.
                writer.Write(value.entityId);
            }
            {
                // The placeholder id takes position 2; a reader that expects only two elements
                // skips it.
                writer.Write(value.placeholderId);
            }
        }

        public global::Character.RemoveWorldDecorEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            ulong __entityId__ = default;
            // A 2-element array leaves placeholderId at 0.
            ulong __placeholderId__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __entityId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        // ReadUInt64 accepts any non-negative stored integer; a negative value at
                        // this position fails instead of wrapping.
                        __placeholderId__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // All three arguments share one type, so argument order is the only thing that keeps
            // entity and placeholder ids apart.
            var ____result = new global::Character.RemoveWorldDecorEvent(__characterHash__, __entityId__, __placeholderId__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores the per-camera data as three elements, with a CameraSettingsData value in the middle
    /// whose formatter comes from the resolver.
    /// </summary>
    public sealed class Character_SaveSync_CameraToolPerCameraDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_CameraToolPerCameraData>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_CameraToolPerCameraData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(3);
            {
                writer.Write(value.characterHash);
            }
            {
                // The settings object takes up a single element at position 1, and its inner
                // layout is decided by the formatter the resolver returns for CameraSettingsData.
                global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.ClientData.CameraToolData.CameraSettingsData>(formatterResolver).Serialize(ref writer, value.cameraSettingsData, options);
            }
            {
                // cameraIdx is written last, as an int, after the nested value has been fully
                // written.
                writer.Write(value.cameraIdx);
            }
        }

        public global::Character.SaveSync_CameraToolPerCameraData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            // If the array is only one element long, cameraSettingsData keeps the default of its
            // type.
            global::Character.ClientData.CameraToolData.CameraSettingsData __cameraSettingsData__ = default;
            int __cameraIdx__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // This call must consume the whole settings value so that position 2 lines
                        // up with cameraIdx.
                        __cameraSettingsData__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.ClientData.CameraToolData.CameraSettingsData>(formatterResolver).Deserialize(ref reader, options);
                        break;
                    case 2:
                        __cameraIdx__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The constructor gets the hash, settings and index in the same order as the positions
            // 0, 1 and 2.
            var ____result = new global::Character.SaveSync_CameraToolPerCameraData(__characterHash__, __cameraSettingsData__, __cameraIdx__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Five elements: hash, a byte sub-type, an int id, a string title and a Unity Color.
    /// </summary>
    public sealed class Character_SaveSync_ColorToolEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_ColorToolEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_ColorToolEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            {
                writer.Write(value.characterHash);
            }
            {
                // A byte is stored compactly: 7 takes one byte and 200 takes two, a marker plus
                // the value.
                writer.Write(value.eventSubType);
            }
            {
                writer.Write(value.id);
            }
            {
                // A null title is written as nil by the string formatter and read back as null.
                global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Serialize(ref writer, value.title, options);
            }
            {
                // Color is handled by the resolver's formatter, so options.Resolver must be able
                // to supply one for UnityEngine.Color.
                global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<UnityEngine.Color>(formatterResolver).Serialize(ref writer, value.color, options);
            }
        }

        public global::Character.SaveSync_ColorToolEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            // eventSubType is read into a byte; a stored 300 is rejected rather than wrapped to
            // 44.
            byte __eventSubType__ = default;
            int __id__ = default;
            string __title__ = default;
            // Color is a struct, so a missing element 4 leaves every channel at 0, including
            // alpha.
            UnityEngine.Color __color__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __eventSubType__ = reader.ReadByte();
                        break;
                    case 2:
                        __id__ = reader.ReadInt32();
                        break;
                    case 3:
                        // Title and color both need the resolver, which is why it is fetched in
                        // this method.
                        __title__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(ref reader, options);
                        break;
                    case 4:
                        __color__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<UnityEngine.Color>(formatterResolver).Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Argument order matches positions 0 to 4; id and eventSubType differ in type, but
            // characterHash must stay first.
            var ____result = new global::Character.SaveSync_ColorToolEvent(__characterHash__, __eventSubType__, __id__, __title__, __color__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Two ulongs: the character hash and dataHash.
    /// </summary>
    public sealed class Character_SaveSync_DeleteSavedCameraPosFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_DeleteSavedCameraPos>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_DeleteSavedCameraPos value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            writer.WriteArrayHeader(2);
            {
                writer.Write(value.characterHash);
            }
            {
                // dataHash has the same type as characterHash, so swapping the two positions would
                // still parse; only the position keeps them apart.
                writer.Write(value.dataHash);
            }
        }

        public global::Character.SaveSync_DeleteSavedCameraPos Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            // No nested values, so neither method needs the resolver.
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            ulong __dataHash__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // A 1-element array leaves dataHash at 0 in the built object.
                        __dataHash__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Built from the two ids read above, in position order.
            var ____result = new global::Character.SaveSync_DeleteSavedCameraPos(__characterHash__, __dataHash__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Three elements: hash, a ulong template id, and an int drag mode.
    /// </summary>
    public sealed class Character_SaveSync_DragModeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_DragMode>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_DragMode value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            writer.WriteArrayHeader(3);
            {
                writer.Write(value.characterHash);
            }
            {
                writer.Write(value.buildableObjectTemplateId);
            }
            {
                // The mode is written as an int, so any int value is stored and the formatter does
                // no range check.
                writer.Write(value.dragMode);
            }
        }

        public global::Character.SaveSync_DragMode Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            ulong __buildableObjectTemplateId__ = default;
            // dragMode defaults to 0 when the array has fewer than three elements.
            int __dragMode__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __buildableObjectTemplateId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        // ReadInt32 throws when the stored integer does not fit in an int.
                        __dragMode__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The template id and the mode differ in type, but both must stay after characterHash
            // in the argument list.
            var ____result = new global::Character.SaveSync_DragMode(__characterHash__, __buildableObjectTemplateId__, __dragMode__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Two elements: hash and an int equipment mode.
    /// </summary>
    public sealed class Character_SaveSync_EquipmentModeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_EquipmentMode>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_EquipmentMode value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            writer.WriteArrayHeader(2);
            {
                writer.Write(value.characterHash);
            }
            {
                // The int is stored in its smallest integer form, such as one byte for values from
                // -32 to 127.
                writer.Write(value.equipmentMode);
            }
        }

        public global::Character.SaveSync_EquipmentMode Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            int __equipmentMode__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // A 1-element array never reaches this case, so equipmentMode stays 0.
                        __equipmentMode__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Built with the hash first and the mode second, matching the array positions.
            var ____result = new global::Character.SaveSync_EquipmentMode(__characterHash__, __equipmentMode__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Two ulongs: hash and item template id.
    /// </summary>
    public sealed class Character_SaveSync_EquippedItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_EquippedItem>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_EquippedItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            writer.WriteArrayHeader(2);
            {
                writer.Write(value.characterHash);
            }
            {
                // The template id is stored in the compact ulong form, which takes one to nine
                // bytes depending on its size.
                writer.Write(value.itemTemplateId);
            }
        }

        public global::Character.SaveSync_EquippedItem Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            ulong __itemTemplateId__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // Reading into a ulong accepts any non-negative integer that was written
                        // in position 1.
                        __itemTemplateId__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Both arguments are ulong, so their order must follow the positions.
            var ____result = new global::Character.SaveSync_EquippedItem(__characterHash__, __itemTemplateId__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Two elements: hash and a bool flag.
    /// </summary>
    public sealed class Character_SaveSync_FlashlightEnabledFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_FlashlightEnabled>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_FlashlightEnabled value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            writer.WriteArrayHeader(2);
            {
                writer.Write(value.characterHash);
            }
            {
                // A bool is written as a single true or false byte.
                writer.Write(value.newState);
            }
        }

        public global::Character.SaveSync_FlashlightEnabled Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            bool __newState__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // ReadBoolean takes only a stored true or false; an integer 1 in this
                        // position is not read as true.
                        __newState__ = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // If position 1 is missing, newState is built as false.
            var ____result = new global::Character.SaveSync_FlashlightEnabled(__characterHash__, __newState__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Six elements: hash, three bool switches at positions 1 to 3, and two floats at positions 4
    /// and 5.
    /// </summary>
    public sealed class Character_SaveSync_GlobalCameraToolDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_GlobalCameraToolData>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_GlobalCameraToolData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            // The header count of 6 must stay equal to the six blocks written below.
            writer.WriteArrayHeader(6);
            {
                writer.Write(value.characterHash);
            }
            {
                writer.Write(value.showUI);
            }
            {
                writer.Write(value.showCharacters);
            }
            {
                writer.Write(value.showWaterMark);
            }
            {
                // Floats are written as 32-bit values, so the distances come back with the same
                // float value they were written with.
                writer.Write(value.lastSetFogDistance);
            }
            {
                writer.Write(value.lastSetShadowDistance);
            }
        }

        public global::Character.SaveSync_GlobalCameraToolData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            bool __showUI__ = default;
            bool __showCharacters__ = default;
            bool __showWaterMark__ = default;
            float __lastSetFogDistance__ = default;
            // With a 4-element array both distances stay 0, and with a 5-element array only the
            // shadow distance does.
            float __lastSetShadowDistance__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __showUI__ = reader.ReadBoolean();
                        break;
                    case 2:
                        // The three flags are told apart only by position, since all three are
                        // bool.
                        __showCharacters__ = reader.ReadBoolean();
                        break;
                    case 3:
                        __showWaterMark__ = reader.ReadBoolean();
                        break;
                    case 4:
                        // Positions 4 and 5 are read with ReadSingle, matching the float writes in
                        // Serialize.
                        __lastSetFogDistance__ = reader.ReadSingle();
                        break;
                    case 5:
                        __lastSetShadowDistance__ = reader.ReadSingle();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Three bools followed by two floats are passed in position order, so reordering
            // same-typed parameters would silently mix them up.
            var ____result = new global::Character.SaveSync_GlobalCameraToolData(__characterHash__, __showUI__, __showCharacters__, __showWaterMark__, __lastSetFogDistance__, __lastSetShadowDistance__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Two elements: hash and a bool.
    /// </summary>
    public sealed class Character_SaveSync_HandheldMouseDownFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_HandheldMouseDown>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_HandheldMouseDown value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            writer.WriteArrayHeader(2);
            {
                writer.Write(value.characterHash);
            }
            {
                // Stored as one true or false byte at position 1.
                writer.Write(value.newState);
            }
        }

        public global::Character.SaveSync_HandheldMouseDown Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            // Any extra elements after position 1 are skipped by the default case.
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            bool __newState__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // A missing element leaves newState false.
                        __newState__ = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Built from the hash and the flag in position order.
            var ____result = new global::Character.SaveSync_HandheldMouseDown(__characterHash__, __newState__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Three elements: hash, ulong item template id, and an int item mode.
    /// </summary>
    public sealed class Character_SaveSync_ItemModeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_ItemMode>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_ItemMode value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            writer.WriteArrayHeader(3);
            {
                writer.Write(value.characterHash);
            }
            {
                writer.Write(value.itemTemplateId);
            }
            {
                // itemMode is written as an int after the template id.
                writer.Write(value.itemMode);
            }
        }

        public global::Character.SaveSync_ItemMode Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            ulong __itemTemplateId__ = default;
            // itemMode stays 0 if the array stops after two elements.
            int __itemMode__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __itemTemplateId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        // An out-of-range stored value makes ReadInt32 throw instead of truncating
                        // it.
                        __itemMode__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Arguments follow positions 0, 1 and 2.
            var ____result = new global::Character.SaveSync_ItemMode(__characterHash__, __itemTemplateId__, __itemMode__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Two elements: hash and one float amount.
    /// </summary>
    public sealed class Character_SaveSync_JetpackPreconsumedFuelFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_JetpackPreconsumedFuel>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_JetpackPreconsumedFuel value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            writer.WriteArrayHeader(2);
            {
                writer.Write(value.characterHash);
            }
            {
                // Written as a 32-bit float, for example 12.5 goes out as five bytes, a marker
                // plus four bytes.
                writer.Write(value.preConsumedFuel_kj);
            }
        }

        public global::Character.SaveSync_JetpackPreconsumedFuel Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            // A 1-element array leaves the amount at 0.0.
            float __preConsumedFuel_kj__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // Read back as a float from position 1.
                        __preConsumedFuel_kj__ = reader.ReadSingle();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Built from the hash and the amount.
            var ____result = new global::Character.SaveSync_JetpackPreconsumedFuel(__characterHash__, __preConsumedFuel_kj__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Two elements: hash and a bool state.
    /// </summary>
    public sealed class Character_SaveSync_JetpackStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_JetpackState>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_JetpackState value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            writer.WriteArrayHeader(2);
            {
                writer.Write(value.characterHash);
            }
            {
                // The bool takes one byte on the wire.
                writer.Write(value.newState);
            }
        }

        public global::Character.SaveSync_JetpackState Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            bool __newState__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // Only a stored true or false is accepted at position 1.
                        __newState__ = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Built with newState false if position 1 was absent.
            var ____result = new global::Character.SaveSync_JetpackState(__characterHash__, __newState__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Six elements: hash, a bool, two float arrays and then a ulong id and a uint type.
    /// </summary>
    public sealed class Character_SaveSync_MiningHitPointFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_MiningHitPoint>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_MiningHitPoint value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            // The resolver is needed only for the two float arrays; the scalars are written
            // directly.
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(6);
            {
                writer.Write(value.characterHash);
            }
            {
                writer.Write(value.hitState);
            }
            {
                // hitPoint and hitNormal are each written as a nested array whose length is not
                // checked here, so a three-element point and an empty normal both round-trip as
                // given.
                global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Single[]>(formatterResolver).Serialize(ref writer, value.hitPoint, options);
            }
            {
                global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Single[]>(formatterResolver).Serialize(ref writer, value.hitNormal, options);
            }
            {
                writer.Write(value.miningTargetId);
            }
            {
                // miningTargetType is stored as an unsigned 32-bit value in its compact form.
                writer.Write(value.miningTargetType);
            }
        }

        public global::Character.SaveSync_MiningHitPoint Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            bool __hitState__ = default;
            global::System.Single[] __hitPoint__ = default;
            global::System.Single[] __hitNormal__ = default;
            ulong __miningTargetId__ = default;
            // If positions 4 and 5 are missing, both the target id and the type stay 0.
            uint __miningTargetType__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __hitState__ = reader.ReadBoolean();
                        break;
                    case 2:
                        // The array formatter consumes the whole nested array, so position 3
                        // starts right after it.
                        __hitPoint__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Single[]>(formatterResolver).Deserialize(ref reader, options);
                        break;
                    case 3:
                        __hitNormal__ = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::System.Single[]>(formatterResolver).Deserialize(ref reader, options);
                        break;
                    case 4:
                        __miningTargetId__ = reader.ReadUInt64();
                        break;
                    case 5:
                        // ReadUInt32 throws for a negative value or one larger than uint can hold.
                        __miningTargetType__ = reader.ReadUInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // hitPoint and hitNormal share a type, so their order in this call must match
            // positions 2 and 3.
            var ____result = new global::Character.SaveSync_MiningHitPoint(__characterHash__, __hitState__, __hitPoint__, __hitNormal__, __miningTargetId__, __miningTargetType__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Two ulongs: hash and page template id.
    /// </summary>
    public sealed class Character_SaveSync_ReadInfoDbPageFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_ReadInfoDbPage>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Character.SaveSync_ReadInfoDbPage value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }
            writer.WriteArrayHeader(2);
            {
                writer.Write(value.characterHash);
            }
            {
                // The page id is written in the compact ulong form.
                writer.Write(value.pageTemplateId);
            }
        }

        public global::Character.SaveSync_ReadInfoDbPage Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil()) { return null; }
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            ulong __characterHash__ = default;
            ulong __pageTemplateId__ = default;
            for (var i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // A 1-element array leaves pageTemplateId at 0.
                        __pageTemplateId__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Both arguments are ulong, so only their order keeps the hash and the page id apart.
            var ____result = new global::Character.SaveSync_ReadInfoDbPage(__characterHash__, __pageTemplateId__);
            reader.Depth--;
            return ____result;
        }
    }
}
