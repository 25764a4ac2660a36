/*
 * Converts the whole CubeSavegame to and from one 56-element MessagePack array, with each field at
 * a fixed index. Primitive fields are written and read directly. Nested objects, lists, arrays,
 * dictionaries and strings go through formatters looked up from the options' resolver, so each
 * nested type is encoded by its own formatter, including the CubeAnalyticsData and CamToolData
 * formatters. Seven indices carry only nil on write and fall through to the skip branch on read.
 * The write order and the read switch must stay in step: moving one field shifts every later index
 * and misreads existing data.
 */
using System;
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters
{
    public sealed class CubeSavegameFormatter : IMessagePackFormatter<global::CubeSavegame>
    {

        public void Serialize(ref MessagePackWriter writer, global::CubeSavegame value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            // One resolver is reused for every nested lookup below; GetFormatterWithVerify throws
            // if it has no formatter for the requested type.
            IFormatterResolver formatterResolver = options.Resolver;
            // The count must equal the number of writes that follow: 49 field writes plus 7 nil
            // placeholders, indices 0 to 55.
            writer.WriteArrayHeader(56);
            writer.Write(value.gameVersion_major);
            writer.Write(value.gameVersion_minor);
            writer.Write(value.gameVersion_revision);
            writer.Write(value.isFirstGameStart);
            writer.Write(value.isDebug);
            writer.Write(value.mapSpeed);
            // Index 6. A null list is left to the list formatter, which writes nil for it; that
            // nil reads back as null.
            formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<global::CubeSavegame.ChunkData>>().Serialize(ref writer, value.list_chunks, options);
            formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<global::CubeSavegame.CharacterData>>().Serialize(ref writer, value.list_characters, options);
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.ServerJoinData>().Serialize(ref writer, value.serverJoinData, options);
            // Index 9. Three long[] fields later in the array (16, 17 and 36) use the same
            // formatter, so only their position tells them apart on read.
            formatterResolver.GetFormatterWithVerify<long[]>().Serialize(ref writer, value.entityIdGen, options);
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.NarrativeData>().Serialize(ref writer, value.narrativeData, options);
            // Indices 11 and 12 hold nil so that researchData stays at index 13; the reader has no
            // case for either and skips them.
            writer.WriteNil();
            writer.WriteNil();
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.ResearchData>().Serialize(ref writer, value.researchData, options);
            writer.Write(value.timeInTicks);
            // Index 15 is a nil placeholder between timeInTicks (14) and terrainIdxLookupTable
            // (16).
            writer.WriteNil();
            formatterResolver.GetFormatterWithVerify<long[]>().Serialize(ref writer, value.terrainIdxLookupTable, options);
            formatterResolver.GetFormatterWithVerify<long[]>().Serialize(ref writer, value.buildingPartIdxLookupTable, options);
            writer.Write(value.dayPercentage_fpm);
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.LibData>().Serialize(ref writer, value.libData, options);
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData>().Serialize(ref writer, value.taskSystemData, options);
            // Index 21 is a nil placeholder, skipped on read.
            writer.WriteNil();
            writer.Write(value.sunAngle_fpm);
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.MixedGeneralData>().Serialize(ref writer, value.mixedGeneralData, options);
            writer.Write(value.savegameOwnerHash);
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.CamToolData>().Serialize(ref writer, value.camToolData, options);
            writer.Write(value.playedTime_totalSeconds);
            // Index 27. The field name's spelling is used as it stands; the value is encoded by
            // the CubeAnalyticsData formatter as a nested array.
            formatterResolver.GetFormatterWithVerify<global::CubeAnalyticsData>().Serialize(ref writer, value.cubeAnalythicsData, options);
            writer.Write(value.finished30MinBlocks);
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.RunningIdxTableData>().Serialize(ref writer, value.runningIdxTableData, options);
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.CharacterManagerData>().Serialize(ref writer, value.characterManagerData, options);
            formatterResolver.GetFormatterWithVerify<global::CubeSavegame.InfoDatabaseData>().Serialize(ref writer, value.infoDatabaseData, options);
            writer.Write(value.gameVersion_cl);
            formatterResolver.GetFormatterWithVerify<global::LiquidSystemSaveData>().Serialize(ref writer, value.liquidSystemSaveData, options);
            writer.Write(value.usedDebugToolsFlags);
            // Index 35 is a nil placeholder, skipped on read.
            writer.WriteNil();
            formatterResolver.GetFormatterWithVerify<long[]>().Serialize(ref writer, value.liquidIdxLookupTable, options);
            // Index 37. The byte array is written as a MessagePack binary value, or as nil when it
            // is null.
            writer.Write(value.systemSaveData);
            // Index 38. Keys go through whatever formatter the resolver has for HashId, and values
            // are byte arrays.
            formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::RENMETIX.HashId, byte[]>>().Serialize(ref writer, value.serializedSections, options);
            formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<System.UInt64, string>>().Serialize(ref writer, value.hashIdStrings, options);
            // Index 40 is a nil placeholder, skipped on read.
            writer.WriteNil();
            formatterResolver.GetFormatterWithVerify<global::ScannedChunkTrackingSystem.SaveData>().Serialize(ref writer, value.scanningSystemSaveData, options);
            formatterResolver.GetFormatterWithVerify<global::MapLayerSystem.SaveData>().Serialize(ref writer, value.mapLayerSystemSaveData, options);
            writer.Write(value.doesSaveRequireOrePatchFixup);
            writer.Write(value.hasOrePatchFixupBeenApplied);
            formatterResolver.GetFormatterWithVerify<global::ChunkCellDebugSystem.SaveData>().Serialize(ref writer, value.chunkCellDebugSystemSaveData, options);
            // Index 46 is a nil placeholder, skipped on read.
            writer.WriteNil();
            writer.Write(value.lastProcessedTickId);
            formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<System.UInt64, System.Int64>>().Serialize(ref writer, value.sessionSettings, options);
            // Index 49. Strings go through the resolver's string formatter, which writes nil for a
            // null string and reads nil back as null.
            formatterResolver.GetFormatterWithVerify<System.String>().Serialize(ref writer, value.worldName, options);
            writer.Write(value.worldIdentifier);
            formatterResolver.GetFormatterWithVerify<System.String>().Serialize(ref writer, value.playthroughId, options);
            writer.Write(value.nextAutosaveId);
            formatterResolver.GetFormatterWithVerify<global::OreVeinSpawningSystem.SaveData>().Serialize(ref writer, value.oreVeinSpawningSystemSaveData, options);
            writer.Write(value.skipTutorial);
            // Index 55, the last element; a new field must be appended after it and the header
            // count raised to match.
            formatterResolver.GetFormatterWithVerify<global::TintableObjectPatchingSystem.SaveData>().Serialize(ref writer, value.tintableObjectPatchingSystemSaveData, options);
        }

        public global::CubeSavegame Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Increments the reader's nesting depth and throws past the configured maximum; every
            // nested Deserialize below steps it again, and the Depth-- before returning restores
            // it.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            // The array length is taken from the data, not assumed to be 56, so a shorter or
            // longer array still reads.
            var length = reader.ReadArrayHeader();
            // The object is created first and fields are assigned in place. For data from an array
            // of, say, 30 elements, indices 30 to 55 are never reached, and those fields keep
            // whatever new CubeSavegame() gives them.
            var ____result = new global::CubeSavegame();

            // Each element is consumed exactly once per iteration, either by a case or by Skip,
            // which keeps the reader aligned with the index i.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadInt32 and the other primitive reads throw if the element's type or
                        // range does not fit, which aborts the whole savegame read.
                        ____result.gameVersion_major = reader.ReadInt32();
                        break;
                    case 1:
                        ____result.gameVersion_minor = reader.ReadInt32();
                        break;
                    case 2:
                        ____result.gameVersion_revision = reader.ReadInt32();
                        break;
                    case 3:
                        ____result.isFirstGameStart = reader.ReadBoolean();
                        break;
                    case 4:
                        ____result.isDebug = reader.ReadBoolean();
                        break;
                    case 5:
                        ____result.mapSpeed = reader.ReadInt64();
                        break;
                    case 6:
                        // Indices 6 to 10 are read through the resolver in the same order they
                        // were written.
                        ____result.list_chunks = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<global::CubeSavegame.ChunkData>>().Deserialize(ref reader, options);
                        break;
                    case 7:
                        ____result.list_characters = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<global::CubeSavegame.CharacterData>>().Deserialize(ref reader, options);
                        break;
                    case 8:
                        ____result.serverJoinData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.ServerJoinData>().Deserialize(ref reader, options);
                        break;
                    case 9:
                        ____result.entityIdGen = formatterResolver.GetFormatterWithVerify<long[]>().Deserialize(ref reader, options);
                        break;
                    case 10:
                        ____result.narrativeData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.NarrativeData>().Deserialize(ref reader, options);
                        break;
                    // No cases exist for 11 and 12; those elements reach the default branch and
                    // are skipped.
                    case 13:
                        ____result.researchData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.ResearchData>().Deserialize(ref reader, options);
                        break;
                    case 14:
                        ____result.timeInTicks = reader.ReadInt64();
                        break;
                    case 16:
                        ____result.terrainIdxLookupTable = formatterResolver.GetFormatterWithVerify<long[]>().Deserialize(ref reader, options);
                        break;
                    case 17:
                        ____result.buildingPartIdxLookupTable = formatterResolver.GetFormatterWithVerify<long[]>().Deserialize(ref reader, options);
                        break;
                    case 18:
                        ____result.dayPercentage_fpm = reader.ReadInt64();
                        break;
                    case 19:
                        ____result.libData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.LibData>().Deserialize(ref reader, options);
                        break;
                    case 20:
                        ____result.taskSystemData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.TaskSystemData>().Deserialize(ref reader, options);
                        break;
                    case 22:
                        ____result.sunAngle_fpm = reader.ReadInt64();
                        break;
                    case 23:
                        ____result.mixedGeneralData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.MixedGeneralData>().Deserialize(ref reader, options);
                        break;
                    case 24:
                        ____result.savegameOwnerHash = reader.ReadUInt64();
                        break;
                    case 25:
                        ____result.camToolData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.CamToolData>().Deserialize(ref reader, options);
                        break;
                    case 26:
                        ____result.playedTime_totalSeconds = reader.ReadUInt64();
                        break;
                    case 27:
                        ____result.cubeAnalythicsData = formatterResolver.GetFormatterWithVerify<global::CubeAnalyticsData>().Deserialize(ref reader, options);
                        break;
                    case 28:
                        ____result.finished30MinBlocks = reader.ReadInt32();
                        break;
                    case 29:
                        ____result.runningIdxTableData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.RunningIdxTableData>().Deserialize(ref reader, options);
                        break;
                    case 30:
                        ____result.characterManagerData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.CharacterManagerData>().Deserialize(ref reader, options);
                        break;
                    case 31:
                        ____result.infoDatabaseData = formatterResolver.GetFormatterWithVerify<global::CubeSavegame.InfoDatabaseData>().Deserialize(ref reader, options);
                        break;
                    case 32:
                        ____result.gameVersion_cl = reader.ReadInt32();
                        break;
                    case 33:
                        ____result.liquidSystemSaveData = formatterResolver.GetFormatterWithVerify<global::LiquidSystemSaveData>().Deserialize(ref reader, options);
                        break;
                    case 34:
                        ____result.usedDebugToolsFlags = reader.ReadInt32();
                        break;
                    case 36:
                        ____result.liquidIdxLookupTable = formatterResolver.GetFormatterWithVerify<long[]>().Deserialize(ref reader, options);
                        break;
                    case 37:
                        // ReadBytes gives null for a nil element, so ?.ToArray() leaves the field
                        // null. Otherwise the bytes are copied into a new array that does not
                        // point into the reader's buffer.
                        ____result.systemSaveData = reader.ReadBytes()?.ToArray();
                        break;
                    case 38:
                        ____result.serializedSections = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<global::RENMETIX.HashId, byte[]>>().Deserialize(ref reader, options);
                        break;
                    case 39:
                        ____result.hashIdStrings = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<System.UInt64, string>>().Deserialize(ref reader, options);
                        break;
                    case 41:
                        ____result.scanningSystemSaveData = formatterResolver.GetFormatterWithVerify<global::ScannedChunkTrackingSystem.SaveData>().Deserialize(ref reader, options);
                        break;
                    case 42:
                        ____result.mapLayerSystemSaveData = formatterResolver.GetFormatterWithVerify<global::MapLayerSystem.SaveData>().Deserialize(ref reader, options);
                        break;
                    case 43:
                        ____result.doesSaveRequireOrePatchFixup = reader.ReadBoolean();
                        break;
                    case 44:
                        ____result.hasOrePatchFixupBeenApplied = reader.ReadBoolean();
                        break;
                    case 45:
                        ____result.chunkCellDebugSystemSaveData = formatterResolver.GetFormatterWithVerify<global::ChunkCellDebugSystem.SaveData>().Deserialize(ref reader, options);
                        break;
                    case 47:
                        ____result.lastProcessedTickId = reader.ReadUInt64();
                        break;
                    case 48:
                        ____result.sessionSettings = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.Dictionary<System.UInt64, System.Int64>>().Deserialize(ref reader, options);
                        break;
                    case 49:
                        // Index 49 reads the world name; a nil element yields null.
                        ____result.worldName = formatterResolver.GetFormatterWithVerify<System.String>().Deserialize(ref reader, options);
                        break;
                    case 50:
                        ____result.worldIdentifier = reader.ReadInt32();
                        break;
                    case 51:
                        ____result.playthroughId = formatterResolver.GetFormatterWithVerify<System.String>().Deserialize(ref reader, options);
                        break;
                    case 52:
                        ____result.nextAutosaveId = reader.ReadInt32();
                        break;
                    case 53:
                        ____result.oreVeinSpawningSystemSaveData = formatterResolver.GetFormatterWithVerify<global::OreVeinSpawningSystem.SaveData>().Deserialize(ref reader, options);
                        break;
                    case 54:
                        ____result.skipTutorial = reader.ReadBoolean();
                        break;
                    case 55:
                        ____result.tintableObjectPatchingSystemSaveData = formatterResolver.GetFormatterWithVerify<global::TintableObjectPatchingSystem.SaveData>().Deserialize(ref reader, options);
                        break;
                    // Catches the placeholder indices 11, 12, 15, 21, 35, 40 and 46, as well as
                    // any index above 55, and reads over each element without storing it.
                    default:
                        reader.Skip();
                        break;
                }
            }
            // Undoes the DepthStep above; this runs only when the loop finishes without throwing.
            reader.Depth--;
            return ____result;
        }
    }
}


#pragma warning restore 168, 219, 414
