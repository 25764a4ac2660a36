/*
 * Maps a runtime Type to a newly built MessagePack formatter for exactly that type, in two steps
 * that must stay in agreement. The static constructor fills a Type-to-number table once, before
 * the class is first used. GetFormatter turns a type into its number with one hash lookup, then
 * turns the number into a formatter instance through an integer switch. Types absent from the
 * table and numbers with no case both give null, so the caller sees null as not handled here.
 * After construction the table is only read, and each call allocates a fresh formatter instead of
 * reusing one.
 */
using System;
using System.Collections.Generic;

namespace MessagePack.Resolvers
{
    using System;
    using MessagePack;

    /// <summary>
    /// Internal and static, so there is no per-instance state. The whole mapping lives in the one
    /// static table plus the switch in GetFormatter, and other code in the assembly reaches it only
    /// through that method.
    /// </summary>
    internal static class GeneratedResolverGetFormatterHelper
    {
        /// <summary>
        /// Type-to-number table shared by every call. Keys compare by Type identity, so an entry
        /// for X[] or List&lt;X&gt; is unrelated to the entry for X, and a subclass or interface of
        /// a listed type finds nothing. The numbers run from 0 to 261 with no gaps. Each number
        /// must equal the case label in GetFormatter that builds the formatter for that key,
        /// because the switch has no other link back to the type.
        /// </summary>
        static readonly global::System.Collections.Generic.Dictionary<Type, int> lookup;

        /// <summary>
        /// The runtime runs this static constructor once, before the first access to lookup, so
        /// GetFormatter never sees a partly filled table. If it throws, for example because the
        /// initializer adds the same Type twice, type initialization fails. Every later call into
        /// this class then throws TypeInitializationException instead of returning null.
        /// </summary>
        static GeneratedResolverGetFormatterHelper()
        {
            // The capacity 262 matches the number of entries, 0 through 261, so filling never
            // resizes the dictionary. Adding a type means raising this figure, appending a new
            // number and adding the same number as a case. The collection initializer calls Add
            // for each pair, which throws on a repeated key. Collection shapes come first: arrays,
            // dictionaries, one HashSet, one LinkedList, then lists. Single types follow. Element
            // types such as long, ulong, string or byte[] have no entries of their own, so looking
            // one of them up alone returns null.
            lookup = new global::System.Collections.Generic.Dictionary<Type, int>(262)
            {
                {typeof(global::ActiveRegion[]), 0 },
                {typeof(global::Character.ClientData.CameraToolData.CameraSettingsData[]), 1 },
                {typeof(global::ElevatorPushConstructionEvent.SerializeAbleStationData[]), 2 },
                {typeof(global::MBMFData_BuildingNode[]), 3 },
                {typeof(global::OreVein.SaveData[]), 4 },
                {typeof(global::OreVeinControlPoint.SaveData[]), 5 },
                {typeof(global::OreVeinDrillPoint.SaveData[]), 6 },
                {typeof(global::OreVeinScanPoint.SaveData[]), 7 },
                {typeof(global::System.Collections.Generic.Dictionary<global::RENMETIX.HashId, bool>), 8 },
                {typeof(global::System.Collections.Generic.Dictionary<global::RENMETIX.HashId, byte[]>), 9 },
                {typeof(global::System.Collections.Generic.Dictionary<long, int>), 10 },
                {typeof(global::System.Collections.Generic.Dictionary<ulong, global::Character.ClientData.CameraToolData.SavedCameraPos>), 11 },
                {typeof(global::System.Collections.Generic.Dictionary<ulong, global::LiquidChunkSaveData>), 12 },
                {typeof(global::System.Collections.Generic.Dictionary<ulong, global::System.Collections.Generic.Dictionary<global::RENMETIX.HashId, bool>>), 13 },
                {typeof(global::System.Collections.Generic.Dictionary<ulong, int>), 14 },
                {typeof(global::System.Collections.Generic.Dictionary<ulong, long>), 15 },
                {typeof(global::System.Collections.Generic.Dictionary<ulong, string>), 16 },
                {typeof(global::System.Collections.Generic.Dictionary<ulong, uint>), 17 },
                {typeof(global::System.Collections.Generic.Dictionary<ulong, ulong>), 18 },
                {typeof(global::System.Collections.Generic.HashSet<ulong>), 19 },
                {typeof(global::System.Collections.Generic.LinkedList<global::GameRoot.LockstepEvent>), 20 },
                {typeof(global::System.Collections.Generic.List<global::AABB3D>), 21 },
                {typeof(global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.ColorEntry>), 22 },
                {typeof(global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.CraftingActionData.SubCraftingActionData>), 23 },
                {typeof(global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.CraftingActionData>), 24 },
                {typeof(global::System.Collections.Generic.List<global::CubeSavegame.CharacterData.WaypointData>), 25 },
                {typeof(global::System.Collections.Generic.List<global::CubeSavegame.CharacterData>), 26 },
                {typeof(global::System.Collections.Generic.List<global::CubeSavegame.ChunkData>), 27 },
                {typeof(global::System.Collections.Generic.List<global::CubeSavegame.DynamiteEntityData>), 28 },
                {typeof(global::System.Collections.Generic.List<global::CubeSavegame.GhostCameraBase>), 29 },
                {typeof(global::System.Collections.Generic.List<global::CubeSavegame.TaskSystemData.TaskData>), 30 },
                {typeof(global::System.Collections.Generic.List<global::DesyncDebugData.CharacterData>), 31 },
                {typeof(global::System.Collections.Generic.List<global::DesyncHasher.Entry>), 32 },
                {typeof(global::System.Collections.Generic.List<global::SetModularEntityConstructionStateDataEvent.SerializedMBMFData>), 33 },
                {typeof(global::System.Collections.Generic.List<long>), 34 },
                {typeof(global::System.Collections.Generic.List<ulong>), 35 },
                {typeof(global::BuildingManager.BuildOrientation), 36 },
                {typeof(global::IOBool), 37 },
                {typeof(global::CubeSavegame.GhostCameraBase), 38 },
                {typeof(global::CubeSavegame.TaskSystemData.TaskData), 39 },
                {typeof(global::GameRoot.LockstepEvent), 40 },
                {typeof(global::AABB3D), 41 },
                {typeof(global::AABBData), 42 },
                {typeof(global::AcceptQuestEvent), 43 },
                {typeof(global::ActiveRegion), 44 },
                {typeof(global::AL_MergerTogglePriorityEvent), 45 },
                {typeof(global::AL_ProducerSetActionEvent), 46 },
                {typeof(global::AL_ProducerSetPaintingActionEvent), 47 },
                {typeof(global::AL_SplitterTogglePriorityEvent), 48 },
                {typeof(global::AL_StartSetAlotEvent), 49 },
                {typeof(global::AutoProducerDataSystemControls), 50 },
                {typeof(global::BaseStationFurnaceInteractionEvent), 51 },
                {typeof(global::BatteryDataSystemControls), 52 },
                {typeof(global::BlastFurnaceSetModeEvent), 53 },
                {typeof(global::BuildableObjectInteraction), 54 },
                {typeof(global::BuildEntityEvent), 55 },
                {typeof(global::BuildingModeHelpers.BuildModePreviewSyncData), 56 },
                {typeof(global::BuildingModeHelpers.DragModeWorkingData.SyncData), 57 },
                {typeof(global::BurnerGeneratorDataSystemControls), 58 },
                {typeof(global::RENMETIX.HashId), 59 },
                {typeof(global::Character.AddWaypointEvent), 60 },
                {typeof(global::Character.AssemblyLineItemPickupEvent), 61 },
                {typeof(global::Character.BulkDemolishBuildingEvent), 62 },
                {typeof(global::Character.CharacterCraftingCancelEvent), 63 },
                {typeof(global::Character.CharacterCraftingEvent), 64 },
                {typeof(global::Character.CharacterRelocateEvent), 65 },
                {typeof(global::Character.ClientData.CameraToolData.CameraSettingsData), 66 },
                {typeof(global::Character.ClientData.CameraToolData.SavedCameraPos), 67 },
                {typeof(global::Character.ConsumeFuelForJetpackEvent), 68 },
                {typeof(global::Character.ConveyorItemPickupEvent), 69 },
                {typeof(global::Character.DemolishBuildingByAnchorPositionEvent), 70 },
                {typeof(global::Character.DemolishBuildingEvent), 71 },
                {typeof(global::Character.EditWaypointEvent), 72 },
                {typeof(global::Character.EnableCritterSimEvent), 73 },
                {typeof(global::Character.RemoveTerrainEvent), 74 },
                {typeof(global::Character.RemoveWaypointEvent), 75 },
                {typeof(global::Character.RemoveWorldDecorEvent), 76 },
                {typeof(global::Character.SaveSync_CameraToolPerCameraData), 77 },
                {typeof(global::Character.SaveSync_ColorToolEvent), 78 },
                {typeof(global::Character.SaveSync_DeleteSavedCameraPos), 79 },
                {typeof(global::Character.SaveSync_DragMode), 80 },
                {typeof(global::Character.SaveSync_EquipmentMode), 81 },
                {typeof(global::Character.SaveSync_EquippedItem), 82 },
                {typeof(global::Character.SaveSync_FlashlightEnabled), 83 },
                {typeof(global::Character.SaveSync_GlobalCameraToolData), 84 },
                {typeof(global::Character.SaveSync_HandheldMouseDown), 85 },
                {typeof(global::Character.SaveSync_ItemMode), 86 },
                {typeof(global::Character.SaveSync_JetpackPreconsumedFuel), 87 },
                {typeof(global::Character.SaveSync_JetpackState), 88 },
                {typeof(global::Character.SaveSync_MiningHitPoint), 89 },
                {typeof(global::Character.SaveSync_ReadInfoDbPage), 90 },
                {typeof(global::Character.SaveSync_SavedCameraPos), 91 },
                {typeof(global::Character.SaveSync_SeenRecipe), 92 },
                {typeof(global::Character.SaveSync_ToggleAutoClimb), 93 },
                {typeof(global::Character.SaveSync_ToggleSprint), 94 },
                {typeof(global::Character.SaveSync_UnlockedPerCharacterInfoDbPage), 95 },
                {typeof(global::Character.SetCharacterSkinDataEvent), 96 },
                {typeof(global::Character.ToggleGlobalWaypointVisibility), 97 },
                {typeof(global::Character.ToggleWaypointVisibility), 98 },
                {typeof(global::ChunkCellDebugSystem.SaveData), 99 },
                {typeof(global::ColorizeObjectEvent), 100 },
                {typeof(global::CompleteQuestEvent), 101 },
                {typeof(global::ConfigureDataSourceEvent), 102 },
                {typeof(global::ConstructionWarehouseDestroyContentEvent), 103 },
                {typeof(global::ConstructionWarehouseInventoryInteractionEvent), 104 },
                {typeof(global::ConstructionWarehouseToggleEmptyEvent), 105 },
                {typeof(global::ConveyorDataSystemControls), 106 },
                {typeof(global::CreateChunkAsyncEvent), 107 },
                {typeof(global::CritterChatEvent), 108 },
                {typeof(global::CritterInteractionEvent), 109 },
                {typeof(global::CritterPickUpEvent), 110 },
                {typeof(global::CritterPlaceEvent), 111 },
                {typeof(global::CubeAnalyticsData), 112 },
                {typeof(global::CubeSavegame), 113 },
                {typeof(global::CubeSavegame.CamToolData), 114 },
                {typeof(global::CubeSavegame.CharacterData), 115 },
                {typeof(global::CubeSavegame.CharacterData.CameraToolData), 116 },
                {typeof(global::CubeSavegame.CharacterData.CharacterWaypointData), 117 },
                {typeof(global::CubeSavegame.CharacterData.ColorEntry), 118 },
                {typeof(global::CubeSavegame.CharacterData.CraftingActionData), 119 },
                {typeof(global::CubeSavegame.CharacterData.CraftingActionData.SubCraftingActionData), 120 },
                {typeof(global::CubeSavegame.CharacterData.ServerJoinData), 121 },
                {typeof(global::CubeSavegame.CharacterData.WaypointData), 122 },
                {typeof(global::CubeSavegame.CharacterManagerData), 123 },
                {typeof(global::CubeSavegame.ChunkData), 124 },
                {typeof(global::CubeSavegame.DynamiteEntityData), 125 },
                {typeof(global::CubeSavegame.GhostCameraCircle), 126 },
                {typeof(global::CubeSavegame.GhostCameraDefault), 127 },
                {typeof(global::CubeSavegame.GhostCameraPOI), 128 },
                {typeof(global::CubeSavegame.InfoDatabaseData), 129 },
                {typeof(global::CubeSavegame.LibData), 130 },
                {typeof(global::CubeSavegame.MixedGeneralData), 131 },
                {typeof(global::CubeSavegame.NarrativeData), 132 },
                {typeof(global::CubeSavegame.NarrativeData.QuestSystemData), 133 },
                {typeof(global::CubeSavegame.ResearchData), 134 },
                {typeof(global::CubeSavegame.RunningIdxTableData), 135 },
                {typeof(global::CubeSavegame.ServerJoinData), 136 },
                {typeof(global::CubeSavegame.TaskSystemData), 137 },
                {typeof(global::CubeSavegame.TaskSystemData.TaskData_BuildingRequirement), 138 },
                {typeof(global::CubeSavegame.TaskSystemData.TaskData_ItemEquipped), 139 },
                {typeof(global::CubeSavegame.TaskSystemData.TaskData_ItemRequirement), 140 },
                {typeof(global::CubeSavegame.TaskSystemData.TaskData_NarrativeRequirement), 141 },
                {typeof(global::CubeSavegame.TaskSystemData.TaskData_ResearchRequirement), 142 },
                {typeof(global::CubeSavegame.TaskSystemData.TaskData_StatsRequirement), 143 },
                {typeof(global::CubeSavegame.TaskSystemData.TaskData_SuperBuildingRequirement), 144 },
                {typeof(global::DataCompareEntityDataSystemControls), 145 },
                {typeof(global::DataMemoryEntityDataSystemControls), 146 },
                {typeof(global::DataProcessingEntityDataSystemControls), 147 },
                {typeof(global::DebugFillPipeEvent), 148 },
                {typeof(global::DebugItemSpawnEvent), 149 },
                {typeof(global::DesyncDebugData), 150 },
                {typeof(global::DesyncDebugData.CharacterData), 151 },
                {typeof(global::DesyncDebugData.NativeCharacterHashData), 152 },
                {typeof(global::DesyncDebugData.NativeHashData), 153 },
                {typeof(global::DesyncDebugData.NativeLogisticsSystemHashData), 154 },
                {typeof(global::DesyncDebugData.NativeSkyPlatformSystemHashData), 155 },
                {typeof(global::DesyncHasher.Entry), 156 },
                {typeof(global::DoorDataSystemControls), 157 },
                {typeof(global::DroneMinerDataSystemControls), 158 },
                {typeof(global::DroneTransportLoadConditionEvent), 159 },
                {typeof(global::DroneTransportSetNameEvent), 160 },
                {typeof(global::DroppedItemInteractionEvent), 161 },
                {typeof(global::Dynamite3rdPersonThrowAnimationEvent), 162 },
                {typeof(global::DynamiteLandingEvent), 163 },
                {typeof(global::DynamitePickupEvent), 164 },
                {typeof(global::DynamiteThrowEvent), 165 },
                {typeof(global::DynamiteTriggerExplosionEvent), 166 },
                {typeof(global::ElevatorCancelConstructionEvent), 167 },
                {typeof(global::ElevatorPushConstructionEvent), 168 },
                {typeof(global::ElevatorPushConstructionEvent.SerializeAbleStationData), 169 },
                {typeof(global::ElevatorTriggerMoveEvent), 170 },
                {typeof(global::EmptyPipeEvent), 171 },
                {typeof(global::EmptyPipeSegmentEvent), 172 },
                {typeof(global::EnergySystemManager.RestartShortCircuitedTransformersEvent), 173 },
                {typeof(global::FixedPointMath.FPM_V3Serializeable), 174 },
                {typeof(global::GameRoot.AutosaveEvent), 175 },
                {typeof(global::GameRoot.CharacterWorldJoinEvent), 176 },
                {typeof(global::GameRoot.CharacterWorldLeaveEvent), 177 },
                {typeof(global::GameRoot.ChatMessageEvent), 178 },
                {typeof(global::GameRoot.DayNightCycleToogleEvent), 179 },
                {typeof(global::GameRoot.DebugAdvanceTimeEvent), 180 },
                {typeof(global::GameRoot.EmoteEvent), 181 },
                {typeof(global::GameRoot.LockstepEventContainer), 182 },
                {typeof(global::GameRoot.UnlockGlobalInfoDatabasePageEvent), 183 },
                {typeof(global::GeologicalScannerInitializeScanEvent), 184 },
                {typeof(global::HotkeyBar.SaveSync_HotkeyBarActiveBar), 185 },
                {typeof(global::HotkeyBar.SaveSync_HotkeyBarSlotContent), 186 },
                {typeof(global::InventorySortEvent), 187 },
                {typeof(global::ItemBufferDestroyEvent), 188 },
                {typeof(global::ItemBufferQuickMoveEvent), 189 },
                {typeof(global::ItemDestroyAllEvent), 190 },
                {typeof(global::ItemDestroyEvent), 191 },
                {typeof(global::ItemDropEvent), 192 },
                {typeof(global::ItemMoveEvent), 193 },
                {typeof(global::ItemMoveItemBuffer2BufferEvent), 194 },
                {typeof(global::ItemMoveItemBufferEvent), 195 },
                {typeof(global::ItemQuickInsertEntityEvent), 196 },
                {typeof(global::ItemQuickMoveEvent), 197 },
                {typeof(global::ItemQuickTakeEntityEvent), 198 },
                {typeof(global::ItemStackSplitEvent), 199 },
                {typeof(global::LightDataSystemControls), 200 },
                {typeof(global::LiquidChunkSaveData), 201 },
                {typeof(global::LiquidFloodFillEvent), 202 },
                {typeof(global::LiquidSystemSaveData), 203 },
                {typeof(global::LoaderDataSystemControls), 204 },
                {typeof(global::LvgGeneratorDataSystemControls), 205 },
                {typeof(global::MapLayerSystem.SaveData), 206 },
                {typeof(global::MBMFData_BuildingNode), 207 },
                {typeof(global::MersenneTwister.MersenneSave), 208 },
                {typeof(global::MinecartDepotTransitionEvent), 209 },
                {typeof(global::ModularBuildingSetStateEvent), 210 },
                {typeof(global::NarrativeSystemUnlockTriggerEvent), 211 },
                {typeof(global::NativeCraftingQueue.NativeCraftingLagCompData), 212 },
                {typeof(global::OreVein.SaveData), 213 },
                {typeof(global::OreVeinControlPoint.SaveData), 214 },
                {typeof(global::OreVeinDrillPoint.SaveData), 215 },
                {typeof(global::OreVeinMinerDataSystemControls), 216 },
                {typeof(global::OreVeinScanPoint.SaveData), 217 },
                {typeof(global::OreVeinSpawningSystem.SaveData), 218 },
                {typeof(global::PauseResearchEvent), 219 },
                {typeof(global::PoleConnectionEvent), 220 },
                {typeof(global::PoleDisconnectionEvent), 221 },
                {typeof(global::ProducerDataSystemControls), 222 },
                {typeof(global::ProducerSetTaskEvent), 223 },
                {typeof(global::PumpDataSystemControls), 224 },
                {typeof(global::PumpjackDataSystemControls), 225 },
                {typeof(global::RunLockstepRPC), 226 },
                {typeof(global::SalesWarehouseConfigEvent), 227 },
                {typeof(global::ScanLockstepEvent), 228 },
                {typeof(global::ScannedChunkTrackingSystem.SaveData), 229 },
                {typeof(global::SetAutoResearchEvent), 230 },
                {typeof(global::SetCheapModularBuildingsEvent), 231 },
                {typeof(global::SetConveyorBalancerConfig), 232 },
                {typeof(global::SetDataSystemControlsEvent), 233 },
                {typeof(global::SetFilterEvent), 234 },
                {typeof(global::SetLiquidCellEvent), 235 },
                {typeof(global::SetLoaderConfig), 236 },
                {typeof(global::SetMapLayerLockstepEvent), 237 },
                {typeof(global::SetModularEntityConstructionStateDataEvent), 238 },
                {typeof(global::SetModularEntityConstructionStateDataEvent.SerializedMBMFData), 239 },
                {typeof(global::SetPipeLoaderConfig), 240 },
                {typeof(global::SetSoftLockForInventory), 241 },
                {typeof(global::SettingsSaveData), 242 },
                {typeof(global::SignSetTextEvent), 243 },
                {typeof(global::SkyPlatformStartUpgradeEvent), 244 },
                {typeof(global::SolarPanelDataSystemControls), 245 },
                {typeof(global::StartResearchEvent), 246 },
                {typeof(global::StrutManagerCommandEvent), 247 },
                {typeof(global::SuperBuildingAddResourcesEvent), 248 },
                {typeof(global::SuperBuildingQuickInsertEvent), 249 },
                {typeof(global::SuperBuildingRemoveResourcesEvent), 250 },
                {typeof(global::SuperBuildingStartOrFinishConstructionEvent), 251 },
                {typeof(global::TintableObjectPatchingSystem.SaveData), 252 },
                {typeof(global::ToggleBuildableEntity), 253 },
                {typeof(global::ToggleDataSourceEvent), 254 },
                {typeof(global::TrainSystem.SetTrainDesiredSpeed), 255 },
                {typeof(global::TransformerDataSystemControls), 256 },
                {typeof(global::TransformerDismissShortCircuitEvent), 257 },
                {typeof(global::UpgradeEntityEvent), 258 },
                {typeof(global::v3), 259 },
                {typeof(global::v3_fpm), 260 },
                {typeof(global::v3i), 261 }
            };
        }

        /// <summary>
        /// Returns a new formatter for exactly t, typed as object, so a caller that needs the typed
        /// formatter has to cast it. Worked case: t = typeof(List&lt;ulong&gt;) finds 35 in lookup,
        /// and the switch builds ListFormatter&lt;ulong&gt;. By contrast, t = typeof(ulong[]) has
        /// no key and returns null. A null t goes straight to Dictionary.TryGetValue, which throws
        /// ArgumentNullException, so null never comes back as a plain miss.
        /// </summary>
        internal static object GetFormatter(Type t)
        {
            // key holds the table number and is meaningful only when TryGetValue returns true.
            // That is why a miss returns before the switch reads it.
            int key;
            // A miss is the usual result for any type not listed in the table. It is reported as
            // null, not as an exception, which is the same value the default case gives.
            if (!lookup.TryGetValue(t, out key)) return null;

            // The switch is reached only with a number the table holds. Every case returns at
            // once, so no case falls through and nothing runs after the switch.
            switch (key)
            {
                // Cases 0 to 7 serve the array keys. For example, t =
                // typeof(global::OreVein.SaveData[]) gives 4 and an ArrayFormatter over
                // OreVein.SaveData. The element type appears here only as a generic argument;
                // OreVein.SaveData on its own is a different key, 213, with its own formatter.
                case 0: return new MessagePack.Formatters.ArrayFormatter<global::ActiveRegion>();
                case 1: return new MessagePack.Formatters.ArrayFormatter<global::Character.ClientData.CameraToolData.CameraSettingsData>();
                case 2: return new MessagePack.Formatters.ArrayFormatter<global::ElevatorPushConstructionEvent.SerializeAbleStationData>();
                case 3: return new MessagePack.Formatters.ArrayFormatter<global::MBMFData_BuildingNode>();
                case 4: return new MessagePack.Formatters.ArrayFormatter<global::OreVein.SaveData>();
                case 5: return new MessagePack.Formatters.ArrayFormatter<global::OreVeinControlPoint.SaveData>();
                case 6: return new MessagePack.Formatters.ArrayFormatter<global::OreVeinDrillPoint.SaveData>();
                // Case 7 closes the array group. Arrays of any other element type, such as long[]
                // or AABB3D[], are not in the table and never reach the switch.
                case 7: return new MessagePack.Formatters.ArrayFormatter<global::OreVeinScanPoint.SaveData>();
                // Cases 8 to 18 build DictionaryFormatter with the same key and value arguments as
                // the Dictionary key in the table; for example, Dictionary<long, int> gives 10 and
                // DictionaryFormatter<long, int>. Changing a generic argument on one side without
                // the other would pair a type with a formatter built for a different type.
                case 8: return new MessagePack.Formatters.DictionaryFormatter<global::RENMETIX.HashId, bool>();
                // The value type here is byte[], which appears only as a generic argument;
                // typeof(byte[]) itself has no entry in the table.
                case 9: return new MessagePack.Formatters.DictionaryFormatter<global::RENMETIX.HashId, byte[]>();
                case 10: return new MessagePack.Formatters.DictionaryFormatter<long, int>();
                case 11: return new MessagePack.Formatters.DictionaryFormatter<ulong, global::Character.ClientData.CameraToolData.SavedCameraPos>();
                case 12: return new MessagePack.Formatters.DictionaryFormatter<ulong, global::LiquidChunkSaveData>();
                // Case 13 nests the shape from case 8. The value type Dictionary<HashId, bool> has
                // its own key, 8, while this outer dictionary keyed by ulong is a separate key,
                // 13, with its own formatter. Looking up either one never returns the other's
                // formatter.
                case 13: return new MessagePack.Formatters.DictionaryFormatter<ulong, global::System.Collections.Generic.Dictionary<global::RENMETIX.HashId, bool>>();
                case 14: return new MessagePack.Formatters.DictionaryFormatter<ulong, int>();
                case 15: return new MessagePack.Formatters.DictionaryFormatter<ulong, long>();
                case 16: return new MessagePack.Formatters.DictionaryFormatter<ulong, string>();
                case 17: return new MessagePack.Formatters.DictionaryFormatter<ulong, uint>();
                case 18: return new MessagePack.Formatters.DictionaryFormatter<ulong, ulong>();
                // Case 19 is the only HashSet shape. HashSet<ulong> matches just that exact closed
                // type, so HashSet<long> returns null.
                case 19: return new MessagePack.Formatters.HashSetFormatter<ulong>();
                // Case 20 is the only LinkedList shape. Its element, GameRoot.LockstepEvent, has a
                // separate key, 40, further down.
                case 20: return new MessagePack.Formatters.LinkedListFormatter<global::GameRoot.LockstepEvent>();
                // Cases 21 to 35 are List<T> shapes, each mapped to ListFormatter<T> with the same
                // T. List<AABB3D> gives 21, while AABB3D alone gives 41 and AABB3DFormatter, so
                // both the list and its element type have entries.
                case 21: return new MessagePack.Formatters.ListFormatter<global::AABB3D>();
                case 22: return new MessagePack.Formatters.ListFormatter<global::CubeSavegame.CharacterData.ColorEntry>();
                case 23: return new MessagePack.Formatters.ListFormatter<global::CubeSavegame.CharacterData.CraftingActionData.SubCraftingActionData>();
                case 24: return new MessagePack.Formatters.ListFormatter<global::CubeSavegame.CharacterData.CraftingActionData>();
                case 25: return new MessagePack.Formatters.ListFormatter<global::CubeSavegame.CharacterData.WaypointData>();
                case 26: return new MessagePack.Formatters.ListFormatter<global::CubeSavegame.CharacterData>();
                case 27: return new MessagePack.Formatters.ListFormatter<global::CubeSavegame.ChunkData>();
                case 28: return new MessagePack.Formatters.ListFormatter<global::CubeSavegame.DynamiteEntityData>();
                // List<CubeSavegame.GhostCameraBase> gives 29, and GhostCameraBase alone is key
                // 38. GhostCameraCircle, GhostCameraDefault and GhostCameraPOI each have their own
                // keys, 126 to 128, because lookup never matches one type through another.
                case 29: return new MessagePack.Formatters.ListFormatter<global::CubeSavegame.GhostCameraBase>();
                // Likewise, List<TaskData> gives 30, TaskData alone is 39, and the seven TaskData_
                // types are 138 to 144, each listed on its own.
                case 30: return new MessagePack.Formatters.ListFormatter<global::CubeSavegame.TaskSystemData.TaskData>();
                case 31: return new MessagePack.Formatters.ListFormatter<global::DesyncDebugData.CharacterData>();
                case 32: return new MessagePack.Formatters.ListFormatter<global::DesyncHasher.Entry>();
                case 33: return new MessagePack.Formatters.ListFormatter<global::SetModularEntityConstructionStateDataEvent.SerializedMBMFData>();
                // Cases 34 and 35 cover List<long> and List<ulong>. These are the only list shapes
                // in the table whose elements are primitive types.
                case 34: return new MessagePack.Formatters.ListFormatter<long>();
                case 35: return new MessagePack.Formatters.ListFormatter<ulong>();
                // From here on, each case builds a dedicated formatter class with no generic
                // arguments. Most class names are the type's full name with dots turned into
                // underscores plus Formatter. For example, BuildingManager.BuildOrientation
                // becomes BuildingManager_BuildOrientationFormatter here.
                case 36: return new MessagePack.Formatters.BuildingManager_BuildOrientationFormatter();
                case 37: return new MessagePack.Formatters.IOBoolFormatter();
                // Cases 38 to 40 break that naming rule: GhostCameraBaseFormatter,
                // TaskDataFormatter and LockstepEventFormatter keep only the last part of the
                // nested type name. A search for CubeSavegame_GhostCameraBaseFormatter would not
                // find the class this case builds, so read each case instead of deriving a name
                // from the type.
                case 38: return new MessagePack.Formatters.GhostCameraBaseFormatter();
                case 39: return new MessagePack.Formatters.TaskDataFormatter();
                case 40: return new MessagePack.Formatters.LockstepEventFormatter();
                // Case 41 is the element counterpart of case 21. A value typed AABB3D maps to this
                // formatter, and a List<AABB3D> maps to the ListFormatter from case 21.
                case 41: return new MessagePack.Formatters.AABB3DFormatter();
                case 42: return new MessagePack.Formatters.AABBDataFormatter();
                case 43: return new MessagePack.Formatters.AcceptQuestEventFormatter();
                // ActiveRegion appears twice in the table: as itself here at 44 and as
                // ActiveRegion[] at 0. Swapping the two numbers would hand an array formatter to a
                // single value and the reverse.
                case 44: return new MessagePack.Formatters.ActiveRegionFormatter();
                case 45: return new MessagePack.Formatters.AL_MergerTogglePriorityEventFormatter();
                case 46: return new MessagePack.Formatters.AL_ProducerSetActionEventFormatter();
                case 47: return new MessagePack.Formatters.AL_ProducerSetPaintingActionEventFormatter();
                case 48: return new MessagePack.Formatters.AL_SplitterTogglePriorityEventFormatter();
                case 49: return new MessagePack.Formatters.AL_StartSetAlotEventFormatter();
                case 50: return new MessagePack.Formatters.AutoProducerDataSystemControlsFormatter();
                case 51: return new MessagePack.Formatters.BaseStationFurnaceInteractionEventFormatter();
                case 52: return new MessagePack.Formatters.BatteryDataSystemControlsFormatter();
                case 53: return new MessagePack.Formatters.BlastFurnaceSetModeEventFormatter();
                case 54: return new MessagePack.Formatters.BuildableObjectInteractionFormatter();
                case 55: return new MessagePack.Formatters.BuildEntityEventFormatter();
                // Nested types use underscore-joined names.
                // BuildingModeHelpers.DragModeWorkingData.SyncData maps to 57, and case 57 builds
                // BuildingModeHelpers_DragModeWorkingData_SyncDataFormatter.
                case 56: return new MessagePack.Formatters.BuildingModeHelpers_BuildModePreviewSyncDataFormatter();
                case 57: return new MessagePack.Formatters.BuildingModeHelpers_DragModeWorkingData_SyncDataFormatter();
                case 58: return new MessagePack.Formatters.BurnerGeneratorDataSystemControlsFormatter();
                // This formatter sits in a nested RENMETIX namespace under MessagePack.Formatters.
                // The rest sit directly in MessagePack.Formatters, so keep the qualified name when
                // editing.
                case 59: return new MessagePack.Formatters.C3.HashIdFormatter();
                // Cases 60 to 98 serve types nested in Character, and each builds a formatter
                // whose name starts with Character_. Other outer types with nested members, such
                // as GameRoot and HotkeyBar, follow the same prefix pattern further down.
                case 60: return new MessagePack.Formatters.Character_AddWaypointEventFormatter();
                case 61: return new MessagePack.Formatters.Character_AssemblyLineItemPickupEventFormatter();
                case 62: return new MessagePack.Formatters.Character_BulkDemolishBuildingEventFormatter();
                case 63: return new MessagePack.Formatters.Character_CharacterCraftingCancelEventFormatter();
                case 64: return new MessagePack.Formatters.Character_CharacterCraftingEventFormatter();
                case 65: return new MessagePack.Formatters.Character_CharacterRelocateEventFormatter();
                // CameraSettingsData, 66, is also the element of array key 1. Renaming this type
                // means editing both table entries and both cases that mention it.
                case 66: return new MessagePack.Formatters.Character_ClientData_CameraToolData_CameraSettingsDataFormatter();
                // Character.ClientData.CameraToolData.SavedCameraPos gives 67 here and is also the
                // value type of the ulong dictionary at key 11. The dictionary and the element
                // stay separate lookups.
                case 67: return new MessagePack.Formatters.Character_ClientData_CameraToolData_SavedCameraPosFormatter();
                case 68: return new MessagePack.Formatters.Character_ConsumeFuelForJetpackEventFormatter();
                case 69: return new MessagePack.Formatters.Character_ConveyorItemPickupEventFormatter();
                case 70: return new MessagePack.Formatters.Character_DemolishBuildingByAnchorPositionEventFormatter();
                case 71: return new MessagePack.Formatters.Character_DemolishBuildingEventFormatter();
                case 72: return new MessagePack.Formatters.Character_EditWaypointEventFormatter();
                case 73: return new MessagePack.Formatters.Character_EnableCritterSimEventFormatter();
                case 74: return new MessagePack.Formatters.Character_RemoveTerrainEventFormatter();
                case 75: return new MessagePack.Formatters.Character_RemoveWaypointEventFormatter();
                case 76: return new MessagePack.Formatters.Character_RemoveWorldDecorEventFormatter();
                // The Character.SaveSync_ types fill 77 to 95 as one block. A new type does not
                // have to sit beside its relatives: it can take the next free number, 262, as long
                // as the table entry, the case label and the capacity change together. Inserting
                // it at 78 instead would mean renumbering every later key and case in step.
                case 77: return new MessagePack.Formatters.Character_SaveSync_CameraToolPerCameraDataFormatter();
                case 78: return new MessagePack.Formatters.Character_SaveSync_ColorToolEventFormatter();
                case 79: return new MessagePack.Formatters.Character_SaveSync_DeleteSavedCameraPosFormatter();
                case 80: return new MessagePack.Formatters.Character_SaveSync_DragModeFormatter();
                case 81: return new MessagePack.Formatters.Character_SaveSync_EquipmentModeFormatter();
                case 82: return new MessagePack.Formatters.Character_SaveSync_EquippedItemFormatter();
                case 83: return new MessagePack.Formatters.Character_SaveSync_FlashlightEnabledFormatter();
                case 84: return new MessagePack.Formatters.Character_SaveSync_GlobalCameraToolDataFormatter();
                case 85: return new MessagePack.Formatters.Character_SaveSync_HandheldMouseDownFormatter();
                case 86: return new MessagePack.Formatters.Character_SaveSync_ItemModeFormatter();
                case 87: return new MessagePack.Formatters.Character_SaveSync_JetpackPreconsumedFuelFormatter();
                case 88: return new MessagePack.Formatters.Character_SaveSync_JetpackStateFormatter();
                case 89: return new MessagePack.Formatters.Character_SaveSync_MiningHitPointFormatter();
                case 90: return new MessagePack.Formatters.Character_SaveSync_ReadInfoDbPageFormatter();
                case 91: return new MessagePack.Formatters.Character_SaveSync_SavedCameraPosFormatter();
                case 92: return new MessagePack.Formatters.Character_SaveSync_SeenRecipeFormatter();
                case 93: return new MessagePack.Formatters.Character_SaveSync_ToggleAutoClimbFormatter();
                case 94: return new MessagePack.Formatters.Character_SaveSync_ToggleSprintFormatter();
                case 95: return new MessagePack.Formatters.Character_SaveSync_UnlockedPerCharacterInfoDbPageFormatter();
                case 96: return new MessagePack.Formatters.Character_SetCharacterSkinDataEventFormatter();
                case 97: return new MessagePack.Formatters.Character_ToggleGlobalWaypointVisibilityFormatter();
                case 98: return new MessagePack.Formatters.Character_ToggleWaypointVisibilityFormatter();
                // ChunkCellDebugSystem.SaveData gives 99. Several different types share the short
                // name SaveData (99, 206, 213 to 215, 217, 218, 229 and 252), and only the outer
                // type in each formatter name tells their cases apart.
                case 99: return new MessagePack.Formatters.ChunkCellDebugSystem_SaveDataFormatter();
                case 100: return new MessagePack.Formatters.ColorizeObjectEventFormatter();
                case 101: return new MessagePack.Formatters.CompleteQuestEventFormatter();
                case 102: return new MessagePack.Formatters.ConfigureDataSourceEventFormatter();
                case 103: return new MessagePack.Formatters.ConstructionWarehouseDestroyContentEventFormatter();
                case 104: return new MessagePack.Formatters.ConstructionWarehouseInventoryInteractionEventFormatter();
                case 105: return new MessagePack.Formatters.ConstructionWarehouseToggleEmptyEventFormatter();
                case 106: return new MessagePack.Formatters.ConveyorDataSystemControlsFormatter();
                case 107: return new MessagePack.Formatters.CreateChunkAsyncEventFormatter();
                case 108: return new MessagePack.Formatters.CritterChatEventFormatter();
                case 109: return new MessagePack.Formatters.CritterInteractionEventFormatter();
                case 110: return new MessagePack.Formatters.CritterPickUpEventFormatter();
                case 111: return new MessagePack.Formatters.CritterPlaceEventFormatter();
                case 112: return new MessagePack.Formatters.CubeAnalyticsDataFormatter();
                // CubeSavegame itself is 113, and cases 114 to 144 cover types nested inside it.
                // Each is listed by its full nested name, so CubeSavegame.CharacterData at 115 is
                // a different key from DesyncDebugData.CharacterData at 151.
                case 113: return new MessagePack.Formatters.CubeSavegameFormatter();
                case 114: return new MessagePack.Formatters.CubeSavegame_CamToolDataFormatter();
                // CubeSavegame.CharacterData is also the element of List key 26. Its own nested
                // types, 116 to 122, have separate entries again, and none of them is found by
                // looking up CharacterData.
                case 115: return new MessagePack.Formatters.CubeSavegame_CharacterDataFormatter();
                case 116: return new MessagePack.Formatters.CubeSavegame_CharacterData_CameraToolDataFormatter();
                case 117: return new MessagePack.Formatters.CubeSavegame_CharacterData_CharacterWaypointDataFormatter();
                case 118: return new MessagePack.Formatters.CubeSavegame_CharacterData_ColorEntryFormatter();
                case 119: return new MessagePack.Formatters.CubeSavegame_CharacterData_CraftingActionDataFormatter();
                case 120: return new MessagePack.Formatters.CubeSavegame_CharacterData_CraftingActionData_SubCraftingActionDataFormatter();
                // Two types share the short name ServerJoinData:
                // CubeSavegame.CharacterData.ServerJoinData here at 121 and
                // CubeSavegame.ServerJoinData at 136. Their formatter names differ only by the
                // CharacterData_ part.
                case 121: return new MessagePack.Formatters.CubeSavegame_CharacterData_ServerJoinDataFormatter();
                case 122: return new MessagePack.Formatters.CubeSavegame_CharacterData_WaypointDataFormatter();
                case 123: return new MessagePack.Formatters.CubeSavegame_CharacterManagerDataFormatter();
                case 124: return new MessagePack.Formatters.CubeSavegame_ChunkDataFormatter();
                case 125: return new MessagePack.Formatters.CubeSavegame_DynamiteEntityDataFormatter();
                case 126: return new MessagePack.Formatters.CubeSavegame_GhostCameraCircleFormatter();
                case 127: return new MessagePack.Formatters.CubeSavegame_GhostCameraDefaultFormatter();
                case 128: return new MessagePack.Formatters.CubeSavegame_GhostCameraPOIFormatter();
                case 129: return new MessagePack.Formatters.CubeSavegame_InfoDatabaseDataFormatter();
                case 130: return new MessagePack.Formatters.CubeSavegame_LibDataFormatter();
                case 131: return new MessagePack.Formatters.CubeSavegame_MixedGeneralDataFormatter();
                case 132: return new MessagePack.Formatters.CubeSavegame_NarrativeDataFormatter();
                case 133: return new MessagePack.Formatters.CubeSavegame_NarrativeData_QuestSystemDataFormatter();
                case 134: return new MessagePack.Formatters.CubeSavegame_ResearchDataFormatter();
                case 135: return new MessagePack.Formatters.CubeSavegame_RunningIdxTableDataFormatter();
                case 136: return new MessagePack.Formatters.CubeSavegame_ServerJoinDataFormatter();
                case 137: return new MessagePack.Formatters.CubeSavegame_TaskSystemDataFormatter();
                // In the TaskData_ formatter names, the type's own underscore stays next to the
                // joining underscores, which gives
                // CubeSavegame_TaskSystemData_TaskData_BuildingRequirementFormatter.
                case 138: return new MessagePack.Formatters.CubeSavegame_TaskSystemData_TaskData_BuildingRequirementFormatter();
                case 139: return new MessagePack.Formatters.CubeSavegame_TaskSystemData_TaskData_ItemEquippedFormatter();
                case 140: return new MessagePack.Formatters.CubeSavegame_TaskSystemData_TaskData_ItemRequirementFormatter();
                case 141: return new MessagePack.Formatters.CubeSavegame_TaskSystemData_TaskData_NarrativeRequirementFormatter();
                case 142: return new MessagePack.Formatters.CubeSavegame_TaskSystemData_TaskData_ResearchRequirementFormatter();
                case 143: return new MessagePack.Formatters.CubeSavegame_TaskSystemData_TaskData_StatsRequirementFormatter();
                case 144: return new MessagePack.Formatters.CubeSavegame_TaskSystemData_TaskData_SuperBuildingRequirementFormatter();
                case 145: return new MessagePack.Formatters.DataCompareEntityDataSystemControlsFormatter();
                case 146: return new MessagePack.Formatters.DataMemoryEntityDataSystemControlsFormatter();
                case 147: return new MessagePack.Formatters.DataProcessingEntityDataSystemControlsFormatter();
                case 148: return new MessagePack.Formatters.DebugFillPipeEventFormatter();
                case 149: return new MessagePack.Formatters.DebugItemSpawnEventFormatter();
                // DesyncDebugData and its nested types fill 150 to 155, with DesyncHasher.Entry
                // beside them at 156. The List shapes of DesyncDebugData.CharacterData and
                // DesyncHasher.Entry are separate keys, 31 and 32.
                case 150: return new MessagePack.Formatters.DesyncDebugDataFormatter();
                case 151: return new MessagePack.Formatters.DesyncDebugData_CharacterDataFormatter();
                case 152: return new MessagePack.Formatters.DesyncDebugData_NativeCharacterHashDataFormatter();
                case 153: return new MessagePack.Formatters.DesyncDebugData_NativeHashDataFormatter();
                case 154: return new MessagePack.Formatters.DesyncDebugData_NativeLogisticsSystemHashDataFormatter();
                case 155: return new MessagePack.Formatters.DesyncDebugData_NativeSkyPlatformSystemHashDataFormatter();
                case 156: return new MessagePack.Formatters.DesyncHasher_EntryFormatter();
                case 157: return new MessagePack.Formatters.DoorDataSystemControlsFormatter();
                case 158: return new MessagePack.Formatters.DroneMinerDataSystemControlsFormatter();
                case 159: return new MessagePack.Formatters.DroneTransportLoadConditionEventFormatter();
                case 160: return new MessagePack.Formatters.DroneTransportSetNameEventFormatter();
                case 161: return new MessagePack.Formatters.DroppedItemInteractionEventFormatter();
                case 162: return new MessagePack.Formatters.Dynamite3rdPersonThrowAnimationEventFormatter();
                case 163: return new MessagePack.Formatters.DynamiteLandingEventFormatter();
                case 164: return new MessagePack.Formatters.DynamitePickupEventFormatter();
                case 165: return new MessagePack.Formatters.DynamiteThrowEventFormatter();
                case 166: return new MessagePack.Formatters.DynamiteTriggerExplosionEventFormatter();
                case 167: return new MessagePack.Formatters.ElevatorCancelConstructionEventFormatter();
                // ElevatorPushConstructionEvent (168) and its nested SerializeAbleStationData
                // (169) are separate keys. The array of the nested type is a third key, 2, handled
                // by the ArrayFormatter cases at the top.
                case 168: return new MessagePack.Formatters.ElevatorPushConstructionEventFormatter();
                case 169: return new MessagePack.Formatters.ElevatorPushConstructionEvent_SerializeAbleStationDataFormatter();
                case 170: return new MessagePack.Formatters.ElevatorTriggerMoveEventFormatter();
                case 171: return new MessagePack.Formatters.EmptyPipeEventFormatter();
                case 172: return new MessagePack.Formatters.EmptyPipeSegmentEventFormatter();
                case 173: return new MessagePack.Formatters.EnergySystemManager_RestartShortCircuitedTransformersEventFormatter();
                // FixedPointMath.FPM_V3Serializeable keeps its own underscore in
                // FixedPointMath_FPM_V3SerializeableFormatter. An underscore in a formatter name
                // therefore does not always mark a nesting level.
                case 174: return new MessagePack.Formatters.FixedPointMath_FPM_V3SerializeableFormatter();
                case 175: return new MessagePack.Formatters.GameRoot_AutosaveEventFormatter();
                case 176: return new MessagePack.Formatters.GameRoot_CharacterWorldJoinEventFormatter();
                case 177: return new MessagePack.Formatters.GameRoot_CharacterWorldLeaveEventFormatter();
                case 178: return new MessagePack.Formatters.GameRoot_ChatMessageEventFormatter();
                case 179: return new MessagePack.Formatters.GameRoot_DayNightCycleToogleEventFormatter();
                case 180: return new MessagePack.Formatters.GameRoot_DebugAdvanceTimeEventFormatter();
                case 181: return new MessagePack.Formatters.GameRoot_EmoteEventFormatter();
                // GameRoot.LockstepEventContainer gets the prefixed name
                // GameRoot_LockstepEventContainerFormatter, unlike GameRoot.LockstepEvent at case
                // 40, although both are nested in GameRoot.
                case 182: return new MessagePack.Formatters.GameRoot_LockstepEventContainerFormatter();
                case 183: return new MessagePack.Formatters.GameRoot_UnlockGlobalInfoDatabasePageEventFormatter();
                case 184: return new MessagePack.Formatters.GeologicalScannerInitializeScanEventFormatter();
                // The two HotkeyBar types, 185 and 186, are nested under HotkeyBar, not Character,
                // so they sit outside the Character.SaveSync_ block even though their names also
                // contain SaveSync_.
                case 185: return new MessagePack.Formatters.HotkeyBar_SaveSync_HotkeyBarActiveBarFormatter();
                case 186: return new MessagePack.Formatters.HotkeyBar_SaveSync_HotkeyBarSlotContentFormatter();
                case 187: return new MessagePack.Formatters.InventorySortEventFormatter();
                case 188: return new MessagePack.Formatters.ItemBufferDestroyEventFormatter();
                case 189: return new MessagePack.Formatters.ItemBufferQuickMoveEventFormatter();
                case 190: return new MessagePack.Formatters.ItemDestroyAllEventFormatter();
                case 191: return new MessagePack.Formatters.ItemDestroyEventFormatter();
                case 192: return new MessagePack.Formatters.ItemDropEventFormatter();
                case 193: return new MessagePack.Formatters.ItemMoveEventFormatter();
                case 194: return new MessagePack.Formatters.ItemMoveItemBuffer2BufferEventFormatter();
                case 195: return new MessagePack.Formatters.ItemMoveItemBufferEventFormatter();
                case 196: return new MessagePack.Formatters.ItemQuickInsertEntityEventFormatter();
                case 197: return new MessagePack.Formatters.ItemQuickMoveEventFormatter();
                case 198: return new MessagePack.Formatters.ItemQuickTakeEntityEventFormatter();
                case 199: return new MessagePack.Formatters.ItemStackSplitEventFormatter();
                case 200: return new MessagePack.Formatters.LightDataSystemControlsFormatter();
                // LiquidChunkSaveData at 201 is also the value type of the ulong dictionary at key
                // 12. LiquidSystemSaveData at 203 is a different key with its own formatter.
                case 201: return new MessagePack.Formatters.LiquidChunkSaveDataFormatter();
                case 202: return new MessagePack.Formatters.LiquidFloodFillEventFormatter();
                case 203: return new MessagePack.Formatters.LiquidSystemSaveDataFormatter();
                case 204: return new MessagePack.Formatters.LoaderDataSystemControlsFormatter();
                case 205: return new MessagePack.Formatters.LvgGeneratorDataSystemControlsFormatter();
                case 206: return new MessagePack.Formatters.MapLayerSystem_SaveDataFormatter();
                case 207: return new MessagePack.Formatters.MBMFData_BuildingNodeFormatter();
                case 208: return new MessagePack.Formatters.MersenneTwister_MersenneSaveFormatter();
                case 209: return new MessagePack.Formatters.MinecartDepotTransitionEventFormatter();
                case 210: return new MessagePack.Formatters.ModularBuildingSetStateEventFormatter();
                case 211: return new MessagePack.Formatters.NarrativeSystemUnlockTriggerEventFormatter();
                case 212: return new MessagePack.Formatters.NativeCraftingQueue_NativeCraftingLagCompDataFormatter();
                // The OreVein entries, 213 to 218, mix SaveData types with
                // OreVeinMinerDataSystemControls at 216. Four of those SaveData types also have
                // array keys, 4 to 7, which are built by the ArrayFormatter cases at the top.
                case 213: return new MessagePack.Formatters.OreVein_SaveDataFormatter();
                case 214: return new MessagePack.Formatters.OreVeinControlPoint_SaveDataFormatter();
                case 215: return new MessagePack.Formatters.OreVeinDrillPoint_SaveDataFormatter();
                case 216: return new MessagePack.Formatters.OreVeinMinerDataSystemControlsFormatter();
                case 217: return new MessagePack.Formatters.OreVeinScanPoint_SaveDataFormatter();
                case 218: return new MessagePack.Formatters.OreVeinSpawningSystem_SaveDataFormatter();
                case 219: return new MessagePack.Formatters.PauseResearchEventFormatter();
                case 220: return new MessagePack.Formatters.PoleConnectionEventFormatter();
                case 221: return new MessagePack.Formatters.PoleDisconnectionEventFormatter();
                case 222: return new MessagePack.Formatters.ProducerDataSystemControlsFormatter();
                case 223: return new MessagePack.Formatters.ProducerSetTaskEventFormatter();
                case 224: return new MessagePack.Formatters.PumpDataSystemControlsFormatter();
                case 225: return new MessagePack.Formatters.PumpjackDataSystemControlsFormatter();
                case 226: return new MessagePack.Formatters.RunLockstepRPCFormatter();
                case 227: return new MessagePack.Formatters.SalesWarehouseConfigEventFormatter();
                case 228: return new MessagePack.Formatters.ScanLockstepEventFormatter();
                case 229: return new MessagePack.Formatters.ScannedChunkTrackingSystem_SaveDataFormatter();
                case 230: return new MessagePack.Formatters.SetAutoResearchEventFormatter();
                case 231: return new MessagePack.Formatters.SetCheapModularBuildingsEventFormatter();
                case 232: return new MessagePack.Formatters.SetConveyorBalancerConfigFormatter();
                // SetDataSystemControlsEvent at 233 is a separate key from the many types named
                // with DataSystemControls, such as 50, 52, 58, 106 and 222, and each of those has
                // a formatter of its own.
                case 233: return new MessagePack.Formatters.SetDataSystemControlsEventFormatter();
                case 234: return new MessagePack.Formatters.SetFilterEventFormatter();
                case 235: return new MessagePack.Formatters.SetLiquidCellEventFormatter();
                case 236: return new MessagePack.Formatters.SetLoaderConfigFormatter();
                case 237: return new MessagePack.Formatters.SetMapLayerLockstepEventFormatter();
                case 238: return new MessagePack.Formatters.SetModularEntityConstructionStateDataEventFormatter();
                // The nested SerializedMBMFData at 239 is also the element of List key 33, and
                // MBMFData_BuildingNode at 207 is the element of array key 3. All of these are
                // separate lookups.
                case 239: return new MessagePack.Formatters.SetModularEntityConstructionStateDataEvent_SerializedMBMFDataFormatter();
                case 240: return new MessagePack.Formatters.SetPipeLoaderConfigFormatter();
                case 241: return new MessagePack.Formatters.SetSoftLockForInventoryFormatter();
                case 242: return new MessagePack.Formatters.SettingsSaveDataFormatter();
                case 243: return new MessagePack.Formatters.SignSetTextEventFormatter();
                case 244: return new MessagePack.Formatters.SkyPlatformStartUpgradeEventFormatter();
                case 245: return new MessagePack.Formatters.SolarPanelDataSystemControlsFormatter();
                case 246: return new MessagePack.Formatters.StartResearchEventFormatter();
                case 247: return new MessagePack.Formatters.StrutManagerCommandEventFormatter();
                case 248: return new MessagePack.Formatters.SuperBuildingAddResourcesEventFormatter();
                case 249: return new MessagePack.Formatters.SuperBuildingQuickInsertEventFormatter();
                case 250: return new MessagePack.Formatters.SuperBuildingRemoveResourcesEventFormatter();
                case 251: return new MessagePack.Formatters.SuperBuildingStartOrFinishConstructionEventFormatter();
                case 252: return new MessagePack.Formatters.TintableObjectPatchingSystem_SaveDataFormatter();
                case 253: return new MessagePack.Formatters.ToggleBuildableEntityFormatter();
                case 254: return new MessagePack.Formatters.ToggleDataSourceEventFormatter();
                // TrainSystem.SetTrainDesiredSpeed follows the underscore rule, giving
                // TrainSystem_SetTrainDesiredSpeedFormatter, like the other nested types from 36
                // onward apart from 38 to 40.
                case 255: return new MessagePack.Formatters.TrainSystem_SetTrainDesiredSpeedFormatter();
                case 256: return new MessagePack.Formatters.TransformerDataSystemControlsFormatter();
                case 257: return new MessagePack.Formatters.TransformerDismissShortCircuitEventFormatter();
                case 258: return new MessagePack.Formatters.UpgradeEntityEventFormatter();
                // The last three keys, 259 to 261, are the types v3, v3_fpm and v3i. Their names
                // stand as written, so the formatter names v3Formatter, v3_fpmFormatter and
                // v3iFormatter keep the lower-case start.
                case 259: return new MessagePack.Formatters.v3Formatter();
                case 260: return new MessagePack.Formatters.v3_fpmFormatter();
                case 261: return new MessagePack.Formatters.v3iFormatter();
                // No key in the table reaches default, because every number from 0 to 261 has a
                // case. It is hit only if a number is added to lookup without a matching case.
                // GetFormatter then returns null, so to the caller a missing case looks the same
                // as a type that was never listed.
                default: return null;
            }
        }
    }
}
