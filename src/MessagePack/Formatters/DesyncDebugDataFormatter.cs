/*
 * Converts a record of tick counters, hash values, per-character data and debug strings to and
 * from MessagePack arrays. In these arrays an element's position, not a name, identifies the
 * field. DesyncDebugDataFormatter writes the top-level integers itself. It hands its lists, nested
 * hash holders and strings to formatters fetched from options.Resolver, which can route to the
 * CharacterData, native hash holder and DesyncHasher.Entry formatters below. Each Deserialize
 * reads whatever array length arrives, fills the positions it knows, skips extra elements and
 * leaves absent trailing fields unset, so field order is the wire contract. Each nested read sits
 * between a depth step and a matching decrement.
 */
using System;
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters {
    
    /// <summary>
    /// Positions 0 to 10 are plain integers written directly, and positions 11 to 18 are delegated
    /// to resolver formatters. Serialize and Deserialize must list the same fields in the same
    /// order, or values land in the wrong fields on read.
    /// </summary>
    public sealed class DesyncDebugDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DesyncDebugData>
    {

        public void Serialize(ref MessagePackWriter writer, global::DesyncDebugData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null snapshot becomes a single nil token, which Deserialize maps back to null
            // before any depth accounting.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The resolver decides which formatter handles each non-integer field.
            // GetFormatterWithVerify throws when the resolver has none for a type, so a new nested
            // type needs a formatter reachable from it.
            IFormatterResolver formatterResolver = options.Resolver;
            // This count must equal the values written below: 11 integers plus 8 delegated values,
            // 19 in all. A mismatch makes a reader consume the wrong tokens for everything after
            // this object.
            writer.WriteArrayHeader(19);
            // MessagePack stores integers in the smallest form that holds the value, so a tickId
            // of 5 takes one byte while a hash using all 64 bits takes nine.
            writer.Write(value.tickId);
            writer.Write(value.processedEventCount);
            writer.Write(value.timeInTicks);
            writer.Write(value.dayPercentageFPM);
            writer.Write(value.sunAngle);
            writer.Write(value.hashAfterPreSimulation);
            writer.Write(value.hashAfterCharacterManager_managed);
            writer.Write(value.hashAfterNativeSimulation);
            writer.Write(value.hashAfterDayPercentage);
            writer.Write(value.hashAfterSunAngle);
            writer.Write(value.finalHash);
            // A null list goes out as nil and comes back as null. A non-null list becomes a nested
            // array whose elements are CharacterData arrays.
            formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<DesyncDebugData.CharacterData>>().Serialize(ref writer, value.list_perCharacterData, options);
            // Each of the next four holders is a nested array of its own: one element for three of
            // them and 59 for NativeHashData.
            formatterResolver.GetFormatterWithVerify<DesyncDebugData.NativeCharacterHashData>().Serialize(ref writer, value.nativeCharacterHashData, options);
            formatterResolver.GetFormatterWithVerify<DesyncDebugData.NativeHashData>().Serialize(ref writer, value.nativeHashData, options);
            formatterResolver.GetFormatterWithVerify<DesyncDebugData.NativeLogisticsSystemHashData>().Serialize(ref writer, value.nativeLogisticsSystemData, options);
            formatterResolver.GetFormatterWithVerify<DesyncDebugData.NativeSkyPlatformSystemHashData>().Serialize(ref writer, value.nativeSkyPlatformSystemHashData, options);
            // Both strings have the same type, so swapping these two lines would silently exchange
            // manualDbgStr and eventOrder on read rather than fail.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.manualDbgStr, options);
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.eventOrder, options);
            // This is position 18, the last one. A field placed after it stays readable by a
            // reader that skips unknown trailing positions, while inserting one earlier shifts
            // every later field.
            formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<DesyncHasher.Entry>>().Serialize(ref writer, value.desyncHashEntries, options);
        }

        /// <summary>
        /// Rebuilds a snapshot from an array of any length. Known positions are assigned, positions
        /// past 18 are skipped, and missing positions keep whatever the parameterless constructor
        /// leaves.
        /// </summary>
        public global::DesyncDebugData Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A nil token yields null and consumes only that token, with no change to
            // reader.Depth.
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises reader.Depth and throws if the options' maximum object depth is exceeded,
            // which bounds recursion through the nested formatters below. It pairs with the
            // decrement after the loop.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            // The count comes from the data, not from the writer's 19. For example, a 12-element
            // array fills positions 0 to 11, through list_perCharacterData, and leaves the other
            // seven fields unset.
            var length = reader.ReadArrayHeader();
            // Fields are set on this instance one at a time, so any value the constructor gives a
            // field survives when its position is absent.
            var ____result = new DesyncDebugData();
            for (int i = 0; i < length; i++)
            {
                // The switch keys on position alone, so reading depends entirely on the order
                // Serialize uses.
                switch (i)
                {
                    case 0:
                        // Each read must fit its target type. ReadUInt64 throws on a negative
                        // stored integer, and ReadInt32 at position 1 throws on a value outside
                        // the Int32 range.
                        ____result.tickId = reader.ReadUInt64();
                        break;
                    case 1:
                        ____result.processedEventCount = reader.ReadInt32();
                        break;
                    case 2:
                        ____result.timeInTicks = reader.ReadUInt64();
                        break;
                    case 3:
                        // dayPercentageFPM and sunAngle are read as signed Int64, unlike the
                        // unsigned counters and hashes around them, so negative values are
                        // accepted here.
                        ____result.dayPercentageFPM = reader.ReadInt64();
                        break;
                    case 4:
                        ____result.sunAngle = reader.ReadInt64();
                        break;
                    case 5:
                        ____result.hashAfterPreSimulation = reader.ReadUInt64();
                        break;
                    case 6:
                        ____result.hashAfterCharacterManager_managed = reader.ReadUInt64();
                        break;
                    case 7:
                        ____result.hashAfterNativeSimulation = reader.ReadUInt64();
                        break;
                    case 8:
                        ____result.hashAfterDayPercentage = reader.ReadUInt64();
                        break;
                    case 9:
                        ____result.hashAfterSunAngle = reader.ReadUInt64();
                        break;
                    case 10:
                        ____result.finalHash = reader.ReadUInt64();
                        break;
                    case 11:
                        // A delegated read consumes the whole nested value, including its own
                        // depth step and decrement, before the loop moves to the next position.
                        ____result.list_perCharacterData = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<DesyncDebugData.CharacterData>>().Deserialize(ref reader, options);
                        break;
                    case 12:
                        ____result.nativeCharacterHashData = formatterResolver.GetFormatterWithVerify<DesyncDebugData.NativeCharacterHashData>().Deserialize(ref reader, options);
                        break;
                    case 13:
                        ____result.nativeHashData = formatterResolver.GetFormatterWithVerify<DesyncDebugData.NativeHashData>().Deserialize(ref reader, options);
                        break;
                    case 14:
                        ____result.nativeLogisticsSystemData = formatterResolver.GetFormatterWithVerify<DesyncDebugData.NativeLogisticsSystemHashData>().Deserialize(ref reader, options);
                        break;
                    case 15:
                        ____result.nativeSkyPlatformSystemHashData = formatterResolver.GetFormatterWithVerify<DesyncDebugData.NativeSkyPlatformSystemHashData>().Deserialize(ref reader, options);
                        break;
                    case 16:
                        // A nil string element comes back as null through the string formatter.
                        ____result.manualDbgStr = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 17:
                        ____result.eventOrder = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 18:
                        ____result.desyncHashEntries = formatterResolver.GetFormatterWithVerify<System.Collections.Generic.List<DesyncHasher.Entry>>().Deserialize(ref reader, options);
                        break;
                    // Positions past 18 from a longer array are skipped whole, nested content
                    // included, so the reader stays aligned for whatever follows this object.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Restores the depth raised by DepthStep. Without it, each object read from one stream
            // would leave the counter higher, and later reads could hit the depth limit.
            reader.Depth--;
            return ____result;
        }
    }

    
    /// <summary>
    /// Formats each element of list_perCharacterData as a seven-element array that mixes two
    /// strings with five 64-bit values.
    /// </summary>
    public sealed class DesyncDebugData_CharacterDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DesyncDebugData.CharacterData>
    {

        /// <summary>
        /// The two strings go through the resolver's string formatter, which writes nil for a null
        /// string. The five integers are written directly.
        /// </summary>
        public void Serialize(ref MessagePackWriter writer, global::DesyncDebugData.CharacterData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver formatterResolver = options.Resolver;
            // Seven matches the writes below: username, three hashes, debug string, inventory hash
            // and crafting-queue hash, in that order.
            writer.WriteArrayHeader(7);
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.characterUsername, options);
            writer.Write(value.characterUsernameHash);
            writer.Write(value.characterHash);
            writer.Write(value.hashAfterTickUpdate_managed);
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.dbg_manualDebugStr, options);
            writer.Write(value.inventoryHash);
            writer.Write(value.craftingQueueHash);
        }

        /// <summary>
        /// Uses the same position-driven read as the top-level formatter. A five-element array, for
        /// instance, leaves inventoryHash and craftingQueueHash unset.
        /// </summary>
        public global::DesyncDebugData.CharacterData Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Pairs with the Depth decrement just before the return.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new DesyncDebugData.CharacterData();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The username is read through the resolver, so a nil element here becomes
                        // a null string rather than an error.
                        ____result.characterUsername = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        ____result.characterUsernameHash = reader.ReadUInt64();
                        break;
                    case 2:
                        ____result.characterHash = reader.ReadUInt64();
                        break;
                    case 3:
                        ____result.hashAfterTickUpdate_managed = reader.ReadUInt64();
                        break;
                    case 4:
                        ____result.dbg_manualDebugStr = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        ____result.inventoryHash = reader.ReadUInt64();
                        break;
                    case 6:
                        ____result.craftingQueueHash = reader.ReadUInt64();
                        break;
                    default:
                        // Skipping keeps the reader aligned when a writer has appended positions
                        // beyond 6.
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

    
    /// <summary>
    /// Wraps a single hash in a one-element array rather than writing a bare integer. A reader that
    /// meets a longer array keeps position 0 and skips the rest.
    /// </summary>
    public sealed class DesyncDebugData_NativeCharacterHashDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DesyncDebugData.NativeCharacterHashData>
    {

        public void Serialize(ref MessagePackWriter writer, global::DesyncDebugData.NativeCharacterHashData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // No resolver is needed because the only element is an integer written directly.
            writer.WriteArrayHeader(1);
            writer.Write(value.lsh_characterManager);
        }

        public global::DesyncDebugData.NativeCharacterHashData Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            // An empty array, length 0, is accepted and returns an instance with
            // lsh_characterManager unset.
            var length = reader.ReadArrayHeader();
            var ____result = new DesyncDebugData.NativeCharacterHashData();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.lsh_characterManager = reader.ReadUInt64();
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
    /// Formats 59 unsigned 64-bit values, each written and read directly without the resolver.
    /// </summary>
    public sealed class DesyncDebugData_NativeHashDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DesyncDebugData.NativeHashData>
    {

        public void Serialize(ref MessagePackWriter writer, global::DesyncDebugData.NativeHashData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // This count must track the writes below. Adding a field means adding one Write here,
            // adding a case at the matching index in Deserialize, and raising this number.
            writer.WriteArrayHeader(59);
            writer.Write(value.lsh_energySystem_lvg_beforeBuildingUpdates);
            writer.Write(value.lsh_energySystem_hvg_beforeBuildingUpdates);
            writer.Write(value.lsh_buildingManager_buildingParts);
            writer.Write(value.lsh_biomassBurnersPreP);
            writer.Write(value.lsh_solarPanelsPreP);
            writer.Write(value.lsh_burnerGeneratorsPreP);
            writer.Write(value.lsh_loader);
            writer.Write(value.lsh_freightElevator);
            writer.Write(value.lsh_minecartDepots);
            writer.Write(value.lsh_conveyorBalancers);
            writer.Write(value.lsh_producer);
            writer.Write(value.lsh_droneMiner);
            writer.Write(value.lsh_pumpjacks);
            writer.Write(value.lsh_pipeLoader);
            writer.Write(value.lsh_fluidBoxes);
            writer.Write(value.lsh_fluidBoxes_postProcess);
            writer.Write(value.lsh_researchEntities);
            writer.Write(value.lsh_genericSuperBuildings);
            writer.Write(value.lsh_elevatorSegments);
            writer.Write(value.lsh_postPowerConsumption_lvg);
            writer.Write(value.lsh_postPowerConsumption_hvg);
            writer.Write(value.lsh_finalProcess_lvg);
            writer.Write(value.lsh_biomassBurnersPP);
            writer.Write(value.lsh_solarPanelsPP);
            writer.Write(value.lsh_burnerGeneratorsPP);
            writer.Write(value.lsh_resourceConverters);
            writer.Write(value.lsh_blastFurnaces);
            writer.Write(value.lsh_al_starter);
            writer.Write(value.lsh_al_producer);
            writer.Write(value.lsh_al_endConsumer);
            writer.Write(value.lsh_al_splitter);
            writer.Write(value.lsh_al_merger);
            writer.Write(value.lsh_droneTransports);
            writer.Write(value.lsh_ioFluidBoxes);
            writer.Write(value.lsh_pumps);
            // The extra1 to extra4 slots sit at positions 35 to 38, and extra5 to extra8 at 54 to
            // 57. Their places in the sequence matter like any other field's.
            writer.Write(value.lsh_extra1);
            writer.Write(value.lsh_extra2);
            writer.Write(value.lsh_extra3);
            writer.Write(value.lsh_extra4);
            writer.Write(value.lsh_autoProducers);
            writer.Write(value.lsh_oreVeinMiners);
            writer.Write(value.lsh_frackingTowers);
            writer.Write(value.lsh_boilers);
            writer.Write(value.lsh_pipeIntakes);
            writer.Write(value.lsh_dissolvers);
            writer.Write(value.lsh_constructionDronePort);
            writer.Write(value.lsh_radioTowers);
            writer.Write(value.lsh_constructionWarehouses);
            writer.Write(value.lsh_greenhouses);
            writer.Write(value.lsh_transportDronePorts);
            writer.Write(value.lsh_salesItemWarehouses);
            writer.Write(value.lsh_salesCurrencyWarehouses);
            writer.Write(value.lsh_baseStations);
            writer.Write(value.lsh_emergencyBeacons);
            writer.Write(value.lsh_extra5);
            writer.Write(value.lsh_extra6);
            writer.Write(value.lsh_extra7);
            writer.Write(value.lsh_extra8);
            writer.Write(value.lsh_scanningEntities);
        }

        /// <summary>
        /// Each position maps to one field by index. A 40-element array fills positions 0 to 39,
        /// through lsh_autoProducers, and leaves lsh_oreVeinMiners onward unset.
        /// </summary>
        public global::DesyncDebugData.NativeHashData Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            // Any length is accepted here, including 0, which returns an instance with all 59
            // hashes unset.
            var length = reader.ReadArrayHeader();
            var ____result = new DesyncDebugData.NativeHashData();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.lsh_energySystem_lvg_beforeBuildingUpdates = reader.ReadUInt64();
                        break;
                    case 1:
                        ____result.lsh_energySystem_hvg_beforeBuildingUpdates = reader.ReadUInt64();
                        break;
                    case 2:
                        ____result.lsh_buildingManager_buildingParts = reader.ReadUInt64();
                        break;
                    case 3:
                        ____result.lsh_biomassBurnersPreP = reader.ReadUInt64();
                        break;
                    case 4:
                        ____result.lsh_solarPanelsPreP = reader.ReadUInt64();
                        break;
                    case 5:
                        ____result.lsh_burnerGeneratorsPreP = reader.ReadUInt64();
                        break;
                    case 6:
                        ____result.lsh_loader = reader.ReadUInt64();
                        break;
                    case 7:
                        ____result.lsh_freightElevator = reader.ReadUInt64();
                        break;
                    case 8:
                        ____result.lsh_minecartDepots = reader.ReadUInt64();
                        break;
                    case 9:
                        ____result.lsh_conveyorBalancers = reader.ReadUInt64();
                        break;
                    case 10:
                        ____result.lsh_producer = reader.ReadUInt64();
                        break;
                    case 11:
                        ____result.lsh_droneMiner = reader.ReadUInt64();
                        break;
                    case 12:
                        ____result.lsh_pumpjacks = reader.ReadUInt64();
                        break;
                    case 13:
                        ____result.lsh_pipeLoader = reader.ReadUInt64();
                        break;
                    case 14:
                        ____result.lsh_fluidBoxes = reader.ReadUInt64();
                        break;
                    case 15:
                        ____result.lsh_fluidBoxes_postProcess = reader.ReadUInt64();
                        break;
                    case 16:
                        ____result.lsh_researchEntities = reader.ReadUInt64();
                        break;
                    case 17:
                        ____result.lsh_genericSuperBuildings = reader.ReadUInt64();
                        break;
                    case 18:
                        ____result.lsh_elevatorSegments = reader.ReadUInt64();
                        break;
                    case 19:
                        ____result.lsh_postPowerConsumption_lvg = reader.ReadUInt64();
                        break;
                    case 20:
                        ____result.lsh_postPowerConsumption_hvg = reader.ReadUInt64();
                        break;
                    case 21:
                        ____result.lsh_finalProcess_lvg = reader.ReadUInt64();
                        break;
                    case 22:
                        ____result.lsh_biomassBurnersPP = reader.ReadUInt64();
                        break;
                    case 23:
                        ____result.lsh_solarPanelsPP = reader.ReadUInt64();
                        break;
                    case 24:
                        ____result.lsh_burnerGeneratorsPP = reader.ReadUInt64();
                        break;
                    case 25:
                        ____result.lsh_resourceConverters = reader.ReadUInt64();
                        break;
                    case 26:
                        ____result.lsh_blastFurnaces = reader.ReadUInt64();
                        break;
                    case 27:
                        ____result.lsh_al_starter = reader.ReadUInt64();
                        break;
                    case 28:
                        ____result.lsh_al_producer = reader.ReadUInt64();
                        break;
                    case 29:
                        ____result.lsh_al_endConsumer = reader.ReadUInt64();
                        break;
                    case 30:
                        ____result.lsh_al_splitter = reader.ReadUInt64();
                        break;
                    case 31:
                        ____result.lsh_al_merger = reader.ReadUInt64();
                        break;
                    case 32:
                        ____result.lsh_droneTransports = reader.ReadUInt64();
                        break;
                    case 33:
                        ____result.lsh_ioFluidBoxes = reader.ReadUInt64();
                        break;
                    case 34:
                        ____result.lsh_pumps = reader.ReadUInt64();
                        break;
                    case 35:
                        ____result.lsh_extra1 = reader.ReadUInt64();
                        break;
                    case 36:
                        ____result.lsh_extra2 = reader.ReadUInt64();
                        break;
                    case 37:
                        ____result.lsh_extra3 = reader.ReadUInt64();
                        break;
                    case 38:
                        ____result.lsh_extra4 = reader.ReadUInt64();
                        break;
                    case 39:
                        ____result.lsh_autoProducers = reader.ReadUInt64();
                        break;
                    case 40:
                        ____result.lsh_oreVeinMiners = reader.ReadUInt64();
                        break;
                    case 41:
                        ____result.lsh_frackingTowers = reader.ReadUInt64();
                        break;
                    case 42:
                        ____result.lsh_boilers = reader.ReadUInt64();
                        break;
                    case 43:
                        ____result.lsh_pipeIntakes = reader.ReadUInt64();
                        break;
                    case 44:
                        ____result.lsh_dissolvers = reader.ReadUInt64();
                        break;
                    case 45:
                        ____result.lsh_constructionDronePort = reader.ReadUInt64();
                        break;
                    case 46:
                        ____result.lsh_radioTowers = reader.ReadUInt64();
                        break;
                    case 47:
                        ____result.lsh_constructionWarehouses = reader.ReadUInt64();
                        break;
                    case 48:
                        ____result.lsh_greenhouses = reader.ReadUInt64();
                        break;
                    case 49:
                        ____result.lsh_transportDronePorts = reader.ReadUInt64();
                        break;
                    case 50:
                        ____result.lsh_salesItemWarehouses = reader.ReadUInt64();
                        break;
                    case 51:
                        ____result.lsh_salesCurrencyWarehouses = reader.ReadUInt64();
                        break;
                    case 52:
                        ____result.lsh_baseStations = reader.ReadUInt64();
                        break;
                    case 53:
                        ____result.lsh_emergencyBeacons = reader.ReadUInt64();
                        break;
                    case 54:
                        ____result.lsh_extra5 = reader.ReadUInt64();
                        break;
                    case 55:
                        ____result.lsh_extra6 = reader.ReadUInt64();
                        break;
                    case 56:
                        ____result.lsh_extra7 = reader.ReadUInt64();
                        break;
                    case 57:
                        ____result.lsh_extra8 = reader.ReadUInt64();
                        break;
                    case 58:
                        ____result.lsh_scanningEntities = reader.ReadUInt64();
                        break;
                    default:
                        // Indices 59 and above are skipped whole.
                        reader.Skip();
                        break;
                }
            }

            // Restores the depth raised at the start of this read.
            reader.Depth--;
            return ____result;
        }
    }

    
    /// <summary>
    /// Uses the same one-element array shape as the character-manager holder, here for the
    /// logistics manager hash.
    /// </summary>
    public sealed class DesyncDebugData_NativeLogisticsSystemHashDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DesyncDebugData.NativeLogisticsSystemHashData>
    {

        public void Serialize(ref MessagePackWriter writer, global::DesyncDebugData.NativeLogisticsSystemHashData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(1);
            writer.Write(value.lsh_logisticsSystemManager);
        }

        public global::DesyncDebugData.NativeLogisticsSystemHashData Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var ____result = new DesyncDebugData.NativeLogisticsSystemHashData();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.lsh_logisticsSystemManager = reader.ReadUInt64();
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
    /// Formats the sky platform manager hash as a one-element array, laid out like the other
    /// single-hash holders above.
    /// </summary>
    public sealed class DesyncDebugData_NativeSkyPlatformSystemHashDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DesyncDebugData.NativeSkyPlatformSystemHashData>
    {

        public void Serialize(ref MessagePackWriter writer, global::DesyncDebugData.NativeSkyPlatformSystemHashData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(1);
            writer.Write(value.lsh_skyplatformSystemManager);
        }

        public global::DesyncDebugData.NativeSkyPlatformSystemHashData Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var ____result = new DesyncDebugData.NativeSkyPlatformSystemHashData();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.lsh_skyplatformSystemManager = reader.ReadUInt64();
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
    /// Formats each item of desyncHashEntries as a two-element array: an Int32 id, then a UInt64
    /// hash.
    /// </summary>
    public sealed class DesyncHasher_EntryFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DesyncHasher.Entry>
    {

        /// <summary>
        /// Writes without a nil branch, so the header is two whatever the value.
        /// </summary>
        public void Serialize(ref MessagePackWriter writer, global::DesyncHasher.Entry value, global::MessagePack.MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(2);
            writer.Write(value.id);
            writer.Write(value.hash);
        }

        public global::DesyncHasher.Entry Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil cannot become an Entry here, so it raises InvalidOperationException instead of
            // returning. A nil item inside desyncHashEntries therefore throws at this point.
            if (reader.TryReadNil())
            {
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // Starts from a parameterless Entry, so a one-element array supplies the id and leaves
            // hash unset.
            var ____result = new global::DesyncHasher.Entry();
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadInt32 throws if the stored id is outside the Int32 range.
                        ____result.id = reader.ReadInt32();
                        break;
                    case 1:
                        ____result.hash = reader.ReadUInt64();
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
