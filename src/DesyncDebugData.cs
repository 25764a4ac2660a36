/*
 * Holds one tick's simulation values and stage hashes, serialized with MessagePack by integer key,
 * and walks them against a second instance to produce text. The private Process passes each
 * matching pair of values, with a label, to a DesyncDebugDataProcessor in a fixed order, and
 * groups them with BeginSection and EndSection calls that open and close in pairs. getDeltaString
 * runs that walk against another instance through a DesyncDebugDataComparer. getString passes the
 * instance as both sides through a DesyncDebugDataWriter. Nested classes hold per-character values
 * and fixed-layout blocks of hashes, and each has its own Process that feeds the same processor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;

/// <summary>
/// Keys, not declaration order, fix the serialized layout. Keys 0 to 10 sit above Process and 11 to
/// 18 below it. A new field needs the next free key, and existing keys must not be renumbered, or
/// data written with the old numbers will no longer line up with the fields.
/// </summary>
[MessagePackObject(false)]
public class DesyncDebugData
{
    [Key(0)]
    public ulong tickId;
    [Key(1)]
    public int processedEventCount;
    [Key(2)]
    public ulong timeInTicks;
    [Key(3)]
    public long dayPercentageFPM;
    [Key(4)]
    public long sunAngle;
    [Key(5)]
    public ulong hashAfterPreSimulation;
    [Key(6)]
    public ulong hashAfterCharacterManager_managed;
    [Key(7)]
    public ulong hashAfterNativeSimulation;
    [Key(8)]
    public ulong hashAfterDayPercentage;
    [Key(9)]
    public ulong hashAfterSunAngle;
    [Key(10)]
    public ulong finalHash;
    /// <summary>
    /// Shared walk behind getDeltaString and getString. Every call hands the processor a label,
    /// this instance's value and serverData's value, and the processor decides what to emit. Report
    /// order is the call order here, not the key order: for example, Final Hash and Event Order
    /// come before the stage hashes After Pre Sim to After Sun Angle. serverData, its lists and its
    /// nested blocks are read without null checks, so each must be non-null.
    /// </summary>
    private DesyncDebugDataProcessor Process(DesyncDebugData serverData, DesyncDebugDataProcessor processor)
    {
        // Each call returns a DesyncDebugDataProcessor that the next call is made on. The values
        // passed include ulong, int, long and string pairs.
        processor
            .Process("Tick", this.tickId, serverData.tickId)
            .Process("Event Count", this.processedEventCount, serverData.processedEventCount)
            .Process("Time in Ticks", this.timeInTicks, serverData.timeInTicks)
            .Process("Day Percentage", this.dayPercentageFPM, serverData.dayPercentageFPM)
            .Process("Sun Angle", this.sunAngle, serverData.sunAngle)
            .Process("Final Hash", this.finalHash, serverData.finalHash)
            .Process("Event Order", this.eventOrder, serverData.eventOrder)
            .Process("After Pre Sim", this.hashAfterPreSimulation, serverData.hashAfterPreSimulation)
            .Process("After Characters (Managed)", this.hashAfterCharacterManager_managed, serverData.hashAfterCharacterManager_managed)
            .Process("After Native Sim", this.hashAfterNativeSimulation, serverData.hashAfterNativeSimulation)
            .Process("After Day Percentage", this.hashAfterDayPercentage, serverData.hashAfterDayPercentage)
            .Process("After Sun Angle", this.hashAfterSunAngle, serverData.hashAfterSunAngle)
            .Process("After Sun Angle", this.hashAfterSunAngle, serverData.hashAfterSunAngle);

        // The SystemManager section reports the two entry counts first, then the hashes paired by
        // index.
        processor.BeginSection("SystemManager");
        // Both counts are cast to ulong before being passed. A count mismatch shows up only on
        // this line, because the loop below stops at the shorter list.
        processor.Process("numHashEntries", (ulong)this.desyncHashEntries.Count, (ulong)serverData.desyncHashEntries.Count);

        // Only indexes present on both sides are compared. With 12 local entries and 10 server
        // entries, indexes 0 to 9 are reported, and local entries 10 and 11 show only through the
        // count line. Pairing is by position, so an entry missing early in one list shifts every
        // later pair.
        int entryCount = Math.Min(this.desyncHashEntries.Count, serverData.desyncHashEntries.Count);
        for (int i = 0; i < entryCount; i++)
        {
            var ourDiffEntry = this.desyncHashEntries[i];
            
            var serverDiffEntry = serverData.desyncHashEntries[i];
            
            // The label comes from the local entry's id through the processor's hasher. The server
            // entry's id is never read, so both hashes at an index are shown under the local
            // entry's name.
            var hashString = processor.hasher.getStringForId(ourDiffEntry.id);
            processor.Process(hashString, ourDiffEntry.hash, serverDiffEntry.hash);
        }
        processor.EndSection();

        // BeginSection returns a processor, so the character count becomes the section's first
        // line. Here the counts are passed as int, not cast to ulong as the hash entry count is.
        processor.BeginSection("Characters").Process("Character Count", this.list_perCharacterData.Count, serverData.list_perCharacterData.Count);
        {
            // Characters are paired the same way as the hash entries, by list position rather than
            // by username, up to the shorter list. Each CharacterData.Process call compares
            // whatever two characters share an index.
            int n = Math.Min(this.list_perCharacterData.Count,  serverData.list_perCharacterData.Count); 
            for (int i = 0; i < n; i++)
            {
                var ourChar = this.list_perCharacterData[i];
                var serverChar = serverData.list_perCharacterData[i];
                ourChar.Process(serverChar, processor);
            }
        }
        processor.EndSection();

        // Native blocks go into one section in a fixed order: character manager, the large
        // NativeHashData block, logistics, then sky platform. Each block's Process writes its own
        // labels.
        processor.BeginSection("Native");
        this.nativeCharacterHashData.Process(serverData.nativeCharacterHashData, processor);
        this.nativeHashData.Process(serverData.nativeHashData, processor);
        this.nativeLogisticsSystemData.Process(serverData.nativeLogisticsSystemData, processor);
        this.nativeSkyPlatformSystemHashData.Process(serverData.nativeSkyPlatformSystemHashData, processor);
        processor.EndSection();

        // The chain for the last section is returned as the walk's result. Both callers here
        // ignore it and read the text through ToString on the processor they created.
        return processor.BeginSection("Manual Debug")
            .Process("Manual Debug", this.manualDbgStr, serverData.manualDbgStr)
            .EndSection();
    }

    /// <summary>
    /// Creates a fresh comparer from the hasher and runs the walk with this instance as the local
    /// side and serverData as the remote side. It then returns the comparer's text, so nothing
    /// carries over between calls.
    /// </summary>
    public string getDeltaString(DesyncDebugData serverData, DesyncHasher hasher)
    {
        var writer = new DesyncDebugDataComparer(hasher);
        this.Process(serverData, writer);
        return writer.ToString();
    }
    
    /// <summary>
    /// Per-character records, paired with the server's list by index during the walk. The capacity
    /// of 4 only presizes the list and does not limit how many characters it holds.
    /// </summary>
    [Key(11)]
    public List<CharacterData> list_perCharacterData = new List<CharacterData>(4);
    
    [Key(12)]
    public NativeCharacterHashData nativeCharacterHashData = new NativeCharacterHashData();
	
    [Key(13)]
    public NativeHashData nativeHashData = new NativeHashData();

    [Key(14)]
    public NativeLogisticsSystemHashData nativeLogisticsSystemData = new NativeLogisticsSystemHashData();

    [Key(15)]
    public NativeSkyPlatformSystemHashData nativeSkyPlatformSystemHashData = new NativeSkyPlatformSystemHashData();
    
    /// <summary>
    /// Free-form text that starts empty rather than null. It is compared as a single value in the
    /// Manual Debug section.
    /// </summary>
    [Key(16)]
    public string manualDbgStr = "";
    
    /// <summary>
    /// Passed to the processor as one string, right after Final Hash and before the stage hashes.
    /// </summary>
    [Key(17)]
    public string eventOrder = "";
    
    /// <summary>
    /// Id and hash pairs. The SystemManager section reports their count, and their hashes pairwise
    /// by index, with each label taken from the id through the hasher.
    /// </summary>
    [Key(18)]
    public List<DesyncHasher.Entry> desyncHashEntries = new List<DesyncHasher.Entry>();

    /// <summary>
    /// One character's values, keyed 0 to 6. characterUsername is serialized but never passed to
    /// Process; only characterUsernameHash is compared, under the label Name Hash.
    /// </summary>
    [MessagePackObject(false)]
    public class CharacterData
    {
        [Key(0)]
        public string characterUsername = "";
        
        [Key(1)]
        public ulong characterUsernameHash;
        
        [Key(2)]
        public ulong characterHash;
        
        [Key(3)]
        public ulong hashAfterTickUpdate_managed;
        
        [Key(4)]
        public string dbg_manualDebugStr = "";
        
        [Key(5)]
        public ulong inventoryHash;
        
        [Key(6)]
        public ulong craftingQueueHash;

        /// <summary>
        /// Reports in this order: name hash, overall hash, inventory, crafting queue, post-tick
        /// hash, then the debug string. That order is the order of each character's lines within
        /// the Characters section.
        /// </summary>
        public DesyncDebugDataProcessor Process(CharacterData serverData, DesyncDebugDataProcessor processor)
        {
            return processor
                .Process("Name Hash", this.characterUsernameHash, serverData.characterUsernameHash)
                .Process("Hash", this.characterHash, serverData.characterHash)
                .Process("Inventory", this.inventoryHash, serverData.inventoryHash)
                .Process("Crafting Queue", this.craftingQueueHash, serverData.craftingQueueHash)
                .Process("Hash After Tick Update (Managed)", this.hashAfterTickUpdate_managed, serverData.hashAfterTickUpdate_managed)
                .Process("Manual Debug", dbg_manualDebugStr, serverData.dbg_manualDebugStr);
        }
    }

    /// <summary>
    /// Fixed-layout block of 59 ulong hashes in which each field's offset is eight times its key:
    /// key 19 sits at 152 and key 58 at 464. Size 472 is 59 × 8, the end of the last field. Keeping
    /// that pattern means a new field takes key 59 at offset 472, with Size raised by 8. Keys above
    /// 38 fall under the v2 marker.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size=472)]
    [MessagePackObject(false)]
    public class NativeHashData
    {
        //---- v1 
        // PreP stuff
        [FieldOffset(0)]
        [Key(0)]
        public ulong lsh_energySystem_lvg_beforeBuildingUpdates;        // 8 bytes

        [FieldOffset(8)]
        [Key(1)]
        public ulong lsh_energySystem_hvg_beforeBuildingUpdates;        // 8 bytes

        [FieldOffset(16)]
        [Key(2)]
        public ulong lsh_buildingManager_buildingParts;                 // 8 bytes

        [FieldOffset(24)]
        [Key(3)]
        public ulong lsh_biomassBurnersPreP;                            // 8 bytes

        [FieldOffset(32)]
        [Key(4)]
        public ulong lsh_solarPanelsPreP;                               // 8 bytes

        [FieldOffset(40)]
        [Key(5)]
        public ulong lsh_burnerGeneratorsPreP;                          // 8 bytes

        [FieldOffset(48)]
        [Key(6)]
        public ulong lsh_loader;                                        // 8 bytes

        [FieldOffset(56)]
        [Key(7)]
        public ulong lsh_freightElevator;                               // 8 bytes

        // P stuff
        [FieldOffset(64)]
        [Key(8)]
        public ulong lsh_minecartDepots;                                // 8 bytes

        [FieldOffset(72)]
        [Key(9)]
        public ulong lsh_conveyorBalancers;                             // 8 bytes

        [FieldOffset(80)]
        [Key(10)]
        public ulong lsh_producer;                                      // 8 bytes

        [FieldOffset(88)]
        [Key(11)]
        public ulong lsh_droneMiner;                                    // 8 bytes

        [FieldOffset(96)]
        [Key(12)]
        public ulong lsh_pumpjacks;                                     // 8 bytes

        [FieldOffset(104)]
        [Key(13)]
        public ulong lsh_pipeLoader;                                    // 8 bytes

        [FieldOffset(112)]
        [Key(14)]
        public ulong lsh_fluidBoxes;                                    // 8 bytes
        
        [FieldOffset(120)]
        [Key(15)]
        public ulong lsh_fluidBoxes_postProcess;                        // 8 bytes

        // Blueprint and character Stuff
        [FieldOffset(128)]
        [Key(16)]
        public ulong lsh_researchEntities;                              // 8 bytes
        
        [FieldOffset(136)]
        [Key(17)]
        public ulong lsh_genericSuperBuildings;                         // 8 bytes
        
        [FieldOffset(144)]
        [Key(18)]
        public ulong lsh_elevatorSegments;                              // 8 bytes

        // PostP stuff 
        [FieldOffset(152)]
        [Key(19)]
        public ulong lsh_postPowerConsumption_lvg;                      // 8 bytes

        [FieldOffset(160)]
        [Key(20)]
        public ulong lsh_postPowerConsumption_hvg;                      // 8 bytes

        [FieldOffset(168)]
        [Key(21)]
        public ulong lsh_finalProcess_lvg;                              // 8 bytes

        [FieldOffset(176)]
        [Key(22)]
        public ulong lsh_biomassBurnersPP;                              // 8 bytes

        [FieldOffset(184)]
        [Key(23)]
        public ulong lsh_solarPanelsPP;                                 // 8 bytes

        [FieldOffset(192)]
        [Key(24)]
        public ulong lsh_burnerGeneratorsPP;                            // 8 bytes

        [FieldOffset(200)]
        [Key(25)]
        public ulong lsh_resourceConverters;                            // 8 bytes

        [FieldOffset(208)]
        [Key(26)]
        public ulong lsh_blastFurnaces;                                 // 8 bytes

        [FieldOffset(216)]
        [Key(27)]
        public ulong lsh_al_starter;                                    // 8 bytes

        [FieldOffset(224)]
        [Key(28)]
        public ulong lsh_al_producer;                                   // 8 bytes

        [FieldOffset(232)]
        [Key(29)]
        public ulong lsh_al_endConsumer;                                // 8 bytes

        [FieldOffset(240)]
        [Key(30)]
        public ulong lsh_al_splitter;                                   // 8 bytes

        [FieldOffset(248)]
        [Key(31)]
        public ulong lsh_al_merger;                                     // 8 bytes

        [FieldOffset(256)]
        [Key(32)]
        public ulong lsh_droneTransports;                               // 8 bytes

        [FieldOffset(264)]
        [Key(33)]
        public ulong lsh_ioFluidBoxes;                                  // 8 bytes

        [FieldOffset(272)]
        [Key(34)]
        public ulong lsh_pumps;                                         // 8 bytes

        // Extra
        [FieldOffset(280)]
        [Key(35)]
        public ulong lsh_extra1;                                        // 8 bytes

        [FieldOffset(288)]
        [Key(36)]
        public ulong lsh_extra2;                                        // 8 bytes

        [FieldOffset(296)]
        [Key(37)]
        public ulong lsh_extra3;                                        // 8 bytes

        [FieldOffset(304)]
        [Key(38)]
        public ulong lsh_extra4;                                        // 8 bytes
        
        
        //----v2

        [FieldOffset(312)]
        [Key(39)]
        public ulong lsh_autoProducers;                                 // 8 bytes

        [FieldOffset(320)]
        [Key(40)]
        public ulong lsh_oreVeinMiners;                                 // 8 bytes

        [FieldOffset(328)]
        [Key(41)]
        public ulong lsh_frackingTowers;                                // 8 bytes

        [FieldOffset(336)]
        [Key(42)]
        public ulong lsh_boilers;                                       // 8 bytes

        [FieldOffset(344)]
        [Key(43)]
        public ulong lsh_pipeIntakes;                                   // 8 bytes

        [FieldOffset(352)]
        [Key(44)]
        public ulong lsh_dissolvers;                                    // 8 bytes

        [FieldOffset(360)]
        [Key(45)]
        public ulong lsh_constructionDronePort;                         // 8 bytes

        [FieldOffset(368)]
        [Key(46)]
        public ulong lsh_radioTowers;                                   // 8 bytes

        [FieldOffset(376)]
        [Key(47)]
        public ulong lsh_constructionWarehouses;                        // 8 bytes

        [FieldOffset(384)]
        [Key(48)]
        public ulong lsh_greenhouses;                                   // 8 bytes

        [FieldOffset(392)]
        [Key(49)]
        public ulong lsh_transportDronePorts;                           // 8 bytes

        [FieldOffset(400)]
        [Key(50)]
        public ulong lsh_salesItemWarehouses;                           // 8 bytes

        [FieldOffset(408)]
        [Key(51)]
        public ulong lsh_salesCurrencyWarehouses;                       // 8 bytes

        [FieldOffset(416)]
        [Key(52)]
        public ulong lsh_baseStations;                                  // 8 bytes

        [FieldOffset(424)]
        [Key(53)]
        public ulong lsh_emergencyBeacons;                              // 8 bytes

        [FieldOffset(432)]
        [Key(54)]
        public ulong lsh_extra5;                                        // 8 bytes

        [FieldOffset(440)]
        [Key(55)]
        public ulong lsh_extra6;                                        // 8 bytes

        [FieldOffset(448)]
        [Key(56)]
        public ulong lsh_extra7;                                        // 8 bytes
        
        [FieldOffset(456)]
        [Key(57)]
        public ulong lsh_extra8;                                        // 8 bytes
        
        [FieldOffset(464)]
        [Key(58)]
        public ulong lsh_scanningEntities;                              // 8 bytes
        
        /// <summary>
        /// Reports all 59 fields once each, grouped differently from the key order. For example,
        /// lsh_oreVeinMiners (key 40) comes right after lsh_minecartDepots (key 8). A new field has
        /// to be added to this chain by hand, or it is serialized but never compared. The label for
        /// lsh_fluidBoxes_postProcess is lsh_fluidBoxesPP, not the field name.
        /// </summary>
        public DesyncDebugDataProcessor Process(NativeHashData serverData, DesyncDebugDataProcessor processor)
        {
            return processor
                .Process("lsh_energySystem_lvg_beforeBuildingUpdates", this.lsh_energySystem_lvg_beforeBuildingUpdates, serverData.lsh_energySystem_lvg_beforeBuildingUpdates)
                .Process("lsh_energySystem_hvg_beforeBuildingUpdates", this.lsh_energySystem_hvg_beforeBuildingUpdates, serverData.lsh_energySystem_hvg_beforeBuildingUpdates)

                .Process("lsh_buildingManager_buildingParts", this.lsh_buildingManager_buildingParts, serverData.lsh_buildingManager_buildingParts)
                .Process("lsh_biomassBurnersPreP", this.lsh_biomassBurnersPreP, serverData.lsh_biomassBurnersPreP)
                .Process("lsh_solarPanelsPreP", this.lsh_solarPanelsPreP, serverData.lsh_solarPanelsPreP)
                .Process("lsh_burnerGeneratorsPreP", this.lsh_burnerGeneratorsPreP, serverData.lsh_burnerGeneratorsPreP)
                .Process("lsh_loader", this.lsh_loader, serverData.lsh_loader)

                .Process("lsh_freightElevator", this.lsh_freightElevator, serverData.lsh_freightElevator)
                .Process("lsh_minecartDepots", this.lsh_minecartDepots, serverData.lsh_minecartDepots)

                .Process("lsh_oreVeinMiners", this.lsh_oreVeinMiners, serverData.lsh_oreVeinMiners)
                .Process("lsh_conveyorBalancers", this.lsh_conveyorBalancers, serverData.lsh_conveyorBalancers)
                .Process("lsh_al_starter", this.lsh_al_starter, serverData.lsh_al_starter)
                .Process("lsh_al_producer", this.lsh_al_producer, serverData.lsh_al_producer)
                .Process("lsh_al_splitter", this.lsh_al_splitter, serverData.lsh_al_splitter)

                .Process("lsh_al_merger", this.lsh_al_merger, serverData.lsh_al_merger)
                .Process("lsh_al_endConsumer", this.lsh_al_endConsumer, serverData.lsh_al_endConsumer)
                .Process("lsh_resourceConverters", this.lsh_resourceConverters, serverData.lsh_resourceConverters)
                .Process("lsh_blastFurnaces", this.lsh_blastFurnaces, serverData.lsh_blastFurnaces)
                .Process("lsh_baseStations", this.lsh_baseStations, serverData.lsh_baseStations)

                .Process("lsh_emergencyBeacons", this.lsh_emergencyBeacons, serverData.lsh_emergencyBeacons)
                .Process("lsh_producer", this.lsh_producer, serverData.lsh_producer)
                .Process("lsh_autoProducers", this.lsh_autoProducers, serverData.lsh_autoProducers)
                .Process("lsh_greenhouses", this.lsh_greenhouses, serverData.lsh_greenhouses)
                .Process("lsh_dissolvers", this.lsh_dissolvers, serverData.lsh_dissolvers)

                .Process("lsh_droneMiner", this.lsh_droneMiner, serverData.lsh_droneMiner)
                .Process("lsh_pumpjacks", this.lsh_pumpjacks, serverData.lsh_pumpjacks)
                .Process("lsh_frackingTowers", this.lsh_frackingTowers, serverData.lsh_frackingTowers)
                .Process("lsh_pipeLoader", this.lsh_pipeLoader, serverData.lsh_pipeLoader)
                .Process("lsh_droneTransports", this.lsh_droneTransports, serverData.lsh_droneTransports)

                .Process("lsh_ioFluidBoxes", this.lsh_ioFluidBoxes, serverData.lsh_ioFluidBoxes)
                .Process("lsh_fluidBoxes", this.lsh_fluidBoxes, serverData.lsh_fluidBoxes)
                .Process("lsh_fluidBoxesPP", this.lsh_fluidBoxes_postProcess, serverData.lsh_fluidBoxes_postProcess)
                .Process("lsh_pipeIntakes", this.lsh_pipeIntakes, serverData.lsh_pipeIntakes)

                .Process("lsh_pumps", this.lsh_pumps, serverData.lsh_pumps)
                .Process("lsh_boilers", this.lsh_boilers, serverData.lsh_boilers)

                .Process("lsh_researchEntities", this.lsh_researchEntities, serverData.lsh_researchEntities)
                .Process("lsh_genericSuperBuildings", this.lsh_genericSuperBuildings, serverData.lsh_genericSuperBuildings)
                .Process("lsh_radioTowers", this.lsh_radioTowers, serverData.lsh_radioTowers)
                .Process("lsh_elevatorSegments", this.lsh_elevatorSegments, serverData.lsh_elevatorSegments)

                .Process("lsh_constructionDronePort", this.lsh_constructionDronePort, serverData.lsh_constructionDronePort)
                .Process("lsh_transportDronePorts", this.lsh_transportDronePorts, serverData.lsh_transportDronePorts)
                .Process("lsh_constructionWarehouses", this.lsh_constructionWarehouses, serverData.lsh_constructionWarehouses)
                .Process("lsh_salesItemWarehouses", this.lsh_salesItemWarehouses, serverData.lsh_salesItemWarehouses)
                .Process("lsh_salesCurrencyWarehouses", this.lsh_salesCurrencyWarehouses, serverData.lsh_salesCurrencyWarehouses)

                .Process("lsh_scanningEntities", this.lsh_scanningEntities, serverData.lsh_scanningEntities)

                .Process("lsh_postPowerConsumption_lvg", this.lsh_postPowerConsumption_lvg, serverData.lsh_postPowerConsumption_lvg)
                .Process("lsh_postPowerConsumption_hvg", this.lsh_postPowerConsumption_hvg, serverData.lsh_postPowerConsumption_hvg)
                .Process("lsh_finalProcess_lvg", this.lsh_finalProcess_lvg, serverData.lsh_finalProcess_lvg)

                .Process("lsh_biomassBurnersPP", this.lsh_biomassBurnersPP, serverData.lsh_biomassBurnersPP)
                .Process("lsh_solarPanelsPP", this.lsh_solarPanelsPP, serverData.lsh_solarPanelsPP)
                .Process("lsh_burnerGeneratorsPP", this.lsh_burnerGeneratorsPP, serverData.lsh_burnerGeneratorsPP)

                .Process("lsh_extra1", this.lsh_extra1, serverData.lsh_extra1)
                .Process("lsh_extra2", this.lsh_extra2, serverData.lsh_extra2)
                .Process("lsh_extra3", this.lsh_extra3, serverData.lsh_extra3)
                .Process("lsh_extra4", this.lsh_extra4, serverData.lsh_extra4)
                .Process("lsh_extra5", this.lsh_extra5, serverData.lsh_extra5)
                .Process("lsh_extra6", this.lsh_extra6, serverData.lsh_extra6)
                .Process("lsh_extra7", this.lsh_extra7, serverData.lsh_extra7)
                .Process("lsh_extra8", this.lsh_extra8, serverData.lsh_extra8)
            ;
        }
    }
    
    
    /// <summary>
    /// Eight-byte block holding one hash at offset 0. It is the first block compared in the Native
    /// section.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size=8)]
    [MessagePackObject(false)]
    public class NativeCharacterHashData
    {
        [FieldOffset(0)]
        [Key(0)]
        public ulong lsh_characterManager;        // 8 bytes

        public DesyncDebugDataProcessor Process(NativeCharacterHashData serverData, DesyncDebugDataProcessor processor)
        {
            return processor
                .Process("lsh_characterManager", this.lsh_characterManager, serverData.lsh_characterManager);
        }
    }
    
    /// <summary>
    /// Same one-hash, eight-byte shape as the character block. It is compared third in the Native
    /// section.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size=8)]
    [MessagePackObject(false)]
    public class NativeLogisticsSystemHashData
    {
        [FieldOffset(0)]
        [Key(0)]
        public ulong lsh_logisticsSystemManager;        // 8 bytes

        public DesyncDebugDataProcessor Process(NativeLogisticsSystemHashData serverData, DesyncDebugDataProcessor processor)
        {
            return processor
                .Process("lsh_logisticsSystemManager", this.lsh_logisticsSystemManager, serverData.lsh_logisticsSystemManager);
        }
    }

    /// <summary>
    /// Same one-hash, eight-byte shape. It is compared last in the Native section.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size=8)]
    [MessagePackObject(false)]
    public class NativeSkyPlatformSystemHashData
    {
        [FieldOffset(0)]
        [Key(0)]
        public ulong lsh_skyplatformSystemManager;        // 8 bytes

        public DesyncDebugDataProcessor Process(NativeSkyPlatformSystemHashData serverData, DesyncDebugDataProcessor processor)
        {
            return processor
                .Process("lsh_skyplatformSystemManager", this.lsh_skyplatformSystemManager, serverData.lsh_skyplatformSystemManager);
        }
    }

    /// <summary>
    /// Produces text for this instance alone by passing it as both sides of the walk. Each pair
    /// therefore holds the same value twice, and every list loop covers the full list because both
    /// counts are equal. The hasher supplies the SystemManager labels.
    /// </summary>
    public string getString(DesyncHasher hasher)
    {
        var writer = new DesyncDebugDataWriter(hasher);
        this.Process(this, writer);
        return writer.ToString();
    }
}
