/*
 * Keeps the game's loaded assets and shared rendering resources in one static class. Each field
 * initializer calls Resources.Load during type initialization, before any static field is first
 * read, so all prefabs, materials, meshes and textures below load together, and a field is null if
 * its path is missing. InitOnApplicationStart fills the size-keyed icon tables and the per-type
 * dissolve material pools, and it must run before getIcon or getDissolveMaterial is used.
 * InitOnGameSceneEntry empties the per-tick dissolve sharing tables. Dissolve materials move from
 * a pool into a DissolveMaterialInstance and back through returnDissolveMaterial.
 * createTextureArrays packs terrain and building-part textures into shared arrays and writes each
 * array index back onto its template.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RENMETIX;
using Rewired;
using UnityEngine;
using UnityEngine.Experimental.Rendering;

public static class ResourceDB
{
    /// <summary>
    /// The render modes that the building code creates objects with (see CullingGroupMode_Base).
    /// </summary>
    public static class BuildableObjectRenderMode
    {
        public const int Normal = CullingGroupMode_Base.RENDER_MODE_FULL_NEW;
        public const int DemolitionPlaceholder = CullingGroupMode_Base.RENDER_MODE_DEMOLITION_PLACEHOLDER;
        public const int DemolitionFadingOut = CullingGroupMode_Base.RENDER_MODE_DISSOLVE_PLACEHOLDER_DESTROY;
    }

    //SOURCE OF TRUTH
    public static ResourceLinker resourceLinker = Resources.Load<ResourceLinker>("ResourceLinker");

    //UTILS
    public static GameObject gameObjectPool = Resources.Load<GameObject>("div/GameObjectPool");

    //MATERIALS (InGame)
    //Mostly used for ghosts
    public static Material material_placeholder_green = Resources.Load<Material>("Materials/Placeholder_Green");
    public static Material material_placeholder_red = Resources.Load<Material>("Materials/Placeholder_Red");
    public static Material material_placeholder_yellow = Resources.Load<Material>("Materials/Placeholder_Yellow");
    public static Material material_placeholder_clear = Resources.Load<Material>("Materials/Placeholder_Clear");
    public static Material material_placeholder_dynamic = Resources.Load<Material>("Materials/Placeholder_Dynamic");


    public static Material material_placerholderNoCull_green =
        Resources.Load<Material>("Materials/GhostGreen_noCull");

    public static Material material_placerholderNoCull_red =
        Resources.Load<Material>("Materials/GhostRed_noCull");

    public static Material material_glow_green =
        Resources.Load<Material>("Materials/Glow_green");

    public static Material material_glow_red =
        Resources.Load<Material>("Materials/Glow_red");

    public static Material material_glow_blue =
        Resources.Load<Material>("Materials/Glow_blue");

    public static Material material_glow_yellow =
        Resources.Load<Material>("Materials/Glow_yellow");

    public static Material material_glow_orange =
        Resources.Load<Material>("Materials/Glow_orange");

    public static Material material_glow_purple =
        Resources.Load<Material>("Materials/Glow_purple");


    public static Material material_cube = Resources.Load<Material>("Materials/ItemPlaceholderMaterial");
    
    public static Material material_clipped_interactable_overlay = Resources.Load<Material>("Materials/ClippedInteractableOverlay");
    public static Material material_clipped_non_interactable_overlay = Resources.Load<Material>("Materials/ClippedNonInteractableOverlay");
    public static Material material_clipped_neutral_overlay = Resources.Load<Material>("Materials/ClippedNeutralOverlay");
    
    public static Material material_interactable_overlay = Resources.Load<Material>("Materials/InteractableOverlay");
    public static Material material_non_interactable_overlay = Resources.Load<Material>("Materials/NonInteractableOverlay");
    public static Material material_neutral_overlay = Resources.Load<Material>("Materials/NeutralOverlay");


    /// <summary>
    /// Free pool for Default and DefaultManual dissolve materials, filled with 64 copies of
    /// resourceLinker.material_dissolve at startup. Materials are taken from index 0 and appended
    /// at the end on return, so the pool works as a first-in, first-out queue.
    /// </summary>
    private static List<Material> list_dissolveMaterials_default = new List<Material>();
    /// <summary>
    /// Free pool for Terrain dissolve materials, filled at startup with 64 copies of
    /// resourceLinker.material_dissolve_terrain and used the same way as the default pool.
    /// </summary>
    private static List<Material> list_dissolveMaterials_terrain = new List<Material>();
    /// <summary>
    /// Free pool for Demolition dissolve materials, filled at startup with 64 copies of
    /// resourceLinker.material_dissolve_demolition.
    /// </summary>
    private static List<Material> list_dissolveMaterials_demolition = new List<Material>();

    public static Material inputStripPulseMaterial = Resources.Load<Material>("LoaderPulseStrip_Input");
    public static Material inputTeleportPulseMaterial = Resources.Load<Material>("LoaderPulseTeleport_Input");
    public static Material outputStripPulseMaterial = Resources.Load<Material>("LoaderPulseStrip_Output");
    public static Material outputTeleportPulseMaterial = Resources.Load<Material>("LoaderPulseTeleport_Output");
    

    public static Material material_aabbHighlighter_red_border = Resources.Load<Material>("Materials/HighlighterBox/Border_red");
    public static Material material_aabbHighlighter_red_wall = Resources.Load<Material>("Materials/HighlighterBox/Wall_red");
    public static Material material_aabbHighlighter_green_border = Resources.Load<Material>("Materials/HighlighterBox/Border_green");
    public static Material material_aabbHighlighter_green_wall = Resources.Load<Material>("Materials/HighlighterBox/Wall_green");

    //MESHES
    public static Mesh mesh_cubeBottomPivot = Resources.Load<Mesh>("Mesh/CubeMesh");
    public static Mesh mesh_cubeCenterPivot = Resources.Load<Mesh>("Mesh/Cube_centerPivot");
    public static Mesh mesh_buildingWall = Resources.Load<Mesh>("Mesh/Cube_1x4x4");
    public static Mesh mesh_buildingFloor = Resources.Load<Mesh>("Mesh/Cube_4x1x4");

    public static Mesh mesh_indicatorLight = Resources.Load<Mesh>("Mesh/IndicatorLightMesh");

    public static Mesh mesh_arrow = Resources.Load<Mesh>("div/arrow");

    //PREFABS

    public static GameObject sprite_arrow_xPos = Resources.Load<GameObject>("div/Sprite_arrow_xPos");
    public static GameObject sprite_arrow_xPosSlopeUp = Resources.Load<GameObject>("div/Sprite_arrow_xPosSlopeUp");
    public static GameObject beltIndicator = Resources.Load<GameObject>("div/BeltIndicator");
    public static GameObject beltErrorIndicator = Resources.Load<GameObject>("div/BeltErrorIndicator");

    public static GameObject beltErrorIndicator_loaderRequired =
        Resources.Load<GameObject>("div/BeltErrorIndicator_RequiresLoader");

    public static GameObject trackErrorIndicator = Resources.Load<GameObject>("div/TrackErrorIndicator");
    public static GameObject buildingIndicator = Resources.Load<GameObject>("div/BuildingIndicator");
    public static GameObject screenPanelIndicator = Resources.Load<GameObject>("div/ScreenPanelIndicator");
    public static GameObject loaderIndicator = Resources.Load<GameObject>("div/LoaderIndicator");
    public static GameObject signFrontIndicator = Resources.Load<GameObject>("div/SignFrontIndicator");
    public static ShatterCube shatterCube = Resources.Load<ShatterCube>("ShatterCube");
    public static GameObject lowShatterCube = Resources.Load<GameObject>("LowShatterCube");
    public static GameObject miningDrone = Resources.Load<GameObject>("div/MiningDrone");
    public static GameObject unityCube = Resources.Load<GameObject>("div/UnityCube");
    public static GameObject powerLine = Resources.Load<GameObject>("div/PowerLineGO");
    public static GameObject orePatchScanEntry = Resources.Load<GameObject>("div/OrePatchScanMesh");
    public static GameObject droppedItem = Resources.Load<GameObject>("div/DroppedItem");

    public static GameObject dynamitePrefab = Resources.Load<GameObject>("div/Dynamite I");
    
    public static GameObject debrisWithExplosionForcePrefab = Resources.Load<GameObject>("div/DebrisWithExplosionForce");

    public static GameObject freightElevatorIndicatorPrefab_top =
        Resources.Load<GameObject>("BuildableObjects/FreightElevatorIndicator_top");

    public static GameObject freightElevatorIndicatorPrefab_bottom =
        Resources.Load<GameObject>("BuildableObjects/FreightElevatorIndicator_bottom");

    public static GameObject walkwayRailingsCorner =
        Resources.Load<GameObject>("div/WalkwayRailingsCorner");

    public static GameObject assemblyLineObjectColliderGO =
        Resources.Load<GameObject>("div/AssemblyLineObjectColliderGO");

    public static GameObject terrainTestCube = Resources.Load<GameObject>("div/TerrainTestCube");

    //UI ELEMENTS (should be removed in the future.)
    public static GameObject ui_button = Resources.Load<GameObject>("UI/UISystem/UIButton");
    public static GameObject ui_escapeMenu = Resources.Load<GameObject>("UI/EscapeMenu");

    public static GameObject ui_exitGameConfirmationFrame =
        Resources.Load<GameObject>("UI/ExitGameConfirmationFrame");

    public static GameObject ui_connectToServerFrame = Resources.Load<GameObject>("UI/ConnectToServerFrame");
    public static GameObject ui_savegameFrame = Resources.Load<GameObject>("UI/Savegames/SavegameFrame");
    public static GameObject ui_loadGameFrame = Resources.Load<GameObject>("UI/Savegames/LoadGameFrame");
    public static GameObject ui_savegameEntry = Resources.Load<GameObject>("UI/Savegames/SavegameEntry");
    public static GameObject ui_loadGameWorldEntry = Resources.Load<GameObject>("UI/Savegames/LoadGameWorldEntry");
    public static GameObject ui_loadGameEntry = Resources.Load<GameObject>("UI/Savegames/LoadGameEntry");
    public static GameObject ui_savegameDialog = Resources.Load<GameObject>("UI/Savegames/SavegameDialog");
    public static GameObject ui_loadGameDialog = Resources.Load<GameObject>("UI/Savegames/LoadGameDialog");

    public static GameObject ui_savegameVersionMismatch =
        Resources.Load<GameObject>("UI/Savegames/SavegameVersionMismatchFrame");

    public static GameObject ui_inventoryFrame = Resources.Load<GameObject>("UI/Inventory/InventoryFrame");
    public static GameObject ui_inventorySlot = Resources.Load<GameObject>("UI/Inventory/InventorySlot");

    public static GameObject ui_itemBufferRow = Resources.Load<GameObject>("UI/Inventory/ItemBufferRow");
    public static GameObject ui_itemBufferSlot = Resources.Load<GameObject>("UI/Inventory/ItemBufferSlot");
    public static GameObject ui_producerSlot = Resources.Load<GameObject>("UI/Inventory/ProducerSlot");
    public static GameObject ui_recipeSlot = Resources.Load<GameObject>("UI/Inventory/RecipeSlot");
    public static GameObject ui_destroyItemConfirmation = Resources.Load<GameObject>("UI/Inventory/DestroyItemConfirmation");
    public static GameObject ui_inventorySplitStackFrame = Resources.Load<GameObject>("UI/Inventory/InventorySplitStackFrame");
    public static GameObject ui_errorMsgPrefab = Resources.Load<GameObject>("UI/ErrorMsgPrefab");
    public static GameObject ui_infoMsgPrefab = Resources.Load<GameObject>("UI/InfoMsgPrefab");
    public static GameObject ui_hotkeyBarSlot = Resources.Load<GameObject>("UI/HotkeyBarSlot");
    public static GameObject ui_craftingQueueEntry = Resources.Load<GameObject>("UI/CraftingQueueEntry");

    public static GameObject ui_configureAssemblerFrame = Resources.Load<GameObject>("UI/ConfigureAssemblerFrame");

    public static GameObject ui_craftingCategoryToggle = Resources.Load<GameObject>("UI/UIToggle_CraftingCategory");
    public static GameObject ui_craftingCategoryRecipeContainer = Resources.Load<GameObject>("UI/Inventory/CraftingCategoryRecipeContainer");

    public static GameObject ui_messagebox = Resources.Load<GameObject>("UI/MessageBox");

    public static GameObject ui_chatMessage = Resources.Load<GameObject>("UI/UIText_ChatMessage");
    
    public static GameObject ui_screenPanelDroneEntry =
        Resources.Load<GameObject>("UI/SPP/SP_DroneMiner_DroneEntry");
    

    public static GameObject ui_settingsFrame = Resources.Load<GameObject>("UI/Settings/SettingsFrame");
    public static GameObject ui_settingsFrame_unsavedChanges = Resources.Load<GameObject>("UI/Settings/SettingsFrame_UnsavedChanges");

    public static GameObject ui_settingsFrame_resetToDefaults = Resources.Load<GameObject>("UI/Settings/SettingsFrame_ResetToDefaults");


    public static GameObject ui_itemFilterFrame = Resources.Load<GameObject>("UI/Inventory/ItemFilterFrame");
    public static GameObject ui_itemFilterButton = Resources.Load<GameObject>("UI/Inventory/ItemFilterButton");

    public static GameObject ui_hostServerFrame = Resources.Load<GameObject>("UI/StartGameFrames/HostServerFrame");

    public static GameObject ui_startNewGameFrame =
        Resources.Load<GameObject>("UI/StartGameFrames/StartNewGameFrame");

    public static GameObject ui_radial_menu = Resources.Load<GameObject>("UI/RadialMenu");

    public static GameObject ui_taskEntry = Resources.Load<GameObject>("UI/TaskEntry");

    public static GameObject ui_debugFrame = Resources.Load<GameObject>("UI/DebugFrame");

    public static GameObject ui_debugItemSpawnButton = Resources.Load<GameObject>("UI/DebugItemSpawnButton");

    public static GameObject ui_keyBindingEntry = Resources.Load<GameObject>("UI/KeyBindingEntry");
    public static GameObject ui_craftingRecipeRowEntry = Resources.Load<GameObject>("UI/Inventory/CraftingRecipeRowEntry");


    public static GameObject ui_leaderboardFrame = Resources.Load<GameObject>("UI/LeaderboardFrame");
    public static GameObject ui_leaderboardFrameRow = Resources.Load<GameObject>("UI/LeaderboardRow");


    public static GameObject ui_infoDatabaseFrame = Resources.Load<GameObject>("UI/InfoDatabase/InfoDatabaseFrame");
    public static GameObject ui_elevatorEditFrame = Resources.Load<GameObject>("UI/ElevatorEditFrame");
    public static GameObject ui_elevatorStationEntry = Resources.Load<GameObject>("UI/ElevatorStationEntry");


    public static GameObject ui_blastFurnaceModeSelectButton =
        Resources.Load<GameObject>("UI/SPP/SP_BlastFurnace_ModeButton");

    public static GameObject ui_blastFurnaceContentBarHorizontal =
        Resources.Load<GameObject>("UI/SPP/SP_BlastFurnace_ContentBarHorizontal");

    //quests
    public static GameObject ui_critterInteractionFrame =
        Resources.Load<GameObject>("UI/CritterInteractionFrame/CritterInteractionFrame");

    public static GameObject ui_availableQuestEntry =
        Resources.Load<GameObject>("UI/CritterInteractionFrame/AvailableQuestEntry");

    public static GameObject ui_questObjectiveEntry =
        Resources.Load<GameObject>("UI/CritterInteractionFrame/QuestObjectiveEntry");

    public static GameObject ui_tabletSignalGridEntry = Resources.Load<GameObject>("UI/TabletSignalGridEntry");
    public static GameObject ui_dataSystemFrame = Resources.Load<GameObject>("UI/DataSystem/DataSystemFrame");

    public static GameObject ui_dataSignalSelectionFrame =
        Resources.Load<GameObject>("UI/DataSystem/DataSignalSelectionFrame");
    public static GameObject ui_dataSignalSourceSelectionFrame =
        Resources.Load<GameObject>("UI/DataSystem/DataSignalSourceSelectionFrame");

    public static GameObject ui_dataSignalSelectionSlot =
        Resources.Load<GameObject>("UI/DataSystem/DataSignalSelectionSlot");
    public static GameObject ui_dataSignalSourceSlot = Resources.Load<GameObject>("UI/DataSystem/DataSourceSlot");


    public static GameObject ui_droneStationLoadConditionFrame =
        Resources.Load<GameObject>("UI/DroneTransportLoadConditionFrame");

    public static GameObject ui_droneStationSetDestinationFrame =
        Resources.Load<GameObject>("UI/DroneTransportSetDestinationFrame");

    public static GameObject ui_droneStationSetNameFrame =
        Resources.Load<GameObject>("UI/DroneTransportSetNameFrame");

    public static GameObject ui_saveProgressFrame =
        Resources.Load<GameObject>("UI/Savegames/SaveProgressFrame");

    public static GameObject ui_catchUpProgressFrame =
        Resources.Load<GameObject>("UI/CatchUpProgressFrame");

    public static GameObject ui_unlockPopupFrame =
        Resources.Load<GameObject>("UI/UnlockPopupFrame");


    public static GameObject ui_unlockPopupFrameRow_researchTemplate =
        Resources.Load<GameObject>("UI/UnlockPopupRow_ResearchTemplate");

    public static GameObject ui_inventorySoftLockSlotButton =
        Resources.Load<GameObject>("UI/Inventory/SoftLockSlotButton");


    public static GameObject ui_setMpNameFrame = Resources.Load<GameObject>("UI/SetMpNameFrame");

    public static GameObject ui_advancedTaskInfoFrame =
        Resources.Load<GameObject>("UI/AdvancedTaskInfoFrame");


    public static GameObject ui_cameraTool =
        Resources.Load<GameObject>("UI/CameraToolFrame");

    public static GameObject ui_cameraToolSaveLoadFrame =
        Resources.Load<GameObject>("UI/CameraToolSaveLoadFrame");


    public static GameObject ui_languageFrame =
        Resources.Load<GameObject>("UI/LanguageFrame");

    public static GameObject ui_modListFrame =
        Resources.Load<GameObject>("UI/ModList/ModListFrame");


    public static GameObject ui_modListComparisonFrame =
        Resources.Load<GameObject>("UI/ModList/ModListComparisonFrame");

    public static GameObject ui_modListComparisonFrame_missingMods =
        Resources.Load<GameObject>("UI/ModList/ModListComparisonFrame_MissingMods");


    public static GameObject ui_modSettingsFrame =
        Resources.Load<GameObject>("UI/ModSettings/ModSettingsFrame");

    public static GameObject ui_modSettingsFrame_unsavedChanges = Resources.Load<GameObject>("UI/ModSettings/ModSettingsFrame_UnsavedChanges");

    public static GameObject ui_modSettingsFrame_resetToDefaults = Resources.Load<GameObject>("UI/ModSettings/ModSettingsFrame_ResetToDefaults");

    public static GameObject ui_blueprintToolFrame =
        Resources.Load<GameObject>("UI/BlueprintToolFrame");

    public static GameObject ui_signSetTextFrame =
        Resources.Load<GameObject>("UI/SignSetTextFrame");

    public static GameObject ui_feedbackFrame =
        Resources.Load<GameObject>("UI/FeedbackFrame");

    public static GameObject ui_feedbackAbortConfirmationFrame =
        Resources.Load<GameObject>("UI/FeedbackAbortConfirmationFrame");

    public static GameObject ui_notificationObject =
        Resources.Load<GameObject>("UI/NotificationSystem/NotificationObject");

    public static GameObject ui_popupErrorMessage =
        Resources.Load<GameObject>("UI/PopupErrorMessage");

    public static GameObject ui_configureAssemblyLineProducerFrame =
        Resources.Load<GameObject>(
            "UI/ConfigureAssemblyLineProducerFrame/ConfigureAssemblyLineProducerFrame");

    public static GameObject ui_configureAssemblyLineProducerFrameAlotEnty =
        Resources.Load<GameObject>(
            "UI/ConfigureAssemblyLineProducerFrame/AlotEntry");

    public static GameObject ui_configureAssemblyLineProducerFrameActionEntry =
        Resources.Load<GameObject>(
            "UI/ConfigureAssemblyLineProducerFrame/ActionEntry");

    public static GameObject ui_configureAssemblyLinePainterFrame =
        Resources.Load<GameObject>(
            "UI/ConfigureAssemblyLineProducerFrame/ConfigureAssemblyLinePainterFrame");

    public static GameObject ui_configureAssemblyLinePainterFrame_objectPartEntry =
        Resources.Load<GameObject>(
            "UI/ConfigureAssemblyLineProducerFrame/ConfigureAssemblyLinePainter_ObjectPartEntry");

    public static GameObject ui_configureAssemblyLinePainterFrame_colorEntry =
        Resources.Load<GameObject>(
            "UI/ConfigureAssemblyLineProducerFrame/ConfigureAssemblyLinePainter_ColorEntry");

    public static GameObject ui_colorToolFrame =
        Resources.Load<GameObject>(
            "UI/ColorToolFrame/ColorToolFrame");

    public static GameObject ui_colorToolEntry =
        Resources.Load<GameObject>(
            "UI/ColorToolFrame/ColorToolEntry");


    public static GameObject ui_waypointFrameManager =
        Resources.Load<GameObject>(
            "UI/WaypointSystem/WaypointFrame");

    public static GameObject ui_waypointEntry =
        Resources.Load<GameObject>(
            "UI/WaypointSystem/WaypointEntryPrefab");

    public static GameObject ui_waypointMarker =
        Resources.Load<GameObject>(
            "UI/WaypointSystem/WaypointMarkerPrefab");

    public static GameObject ui_playerMarker =
        Resources.Load<GameObject>(
            "UI/WaypointSystem/PlayerMarkerPrefab");

    public static GameObject ui_waypointColorSelectionEntry =
        Resources.Load<GameObject>(
            "UI/WaypointSystem/WaypointColorSelectionPrefab");

    public static GameObject ui_modularBuildingManagerFrame =
        Resources.Load<GameObject>(
            "UI/ModularBuildingManagerFrame/ModularBuildingManagerFrame");


    public static GameObject ui_modularBuildingManagerFrame_moduleEntry =
        Resources.Load<GameObject>(
            "UI/ModularBuildingManagerFrame/MBMF_ModuleEntry");

    public static GameObject ui_modularBuildingManagerFrame_attachmentPointEntry =
        Resources.Load<GameObject>(
            "UI/ModularBuildingManagerFrame/MBMF_AttachmentPointEntry");

    public static GameObject ui_modularBuildingManagerMessagebox =
        Resources.Load<GameObject>(
            "UI/ModularBuildingManagerFrame/ModularBuildingManagerMessageBox");


    public static GameObject ui_skinSelectionFrame =
        Resources.Load<GameObject>(
            "UI/SkinSelectionFrame/SkinSelectionFrame");

    public static GameObject ui_demoExitFrame =
        Resources.Load<GameObject>("UI/DemoExitFrame");


    public static GameObject ui_constructionWarehouseInventoryFrame =
        Resources.Load<GameObject>(
            "UI/ConstructionWarehouseInventoryFrame");

    public static GameObject ui_constructionWarehouseInventoryEntry =
        Resources.Load<GameObject>(
            "UI/ConstructionWarehouseItemEntry");

    public static GameObject ui_salesWarehouseConfigFrame =
        Resources.Load<GameObject>(
            "UI/SalesWarehouseConfigFrame");

    public static GameObject ui_salesWarehouseConfigItemEntry =
        Resources.Load<GameObject>(
            "UI/SalesWarehouseConfigItemEntry");

    public static GameObject ui_paradoxLoginFrame =
        Resources.Load<GameObject>(
            "UI/ParadoxLoginFrame");
    
    public static Texture2D texture_cursorHand = Resources.Load<Texture2D>("div/icons8-hand-cursor-64");
    public static Texture2D texture_cursorDefault = Resources.Load<Texture2D>("UI/Cursor/cursor_default_52");
    public static GameObject ui_tooltipCraftingRecipeEntry =
        Resources.Load<GameObject>(
            "UI/Tooltips/TooltipCraftingRecipeEntry");

    public static GameObject ui_spp_power_btn = Resources.Load<GameObject>(
        "UI/SPP/Components/SP_BUTTON_PWR");

    public static GameObject sp_strutManagerPanel = Resources.Load<GameObject>(
        "UI/SPP/Components/SP_StrutManagerPanel");
    
    public static GameObject ui_powerGridFrame =
        Resources.Load<GameObject>(
            "UI/PowerGridFrame/PowerGridFrame");

    public static GameObject ui_pgf_lvg_widget =
        Resources.Load<GameObject>(
            "UI/PowerGridFrame/LVG_Widget");

    public static GameObject ui_pgf_tr_widget =
        Resources.Load<GameObject>(
            "UI/PowerGridFrame/TR_Widget");

    public static GameObject ui_pgf_hvg_widget =
        Resources.Load<GameObject>(
            "UI/PowerGridFrame/HVG_Widget");


    public static GameObject ui_pgf_pc_row =
        Resources.Load<GameObject>(
            "UI/PowerGridFrame/PC_Row");

    public static GameObject ui_pgf_tr_row =
        Resources.Load<GameObject>(
            "UI/PowerGridFrame/TR_Row");

    public static GameObject ui_pgf_ps_row =
        Resources.Load<GameObject>(
            "UI/PowerGridFrame/PS_Row");


    public static GameObject ui_pgf_bat_row =
        Resources.Load<GameObject>(
            "UI/PowerGridFrame/BAT_Row");
    
    
    public static GameObject ui_mapFrame =
        Resources.Load<GameObject>(
            "UI/Map/MapFrame");
    
    public static GameObject ui_mapTile =
        Resources.Load<GameObject>(
            "UI/Map/MapTile");
    
    public static GameObject ui_mapMarker =
        Resources.Load<GameObject>(
            "UI/Map/MapMarker");
    
    public static GameObject ui_superBuildingManageInventoryFrame =
        Resources.Load<GameObject>(
            "UI/SuperBuildingManageInventoryFrame");
    
    public static GameObject ui_superBuildingManageInventoryEntry =
        Resources.Load<GameObject>(
            "UI/SuperBuildingManageInventoryEntryPrefab");

    public static GameObject ui_researchFrameManager =
        Resources.Load<GameObject>(
            "UI/Research/ResearchFrame");

    public static GameObject ui_researchEntry =
        Resources.Load<GameObject>(
            "UI/Research/ResearchEntry");

    public static GameObject ui_researchEntryLarge =
        Resources.Load<GameObject>(
            "UI/Research/ResearchEntryLarge");

    public static GameObject researchProgressEntryPrefab =
        Resources.Load<GameObject>(
            "UI/Research/ResearchProgressEntry");
    
    
    public static GameObject researchRequirementTimeEntryPrefab =
        Resources.Load<GameObject>(
            "UI/Research/ResearchRequirementTimeEntry");
    
    public static GameObject researchRecipeUnlockEntryPrefab =
        Resources.Load<GameObject>(
            "UI/Research/ResearchRecipeUnlockEntry");

    public static GameObject researchDependencyEntryPrefab =
        Resources.Load<GameObject>(
            "UI/Research/ResearchDependencyEntry");

    public static GameObject researchSciencePackCountEntry =
        Resources.Load<GameObject>(
            "UI/Research/SciencePackCountEntry");
    
    public static GameObject researchScienceItemRequirementEntry =
        Resources.Load<GameObject>(
            "UI/Research/ScienceItemRequirementEntry");

    public static GameObject sciencePackProcessingEntry =
        Resources.Load<GameObject>(
            "UI/Research/SciencePackProcessingEntry");


    public static GameObject ui_tooltipImageTextEntry =
        Resources.Load<GameObject>(
            "UI/Tooltips/TooltipImageTextEntry");


    public static GameObject ui_savedCamPosEntry =
        Resources.Load<GameObject>(
            "UI/SavedCamPosEntry");

    public static GameObject ui_respawnConfirmationFrame =
        Resources.Load<GameObject>(
            "UI/RespawnConfirmationFrame");

    public static GameObject ui_craftingRecipeOverviewFrame =
        Resources.Load<GameObject>(
            "UI/CraftingRecipeOverviewFrame");

    public static GameObject ui_craftingRecipeOverviewEntry =
        Resources.Load<GameObject>(
            "UI/CraftingRecipeOverviewEntry");

    public static GameObject sppUI_elevatorButton =
        Resources.Load<GameObject>(
            "UI/SPP/SP_ElevatorButton");

    public static GameObject sppUI_geologicalScannerHeightText =
        Resources.Load<GameObject>(
            "UI/SPP/SP_GeologicalScannerHeightEntry");

    public static GameObject sppUI_geologicalScannerWidthText =
        Resources.Load<GameObject>(
            "UI/SPP/SP_GeologicalScannerWidthEntry");
    
    
    public static GameObject sppUI_geologicalScannerLegendEntry =
        Resources.Load<GameObject>(
            "UI/SPP/SP_GeologicalScannerLegendEntry");


    public static GameObject worldDecorScratchRender =
        Resources.Load<GameObject>(
            "div/WorldDecorScratchRenderer");

    public static GameObject blockScratchRenderer =
        Resources.Load<GameObject>(
            "div/BlockScratchRenderer");
    
    
    
    //BLUEPRINT (should be moved)
    public static Texture tex_buildingPart_floor = Resources.Load<Texture>("div/buildingpart");
    public static Texture tex_buildingPart_wall = Resources.Load<Texture>("div/wall");

    //GHOST CAM (should be moved)
    public static GameObject foundryGhostCam = Resources.Load<GameObject>("div/FoundryGhostCam");
    public static GameObject foundryGhostCamCircle = Resources.Load<GameObject>("div/FoundryGhostCamCircle");
    public static GameObject foundryGhostCamPOI = Resources.Load<GameObject>("div/FoundryGhostCamPOI");
    public static GameObject ui_loadingIcon = Resources.Load<GameObject>("UI/LoadingIcon");

    public static GameObject uiElements_buttonInfoDB = Resources.Load<GameObject>("UI/UISystem/UIButton_InfoDB");
    public static GameObject ui_infoDB_paragraphContainer =
        Resources.Load<GameObject>("UI/InfoDatabase/InfoDB_ParagraphContainer");

    public static GameObject ui_infoDB_paragraphContainer_header =
        Resources.Load<GameObject>("UI/UISystem/UIText_InfoDB_Header");

    public static GameObject ui_infoDB_paragraphContainer_text =
        Resources.Load<GameObject>("UI/UISystem/UIText_InfoDB_Text");

    public static GameObject ui_infoDB_paragraphContainer_image =
        Resources.Load<GameObject>("UI/InfoDatabase/InfoDB_ParagraphImage");

    public static GameObject ui_infoDB_categoryContainer =
        Resources.Load<GameObject>("UI/InfoDatabase/InfoDB_CategoryContainer");
    public static GameObject uiElements_uiText = Resources.Load<GameObject>("UI/UISystem/UIText");

    public static GameObject ui_skinEntry =
        Resources.Load<GameObject>("UI/SkinSelectionFrame/SkinEntry");

    public static GameObject ui_skinGroupEntry =
        Resources.Load<GameObject>("UI/SkinSelectionFrame/SkinGroupEntry");
    public static GameObject ui_skinColorVariationEntry =
        Resources.Load<GameObject>("UI/SkinSelectionFrame/SkinColorVariationEntry");


    public static GameObject ui_sessionSettingsCategoryEntry =
        Resources.Load<GameObject>("UI/SessionSettingsFrame/SessionSettingsCategoryEntry");

    public static GameObject ui_sessionSettingsEntry =
        Resources.Load<GameObject>("UI/SessionSettingsFrame/SessionSettingsEntry");

    public static GameObject ui_skyPlatformFrame =
        Resources.Load<GameObject>("UI/SkyPlatformFrame/SkyPlatformFrame");

    public static GameObject ui_skyPlatformFrame_category =
        Resources.Load<GameObject>("UI/SkyPlatformFrame/SkyPlatformFrame_CategoryContainer");

    public static GameObject ui_skyPlatformFrame_upgrade =
        Resources.Load<GameObject>("UI/SkyPlatformFrame/SkyPlatformFrame_Upgrade");

    public static GameObject ui_skyPlatformFrame_graphContainer =
        Resources.Load<GameObject>("UI/SkyPlatformFrame/SkyPlatformGraphContainer");

    public static GameObject ui_creativeModeCategoryContainer =
        Resources.Load<GameObject>("UI/Inventory/CreativeModeCategoryContainer");
    public static GameObject ui_creativeModeEntry =
        Resources.Load<GameObject>("UI/Inventory/CreativeModeEntry");

    public static GameObject ui_joinSteamLobbyFrame =
        Resources.Load<GameObject>("UI/Steam/JoinSteamLobbyFrame");
    /// <summary>
    /// Icons keyed first by size folder and then by the 64-bit hash of the icon name including its
    /// size suffix. Folder 0 holds unsized icons; InitOnApplicationStart also adds 64, 96, 128, 256
    /// and 512. For example, "gear_64" sits in folder 64. Indexing a folder that was never added
    /// throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<int, Dictionary<ulong, Sprite>> dict_icons = new Dictionary<int, Dictionary<ulong, Sprite>>();

    /// <summary>
    /// Running maxima kept by registerDroneMinerNavAreaSize. Both start at 1, so neither can fall
    /// below 1.
    /// </summary>
    private static int droneMiner_largestNavAreaXZ = 1;
    private static int droneMiner_largestNavAreaY = 1;

    //UI INFO
    public struct ResolutionType
    {
        public int width;
        public int height;

        public ResolutionType(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>
    /// Filled by InitScreenResolutionData and empty until it runs, so before that
    /// getHighestResolution yields 0x0 and isResolutionValid returns false.
    /// </summary>
    public static List<ResolutionType> list_resolutions = new List<ResolutionType>();
    /// <summary>
    /// Distinct refresh rates taken from the same resolution subset that list_resolutions uses,
    /// sorted ascending.
    /// </summary>
    public static List<int> list_refreshRates = new List<int>();


    //OLD ID CONVERTER

    //Items created in alpha version 0.6.1 were accidentally generated using 32 bit integers, causing #s over INT_MAX to be negative.
    //Once production was switched to 64 bit integers with 0.6.2, these items no longer matched.
    //In order to not reset everyone's progress, we manually remap those old IDs here, so we can rewrite the ID inside the savegame.
    //This kind of change should not be necessary again in the future.
    private static Dictionary<ulong, ulong> oldIdConverter_itemTemplates_dict_newIdByOldId =
        new Dictionary<ulong, ulong>();


    /// <summary>
    /// Widens the recorded bounds with one nav area size. The horizontal bound takes the larger of
    /// x and z, so a 5x3x9 area raises droneMiner_largestNavAreaXZ to at least 9 and
    /// droneMiner_largestNavAreaY to at least 3.
    /// </summary>
    public static void registerDroneMinerNavAreaSize(Vector3Int navAreaSize)
    {
        droneMiner_largestNavAreaXZ = Mathf.Max(droneMiner_largestNavAreaXZ, navAreaSize.x, navAreaSize.z);
        droneMiner_largestNavAreaY = Mathf.Max(droneMiner_largestNavAreaY, navAreaSize.y);
    }


    /// <summary>
    /// Walks list_resolutions in order and takes an entry whenever its width or its height exceeds
    /// the pair held so far. With an empty list both outputs stay 0.
    /// </summary>
    public static void getHighestResolution(out int width, out int height)
    {
        width = 0;
        height = 0;
        foreach (ResolutionType resolution in list_resolutions)
        {
            if (resolution.width > width || resolution.height > height)
            {
                width = resolution.width;
                height = resolution.height;
            }
        }
    }

    /// <summary>
    /// Requires an exact width and height match in list_resolutions. A mode that Screen.resolutions
    /// reported but InitScreenResolutionData dropped (below 1024x768 while larger modes exist)
    /// counts as invalid.
    /// </summary>
    public static bool isResolutionValid(int width, int height)
    {
        foreach (ResolutionType resolution in list_resolutions)
        {
            if (resolution.width == width && resolution.height == height)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Rebuilds list_resolutions and list_refreshRates from Screen.resolutions, keeping each
    /// width/height pair and each refresh rate only once.
    /// </summary>
    public static void InitScreenResolutionData()
    {
        var allResolutions = new List<ResolutionType>();
        var allRefreshRates = new List<int>();

        var standardResolutions = new List<ResolutionType>();
        var standardRefreshRates = new List<int>();

        foreach (var res in Screen.resolutions)
        {
            // Modes of at least 1024x768 go to the standard lists and smaller ones go to the
            // fallback lists. allResolutions and allRefreshRates therefore hold only the smaller
            // modes, not every mode.
            var isStandard = res.width >= 1024 && res.height >= 768;

            var targetResList = isStandard ? standardResolutions : allResolutions;
            var targetRefreshRate = isStandard ? standardRefreshRates : allRefreshRates;
            
            var resToAdd = new ResolutionType(res.width, res.height);

            // Contains compares ResolutionType by value across both int fields, so modes that
            // differ only in refresh rate collapse into one pair. For example, 1920x1080@60 and
            // 1920x1080@144 add one resolution and two rates.
            if (!targetResList.Contains(resToAdd))
                targetResList.Add(resToAdd);
            if (!targetRefreshRate.Contains(res.refreshRate))
                targetRefreshRate.Add(res.refreshRate);
        }

        // The standard lists are used whenever they hold any entry. For example, modes 800x600,
        // 1280x720 and 1920x1080 leave only [1920x1080], because 720 is below 768. Only a display
        // with no mode at or above 1024x768 falls back to the small modes.
        var hasEnoughStandardResolutions = standardResolutions.Count > 0;
        list_resolutions = hasEnoughStandardResolutions ? standardResolutions : allResolutions;
        list_refreshRates = hasEnoughStandardResolutions ? standardRefreshRates : allRefreshRates;
        
        // Reached only when Screen.resolutions is empty, since otherwise one of the two candidate
        // lists has an entry.
        if (list_resolutions.Count == 0)
        {
            Debug.LogError($"Could not find any valid resolutions: list_resolutions.Count={list_resolutions.Count}, Screen.resolutions.Length={Screen.resolutions.Length}");
        }
        // Only the refresh rates are sorted; list_resolutions keeps the order in which
        // Screen.resolutions reported the modes.
        list_refreshRates.Sort();
    }

    /// <summary>
    /// Startup setup that must run only once. A second call throws ArgumentException on the
    /// duplicate key at the first Add into the old-id table, and each dissolve pool would otherwise
    /// grow by another 64.
    /// </summary>
    public static void InitOnApplicationStart()
    {
        oldIdConverter_itemTemplates_dict_newIdByOldId.Add(ItemTemplate.generateStringHash("_base_palm_3"),
            ItemTemplate.generateStringHash("_base_jungle_plant_02"));
        //Init icons folder
        dict_icons.Clear();
        // Folder 0 takes unsized sprites and any sprite whose numeric suffix is not one of these
        // keys, so only these sizes can be chosen by a suffix.
        dict_icons.Add(0, new Dictionary<ulong, Sprite>());
        dict_icons.Add(64, new Dictionary<ulong, Sprite>());
        dict_icons.Add(96, new Dictionary<ulong, Sprite>());
        dict_icons.Add(128, new Dictionary<ulong, Sprite>());
        dict_icons.Add(256, new Dictionary<ulong, Sprite>());
        dict_icons.Add(512, new Dictionary<ulong, Sprite>());

        var sprites = ResourcesV2.LoadAll<Sprite>("Foundry/UI/Icons");
        foreach (var sprite in sprites)
        {
            // The greedy \w+ backtracks to the last underscore followed by digits, so group 1 is
            // the final numeric suffix; "copper_ore_64" gives 64. The Regex object is rebuilt for
            // every sprite.
            var r = new Regex(@"\w+_([\d]+)");
            var match = r.Match(sprite.name);
            int sizePx = 0;
            var iconName = "";
            if (match.Success)
            {
                // A suffix that names no folder moves the sprite to folder 0 under its full name
                // plus "_0". "gear_48" is stored as "gear_48_0" in folder 0, "gear_64" stays
                // "gear_64" in folder 64, and "logo_0" stays "logo_0" in folder 0.
                sizePx = Convert.ToInt32((match.Groups[1].Value));
                if (sizePx != 0 && !dict_icons.ContainsKey(sizePx))
                {
                    sizePx = 0;
                    iconName = sprite.name + "_0";
                }
                else
                {
                    iconName = sprite.name;
                }
            }
            else
            {
                // Names with no numeric suffix become unsized icons, so "wrench" is stored as
                // "wrench_0" in folder 0.
                iconName = sprite.name + "_0";
            }

            // The hash includes the size suffix, so a lookup must append "_" plus the folder size;
            // the string overloads of getIcon do this.
            var iconHash = GameRoot.generateStringHash64(iconName);
            // A later sprite that resolves to the same name and folder is logged and skipped, so
            // the first one loaded wins. For example, "gear_48" and an unsized "gear_48_0" would
            // collide in folder 0.
            if (dict_icons[sizePx].ContainsKey(iconHash))
            {
                Debug.LogError($"Icon is not unique: iconName={sprite.name}, sizePx={sizePx}");
            }
            else
            {
                dict_icons[sizePx].Add(iconHash, sprite);
            }
        }

        //Init dissolve materials pool
        for (var i = 0; i < 64; i++)
        {
            // Preallocates 64 separate copies per dissolve type so that getDissolveMaterial
            // normally reuses pooled instances. Each copy can take its own textures and cutoff
            // without changing the linked source material.
            var default_m = new Material(resourceLinker.material_dissolve);
            list_dissolveMaterials_default.Add(default_m);

            var terrain_m = new Material(resourceLinker.material_dissolve_terrain);
            list_dissolveMaterials_terrain.Add(terrain_m);

            var demolition_m = new Material(resourceLinker.material_dissolve_demolition);
            list_dissolveMaterials_demolition.Add(demolition_m);
        }
    }

    /// <summary>
    /// Removes every per-tick sharing entry for all three types. Clearing does not put their
    /// materials back into the pools; a material returns to a pool only through cleanUp or
    /// returnDissolveMaterial.
    /// </summary>
    public static void InitOnGameSceneEntry()
    {
        dict_dissolveMaterialsByMaterialId_default.Clear();
        dict_dissolveMaterialsByMaterialId_demolition.Clear();
        dict_dissolveMaterialsByMaterialId_terrain.Clear();
    }

    // This method will attempt to load an icon of the preferred size - and if it can't find it, it will return 
    // the default size image with the same name.
    public static Sprite getIcon(ulong identifierHash)
    {
        // Looks only in the folder of the current UI preset, so the hash passed in must already
        // carry that folder's size suffix. On a miss it returns the "0_question_mark_0" sprite
        // from folder 0. If the preset folder or that sprite was never registered, the dictionary
        // indexer throws KeyNotFoundException.
        if (dict_icons[GlobalStateManager.getUIPreset().iconPresetFolder].ContainsKey(identifierHash))
        {
            return dict_icons[GlobalStateManager.getUIPreset().iconPresetFolder][identifierHash];
        }

        return dict_icons[0][GameRoot.generateStringHash64("0_question_mark_0")];
    }

    // This method will attempt to load an icon of the size specified - and if it can't find it, it will return 
    // the default size image with the same name.
    public static Sprite getIcon(ulong identifierHash, int overrideIconSize)
    {
        // Same lookup using the caller's size. overrideIconSize must be 0, 64, 96, 128, 256 or
        // 512, or indexing dict_icons throws.
        if (dict_icons[overrideIconSize].ContainsKey(identifierHash))
        {
            return dict_icons[overrideIconSize][identifierHash];
        }

        return dict_icons[0][GameRoot.generateStringHash64("0_question_mark_0")];
    }

    public static Sprite getIcon(string identifier, int overrideIconSize)
    {
        // A null identifier is hashed as an empty name, such as "_64", which normally misses and
        // returns the question-mark sprite.
        if (identifier == null) identifier = "";
        // Builds the stored name, so getIcon("gear", 64) looks up hash("gear_64") in folder 64. An
        // unsized icon is reached with size 0 as "gear_0".
        return getIcon(GameRoot.generateStringHash64(identifier + "_" + overrideIconSize), overrideIconSize);
    }

    public static Sprite getIcon(string identifier)
    {
        if (identifier == null) identifier = "";
        // Uses the same naming with the preset's folder size. An icon registered only in folder 0
        // is not found while the preset uses another size.
        return getIcon(GameRoot.generateStringHash64(identifier + "_" + GlobalStateManager.getUIPreset().iconPresetFolder));
    }

    /// <summary>
    /// Reports whether the identifier exists in the current preset's folder, using the same
    /// name-plus-size hash as getIcon(string). A false result means getIcon(string) would return
    /// the question-mark sprite.
    /// </summary>
    public static bool validateIconIdentifier(string identifier)
    {
        if (identifier == null) identifier = "";
        var iconHash = GameRoot.generateStringHash64(identifier + "_" +
                                                     GlobalStateManager.getUIPreset().iconPresetFolder);

        if (dict_icons[GlobalStateManager.getUIPreset().iconPresetFolder].ContainsKey(iconHash))
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Takes a default-pool material for a dissolve the caller manages itself. The instance gets
    /// placeholder id -1 and is never entered into a sharing table, so the caller has to call
    /// cleanUp to return it. An empty pool is refilled with one fresh copy after a log line.
    /// </summary>
    public static ResourceDB.DissolveMaterialInstance getManualDissolveMaterial(Material baseMat,
        ResourceDB.DissolveMaterialInstance.DissolveDirection dissolveDirection,
        ResourceDB.DissolveMaterialInstance.DissolveType dissolveType, Color default_color)
    {
        if (list_dissolveMaterials_default.Count == 0)
        {
            Debug.Log("[WARNING] Ran out of dissolve materials.");
            list_dissolveMaterials_default.Add(new Material(resourceLinker.material_dissolve));
        }

        var m = list_dissolveMaterials_default[0];
        list_dissolveMaterials_default.RemoveAt(0);

        var temp_gm = new ResourceDB.DissolveMaterialInstance(-1, m, baseMat, dissolveDirection, dissolveType,
            default_color);
        return temp_gm;
    }

    // This function needs to be called on any tick where the player can currently see a dissolving object (this works with respect to the _simulation ticks_)
    // To summarize: Call this method in the OnMineSimulationTick() function in any scripts data thats parent is a ObjectStateData.
    public static Material getDissolveMaterial(int placeholderId, Material baseMat,
        ResourceDB.DissolveMaterialInstance.DissolveDirection dissolveDirection,
        ResourceDB.DissolveMaterialInstance.DissolveType dissolveType, Color default_color,
        bool forceNew = false)
    {
        // Picks the sharing table and pool by type. Any type other than Default, Demolition and
        // Terrain, including DefaultManual, logs an error and then uses the default table and
        // pool.
        var target_dict = dict_dissolveMaterialsByMaterialId_default;
        var target_list = list_dissolveMaterials_default;

        if (dissolveType == DissolveMaterialInstance.DissolveType.Demolition)
        {
            target_dict = dict_dissolveMaterialsByMaterialId_demolition;
            target_list = list_dissolveMaterials_demolition;
        }
        else if (dissolveType == DissolveMaterialInstance.DissolveType.Terrain)
        {
            target_dict = dict_dissolveMaterialsByMaterialId_terrain;
            target_list = list_dissolveMaterials_terrain;
        }
        else if (dissolveType != DissolveMaterialInstance.DissolveType.Default)
        {
            Debug.LogError("MISSING IMPLEMENTATION!");
        }

        // The sharing key is the base material's instance id plus
        // GameRoot.LastProcessedLockstepTickId; a later request for the same base material in the
        // same tick adds its placeholder id and reuses that material. For example, placeholders 7
        // and 9 using one base material in tick 120 both get the material created for 7, and the
        // instance then lists [7, 9]. forceNew skips this reuse.
        if (!forceNew && target_dict.ContainsKey(baseMat.GetInstanceID()) &&
            target_dict[baseMat.GetInstanceID()].ContainsKey(GameRoot.LastProcessedLockstepTickId))
        {
            target_dict[baseMat.GetInstanceID()][GameRoot.LastProcessedLockstepTickId].addPlaceholderId(placeholderId);

            return target_dict[baseMat.GetInstanceID()][GameRoot.LastProcessedLockstepTickId].material;
        }

        // An empty pool is grown by one copy of resourceLinker.material_dissolve after a warning,
        // so the request still succeeds when every pooled material is in use.
        if (target_list.Count == 0)
        {
            Debug.Log("[WARNING] Ran out of dissolve materials.");
            target_list.Add(new Material(resourceLinker.material_dissolve));
        }

        var m = target_list[0];
        target_list.RemoveAt(0);

        // A tick table is created for each base material on first use. It keeps one entry per
        // tick, and nothing in this class removes entries except InitOnGameSceneEntry.
        if (!target_dict.ContainsKey(baseMat.GetInstanceID()))
        {
            target_dict.Add(baseMat.GetInstanceID(),
                new Dictionary<ulong, ResourceDB.DissolveMaterialInstance>());
        }

        // The new instance sets the starting cutoff on the material and, except for Terrain,
        // copies textures from baseMat before the material is returned.
        target_dict[baseMat.GetInstanceID()].Add(GameRoot.LastProcessedLockstepTickId,
            new ResourceDB.DissolveMaterialInstance(placeholderId, m, baseMat, dissolveDirection, dissolveType,
                default_color));
        return m;
    }

    /// <summary>
    /// Returns a material to the pool for its type. Default and DefaultManual share the default
    /// pool, which is where getManualDissolveMaterial and the default path of getDissolveMaterial
    /// take them from. Any other value only logs an error, and the material is not pooled.
    /// </summary>
    public static void returnDissolveMaterial(Material m, ResourceDB.DissolveMaterialInstance.DissolveType dissolveType)
    {
        if (dissolveType is ResourceDB.DissolveMaterialInstance.DissolveType.Default
            or ResourceDB.DissolveMaterialInstance.DissolveType.DefaultManual)
        {
            list_dissolveMaterials_default.Add(m);
        }
        else if (dissolveType == ResourceDB.DissolveMaterialInstance.DissolveType.Demolition)
        {
            list_dissolveMaterials_demolition.Add(m);
        }
        else if (dissolveType == ResourceDB.DissolveMaterialInstance.DissolveType.Terrain)
        {
            list_dissolveMaterials_terrain.Add(m);
        }
        else
        {
            Debug.LogError("MISSING IMPLEMENTATION!");
        }
    }


    /// <summary>
    /// Tracks one pooled dissolve material: its current cutoff value, its direction, its type (used
    /// to return it to the right pool), and the placeholder ids that share it.
    /// </summary>
    [System.Serializable]
    public class DissolveMaterialInstance
    {
        public Material material;
        public DissolveDirection dissolveDirection;
        public DissolveType dissolveType;
        public float dissolveValue;
        /// <summary>
        /// Placeholder ids sharing this material within one tick. A manual instance holds only -1.
        /// </summary>
        public List<int> list_relatedPlaceholderIds = new List<int>();

        /// <summary>
        /// Starts the cutoff at the beginning of the chosen direction, 1 for OneToZero and 0 for
        /// ZeroToOne, and writes it to _DissolveCutoff.
        /// </summary>
        public DissolveMaterialInstance(int placeholderId, Material m, Material baseMat,
            DissolveDirection dissolveDirection, DissolveType dissolveType, Color default_color)
        {
            this.dissolveDirection = dissolveDirection;
            this.dissolveType = dissolveType;

            material = m;
            list_relatedPlaceholderIds.Add(placeholderId);
            if (dissolveDirection == DissolveDirection.OneToZero)
            {
                dissolveValue = 1;
            }
            else
            {
                dissolveValue = 0f;
            }

            m.SetFloat("_DissolveCutoff", dissolveValue);

            // Terrain materials skip texture copying and keep whatever their pooled copy already
            // has.
            if (dissolveType == DissolveType.Default || dissolveType == DissolveType.Demolition ||
                dissolveType == DissolveType.DefaultManual)
            {
                initDissolveMaterial(m, baseMat, default_color);
            }
        }

        /// <summary>
        /// Copies the base material's look onto a dissolve material. The main texture comes from
        /// _MainTex if the shader has that property, otherwise from _Albedo; the tint mask is
        /// copied when the base enables TINT_MASK, and the emission map is copied too.
        /// </summary>
        public static void initDissolveMaterial(Material m, Material baseMat, Color default_color)
        {
            //Main Texture
            Texture mainTexture = null;
            if (baseMat.HasProperty("_MainTex"))
            {
                mainTexture = baseMat.mainTexture;
            }
            else if (baseMat.HasProperty("_Albedo"))
            {
                mainTexture = baseMat.GetTexture("_Albedo");
            }
            else
            {
                Debug.LogWarning("[WARNING] Material Problem, cannot find main tex for " + baseMat.name);
            }

            // The keyword is set or cleared on every call, so a reused pooled material never keeps
            // a tint state from an earlier base material.
            if (baseMat.IsKeywordEnabled("TINT_MASK"))
            {
                m.SetTexture("_TintMask", baseMat.GetTexture("_TintMask"));
                m.SetColor("_TintColor", default_color);
                m.EnableKeyword("TINT_MASK");
            }
            else
            {
                m.DisableKeyword("TINT_MASK");
            }

            // If no main texture was found, m keeps the texture it already had. For a reused pool
            // entry, that is the texture of the previous base material.
            if (mainTexture != null)
            {
                m.SetTexture("_MainTex", mainTexture);
            }

            //Emission Texture
            Texture emissionTexture = null;
            if (baseMat.HasProperty("_EmissionMap"))
            {
                emissionTexture = baseMat.GetTexture("_EmissionMap");
            }

            // Emission is white with the base's emission map and black otherwise, which clears any
            // emission left from an earlier use of the same material.
            if (emissionTexture != null)
            {
                m.SetColor("_EmissionColor", Color.white);
                m.SetTexture("_EmissionMap", emissionTexture);
            }
            else
            {
                m.SetColor("_EmissionColor", Color.black);
            }
        }

        public void addPlaceholderId(int placeholderId)
        {
            list_relatedPlaceholderIds.Add(placeholderId);
        }

        //Returns true, when the removal animation is completed
        public bool advanceDissolveEffect()
        {
            // Moves the value by 0.5 per second toward the end of its direction and clamps it, so
            // a full transition takes 2 seconds, about 120 frames at 60 fps. It uses
            // Time.deltaTime, so that timing holds only when it is called once per frame.
            if (dissolveDirection == DissolveDirection.OneToZero)
            {
                dissolveValue = Mathf.Max(0, dissolveValue - Time.deltaTime * 0.5f);
            }
            else
            {
                dissolveValue = Mathf.Min(1, dissolveValue + Time.deltaTime * 0.5f);
            }

            material.SetFloat("_AdvancedDissolveCutoutStandardClip", dissolveValue);

            // Completion is checked with Mathf.Approximately against the clamped end value, so the
            // method returns true on the frame the clamp is reached and on every later call.
            if (dissolveDirection == DissolveDirection.OneToZero)
            {
                return Mathf.Approximately(dissolveValue, 0);
            }

            return Mathf.Approximately(dissolveValue, 1);
        }

        /// <summary>
        /// After this call the same material can be handed to another caller, so this instance must
        /// stop driving it.
        /// </summary>
        public void cleanUp()
        {
            ResourceDB.returnDissolveMaterial(material, dissolveType);
        }

        public enum DissolveDirection
        {
            ZeroToOne,
            OneToZero,
        }

        /// <summary>
        /// Selects the pool and the sharing table. DefaultManual uses the default pool but no
        /// sharing table.
        /// </summary>
        public enum DissolveType
        {
            Default,
            Demolition,
            Terrain,
            DefaultManual,
        }
    }

    /// <summary>
    /// Per-tick sharing tables. The outer key is the base material's GetInstanceID, and the inner
    /// key is the lockstep tick id in which the material was first requested.
    /// </summary>
    public static Dictionary<int, Dictionary<ulong, DissolveMaterialInstance>>
        dict_dissolveMaterialsByMaterialId_default = new Dictionary<int, Dictionary<ulong, DissolveMaterialInstance>>();

    public static Dictionary<int, Dictionary<ulong, DissolveMaterialInstance>>
        dict_dissolveMaterialsByMaterialId_demolition =
            new Dictionary<int, Dictionary<ulong, DissolveMaterialInstance>>();

    public static Dictionary<int, Dictionary<ulong, DissolveMaterialInstance>>
        dict_dissolveMaterialsByMaterialId_terrain = new Dictionary<int, Dictionary<ulong, DissolveMaterialInstance>>();

    public static MaterialPropertyBlock chunkPropertyBlock = new MaterialPropertyBlock();

    //===========TEXTURE ARRAYS=============
    private static TextureArrayBuilder txArray_albedo = new TextureArrayBuilder(); //Albedos + Specular Strength Tints
    private static TextureArrayBuilder txArray_edgeMask = new TextureArrayBuilder(); //RGB each contain a unique mask type
    private static TextureArrayBuilder txArray_msh = new TextureArrayBuilder(); //Packed normals

    public static TextureArrayBuilder getTxArrayAlbedo()
    {
        return txArray_albedo;
    }

    public static TextureArrayBuilder getTxArrayEdgeMask()
    {
        return txArray_edgeMask;
    }

    public static TextureArrayBuilder getTxArrayMsh()
    {
        return txArray_msh;
    }


    /// <summary>
    /// Registers every terrain block type's textures and then every building part's albedos. It
    /// then finalizes the three arrays and builds the pipe-content array and its material. All
    /// array indices are written back onto the template objects, where later code reads them.
    /// </summary>
    public static void createTextureArrays()
    {
        var singletonAsset = AssetManager.getSingletonAsset<TerrainSingletonTemplate>();

        Texture2D missingSideTexture = singletonAsset.missingSideTexture;
        Texture2D missingMSHTexture = singletonAsset.missingMSHTexture;


        foreach (var terrainBlockType in AssetManager.getAllAssetsOfType<TerrainBlockType>().Values)
        {
            //===DEFAULTS===
            //Register the primary side
            terrainBlockType.txArrayIdx_default = registerTexture(terrainBlockType.texture_abledo, null, txArray_albedo);
            // Missing optional textures fall back to the shared placeholder textures, so those
            // slots always get an index. Only the primary albedo has no fallback; if it is null,
            // registerTexture logs an error and returns 0.
            terrainBlockType.txArrayIdx_default_msh = registerTexture(terrainBlockType.texture_metalHeightSmoothHeight, missingMSHTexture, txArray_msh);

            terrainBlockType.txArrayIdx_sideEdgeMask = registerTexture(terrainBlockType.texture_side_mask, missingSideTexture,
                txArray_edgeMask);
            terrainBlockType.txArrayIdx_sideEdgeMask_msh = registerTexture(terrainBlockType.texture_side_mask_metalSmoothHeight, missingMSHTexture, txArray_msh);

            // Side and bottom indices start as copies of the default ones. The ref overload of
            // registerTexture overwrites them only when the side or bottom texture is non-null, so
            // a flag set without a texture keeps the defaults.
            terrainBlockType.txArrayIdx_side = terrainBlockType.txArrayIdx_default;
            terrainBlockType.txArrayIdx_side_msh = terrainBlockType.txArrayIdx_default_msh;
            //Usually wont exist.. but oh well
            if (terrainBlockType.hasSideTextures)
            {
                registerTexture(terrainBlockType.texture_side_abledo, txArray_albedo, ref terrainBlockType.txArrayIdx_side);
                registerTexture(terrainBlockType.texture_side_metalSmoothHeight, txArray_msh, ref terrainBlockType.txArrayIdx_side_msh);
            }

            terrainBlockType.txArrayIdx_bottom = terrainBlockType.txArrayIdx_default;
            terrainBlockType.txArrayIdx_bottom_msh = terrainBlockType.txArrayIdx_default_msh;
            //Rare
            if (terrainBlockType.hasBottomTextures)
            {
                registerTexture(terrainBlockType.texture_bottom_abledo, txArray_albedo, ref terrainBlockType.txArrayIdx_bottom);
                registerTexture(terrainBlockType.texture_bottom_metalSmoothHeight, txArray_msh, ref terrainBlockType.txArrayIdx_bottom_msh);
            }
        }

        var vtProcessor = AssetProcessorManager.GetAssetProcessor<VoxelTilerProcessor>();

        // Building parts use albedo only. Side and bottom reuse the default index unless their
        // flag is set and the texture exists.
        foreach (var buildableTemplate in ItemTemplateManager.getAllBuildingParts().Values)
        {
            buildableTemplate.buildingPart_txArrayIdx_default =
                (byte)txArray_albedo.addTexture(buildableTemplate.buildingPart_texture_albedo, false);

            if (buildableTemplate.buildingPart_hasSideTextures &&
                buildableTemplate.buildingPart_texture_side_albedo != null)
            {
                buildableTemplate.buildingPart_txArrayIdx_side =
                    (byte)txArray_albedo.addTexture(buildableTemplate.buildingPart_texture_side_albedo, false);
            }
            else
            {
                buildableTemplate.buildingPart_txArrayIdx_side = buildableTemplate.buildingPart_txArrayIdx_default;
            }

            if (buildableTemplate.buildingPart_hasBottomTextures &&
                buildableTemplate.buildingPart_texture_bottom_albedo)
            {
                buildableTemplate.buildingPart_txArrayIdx_bottom =
                    (byte)txArray_albedo.addTexture(buildableTemplate.buildingPart_texture_bottom_albedo, false);
            }
            else
            {
                buildableTemplate.buildingPart_txArrayIdx_bottom = buildableTemplate.buildingPart_txArrayIdx_default;
            }

            // Called once per building part, with the albedo builder, after that part's textures
            // have been added.
            vtProcessor.reserveSpaceInTextureArray(txArray_albedo);
        }

        // Indices are stored as bytes, so the albedo array can hold at most 256 textures, indices
        // 0 to 255. Going over the limit throws before any array is finalized.
        if (txArray_albedo.getTextureCount() > 256)
        {
            throw new Exception("Too many albedo textures!");
        }


        //Close Texture Arrays
        txArray_albedo.finalize();
        txArray_edgeMask.finalize();
        txArray_msh.finalize();

        // The placeholder textures are released only after all three arrays are finalized.
        // releaseBundledTexture leaves them in place when running in the editor.
        releaseBundledTexture(missingSideTexture);
        releaseBundledTexture(missingMSHTexture);

        // Three 512x512 slices with mip chains: slice 0 for empty, 1 for gas and 2 for liquid,
        // filled below.
        txArray_pipeContent_albedo =
            new Texture2DArray(512, 512, 3, GraphicsFormat.RGBA_DXT1_SRGB, TextureCreationFlags.MipChain);

        // Textures are now read only in most places 
        txArray_pipeContent_albedo.Apply(false, true);
        txArray_pipeContent_albedo.wrapMode = TextureWrapMode.Repeat;

        // Dedicated servers skip the copies and leave the array slices unfilled.
        if (!GlobalStateManager.isDedicatedServer)
        {
            // Graphics.CopyTexture copies on the GPU, which still works after Apply made the array
            // non-readable. Each source texture must match the array slice in size and format for
            // the copy to succeed.
            Graphics.CopyTexture(resourceLinker.texture_pipe_empty, 0, txArray_pipeContent_albedo, 0);
            Graphics.CopyTexture(resourceLinker.texture_pipe_gas, 0, txArray_pipeContent_albedo, 1);
            Graphics.CopyTexture(resourceLinker.texture_pipe_liquid, 0, txArray_pipeContent_albedo, 2);
        }


        // Shader.Find looks the shader up by name, so the shader must be included in the build.
        pipeContentMaterial = new Material(Shader.Find("CubeFactory/PipeContentShader"));
        pipeContentMaterial.SetTexture("_txA_albedo", txArray_pipeContent_albedo);
        pipeContentMaterial.enableInstancing = true;
    }

    public static Material pipeContentMaterial;
    private static Texture2DArray txArray_pipeContent_albedo;

    ///<summary>
    /// Needed in MP when no temperature palettes are required, but client has been required to load the
    /// bundles to get side/edge masks.
    ///</summary>
    public static void releaseTextureArraySourceTextures()
    {
        // Releases each block type's metal/height source textures and its side and bottom source
        // textures. Null entries are skipped inside releaseBundledTexture, and nothing is
        // destroyed in the editor.
        foreach (var blockType in AssetManager.getAllAssetsOfType<TerrainBlockType>().Values)
        {
            releaseBundledTexture(blockType.texture_metalHeightSmoothHeight);
            
            releaseBundledTexture(blockType.texture_side_abledo);
            releaseBundledTexture(blockType.texture_side_metalSmoothHeight);

            releaseBundledTexture(blockType.texture_bottom_abledo);
            releaseBundledTexture(blockType.texture_bottom_metalSmoothHeight);
        }

        // The pipe textures come through resourceLinker, so they are unloaded with
        // Resources.UnloadAsset rather than destroyed.
        releaseResourceTexture(resourceLinker.texture_pipe_empty);
        releaseResourceTexture(resourceLinker.texture_pipe_gas);
        releaseResourceTexture(resourceLinker.texture_pipe_liquid);
    }

    private static void releaseResourceTexture(Texture texture)
    {
        if (texture == null) return;

        Resources.UnloadAsset(texture);
    }

    /// <summary>
    /// Only in a player build is the texture destroyed; in the editor the call returns without
    /// doing anything.
    /// </summary>
    private static void releaseBundledTexture(Texture texture)
    {
        if (texture == null) return;

        if (Application.isEditor) return;

        UnityEngine.Object.Destroy(texture);
    }

    /// <summary>
    /// Returns the new array index as a byte, using the texture first and missingTexture as the
    /// fallback. With both null it logs an error and returns 0, which points at the first texture
    /// in the array.
    /// </summary>
    public static byte registerTexture(Texture2D texture, Texture2D missingTexture, TextureArrayBuilder textureArray)
    {
        if (texture != null)
        {
            return (byte)textureArray.addTexture(texture, false);
        }

        if (missingTexture != null)
        {
            return (byte)textureArray.addTexture(missingTexture, false);
        }

        Debug.LogError("Texture/Missing Texture are both null!");
        return 0;
    }

    /// <summary>
    /// Overwrites outputTextureIdx only for a non-null texture, and Unity's bool conversion also
    /// treats destroyed objects as null. Otherwise the caller's preset index is left unchanged.
    /// </summary>
    public static void registerTexture(Texture2D texture, TextureArrayBuilder textureArray,
        ref byte outputTextureIdx)
    {
        if (texture)
        {
            outputTextureIdx = (byte)textureArray.addTexture(texture, false);
        }
    }
}
