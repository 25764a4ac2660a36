/*
 * Writes and reads GameRoot.LockstepEvent values as a MessagePack union. Each event becomes a
 * two-element array: an integer key, then the body produced by the formatter of the event's exact
 * runtime type. The constructor fills two lookup tables once. Serialize uses the type table to
 * find the key and its switch branch, and Deserialize uses the key table to turn the key it reads
 * back into a branch. Both methods fetch the concrete formatter from options.Resolver on every
 * call. The two tables and both switches list the same 133 types under matching numbers; if they
 * disagree, data is read as the wrong type or dropped as null.
 */
namespace MessagePack.Formatters
{
    using System;
    using System.Collections.Generic;
    using MessagePack;
    using System.Buffers;

    /// <summary>
    /// Sealed formatter with no static state. All lookup data lives in the two readonly instance
    /// fields assigned by the constructor, and Serialize and Deserialize only read them. It
    /// implements IMessagePackFormatter for the base GameRoot.LockstepEvent, so a resolver that
    /// returns it for that type gets the union handling. Each concrete event type still needs its
    /// own formatter in the same resolver, and both methods look those up through
    /// GetFormatterWithVerify.
    /// </summary>
    public sealed class LockstepEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GameRoot.LockstepEvent>
    {
        /// <summary>
        /// Maps an event's exact runtime type handle to a pair. Key is the integer written to the
        /// stream as the first array element; Value is the jump number that picks the branch in
        /// Serialize's switch. The two numbers are equal in every entry (SetFilterEvent maps to (3,
        /// 3)), but they play different roles: changing a Key changes the wire format, while
        /// changing a Value only changes which case runs. Lookups go by exact type, so a class
        /// derived from a listed event but not listed itself is not found.
        /// </summary>
        readonly global::System.Collections.Generic.Dictionary<global::System.RuntimeTypeHandle, global::System.Collections.Generic.KeyValuePair<int, int>> typeToKeyAndJumpMap;
        /// <summary>
        /// Reverse table used by Deserialize: it maps a union key read from the stream to the jump
        /// number of the matching Deserialize case. It carries no types, since the type for each
        /// jump is fixed by the switch body. Each entry must therefore agree with the Key column of
        /// typeToKeyAndJumpMap and with the case it selects. With every pair identical, as now, key
        /// 40 jumps to case 40, which reads a StartResearchEvent, the same type Serialize writes
        /// under key 40.
        /// </summary>
        readonly global::System.Collections.Generic.Dictionary<int, int> keyToJumpMap;

        /// <summary>
        /// Each new instance fills 133 entries into each of the two tables. Serialize and
        /// Deserialize do no lazy setup of their own, so the instance is complete as soon as this
        /// constructor returns, and nothing writes the fields afterwards.
        /// </summary>
        public LockstepEventFormatter()
        {
            // The initial capacity of 133 equals the number of entries below, keys 0 through 132,
            // so the dictionary is sized up front and the initializer adds them all without
            // growing. Handles are compared with RuntimeTypeHandleEqualityComparer.Default from
            // the MessagePack library. A collection initializer calls Add for each entry, so a
            // type listed twice would throw ArgumentException here and the formatter could not be
            // constructed. Each type appears exactly once.
            this.typeToKeyAndJumpMap = new global::System.Collections.Generic.Dictionary<global::System.RuntimeTypeHandle, global::System.Collections.Generic.KeyValuePair<int, int>>(133, global::MessagePack.Internal.RuntimeTypeHandleEqualityComparer.Default)
            {
                { typeof(global::BuildableObjectInteraction).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(0, 0) },
                { typeof(global::ToggleBuildableEntity).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(1, 1) },
                { typeof(global::BuildEntityEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(2, 2) },
                { typeof(global::SetFilterEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(3, 3) },
                { typeof(global::ProducerSetTaskEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(4, 4) },
                { typeof(global::SuperBuildingStartOrFinishConstructionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(5, 5) },
                { typeof(global::Character.SaveSync_SeenRecipe).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(6, 6) },
                { typeof(global::SuperBuildingAddResourcesEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(7, 7) },
                { typeof(global::SuperBuildingRemoveResourcesEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(8, 8) },
                { typeof(global::Character.ConveyorItemPickupEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(9, 9) },
                { typeof(global::NarrativeSystemUnlockTriggerEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(10, 10) },
                { typeof(global::Character.RemoveTerrainEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(11, 11) },
                { typeof(global::Character.RemoveWorldDecorEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(12, 12) },
                { typeof(global::Character.DemolishBuildingEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(13, 13) },
                { typeof(global::Character.CharacterCraftingEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(14, 14) },
                { typeof(global::Character.CharacterCraftingCancelEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(15, 15) },
                { typeof(global::EmptyPipeEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(16, 16) },
                { typeof(global::StrutManagerCommandEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(17, 17) },
                { typeof(global::Character.SaveSync_ItemMode).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(18, 18) },
                { typeof(global::Character.SaveSync_CameraToolPerCameraData).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(19, 19) },
                { typeof(global::Character.SaveSync_SavedCameraPos).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(20, 20) },
                { typeof(global::ItemQuickInsertEntityEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(21, 21) },
                { typeof(global::ItemQuickTakeEntityEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(22, 22) },
                { typeof(global::Character.SaveSync_HandheldMouseDown).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(23, 23) },
                { typeof(global::Character.SaveSync_MiningHitPoint).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(24, 24) },
                { typeof(global::ItemDropEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(25, 25) },
                { typeof(global::DroppedItemInteractionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(26, 26) },
                { typeof(global::ItemMoveEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(27, 27) },
                { typeof(global::ItemDestroyEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(28, 28) },
                { typeof(global::ItemStackSplitEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(29, 29) },
                { typeof(global::ItemQuickMoveEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(30, 30) },
                { typeof(global::DebugItemSpawnEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(31, 31) },
                { typeof(global::CreateChunkAsyncEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(32, 32) },
                { typeof(global::GameRoot.CharacterWorldJoinEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(33, 33) },
                { typeof(global::GameRoot.CharacterWorldLeaveEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(34, 34) },
                { typeof(global::GameRoot.AutosaveEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(35, 35) },
                { typeof(global::GameRoot.ChatMessageEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(36, 36) },
                { typeof(global::GameRoot.DebugAdvanceTimeEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(37, 37) },
                { typeof(global::PoleConnectionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(38, 38) },
                { typeof(global::PoleDisconnectionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(39, 39) },
                { typeof(global::StartResearchEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(40, 40) },
                { typeof(global::PauseResearchEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(41, 41) },
                { typeof(global::ItemBufferDestroyEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(42, 42) },
                { typeof(global::HotkeyBar.SaveSync_HotkeyBarSlotContent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(43, 43) },
                { typeof(global::SetSoftLockForInventory).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(44, 44) },
                { typeof(global::Character.SaveSync_EquippedItem).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(45, 45) },
                { typeof(global::Character.SaveSync_GlobalCameraToolData).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(46, 46) },
                { typeof(global::ItemMoveItemBuffer2BufferEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(47, 47) },
                { typeof(global::Character.AddWaypointEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(48, 48) },
                { typeof(global::Character.RemoveWaypointEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(49, 49) },
                { typeof(global::Character.EditWaypointEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(50, 50) },
                { typeof(global::Character.ToggleWaypointVisibility).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(51, 51) },
                { typeof(global::Character.ToggleGlobalWaypointVisibility).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(52, 52) },
                { typeof(global::GameRoot.UnlockGlobalInfoDatabasePageEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(53, 53) },
                { typeof(global::UpgradeEntityEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(54, 54) },
                { typeof(global::HotkeyBar.SaveSync_HotkeyBarActiveBar).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(55, 55) },
                { typeof(global::Character.SaveSync_ToggleSprint).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(56, 56) },
                { typeof(global::InventorySortEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(57, 57) },
                { typeof(global::GameRoot.DayNightCycleToogleEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(58, 58) },
                { typeof(global::Character.CharacterRelocateEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(59, 59) },
                { typeof(global::EmptyPipeSegmentEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(60, 60) },
                { typeof(global::SuperBuildingQuickInsertEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(61, 61) },
                { typeof(global::DebugFillPipeEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(62, 62) },
                { typeof(global::Character.BulkDemolishBuildingEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(63, 63) },
                { typeof(global::DynamiteThrowEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(64, 64) },
                { typeof(global::DynamiteTriggerExplosionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(65, 65) },
                { typeof(global::DynamiteLandingEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(66, 66) },
                { typeof(global::DynamitePickupEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(67, 67) },
                { typeof(global::MinecartDepotTransitionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(68, 68) },
                { typeof(global::ElevatorPushConstructionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(69, 69) },
                { typeof(global::ElevatorTriggerMoveEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(70, 70) },
                { typeof(global::ItemDestroyAllEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(71, 71) },
                { typeof(global::GeologicalScannerInitializeScanEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(72, 72) },
                { typeof(global::Dynamite3rdPersonThrowAnimationEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(73, 73) },
                { typeof(global::Character.SaveSync_ToggleAutoClimb).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(74, 74) },
                { typeof(global::TransformerDismissShortCircuitEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(75, 75) },
                { typeof(global::EnergySystemManager.RestartShortCircuitedTransformersEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(76, 76) },
                { typeof(global::BlastFurnaceSetModeEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(77, 77) },
                { typeof(global::ModularBuildingSetStateEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(78, 78) },
                { typeof(global::SignSetTextEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(79, 79) },
                { typeof(global::Character.SaveSync_DragMode).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(80, 80) },
                { typeof(global::TrainSystem.SetTrainDesiredSpeed).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(81, 81) },
                { typeof(global::Character.SaveSync_FlashlightEnabled).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(82, 82) },
                { typeof(global::Character.SaveSync_EquipmentMode).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(83, 83) },
                { typeof(global::SetLoaderConfig).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(84, 84) },
                { typeof(global::SetPipeLoaderConfig).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(85, 85) },
                { typeof(global::SetConveyorBalancerConfig).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(86, 86) },
                { typeof(global::Character.SaveSync_ReadInfoDbPage).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(87, 87) },
                { typeof(global::Character.SaveSync_UnlockedPerCharacterInfoDbPage).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(88, 88) },
                { typeof(global::AL_ProducerSetActionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(89, 89) },
                { typeof(global::AL_StartSetAlotEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(90, 90) },
                { typeof(global::SetLiquidCellEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(91, 91) },
                { typeof(global::LiquidFloodFillEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(92, 92) },
                { typeof(global::Character.AssemblyLineItemPickupEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(93, 93) },
                { typeof(global::AL_SplitterTogglePriorityEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(94, 94) },
                { typeof(global::AL_MergerTogglePriorityEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(95, 95) },
                { typeof(global::AL_ProducerSetPaintingActionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(96, 96) },
                { typeof(global::Character.ConsumeFuelForJetpackEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(97, 97) },
                { typeof(global::Character.SaveSync_JetpackPreconsumedFuel).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(98, 98) },
                { typeof(global::Character.SaveSync_JetpackState).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(99, 99) },
                { typeof(global::ElevatorCancelConstructionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(100, 100) },
                { typeof(global::Character.DemolishBuildingByAnchorPositionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(101, 101) },
                { typeof(global::GameRoot.EmoteEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(102, 102) },
                { typeof(global::ItemMoveItemBufferEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(103, 103) },
                { typeof(global::BaseStationFurnaceInteractionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(104, 104) },
                { typeof(global::ScanLockstepEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(105, 105) },
                { typeof(global::SetMapLayerLockstepEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(106, 106) },
                { typeof(global::SetModularEntityConstructionStateDataEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(107, 107) },
                { typeof(global::DroneTransportSetNameEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(108, 108) },
                { typeof(global::ItemBufferQuickMoveEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(109, 109) },
                { typeof(global::Character.SetCharacterSkinDataEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(110, 110) },
                { typeof(global::SetAutoResearchEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(111, 111) },
                { typeof(global::DroneTransportLoadConditionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(112, 112) },
                { typeof(global::ConstructionWarehouseInventoryInteractionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(113, 113) },
                { typeof(global::RunLockstepRPC).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(114, 114) },
                { typeof(global::ColorizeObjectEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(115, 115) },
                { typeof(global::Character.SaveSync_ColorToolEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(116, 116) },
                { typeof(global::SalesWarehouseConfigEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(117, 117) },
                { typeof(global::ConstructionWarehouseDestroyContentEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(118, 118) },
                { typeof(global::ConstructionWarehouseToggleEmptyEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(119, 119) },
                { typeof(global::Character.EnableCritterSimEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(120, 120) },
                { typeof(global::CritterInteractionEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(121, 121) },
                { typeof(global::AcceptQuestEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(122, 122) },
                { typeof(global::CompleteQuestEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(123, 123) },
                { typeof(global::CritterChatEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(124, 124) },
                { typeof(global::SkyPlatformStartUpgradeEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(125, 125) },
                { typeof(global::SetCheapModularBuildingsEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(126, 126) },
                { typeof(global::Character.SaveSync_DeleteSavedCameraPos).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(127, 127) },
                { typeof(global::CritterPickUpEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(128, 128) },
                { typeof(global::CritterPlaceEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(129, 129) },
                { typeof(global::SetDataSystemControlsEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(130, 130) },
                { typeof(global::ConfigureDataSourceEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(131, 131) },
                { typeof(global::ToggleDataSourceEvent).TypeHandle, new global::System.Collections.Generic.KeyValuePair<int, int>(132, 132) },
            };
            // Same capacity of 133 for the same reason, with entries 0 to 132 and each key equal
            // to its jump. A key missing from this table, such as 133 or -5 arriving from the
            // stream, is not an error: Deserialize maps it to -1 and skips the body. Adding a type
            // means adding it here, in typeToKeyAndJumpMap, and as a case in both switches, under
            // numbers that agree in all four places.
            this.keyToJumpMap = new global::System.Collections.Generic.Dictionary<int, int>(133)
            {
                { 0, 0 },
                { 1, 1 },
                { 2, 2 },
                { 3, 3 },
                { 4, 4 },
                { 5, 5 },
                { 6, 6 },
                { 7, 7 },
                { 8, 8 },
                { 9, 9 },
                { 10, 10 },
                { 11, 11 },
                { 12, 12 },
                { 13, 13 },
                { 14, 14 },
                { 15, 15 },
                { 16, 16 },
                { 17, 17 },
                { 18, 18 },
                { 19, 19 },
                { 20, 20 },
                { 21, 21 },
                { 22, 22 },
                { 23, 23 },
                { 24, 24 },
                { 25, 25 },
                { 26, 26 },
                { 27, 27 },
                { 28, 28 },
                { 29, 29 },
                { 30, 30 },
                { 31, 31 },
                { 32, 32 },
                { 33, 33 },
                { 34, 34 },
                { 35, 35 },
                { 36, 36 },
                { 37, 37 },
                { 38, 38 },
                { 39, 39 },
                { 40, 40 },
                { 41, 41 },
                { 42, 42 },
                { 43, 43 },
                { 44, 44 },
                { 45, 45 },
                { 46, 46 },
                { 47, 47 },
                { 48, 48 },
                { 49, 49 },
                { 50, 50 },
                { 51, 51 },
                { 52, 52 },
                { 53, 53 },
                { 54, 54 },
                { 55, 55 },
                { 56, 56 },
                { 57, 57 },
                { 58, 58 },
                { 59, 59 },
                { 60, 60 },
                { 61, 61 },
                { 62, 62 },
                { 63, 63 },
                { 64, 64 },
                { 65, 65 },
                { 66, 66 },
                { 67, 67 },
                { 68, 68 },
                { 69, 69 },
                { 70, 70 },
                { 71, 71 },
                { 72, 72 },
                { 73, 73 },
                { 74, 74 },
                { 75, 75 },
                { 76, 76 },
                { 77, 77 },
                { 78, 78 },
                { 79, 79 },
                { 80, 80 },
                { 81, 81 },
                { 82, 82 },
                { 83, 83 },
                { 84, 84 },
                { 85, 85 },
                { 86, 86 },
                { 87, 87 },
                { 88, 88 },
                { 89, 89 },
                { 90, 90 },
                { 91, 91 },
                { 92, 92 },
                { 93, 93 },
                { 94, 94 },
                { 95, 95 },
                { 96, 96 },
                { 97, 97 },
                { 98, 98 },
                { 99, 99 },
                { 100, 100 },
                { 101, 101 },
                { 102, 102 },
                { 103, 103 },
                { 104, 104 },
                { 105, 105 },
                { 106, 106 },
                { 107, 107 },
                { 108, 108 },
                { 109, 109 },
                { 110, 110 },
                { 111, 111 },
                { 112, 112 },
                { 113, 113 },
                { 114, 114 },
                { 115, 115 },
                { 116, 116 },
                { 117, 117 },
                { 118, 118 },
                { 119, 119 },
                { 120, 120 },
                { 121, 121 },
                { 122, 122 },
                { 123, 123 },
                { 124, 124 },
                { 125, 125 },
                { 126, 126 },
                { 127, 127 },
                { 128, 128 },
                { 129, 129 },
                { 130, 130 },
                { 131, 131 },
                { 132, 132 },
            };
        }

        /// <summary>
        /// Writes one event as [key, body] or as nil. The exact runtime type of value picks the
        /// entry, not its declared type. For example, a BuildEntityEvent passed in as a
        /// LockstepEvent is written with key 2 followed by the BuildEntityEvent formatter's output.
        /// Nothing is written between the key and the body. The body is whatever the concrete
        /// formatter emits, possibly a nested array or map, but it always counts as the single
        /// second element.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::GameRoot.LockstepEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Holds the (key, jump) pair found for the runtime type. It is read only inside the
            // branch where TryGetValue succeeded, so the default value it gets on a miss is never
            // used.
            KeyValuePair<int, int> keyValuePair;
            // Two conditions guard the union form and are checked in order. The null test must
            // come first, because value.GetType() on null would throw NullReferenceException, and
            // && stops evaluation once it fails. A non-null value of an unlisted type, including a
            // subclass of a listed event, fails the lookup and falls to the else branch. It is
            // then written exactly as null would be, and it reads back as null.
            if (value != null && typeToKeyAndJumpMap.TryGetValue(value.GetType().TypeHandle, out keyValuePair))
            {
                // The count of 2 is the union shape that Deserialize checks; any other count makes
                // it throw. The header is written before the key and body, so once this line runs
                // exactly two values must follow on the writer: the key and one serialized event.
                writer.WriteArrayHeader(2);
                // Writes the stream key, not the jump number. The two coincide here, but a reader
                // only ever sees this value. For a SignSetTextEvent that value is 79, which
                // keyToJumpMap sends to case 79 when the data is read back.
                writer.WriteInt32(keyValuePair.Key);
                // Branches on the jump number from the map. Every jump stored in
                // typeToKeyAndJumpMap, 0 through 132, has a case below whose generic argument and
                // cast name the type registered under that jump. If they disagreed, value would be
                // handed to another type's formatter, and the cast to that type would fail unless
                // the two types are related.
                switch (keyValuePair.Value)
                {
                    // Jump 0 is BuildableObjectInteraction. GetFormatterWithVerify asks
                    // options.Resolver for the formatter of the concrete type and throws if the
                    // resolver has none. That throw happens after the header and key have already
                    // been written to the writer, so a resolver that knows LockstepEvent but not
                    // this subtype fails at this point.
                    case 0:
                        // The cast to BuildableObjectInteraction cannot fail, because this case is
                        // reached only when the dictionary lookup matched value's exact runtime
                        // type to jump 0. The concrete formatter writes into the same writer, so
                        // its output becomes the second array element right after key 0.
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::BuildableObjectInteraction>(options.Resolver).Serialize(ref writer, (global::BuildableObjectInteraction)value, options);
                        // Each case ends in break. C# forbids falling through from one non-empty
                        // case into the next, so leaving it out is a compile error rather than a
                        // second body being written into the array.
                        break;
                    case 1:
                        // MessagePackWriter is a struct and is passed by ref. The inner
                        // formatter's writes therefore advance this same writer, and the body
                        // lands after key 1. Passing a copy would leave this method's writer
                        // unaware of what the inner formatter wrote.
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ToggleBuildableEntity>(options.Resolver).Serialize(ref writer, (global::ToggleBuildableEntity)value, options);
                        break;
                    case 2:
                        // GetFormatterWithVerify is an extension method called here in its static
                        // form with options.Resolver as the first argument. This is the same call
                        // as options.Resolver.GetFormatterWithVerify<BuildEntityEvent>(), written
                        // out in full.
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::BuildEntityEvent>(options.Resolver).Serialize(ref writer, (global::BuildEntityEvent)value, options);
                        break;
                    case 3:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetFilterEvent>(options.Resolver).Serialize(ref writer, (global::SetFilterEvent)value, options);
                        break;
                    case 4:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ProducerSetTaskEvent>(options.Resolver).Serialize(ref writer, (global::ProducerSetTaskEvent)value, options);
                        break;
                    case 5:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SuperBuildingStartOrFinishConstructionEvent>(options.Resolver).Serialize(ref writer, (global::SuperBuildingStartOrFinishConstructionEvent)value, options);
                        break;
                    case 6:
                        // Nested types such as Character.SaveSync_SeenRecipe are named through
                        // their outer class. The handle in typeToKeyAndJumpMap and the generic
                        // argument here refer to the same nested type. Key 6 alone identifies it
                        // on the wire, with no outer-class information written.
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_SeenRecipe>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_SeenRecipe)value, options);
                        break;
                    case 7:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SuperBuildingAddResourcesEvent>(options.Resolver).Serialize(ref writer, (global::SuperBuildingAddResourcesEvent)value, options);
                        break;
                    case 8:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SuperBuildingRemoveResourcesEvent>(options.Resolver).Serialize(ref writer, (global::SuperBuildingRemoveResourcesEvent)value, options);
                        break;
                    case 9:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.ConveyorItemPickupEvent>(options.Resolver).Serialize(ref writer, (global::Character.ConveyorItemPickupEvent)value, options);
                        break;
                    case 10:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::NarrativeSystemUnlockTriggerEvent>(options.Resolver).Serialize(ref writer, (global::NarrativeSystemUnlockTriggerEvent)value, options);
                        break;
                    case 11:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.RemoveTerrainEvent>(options.Resolver).Serialize(ref writer, (global::Character.RemoveTerrainEvent)value, options);
                        break;
                    case 12:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.RemoveWorldDecorEvent>(options.Resolver).Serialize(ref writer, (global::Character.RemoveWorldDecorEvent)value, options);
                        break;
                    case 13:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.DemolishBuildingEvent>(options.Resolver).Serialize(ref writer, (global::Character.DemolishBuildingEvent)value, options);
                        break;
                    case 14:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.CharacterCraftingEvent>(options.Resolver).Serialize(ref writer, (global::Character.CharacterCraftingEvent)value, options);
                        break;
                    case 15:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.CharacterCraftingCancelEvent>(options.Resolver).Serialize(ref writer, (global::Character.CharacterCraftingCancelEvent)value, options);
                        break;
                    case 16:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::EmptyPipeEvent>(options.Resolver).Serialize(ref writer, (global::EmptyPipeEvent)value, options);
                        break;
                    case 17:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::StrutManagerCommandEvent>(options.Resolver).Serialize(ref writer, (global::StrutManagerCommandEvent)value, options);
                        break;
                    case 18:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_ItemMode>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_ItemMode)value, options);
                        break;
                    case 19:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_CameraToolPerCameraData>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_CameraToolPerCameraData)value, options);
                        break;
                    case 20:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_SavedCameraPos>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_SavedCameraPos)value, options);
                        break;
                    case 21:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemQuickInsertEntityEvent>(options.Resolver).Serialize(ref writer, (global::ItemQuickInsertEntityEvent)value, options);
                        break;
                    case 22:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemQuickTakeEntityEvent>(options.Resolver).Serialize(ref writer, (global::ItemQuickTakeEntityEvent)value, options);
                        break;
                    case 23:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_HandheldMouseDown>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_HandheldMouseDown)value, options);
                        break;
                    case 24:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_MiningHitPoint>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_MiningHitPoint)value, options);
                        break;
                    case 25:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemDropEvent>(options.Resolver).Serialize(ref writer, (global::ItemDropEvent)value, options);
                        break;
                    case 26:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DroppedItemInteractionEvent>(options.Resolver).Serialize(ref writer, (global::DroppedItemInteractionEvent)value, options);
                        break;
                    case 27:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemMoveEvent>(options.Resolver).Serialize(ref writer, (global::ItemMoveEvent)value, options);
                        break;
                    case 28:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemDestroyEvent>(options.Resolver).Serialize(ref writer, (global::ItemDestroyEvent)value, options);
                        break;
                    case 29:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemStackSplitEvent>(options.Resolver).Serialize(ref writer, (global::ItemStackSplitEvent)value, options);
                        break;
                    case 30:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemQuickMoveEvent>(options.Resolver).Serialize(ref writer, (global::ItemQuickMoveEvent)value, options);
                        break;
                    case 31:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DebugItemSpawnEvent>(options.Resolver).Serialize(ref writer, (global::DebugItemSpawnEvent)value, options);
                        break;
                    case 32:
                        // Trace for a CreateChunkAsyncEvent: GetType().TypeHandle finds (32, 32),
                        // then header 2 and int 32 are written, and this line appends the body. On
                        // the way back, key 32 maps to jump 32, and case 32 of Deserialize calls
                        // Deserialize on the formatter for the same type.
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CreateChunkAsyncEvent>(options.Resolver).Serialize(ref writer, (global::CreateChunkAsyncEvent)value, options);
                        break;
                    case 33:
                        // Some union members, like GameRoot.CharacterWorldJoinEvent here, are
                        // nested in GameRoot next to the base LockstepEvent; others sit at global
                        // level. Both forms are written with global::, so the names resolve from
                        // the root namespace and cannot bind to a similarly named type inside
                        // MessagePack.Formatters.
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.CharacterWorldJoinEvent>(options.Resolver).Serialize(ref writer, (global::GameRoot.CharacterWorldJoinEvent)value, options);
                        break;
                    case 34:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.CharacterWorldLeaveEvent>(options.Resolver).Serialize(ref writer, (global::GameRoot.CharacterWorldLeaveEvent)value, options);
                        break;
                    case 35:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.AutosaveEvent>(options.Resolver).Serialize(ref writer, (global::GameRoot.AutosaveEvent)value, options);
                        break;
                    case 36:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.ChatMessageEvent>(options.Resolver).Serialize(ref writer, (global::GameRoot.ChatMessageEvent)value, options);
                        break;
                    case 37:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.DebugAdvanceTimeEvent>(options.Resolver).Serialize(ref writer, (global::GameRoot.DebugAdvanceTimeEvent)value, options);
                        break;
                    case 38:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::PoleConnectionEvent>(options.Resolver).Serialize(ref writer, (global::PoleConnectionEvent)value, options);
                        break;
                    case 39:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::PoleDisconnectionEvent>(options.Resolver).Serialize(ref writer, (global::PoleDisconnectionEvent)value, options);
                        break;
                    case 40:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::StartResearchEvent>(options.Resolver).Serialize(ref writer, (global::StartResearchEvent)value, options);
                        break;
                    case 41:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::PauseResearchEvent>(options.Resolver).Serialize(ref writer, (global::PauseResearchEvent)value, options);
                        break;
                    case 42:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemBufferDestroyEvent>(options.Resolver).Serialize(ref writer, (global::ItemBufferDestroyEvent)value, options);
                        break;
                    case 43:
                        // The formatter is looked up on every call rather than cached in a field.
                        // The resolver in options at the time of the call decides which formatter
                        // writes a HotkeyBar.SaveSync_HotkeyBarSlotContent. Two calls with
                        // different options can therefore produce different bodies under the same
                        // key 43.
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::HotkeyBar.SaveSync_HotkeyBarSlotContent>(options.Resolver).Serialize(ref writer, (global::HotkeyBar.SaveSync_HotkeyBarSlotContent)value, options);
                        break;
                    case 44:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetSoftLockForInventory>(options.Resolver).Serialize(ref writer, (global::SetSoftLockForInventory)value, options);
                        break;
                    case 45:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_EquippedItem>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_EquippedItem)value, options);
                        break;
                    case 46:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_GlobalCameraToolData>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_GlobalCameraToolData)value, options);
                        break;
                    case 47:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemMoveItemBuffer2BufferEvent>(options.Resolver).Serialize(ref writer, (global::ItemMoveItemBuffer2BufferEvent)value, options);
                        break;
                    case 48:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.AddWaypointEvent>(options.Resolver).Serialize(ref writer, (global::Character.AddWaypointEvent)value, options);
                        break;
                    case 49:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.RemoveWaypointEvent>(options.Resolver).Serialize(ref writer, (global::Character.RemoveWaypointEvent)value, options);
                        break;
                    case 50:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.EditWaypointEvent>(options.Resolver).Serialize(ref writer, (global::Character.EditWaypointEvent)value, options);
                        break;
                    case 51:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.ToggleWaypointVisibility>(options.Resolver).Serialize(ref writer, (global::Character.ToggleWaypointVisibility)value, options);
                        break;
                    case 52:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.ToggleGlobalWaypointVisibility>(options.Resolver).Serialize(ref writer, (global::Character.ToggleGlobalWaypointVisibility)value, options);
                        break;
                    case 53:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.UnlockGlobalInfoDatabasePageEvent>(options.Resolver).Serialize(ref writer, (global::GameRoot.UnlockGlobalInfoDatabasePageEvent)value, options);
                        break;
                    case 54:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::UpgradeEntityEvent>(options.Resolver).Serialize(ref writer, (global::UpgradeEntityEvent)value, options);
                        break;
                    case 55:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::HotkeyBar.SaveSync_HotkeyBarActiveBar>(options.Resolver).Serialize(ref writer, (global::HotkeyBar.SaveSync_HotkeyBarActiveBar)value, options);
                        break;
                    case 56:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_ToggleSprint>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_ToggleSprint)value, options);
                        break;
                    case 57:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::InventorySortEvent>(options.Resolver).Serialize(ref writer, (global::InventorySortEvent)value, options);
                        break;
                    case 58:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.DayNightCycleToogleEvent>(options.Resolver).Serialize(ref writer, (global::GameRoot.DayNightCycleToogleEvent)value, options);
                        break;
                    case 59:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.CharacterRelocateEvent>(options.Resolver).Serialize(ref writer, (global::Character.CharacterRelocateEvent)value, options);
                        break;
                    case 60:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::EmptyPipeSegmentEvent>(options.Resolver).Serialize(ref writer, (global::EmptyPipeSegmentEvent)value, options);
                        break;
                    case 61:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SuperBuildingQuickInsertEvent>(options.Resolver).Serialize(ref writer, (global::SuperBuildingQuickInsertEvent)value, options);
                        break;
                    case 62:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DebugFillPipeEvent>(options.Resolver).Serialize(ref writer, (global::DebugFillPipeEvent)value, options);
                        break;
                    case 63:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.BulkDemolishBuildingEvent>(options.Resolver).Serialize(ref writer, (global::Character.BulkDemolishBuildingEvent)value, options);
                        break;
                    case 64:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DynamiteThrowEvent>(options.Resolver).Serialize(ref writer, (global::DynamiteThrowEvent)value, options);
                        break;
                    case 65:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DynamiteTriggerExplosionEvent>(options.Resolver).Serialize(ref writer, (global::DynamiteTriggerExplosionEvent)value, options);
                        break;
                    case 66:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DynamiteLandingEvent>(options.Resolver).Serialize(ref writer, (global::DynamiteLandingEvent)value, options);
                        break;
                    case 67:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DynamitePickupEvent>(options.Resolver).Serialize(ref writer, (global::DynamitePickupEvent)value, options);
                        break;
                    case 68:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::MinecartDepotTransitionEvent>(options.Resolver).Serialize(ref writer, (global::MinecartDepotTransitionEvent)value, options);
                        break;
                    case 69:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ElevatorPushConstructionEvent>(options.Resolver).Serialize(ref writer, (global::ElevatorPushConstructionEvent)value, options);
                        break;
                    case 70:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ElevatorTriggerMoveEvent>(options.Resolver).Serialize(ref writer, (global::ElevatorTriggerMoveEvent)value, options);
                        break;
                    case 71:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemDestroyAllEvent>(options.Resolver).Serialize(ref writer, (global::ItemDestroyAllEvent)value, options);
                        break;
                    case 72:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GeologicalScannerInitializeScanEvent>(options.Resolver).Serialize(ref writer, (global::GeologicalScannerInitializeScanEvent)value, options);
                        break;
                    case 73:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Dynamite3rdPersonThrowAnimationEvent>(options.Resolver).Serialize(ref writer, (global::Dynamite3rdPersonThrowAnimationEvent)value, options);
                        break;
                    case 74:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_ToggleAutoClimb>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_ToggleAutoClimb)value, options);
                        break;
                    case 75:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::TransformerDismissShortCircuitEvent>(options.Resolver).Serialize(ref writer, (global::TransformerDismissShortCircuitEvent)value, options);
                        break;
                    case 76:
                        // The options object is passed to the inner formatter unchanged. Its
                        // resolver and its other settings therefore also govern how the
                        // EnergySystemManager.RestartShortCircuitedTransformersEvent body and
                        // anything nested in it are written.
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::EnergySystemManager.RestartShortCircuitedTransformersEvent>(options.Resolver).Serialize(ref writer, (global::EnergySystemManager.RestartShortCircuitedTransformersEvent)value, options);
                        break;
                    case 77:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::BlastFurnaceSetModeEvent>(options.Resolver).Serialize(ref writer, (global::BlastFurnaceSetModeEvent)value, options);
                        break;
                    case 78:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ModularBuildingSetStateEvent>(options.Resolver).Serialize(ref writer, (global::ModularBuildingSetStateEvent)value, options);
                        break;
                    case 79:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SignSetTextEvent>(options.Resolver).Serialize(ref writer, (global::SignSetTextEvent)value, options);
                        break;
                    case 80:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_DragMode>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_DragMode)value, options);
                        break;
                    case 81:
                        // Keys are the only type information stored with the data. Data written
                        // with key 81 is read back as TrainSystem.SetTrainDesiredSpeed only while
                        // keyToJumpMap still sends 81 to the Deserialize case that reads that
                        // type.
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::TrainSystem.SetTrainDesiredSpeed>(options.Resolver).Serialize(ref writer, (global::TrainSystem.SetTrainDesiredSpeed)value, options);
                        break;
                    case 82:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_FlashlightEnabled>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_FlashlightEnabled)value, options);
                        break;
                    case 83:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_EquipmentMode>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_EquipmentMode)value, options);
                        break;
                    case 84:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetLoaderConfig>(options.Resolver).Serialize(ref writer, (global::SetLoaderConfig)value, options);
                        break;
                    case 85:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetPipeLoaderConfig>(options.Resolver).Serialize(ref writer, (global::SetPipeLoaderConfig)value, options);
                        break;
                    case 86:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetConveyorBalancerConfig>(options.Resolver).Serialize(ref writer, (global::SetConveyorBalancerConfig)value, options);
                        break;
                    case 87:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_ReadInfoDbPage>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_ReadInfoDbPage)value, options);
                        break;
                    case 88:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_UnlockedPerCharacterInfoDbPage>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_UnlockedPerCharacterInfoDbPage)value, options);
                        break;
                    case 89:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AL_ProducerSetActionEvent>(options.Resolver).Serialize(ref writer, (global::AL_ProducerSetActionEvent)value, options);
                        break;
                    case 90:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AL_StartSetAlotEvent>(options.Resolver).Serialize(ref writer, (global::AL_StartSetAlotEvent)value, options);
                        break;
                    case 91:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetLiquidCellEvent>(options.Resolver).Serialize(ref writer, (global::SetLiquidCellEvent)value, options);
                        break;
                    case 92:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::LiquidFloodFillEvent>(options.Resolver).Serialize(ref writer, (global::LiquidFloodFillEvent)value, options);
                        break;
                    case 93:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.AssemblyLineItemPickupEvent>(options.Resolver).Serialize(ref writer, (global::Character.AssemblyLineItemPickupEvent)value, options);
                        break;
                    case 94:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AL_SplitterTogglePriorityEvent>(options.Resolver).Serialize(ref writer, (global::AL_SplitterTogglePriorityEvent)value, options);
                        break;
                    case 95:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AL_MergerTogglePriorityEvent>(options.Resolver).Serialize(ref writer, (global::AL_MergerTogglePriorityEvent)value, options);
                        break;
                    case 96:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AL_ProducerSetPaintingActionEvent>(options.Resolver).Serialize(ref writer, (global::AL_ProducerSetPaintingActionEvent)value, options);
                        break;
                    case 97:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.ConsumeFuelForJetpackEvent>(options.Resolver).Serialize(ref writer, (global::Character.ConsumeFuelForJetpackEvent)value, options);
                        break;
                    case 98:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_JetpackPreconsumedFuel>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_JetpackPreconsumedFuel)value, options);
                        break;
                    case 99:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_JetpackState>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_JetpackState)value, options);
                        break;
                    case 100:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ElevatorCancelConstructionEvent>(options.Resolver).Serialize(ref writer, (global::ElevatorCancelConstructionEvent)value, options);
                        break;
                    case 101:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.DemolishBuildingByAnchorPositionEvent>(options.Resolver).Serialize(ref writer, (global::Character.DemolishBuildingByAnchorPositionEvent)value, options);
                        break;
                    case 102:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.EmoteEvent>(options.Resolver).Serialize(ref writer, (global::GameRoot.EmoteEvent)value, options);
                        break;
                    case 103:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemMoveItemBufferEvent>(options.Resolver).Serialize(ref writer, (global::ItemMoveItemBufferEvent)value, options);
                        break;
                    case 104:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::BaseStationFurnaceInteractionEvent>(options.Resolver).Serialize(ref writer, (global::BaseStationFurnaceInteractionEvent)value, options);
                        break;
                    case 105:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ScanLockstepEvent>(options.Resolver).Serialize(ref writer, (global::ScanLockstepEvent)value, options);
                        break;
                    case 106:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetMapLayerLockstepEvent>(options.Resolver).Serialize(ref writer, (global::SetMapLayerLockstepEvent)value, options);
                        break;
                    case 107:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetModularEntityConstructionStateDataEvent>(options.Resolver).Serialize(ref writer, (global::SetModularEntityConstructionStateDataEvent)value, options);
                        break;
                    case 108:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DroneTransportSetNameEvent>(options.Resolver).Serialize(ref writer, (global::DroneTransportSetNameEvent)value, options);
                        break;
                    case 109:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemBufferQuickMoveEvent>(options.Resolver).Serialize(ref writer, (global::ItemBufferQuickMoveEvent)value, options);
                        break;
                    case 110:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SetCharacterSkinDataEvent>(options.Resolver).Serialize(ref writer, (global::Character.SetCharacterSkinDataEvent)value, options);
                        break;
                    case 111:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetAutoResearchEvent>(options.Resolver).Serialize(ref writer, (global::SetAutoResearchEvent)value, options);
                        break;
                    case 112:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DroneTransportLoadConditionEvent>(options.Resolver).Serialize(ref writer, (global::DroneTransportLoadConditionEvent)value, options);
                        break;
                    case 113:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConstructionWarehouseInventoryInteractionEvent>(options.Resolver).Serialize(ref writer, (global::ConstructionWarehouseInventoryInteractionEvent)value, options);
                        break;
                    case 114:
                        // RunLockstepRPC is handled like every other member. This formatter adds
                        // only the key 114 and leaves the contents entirely to the RunLockstepRPC
                        // formatter resolved from options.
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::RunLockstepRPC>(options.Resolver).Serialize(ref writer, (global::RunLockstepRPC)value, options);
                        break;
                    case 115:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ColorizeObjectEvent>(options.Resolver).Serialize(ref writer, (global::ColorizeObjectEvent)value, options);
                        break;
                    case 116:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_ColorToolEvent>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_ColorToolEvent)value, options);
                        break;
                    case 117:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SalesWarehouseConfigEvent>(options.Resolver).Serialize(ref writer, (global::SalesWarehouseConfigEvent)value, options);
                        break;
                    case 118:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConstructionWarehouseDestroyContentEvent>(options.Resolver).Serialize(ref writer, (global::ConstructionWarehouseDestroyContentEvent)value, options);
                        break;
                    case 119:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConstructionWarehouseToggleEmptyEvent>(options.Resolver).Serialize(ref writer, (global::ConstructionWarehouseToggleEmptyEvent)value, options);
                        break;
                    case 120:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.EnableCritterSimEvent>(options.Resolver).Serialize(ref writer, (global::Character.EnableCritterSimEvent)value, options);
                        break;
                    case 121:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CritterInteractionEvent>(options.Resolver).Serialize(ref writer, (global::CritterInteractionEvent)value, options);
                        break;
                    case 122:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AcceptQuestEvent>(options.Resolver).Serialize(ref writer, (global::AcceptQuestEvent)value, options);
                        break;
                    case 123:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CompleteQuestEvent>(options.Resolver).Serialize(ref writer, (global::CompleteQuestEvent)value, options);
                        break;
                    case 124:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CritterChatEvent>(options.Resolver).Serialize(ref writer, (global::CritterChatEvent)value, options);
                        break;
                    case 125:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SkyPlatformStartUpgradeEvent>(options.Resolver).Serialize(ref writer, (global::SkyPlatformStartUpgradeEvent)value, options);
                        break;
                    case 126:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetCheapModularBuildingsEvent>(options.Resolver).Serialize(ref writer, (global::SetCheapModularBuildingsEvent)value, options);
                        break;
                    case 127:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_DeleteSavedCameraPos>(options.Resolver).Serialize(ref writer, (global::Character.SaveSync_DeleteSavedCameraPos)value, options);
                        break;
                    case 128:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CritterPickUpEvent>(options.Resolver).Serialize(ref writer, (global::CritterPickUpEvent)value, options);
                        break;
                    case 129:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CritterPlaceEvent>(options.Resolver).Serialize(ref writer, (global::CritterPlaceEvent)value, options);
                        break;
                    case 130:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetDataSystemControlsEvent>(options.Resolver).Serialize(ref writer, (global::SetDataSystemControlsEvent)value, options);
                        break;
                    case 131:
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConfigureDataSourceEvent>(options.Resolver).Serialize(ref writer, (global::ConfigureDataSourceEvent)value, options);
                        break;
                    case 132:
                        // Highest jump number. The 133 cases, 0 through 132, match the 133 entries
                        // and the capacity of each table. A type added with key 133 would need its
                        // own case here and in Deserialize, as well as entries in both tables.
                        global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ToggleDataSourceEvent>(options.Resolver).Serialize(ref writer, (global::ToggleDataSourceEvent)value, options);
                        break;
                    // Reached only if typeToKeyAndJumpMap held a jump with no case above, which
                    // none of its current entries do. The header and key would then already be on
                    // the writer with nothing after them, leaving the array one element short.
                    // Every jump in the map therefore needs a case.
                    default:
                        break;
                }

            }
            else
            {
                // Null and unlisted types both end here as a single nil, not as a two-element
                // array. Deserialize's TryReadNil returns null for this nil before reading any
                // header, so an unlisted event round-trips to null rather than to an error.
                writer.WriteNil();
            }
        }

        /// <summary>
        /// Reads what Serialize writes: either nil, or a two-element array of key and body. It
        /// raises the reader's depth before reading the key and body, and lowers it just before
        /// returning, so nested events count toward the library's depth limit. An unknown key
        /// yields null and its body is still consumed, so the reader ends after the whole union
        /// whether the key was known or not.
        /// </summary>
        public global::GameRoot.LockstepEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A nil in place of the array means null, or an unlisted type, was written. TryReadNil
            // consumes the token only when it is nil; otherwise the reader still sits on the array
            // header.
            if (reader.TryReadNil())
            {
                // Returns before DepthStep, so this path needs no depth bookkeeping and never
                // reaches the matching decrement at the end.
                return null;
            }

            // ReadArrayHeader consumes the header and returns its count. A count of 0, 1 or 3
            // throws InvalidOperationException naming the union type, and a token that is not an
            // array makes the reader itself throw. Nothing has been added to the depth at this
            // point, so either throw leaves the depth as it was.
            if (reader.ReadArrayHeader() != 2) throw new InvalidOperationException("Invalid Union data was detected. Type:global::GameRoot.LockstepEvent");
            // DepthStep raises reader.Depth by one and throws if the maximum object graph depth in
            // options.Security is exceeded, which limits how deeply nested payloads can recurse.
            // It runs after the header check and before the key and body are read, so the body's
            // own formatter sees the raised depth.
            options.Security.DepthStep(ref reader);
            // The first element is the union key written by Serialize's WriteInt32. The same
            // variable is reused below to hold the jump number.
            var key = reader.ReadInt32();
            // TryGetValue receives key by value as its lookup argument and writes its out argument
            // back into the same variable. The lookup therefore uses the stream key, and the
            // result then overwrites it. On a miss the out argument is set to default(int), which
            // is 0, and that would select case 0, BuildableObjectInteraction.
            if (!keyToJumpMap.TryGetValue(key, out key))
            {
                // Replaces that 0 with -1, which no case matches, so an unknown key reaches the
                // default branch. Example: key 200 is absent from keyToJumpMap. Without this line
                // its body would be handed to the BuildableObjectInteraction formatter; with it,
                // the body is skipped and null is returned.
                key = -1;
            }

            // Starts as null, and only a matching case assigns it, so the default path returns
            // null.
            global::GameRoot.LockstepEvent result = default(global::GameRoot.LockstepEvent);
            // Dispatches on the jump number, never on the raw key. Each case reads the body with
            // one concrete type's formatter and stores the result through the implicit conversion
            // to LockstepEvent. Each case must name the same type that Serialize's case with the
            // same number writes.
            switch (key)
            {
                // Jump 0 is reached only for a stream key that keyToJumpMap maps to 0, which is
                // key 0. The -1 substitution above keeps unknown keys away from this case.
                case 0:
                    // The concrete formatter reads the second array element from the same reader.
                    // GetFormatterWithVerify throws if options.Resolver has no formatter for
                    // BuildableObjectInteraction. DepthStep has already run by then, and an
                    // exception from here propagates without reaching the decrement at the end.
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::BuildableObjectInteraction>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 1:
                    // MessagePackReader is a struct and is passed by ref. The inner formatter's
                    // reads therefore advance this reader past the body, and the code after the
                    // switch continues from the token that follows it.
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ToggleBuildableEntity>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 2:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::BuildEntityEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 3:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetFilterEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 4:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ProducerSetTaskEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 5:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SuperBuildingStartOrFinishConstructionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 6:
                    // Nested Character types are read through the same path. The body carries no
                    // type name, only the key 6 already consumed, so the reading side's tables
                    // must give key 6 the same meaning the writing side did.
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_SeenRecipe>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 7:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SuperBuildingAddResourcesEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 8:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SuperBuildingRemoveResourcesEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 9:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.ConveyorItemPickupEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 10:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::NarrativeSystemUnlockTriggerEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 11:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.RemoveTerrainEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 12:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.RemoveWorldDecorEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 13:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.DemolishBuildingEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 14:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.CharacterCraftingEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 15:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.CharacterCraftingCancelEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 16:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::EmptyPipeEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 17:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::StrutManagerCommandEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 18:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_ItemMode>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 19:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_CameraToolPerCameraData>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 20:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_SavedCameraPos>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 21:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemQuickInsertEntityEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 22:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemQuickTakeEntityEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 23:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_HandheldMouseDown>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 24:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_MiningHitPoint>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 25:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemDropEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 26:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DroppedItemInteractionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 27:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemMoveEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 28:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemDestroyEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 29:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemStackSplitEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 30:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemQuickMoveEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 31:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DebugItemSpawnEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 32:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CreateChunkAsyncEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 33:
                    // Round trip for GameRoot.CharacterWorldJoinEvent: Serialize wrote [33, body],
                    // keyToJumpMap turned key 33 into jump 33, and this line rebuilds the event
                    // from the body. The formatter resolved from options here has to read the
                    // layout that the writing side's formatter produced.
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.CharacterWorldJoinEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 34:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.CharacterWorldLeaveEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 35:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.AutosaveEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 36:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.ChatMessageEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 37:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.DebugAdvanceTimeEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 38:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::PoleConnectionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 39:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::PoleDisconnectionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 40:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::StartResearchEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 41:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::PauseResearchEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 42:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemBufferDestroyEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 43:
                    // The formatter is fetched from options.Resolver on each read, as in
                    // Serialize. The body of a HotkeyBar.SaveSync_HotkeyBarSlotContent is
                    // interpreted by whichever formatter that resolver supplies at read time.
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::HotkeyBar.SaveSync_HotkeyBarSlotContent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 44:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetSoftLockForInventory>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 45:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_EquippedItem>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 46:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_GlobalCameraToolData>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 47:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemMoveItemBuffer2BufferEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 48:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.AddWaypointEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 49:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.RemoveWaypointEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 50:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.EditWaypointEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 51:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.ToggleWaypointVisibility>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 52:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.ToggleGlobalWaypointVisibility>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 53:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.UnlockGlobalInfoDatabasePageEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 54:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::UpgradeEntityEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 55:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::HotkeyBar.SaveSync_HotkeyBarActiveBar>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 56:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_ToggleSprint>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 57:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::InventorySortEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 58:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.DayNightCycleToogleEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 59:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.CharacterRelocateEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 60:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::EmptyPipeSegmentEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 61:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SuperBuildingQuickInsertEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 62:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DebugFillPipeEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 63:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.BulkDemolishBuildingEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 64:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DynamiteThrowEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 65:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DynamiteTriggerExplosionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 66:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DynamiteLandingEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 67:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DynamitePickupEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 68:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::MinecartDepotTransitionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 69:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ElevatorPushConstructionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 70:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ElevatorTriggerMoveEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 71:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemDestroyAllEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 72:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GeologicalScannerInitializeScanEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 73:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Dynamite3rdPersonThrowAnimationEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 74:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_ToggleAutoClimb>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 75:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::TransformerDismissShortCircuitEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 76:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::EnergySystemManager.RestartShortCircuitedTransformersEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 77:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::BlastFurnaceSetModeEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 78:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ModularBuildingSetStateEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 79:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SignSetTextEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 80:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_DragMode>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 81:
                    // The result's static type is LockstepEvent, so code that receives a
                    // TrainSystem.SetTrainDesiredSpeed read under key 81 needs a type test or cast
                    // to reach members of the concrete event.
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::TrainSystem.SetTrainDesiredSpeed>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 82:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_FlashlightEnabled>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 83:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_EquipmentMode>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 84:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetLoaderConfig>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 85:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetPipeLoaderConfig>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 86:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetConveyorBalancerConfig>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 87:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_ReadInfoDbPage>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 88:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_UnlockedPerCharacterInfoDbPage>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 89:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AL_ProducerSetActionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 90:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AL_StartSetAlotEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 91:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetLiquidCellEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 92:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::LiquidFloodFillEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 93:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.AssemblyLineItemPickupEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 94:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AL_SplitterTogglePriorityEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 95:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AL_MergerTogglePriorityEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 96:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AL_ProducerSetPaintingActionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 97:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.ConsumeFuelForJetpackEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 98:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_JetpackPreconsumedFuel>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 99:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_JetpackState>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 100:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ElevatorCancelConstructionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 101:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.DemolishBuildingByAnchorPositionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 102:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::GameRoot.EmoteEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 103:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemMoveItemBufferEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 104:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::BaseStationFurnaceInteractionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 105:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ScanLockstepEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 106:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetMapLayerLockstepEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 107:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetModularEntityConstructionStateDataEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 108:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DroneTransportSetNameEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 109:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ItemBufferQuickMoveEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 110:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SetCharacterSkinDataEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 111:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetAutoResearchEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 112:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::DroneTransportLoadConditionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 113:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConstructionWarehouseInventoryInteractionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 114:
                    // Like every case, this one reads exactly one MessagePack value, the body. The
                    // reader therefore finishes on the token after the union, and whatever follows
                    // it in the stream is read next.
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::RunLockstepRPC>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 115:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ColorizeObjectEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 116:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_ColorToolEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 117:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SalesWarehouseConfigEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 118:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConstructionWarehouseDestroyContentEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 119:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConstructionWarehouseToggleEmptyEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 120:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.EnableCritterSimEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 121:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CritterInteractionEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 122:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::AcceptQuestEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 123:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CompleteQuestEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 124:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CritterChatEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 125:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SkyPlatformStartUpgradeEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 126:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetCheapModularBuildingsEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 127:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Character.SaveSync_DeleteSavedCameraPos>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 128:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CritterPickUpEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 129:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::CritterPlaceEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 130:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::SetDataSystemControlsEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 131:
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ConfigureDataSourceEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                case 132:
                    // Last case. Jump numbers 0 to 132 here mirror Serialize's cases one for one,
                    // so every key Serialize can emit is handled by a case rather than by the
                    // default branch.
                    result = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::ToggleDataSourceEvent>(options.Resolver).Deserialize(ref reader, options);
                    break;
                // Reached for jump -1, which covers any key not in keyToJumpMap, including keys
                // above 132 and negative ones.
                default:
                    // Skip consumes the whole body value, including any nested arrays or maps,
                    // without building an object, so the stream stays aligned even though the
                    // event is unknown and result stays null. Without it the reader would be left
                    // on the body, and the next read would start inside this union.
                    reader.Skip();
                    break;
            }

            // Undoes the DepthStep above on every path that got past it, whether a case matched or
            // the body was skipped. A later union read at the same level therefore starts from the
            // same depth. The nil path returned earlier and never raised the depth.
            reader.Depth--;
            // Null for an unknown key; otherwise whatever object the concrete formatter returned.
            return result;
        }
    }
}
