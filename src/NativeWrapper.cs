/*
 * Pushes the game's managed template data into the FoundryNative library through P/Invoke calls.
 * registerNativeLibData walks each template collection from ItemTemplateManager, plus liquids from
 * AssetManager, in a fixed order: a register call per template, then add and set calls keyed by
 * the same id, then a finalize call for items and buildable objects, and finally
 * templateManager_postProcess. registerNativeLibDataPostProcess is a separate entry point that
 * sends data tied to the running game: recipe unlocked state from research, biome links to special
 * world objects and critters, and growable terrain for world decor. Several native calls return
 * indices, for fluid boxes, modular connection nodes and assembly line parts, and the calls that
 * follow must pass those indices back. A missing referenced template is usually sent as id 0, and
 * each managed bool is mapped to IOBool.iotrue or IOBool.iofalse before it crosses.
 */
using RENMETIX;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

#pragma warning disable CA1401 // DllImport should not be in a visible method

/// <summary>
/// Static holder for the FoundryNative entry points and the routines that feed them. It keeps no
/// fields of its own, so all state lives in the managed template managers and in the native
/// library. Each extern resolves to a native export of the same name in the FoundryNative library,
/// the DllImport default. Three externs are public: the app-start initializer, the recipe unlock
/// setter and the crafting tag registrar, so code outside this class may call them. The rest are
/// reached only through the methods below.
/// </summary>
public static class NativeWrapper
{
#pragma warning disable IDE1006 // Naming Styles #################################################################

    //#################################################################

    [DllImport("FoundryNative")] public static extern void templateManager_initialize_appStart();

    //#################################################################

    [DllImport("FoundryNative")] private static extern void templateManager_initialize_gameStart();

    //#################################################################

    [DllImport("FoundryNative")] 
    private static extern void templateManager_registerItemTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , string name
        , string nameLocalized
        , uint stackSize
        , uint toggleableModeType
        , IOBool skipForRunningIdxGeneration
        , int runningIdx_all
        , long burnable_fuelValueKJ_fpm
        , ulong burnable_residualItemTemplateId
        , uint burnable_residualItemTemplate_count
        , Vector3 meshScale
        , uint minecartMaterialIdx
        , uint itemDestroyFlags
        , uint warehouse_stackSize
        , ulong rubble_recyclingResultId
        , int dataSignalIdx_all
    );

    /// <summary>
    /// Takes one flag value per call. registerItemTemplatesAtNativeLib calls it once for each
    /// ItemTemplateFlags value set on an item, so an item with three flags set produces three
    /// calls.
    /// </summary>
    [DllImport("FoundryNative")] private static extern void templateManager_setItemTemplateFlag(ulong id, uint flag);

    /// <summary>
    /// Links an item to a buildable object template. itemModeIdx is 0 for a default-mode item. For
    /// a toggleable item it is the zero-based position of the mode in toggleableModes, as
    /// linkItemTemplatesWithBuildableObjectTemplates counts it.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_setBuildableObjectTemplate(ulong id, ulong botId, int itemModeIdx);

    //-----------------------------------------------------------------

    [DllImport("FoundryNative")]
    private static extern void templateManager_itTypeSpecific_railMiner(ulong id
                    , int minecart_speedInSlotsPerTick
                    , int railMiner_speedInSlotsPerTick
                    , int slotLength);
    
    /// <summary>
    /// Adds one terrain block type as a mining target of a rail miner item. It is called once per
    /// entry of railMiner_terrainTargetList in the second item pass, which runs after the terrain
    /// block types are registered.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_itTypeSpecific_railMiner_addMiningTarget(ulong id, ulong tbtId);

    //-----------------------------------------------------------------

    [DllImport("FoundryNative")]
    private static extern void templateManager_itTypeSpecific_alStart_setALOT(ulong id
                , ulong alotId
                , ulong sellItemTemplateId);

    /// <summary>
    /// categoryHash is computed at the call site by hashing the crafting tag identifier with
    /// GameRoot.generateStringHash64. It is not read from a tag object.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_itTypeSpecific_registerAutoProducerRecipe(ulong id
                , ulong categoryHash
                , ulong craftingRecipeId);

    /// <summary>
    /// Used for items flagged SALES_ITEM or SALES_ITEM_ASSEMBLY_LINE. The currency travels as its
    /// item template id, together with an amount and a sky platform base capacity.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_itTypeSpecific_registerSalesItemData(ulong id
                , ulong currencyItemTemplateId
                , uint currencyAmount
                , long skyPlatformBaseCapacity);

    /// <summary>
    /// Used for items flagged SALES_CURRENCY. Only the sky platform base capacity travels with it.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_itTypeSpecific_registerSalesCurrencyData(ulong id, long skyPlatformBaseCapacity);

    /// <summary>
    /// Closes the first-pass sequence for an item. Flag, rail miner, assembly line starter, auto
    /// producer and sales calls come before it. Rail miner mining targets and buildable object
    /// links are sent after it, by later passes.
    /// </summary>
    [DllImport("FoundryNative")] private static extern void templateManager_finalizeItemTemplate(ulong id);

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerBuildableObjectTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , ulong parentItemTemplateId
        , int type
        , int simulationType
        , byte simulationSleepFlags
        , IOBool simTypeSleep_initial
        , v3i size
        , IOBool hasToBeOnFoundation
        , IOBool floorShouldOutlineBuilding
        , int foundationConnection
        , IOBool isSuperBuilding
        , IOBool canBeDestroyedByDynamite
        , IOBool spawnFlyingDebrisWhenExploding
        , IOBool canBeRotatedAroundXAxis
        , int powerSubType
        , long genericEnergyConsumption_kjPerTick
        , IOBool hasEnergyGridConnection
        , int powerProducer_drawPriority
        , IOBool hasPoleGridConnection
        , int poleGrid_connectionRange
        , v3i poleGrid_connectorOffset
        , int poleGrid_maxConnections
        , int poleGrid_reservedConnections
        , int poleGridType
        , int poleGridConnectionMatrix
        , IOBool areLoadersDisabled
        , IOBool hasPipeLoaderSupport
        , IOBool hasFuelManagerSolid
        , int loaderLevel
        , IOBool hasLightSource
        , IOBool hasIntraBuildingWalkways
        , IOBool isVisibleOnMap
        , byte mapColorPriority
        , IOBool skipForRunningIdxGeneration
        , int runningIdx_all
        , int runningTypeIdx_energyProducer
        , int runningTypeIdx_transformer
        , IOBool hasAdjacentWalkwayOverrides
        , int powerComponentType
        , byte defaultObjectColor_r
        , byte defaultObjectColor_g
        , byte defaultObjectColor_b
        , int trackingId
    );

    /// <summary>
    /// The AABB struct is passed by value, so BuildableObjectTemplate.AdditionalAABB3D must keep a
    /// field layout the native side can read. The struct is also used for strut pillar AABBs.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_bot_registerAdditionalAABB(ulong id, BuildableObjectTemplate.AdditionalAABB3D additionalAABB);

    /// <summary>
    /// One call per entry of a buildable object's blockedLoaderPositions.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_bot_registerBlockedLoaderPosition(ulong id, v3i blockedPosition);

    /// <summary>
    /// LightEmitter is passed by value. The caller makes these calls only when lightEmitters is
    /// non-null and non-empty.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_bot_registerLightEmitter(ulong id, BuildableObjectTemplate.LightEmitter lightEmitter);

    /// <summary>
    /// The type, orientation and override flag enums are narrowed to byte at the call site before
    /// being passed here.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_bot_registerIntraBuildingWalkwayData(ulong id, byte type, v3i pos, byte orientation, byte overrideFlags);

    /// <summary>
    /// Receives one slot type per call. The item buffer map is flattened row by row, then slot by
    /// slot, so the order of the calls is the order of the slots in the map.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_bot_addItemBufferMapEntry(ulong id, byte value);

    /// <summary>
    /// fuelTypeFlags is fme_fuelFlags narrowed to a byte. A missing locked template is sent as 0.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_bot_enableFuelManagerElemental(ulong id, byte fuelTypeFlags, ulong lockedElementTemplateId);

    /// <summary>
    /// Same shape as the intra-building walkway call. It is fed from adjacentWalkwayOverridesPos
    /// when hasAdjacentWalkwayOverrides is set.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_bot_registerAdjacentWalkwayOverrides
    (
          ulong id
        , byte type
        , v3i pos
        , byte orientation
        , byte overrideFlags
    );

    /// <summary>
    /// Registers a train loading station with its item type as a byte and two track search offsets.
    /// Its compatible tracks are added by the calls that follow.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_trainLoadingStation
    (
          ulong id
        , byte type
        , v3i trackPos01
        , v3i trackPos02
    );

    /// <summary>
    /// Appends a compatible track template. The order of these calls defines the compatibleIdx that
    /// the orientation call below refers to.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_trainLoadingStation_addCompatibleTrackTemplate(ulong id, ulong trackTemplateId);

    /// <summary>
    /// compatibleIdx is the zero-based position of the track among the preceding
    /// addCompatibleTrackTemplate calls for the same station. stationOrientationY runs from 0 to 3.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_trainLoadingStation_addCompatibleTrackTemplateOrientation
    (
          ulong id
        , uint compatibleIdx
        , uint stationOrientationY
        , uint supportedOrientationVarian
    );

    /// <summary>
    /// Closes the buildable object sequence begun by
    /// templateManager_registerBuildableObjectTemplate. It is called even when the object has no
    /// prefab.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_finalizeBuildableObjectTemplate(ulong id);

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerElementTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , string name
        , int runningIdx_all
        , int dataSignalIdx_all
    );

    /// <summary>
    /// Called only for element templates flagged FUEL. A missing residual element is sent as 0, and
    /// fuelFlag is fuel_flags narrowed to a byte.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_setElementTemplateAsFuel
    (
          ulong id
        , long burnable_fuelValueKJPerL_fpm
        , ulong burnable_residualElementTemplateId
        , float burnable_residualAmountPerL
        , byte fuelFlag
        , float fuel_minViableVolumeL
    );

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerCraftingRecipe
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , string name
        , long timeMs
        , int recipePriority
        , int runningIdx_all
    );

    /// <summary>
    /// One call per hash in a recipe's tagHashes.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addCraftingRecipeTagHash(ulong id, ulong tagHash);

    /// <summary>
    /// isInput separates ingredients from products. For both inputs and outputs,
    /// outputPercentage_fpm receives the recipe IO's percentage_fpm cast to int.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addCraftingRecipeItemTemplateIO
    (
          ulong id
        , IOBool isInput
        , ulong itemTemplateId
        , uint count
        , int outputPercentage_fpm
    );

    /// <summary>
    /// amount is the long value stored in the recipe's elemental input or output dictionary.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addCraftingRecipeElementTemplateIO(ulong id
                    , IOBool isInput
                    , ulong elementTemplateId
                    , long amount);

    /// <summary>
    /// Public, so game code elsewhere can change a recipe's unlocked state. In this class it is
    /// called from registerCraftingRecipesUnlockedStateAtNativeLib with each recipe's isResearched
    /// result.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void templateManager_setCraftingRecipeUnlockedState(ulong id, IOBool isUnlocked);

    /// <summary>
    /// Public entry point. registerNativeLibData calls it through registerCraftingTagsAtNativeLib,
    /// ahead of every other template kind.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void templateManager_registerCraftingTag(ulong id
                    , string identifier
                    , ulong modId
                    , string modIdentifier
                    , int runningIdx_all);

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerBlastFurnaceMode
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , string name
        , ulong wasteGasTemplateId
        , long wasteGasAmount
        , ulong slagTemplateId
    );

    /// <summary>
    /// This class sends only blast furnace inputs through this call, with isInput set to iotrue.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addBlastFurnaceModeItemTemplateIO(ulong id
                        , IOBool isInput
                        , ulong itemTemplateId
                        , uint count);

    /// <summary>
    /// This class sends only blast furnace outputs through this call, with isInput set to iofalse.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addBlastFurnaceModeElementTemplateIO(ulong id
                        , IOBool isInput
                        , ulong elementTemplateId
                        , long amount);

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerTrainTrackTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , string name
        , ulong trackSetId
        , long slotWidth
    );

    /// <summary>
    /// Appends an empty orientation variant to a track. The data and AABB calls that follow address
    /// it by its zero-based position, orientationVariantIdx.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addTrainTrackTemplateOrientationVariant(ulong id);

    /// <summary>
    /// In this class connPointIdx is 0 or 1, one call for each of a variant's two connection
    /// points.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addTrainTrackTemplateOrientationVariantData
    (
          ulong id
        , uint orientationVariantIdx
        , uint connPointIdx
        , v3i anchorPoint
        , v3i connectorSearchPoint
        , int connectionAngleValue
    );

    /// <summary>
    /// TrackAABB travels by value. There is one call per entry of a variant's list_aabbs.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addTrainTrackTemplateOrientationAABB(ulong id
                , uint orientationVariantIdx
                , TrainTrackTemplate.TrackAABB trackAABB);

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerTrainVehicleTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , string name
        , ulong trackSetId
        , long slotLength
        , long bogieLengthInSlots
        , long bogieDistanceToEnd
        , long maxSpeedInSlotsPerTick
    );

    /// <summary>
    /// dataSignalIdx is the template's _dataSignalIdx_all.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_registerDataSignalTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , string name
        , int dataSignalIdx
    );

    /// <summary>
    /// slotCount comes from the template's storage_slotSize.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_storageEntity(ulong id, uint slotCount);

    /// <summary>
    /// managedGoIdx receives droneTransport_dronePrefabIdx cast to uint. type is passed through as
    /// a byte.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_droneTransport(ulong id
                    , IOBool isStartStation
                    , long energyConsumptionPerSecondFlightTime_kj_fpm
                    , long energyRechargeRatePerSecond_kj_fpm
                    , float travelSpeed_mPerSec
                    , float rotationSpeedDegreePerSec
                    , uint managedGoIdx
                    , float droneYOffset
                    , byte type);

    /// <summary>
    /// fixedCraftingRecipeId is 0 when the producer has no fixed recipe. The audio index may have
    /// just been refreshed by registerAudioClipForNativeAccess at the call site.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_producerEntity
    (
          ulong id
        , uint recipeTypeMode
        , long recipeTimeModifier
        , ulong fixedCraftingRecipeId
        , int audioClipIdx_customItemFinishSound
    );

    /// <summary>
    /// Called once per tag hash in producer_rt_tags, after the producer entity call for the same
    /// id.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_producerEntity_pushTagHash(ulong id, ulong tagHash);

    /// <summary>
    /// tagHash is the 64-bit hash of autoProducer_recipeType_tag.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_autoProducerEntity
    (
          ulong id
        , ulong tagHash
        , long recipeTimeModifier
        , int audioClipIdx_customItemFinishSound
    );

    /// <summary>
    /// A missing locked burnable item is sent as 0.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_lvgGenerator(ulong id
                            , ulong lockedBurnableTemplateId
                            , long transmissionRate_kjPerS_fpm
                            , long efficiency_fpm);

    /// <summary>
    /// tbtId is the id of the terrain block type stored in terrainBlock_tbt.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_terrainBlock(ulong id, ulong tbtId);

    /// <summary>
    /// slopePartnerId is read from conveyor_slopePartner.id for every conveyor, whether or not
    /// isSlope is set.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_conveyor
    (
          ulong id
        , IOBool isSlope
        , ulong slopePartnerId
        , int speedInSlotsPerTick
    );

    /// <summary>
    /// The balancer's speed is read from the same conveyor_speed_slotsPerTick field that conveyors
    /// use.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_conveyorBalancer(ulong id, int speedInSlotsPerTick);

    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_loader
    (
          ulong id
        , v3i localBeltOffset
        , int ticksPerAction
        , long idlePowerConsumption_kjPerS
        , IOBool isFilter
    );

    /// <summary>
    /// Followed by one allowed-pipe-group call per group identifier of the pipe loader.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_pipeLoader
    (
          ulong id
        , long maxThroughputPerTickInLiter
        , long idlePowerConsumption_kjPerS
        , v3i fluidBoxPositionOrigin_localOffset
        , v3i fluidBoxPositionTarget_localOffset
        , v3i buildingPosition_localOffset
    );

    /// <summary>
    /// groupId is the 64-bit hash of a pipe group identifier. Fluid box connectors hash their group
    /// identifiers the same way, so equal identifiers give equal group ids.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_pipeLoader_registerAllowedPipeGroup(ulong id, ulong groupId);

    /// <summary>
    /// Capacity is passed as stored in battery_capacityKJ_fpm.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_battery(ulong id, long capacityKJ_fpm);

    /// <summary>
    /// Transmission rate is passed as stored in transformer_transmissionRate_kjPerS_fpm.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_transformer(ulong id, long transmissionRate_kjPerS_fpm);

    /// <summary>
    /// Sends the maximum and minimum output as stored, plus whether the panel has a rotating part.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_solarPanel
    (
          ulong id
        , long outputMax_fpm
        , long outputMin_fpm
        , IOBool rotatingPart
    );

    /// <summary>
    /// visualUpdateFluidBoxTemplateIdx is sent whatever the value of hasVisualUpdate.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_pipe(ulong id, IOBool hasVisualUpdate, uint visualUpdateFluidBoxTemplateIdx);

    /// <summary>
    /// drillOffset is converted to v3i at the call site.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_pumpjack
    (
          ulong id
        , long amountPerSec_fpm
        , v3i drillOffset
        , int maxDrillDepth
    );

    /// <summary>
    /// Fed from burnerGenerator_powerGenertaionRate_kjPerS_fpm and burnerGenerator_efficiency_fpm.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_burnerGenerator(ulong id
                            , long powerGeneration_kjPerS_fpm
                            , long efficiency_fpm);

    /// <summary>
    /// Called for any template with isSuperBuilding set, whatever its type. Loader positions,
    /// levels and level requirements follow.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_superBuilding(ulong id, IOBool refundOnDemolish);

    /// <summary>
    /// One call per entry of superBuilding_allowedLoaderPositions, each converted from Vector3Int
    /// to v3i.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_superBuilding_addAllowedLoaderPosition(ulong id, v3i loaderPos);

    /// <summary>
    /// Appends a level. The level requirement call addresses it by its zero-based position among
    /// these calls.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_superBuilding_addLevel(ulong id, int constructionTimeSec);

    /// <summary>
    /// level is the zero-based index counted by levelIdx in
    /// registerBuildableObjectTemplatesAtNativeLib.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_superBuilding_addLevelRequirement(ulong id
                                , uint level
                                , ulong itemTemplateId
                                , uint amount);

    /// <summary>
    /// Takes the id of the lab's science pack item template.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_researchLab(ulong id, ulong itemTemplateId_sciencePack);

    /// <summary>
    /// dropChance_fpm is passed as stored in dropChancePercentage_fpm.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_worldDecor_addSpecialDrop(ulong id
                                        , ulong itemTemplateId
                                        , uint amount
                                        , long dropChance_fpm);

    /// <summary>
    /// Called from registerNativeLibDataPostProcess, not from the main registration pass.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_worldDecor_addGrowableTerrainBlockType(ulong id
                                        , ulong terrainBlockTypeId);

    /// <summary>
    /// The two dock positions are converted to v3i at the call site.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_droneMiner
    (
          ulong id
        , int oreSearchRadius
        , int itemCapacityPerDrone
        , long miningSpeed_fpm
        , long droneCharge_fpm
        , int droneCount
        , v3i dockPositionInside
        , v3i dockPositionOutside
    );

    /// <summary>
    /// One call per local block the drone miner may traverse, from
    /// droneMiner_list_localBlocksAllowedToBeTraversed.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_droneMiner_addAllowedBlock(ulong id, v3i localOffset);

    /// <summary>
    /// secondsPerSolid_fpm receives the template's dissolver_solidsPerSecond_fpm.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_dissolver(ulong id
                            , float consumptionPerSecond
                            , long secondsPerSolid_fpm
                            , IOBool isElemental);

    /// <summary>
    /// hasDespawnPrefab is worked out from whether worldDecor_despawnPrefab is set, not read from a
    /// stored flag.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_worldDecor
    (
          ulong id
        , IOBool isDynamiteDebris
        , IOBool hasDespawnPrefab
        , IOBool canGrow
        , uint growTimeSec
        , float growStartScale
        , ulong plantSeedItemTemplateId
    );

    /// <summary>
    /// One call per mining yield entry, with the item id and amount.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_worldDecor_addMiningYield
    (
          ulong id
        , ulong itemTemplateId
        , uint amount
    );

    /// <summary>
    /// Fed from freightContainer_speedPerTick and freightElevator_tierID.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_freightElevator(ulong id
                        , int container_speedPerTick
                        , long tierID);

    /// <summary>
    /// Takes exactly two connection points and two search directions, read from index 0 and index 1
    /// of the template arrays.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_minecartTracks(ulong id
                        , v3i connectionPoint0
                        , v3i connectionPoint1
                        , int connectionSearchDirection0
                        , int connectionSearchDirection1
                        , int slotLength);

    /// <summary>
    /// autobuildTrackTemplateId is read from minecartDepot_autobuildTrackTemplate without a null
    /// check.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_minecartTrackDepot
    (
          ulong id
        , v3i connectionPoint
        , int connectionSearchDirection
        , uint miningInventorySlots
        , uint cartInterval_sec
        , ulong autobuildTrackTemplateId
    );

    /// <summary>
    /// structureBOT_id is the id of elevatorStation_structureBOT.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_elevatorStation(ulong id, ulong structureBOT_id);

    /// <summary>
    /// splineDataContainerId names a spline container registered earlier by
    /// registerItemTemplatesAtNativeLib, which runs before the buildable object pass.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_AL_Start(ulong id
                            , uint slotLength
                            , uint speedInSlotsPerTick
                            , v3i localOffset_outputOrigin
                            , v3i localOffset_outputTarget
                            , long requiredPowerPerAction_kj
                            , ulong splineDataContainerId);

    /// <summary>
    /// Like the other assembly line calls, the slot lengths receive the template's slotWidth
    /// fields.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_AL_Rail(ulong id
                            , uint slotLength
                            , uint speedInSlotsPerTick
                            , v3i localOffset_inputOrigin
                            , v3i localOffset_inputTarget
                            , v3i localOffset_outputOrigin
                            , v3i localOffset_outputTarget
                            , ulong splineDataContainerId);

    /// <summary>
    /// machineType is al_producer_machineType cast to int, and separate spline containers describe
    /// the input and the output.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_AL_ProducerEntity
    (
          ulong id
        , int machineType
        , uint slotLength_input
        , uint slotLength_output
        , uint speedInSlotsPerTick
        , v3i localOffset_inputOrigin
        , v3i localOffset_inputTarget
        , v3i localOffset_outputOrigin
        , v3i localOffset_outputTarget
        , ulong splineDataContainerId_input
        , ulong splineDataContainerId_output
    );

    /// <summary>
    /// Its interaction points are sent afterwards through the sales AL item warehouse push call.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_AL_EndConsumer
    (
          ulong id
        , uint itemCapacity
        , uint slotLength
        , uint speedInSlotsPerTick
        , v3i localOffset_inputOrigin
        , v3i localOffset_inputTarget
        , ulong splineDataContainerId
    );

    /// <summary>
    /// Three inputs, each with an external and an internal segment, merge into one output. Each
    /// segment has its own slot length, offsets and spline container.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_AL_MergerEntity
    (
          ulong id
        , uint speedInSlotsPerTick
        , uint slotLength_input01
        , uint slotLength_input02
        , uint slotLength_input03
        , uint slotLength_input01_internal
        , uint slotLength_input02_internal
        , uint slotLength_input03_internal
        , uint slotLength_output
        , v3i localOffset_inputOrigin01
        , v3i localOffset_inputTarget01
        , v3i localOffset_inputOrigin02
        , v3i localOffset_inputTarget02
        , v3i localOffset_inputOrigin03
        , v3i localOffset_inputTarget03
        , v3i localOffset_outputOrigin
        , v3i localOffset_outputTarget
        , ulong splineDataContainerId_input01
        , ulong splineDataContainerId_input02
        , ulong splineDataContainerId_input03
        , ulong splineDataContainerId_input01_internal
        , ulong splineDataContainerId_input02_internal
        , ulong splineDataContainerId_input03_internal
        , ulong splineDataContainerId_output
    );

    /// <summary>
    /// One input splits into three outputs, each with its own slot length, offsets and spline
    /// container.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_AL_SplitterEntity
    (
          ulong id
        , uint speedInSlotsPerTick
        , uint slotLength_output01
        , uint slotLength_output02
        , uint slotLength_output03
        , uint slotLength_input
        , v3i localOffset_outputOrigin01
        , v3i localOffset_outputTarget01
        , v3i localOffset_outputOrigin02
        , v3i localOffset_outputTarget02
        , v3i localOffset_outputOrigin03
        , v3i localOffset_outputTarget03
        , v3i localOffset_inputOrigin
        , v3i localOffset_inputTarget
        , ulong splineDataContainerId_output01
        , ulong splineDataContainerId_output02
        , ulong splineDataContainerId_output03
        , ulong splineDataContainerId_input
    );

    /// <summary>
    /// towerModuleBotId and gasExhaustDrainBotId are hashes of buildable object identifiers,
    /// computed at the call site with BuildableObjectTemplate.generateStringHash.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_blastFurnace
    (
          ulong id
        , long speedModifier
        , long outputBuffer_capacityMultiplier_fpm
        , long optimalRunningTemp_fpm
        , long minRunningTemp_fpm
        , ulong elementTemplateId_hotAir
        , int shutdownTimer_base_sec
        , int shutdownTimer_temp_sec
        , long towerModule_capacity
        , long towerModule_speedIncrease
        , ulong towerModuleBotId
        , ulong gasExhaustDrainBotId
        , long towerModule_hotAirConsumptionPercentIncrease_fpm
        , long baseHotAirConsumptionPerTick_fpm
        , long maxHeatLossPerTick_fpm
        , long heatGainPerTick_fpm
        , long speedPercentageAtMinRunningTemp
    );

    /// <summary>
    /// powerDraw_kjPerTick receives the per-second power divided by 60 with integer division.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_resourceConverter
    (
          ulong id
        , IOBool hasAdjacencyBonus
        , long powerReductionPerAdjacentResourceConverter_fpm
        , byte adjacencyBonusAxis
        , long powerDraw_kjPerTick
    );

    /// <summary>
    /// Unlike most calls here, isInput comes before id.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_resourceConverter_addElemental
    (
          IOBool isInput
        , ulong id
        , ulong elementTemplateId
        , long amount
    );

    /// <summary>
    /// One call per speed bonus module, with the module's id, its bonus and the number of ignored
    /// modules.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_resourceConverter_addSpeedBonusModule
    (
          ulong id
        , ulong moduleBotId
        , long speedBonus_fpm
        , int numberOfIgnoredModules
    );

    /// <summary>
    /// towerModuleBOT_id is read from a stored id field, not hashed at the call site.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_frackingTower
    (
          ulong id
        , v3i drillOffset
        , float fluidThroughputPerTowerPerSecond
        , uint maxDrillLength
        , ulong towerModuleBOT_id
        , uint powerConsumptionPercentagePerOptionalTowerModule
    );

    /// <summary>
    /// Base capacity and capacity per tower are floats, in liters as the field names state.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_modularFluidTank(ulong id
                            , float baseCapacity_l
                            , ulong towerModuleBOT_id
                            , ulong topModuleBOT_id
                            , float fluidCapacityPerTower);

    /// <summary>
    /// Called once per entry of escalator_localForwardDirection, with all other arguments repeated.
    /// A template with two directions therefore registers twice under the same id.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_escalator
    (
          ulong id
        , byte localForwardDirection
        , int escalatorType
        , ulong botGroup_straightId
        , ulong botGroup_slopeUpId
        , ulong botGroup_slopeDownId
        , ulong botGroup_curveLeftId
        , ulong botGroup_curveRightId
        , uint escalatorTier
        , v3i connectionForward_localOffset_origin
        , v3i connectionForward_localOffset_target
        , v3i connectionBackward_localOffset_origin
        , v3i connectionBackward_localOffset_target
    );

    /// <summary>
    /// Followed by one science item call per entry of researchEntity_scienceItemTemplates.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_researchEntity(ulong id
                            , long powerDemand_kjPerSecond_fpm);

    /// <summary>
    /// Takes the id of one science item template.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_researchEntity_addScienceItem(ulong id, ulong scienceItemTemplateId);

    /// <summary>
    /// Called from the buildable object pass, before registerCraftingRecipesAtNativeLib has sent
    /// the recipes themselves.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_baseStationEntity_addCraftingRecipe(ulong id, ulong craftingRecipeId);

    /// <summary>
    /// The two power parameters are computed from per-second values at the call site. The other
    /// arguments pass through unchanged.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_oreVeinMiner
    (
          ulong id
        , uint railMinerSlotLength
        , uint railMinerDrillSlotPadding
        , uint railMinerMoveSpeedSlotsPerTick
        , long ticksPerOre_fpm
        , uint minecartInventorySlotSize
        , uint minecartMoveSpeedSlotsPerTick
        , uint minecartSpawnOffset_toDepot
        , uint minecartSpawnOffset_toMiner
        , uint minecartDespawnDeadzone_toDepot
        , uint minecartDespawnDeadzone_toMiner
        , float minecartRenderingOffsetToDepot
        , float minecartRenderingOffsetToMiner
        , long powerConsumptionPerTickBase_fpm
        , long powerConsumptionPerTickMining_fpm
    );

    /// <summary>
    /// Source and output element ids are read from stored id fields.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_boilerEntity(ulong id
                , ulong elementTemplateId_source
                , ulong elementTemplateId_output
                , float consumptionPerSecond
                , float outputPerSecond
                , long energyRequired_kjPerTick);

    /// <summary>
    /// constructionMaterialContributionPerTick receives the per-second contribution divided by 60
    /// at the call site.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_constructionDronePort
    (
          ulong id
        , long constructionMaterialContributionPerTick
        , uint constructionDroneManagedGoIdx
        , float droneYOffset
        , float droneShip_travelHeight
        , float droneShip_travelSpeed_mPerS
        , float droneShip_travelRotation_degPerS
        , long energyBuffer_kj_fpm
        , long energyConsumptionPerItem_kj_fpm
        , long energyRechargeRate_kjPerS_fpm
    );

    /// <summary>
    /// Drone offsets are added afterwards with the push call below.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_transportDronePort
    (
          ulong id
        , uint transportDroneManagedGoIdx
        , uint droneInventoryCapacity
        , float droneShip_travelHeight
        , float droneShip_travelSpeed_mPerS
        , float droneShip_travelRotation_degPerS
    );

    /// <summary>
    /// One call per entry of transportDronePort_dronePositions.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_transportDronePort_pushDroneOffset(ulong id, v3i droneOffset);

    /// <summary>
    /// recyclingSpeedItemsPerMinute receives the per-second speed times 60.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_constructionWarehouse(ulong id
                    , uint recyclingSpeedItemsPerMinute
                    , long powerDemandRecycling_kjPerS_fpm);

    /// <summary>
    /// Same interaction point shape as the sales warehouse push calls.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_constructionWarehouse_pushInteractionPoint(ulong id
                            , v3i offset
                            , float rotationY
                            , v3i transitionOffset
                            , uint transitionTimerSeconds);

    /// <summary>
    /// The audio index may have just been refreshed from the producer audio clip at the call site.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_greenhouse
    (
          ulong id
        , uint craftingTimeMs
        , uint doubleOutputPercentChance
        , int audioClipIdx_customItemFinishSound
    );

    /// <summary>
    /// isElemental tells whether templateId names an element template or an item template.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_greenhouseInput(ulong id
                                , ulong templateId
                                , uint amount
                                , IOBool isElemental);

    /// <summary>
    /// yieldItemTemplateId is a hash of an item identifier, made with
    /// ItemTemplate.generateStringHash.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_emergencyBeacon(ulong id
                                , uint dropPodManagedGoIdx
                                , ulong yieldItemTemplateId);

    /// <summary>
    /// critterTemplateId is a hash made with CritterTemplate.generateStringHash from an identifier.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_buddyKennel(ulong id
                        , ulong critterTemplateId
                        , v3i critterPos_localOffset);

    /// <summary>
    /// The two module ids are hashes of buildable object identifiers.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_scanningEntity(ulong id
                            , uint scanRange
                            , uint secondsPerChunk
                            , uint scanRangeAddPerModule
                            , uint additionalScanSpeedPercentagePerModule
                            , ulong botId_speedModule
                            , ulong botId_rangeModule
                            , uint additionalPowerConsumptionPercentagePerOptionalModule);

    /// <summary>
    /// optinalCoolingTemplateId is read from nppReactor_optionalCoolingLiquidTemplate.id.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_nppReactorEntity
    (
          ulong id
        , ulong coolingTemplateId
        , uint coolingDemandPerTick
        , ulong optinalCoolingTemplateId
        , ulong outputTemplateId
        , uint outputPerTick
        , uint targetTemperature
    );

    /// <summary>
    /// One call per elemental input of the reactor.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_registerNppReactorEntityInput(ulong id, ulong templateId, uint amount);

    /// <summary>
    /// Interaction points are added with the matching push call below.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_salesItemWarehouse(ulong id, uint itemCapacity);

    /// <summary>
    /// One call per entry of salesItemWarehouse_interactionPoints.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_salesItemWarehouse_pushInteractionPoint(ulong id
                                    , v3i offset
                                    , float rotationY
                                    , v3i transitionOffset
                                    , uint transitionTimerSeconds);

    /// <summary>
    /// Interaction points are added with the matching push call below.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_salesCurrencyWarehouse(ulong id, uint itemCapacity);

    /// <summary>
    /// One call per entry of salesCurrencyWarehouse_interactionPoints.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_salesCurrencyWarehouse_pushInteractionPoint(ulong id
                                            , v3i offset
                                            , float rotationY
                                            , v3i transitionOffset
                                            , uint transitionTimerSeconds);

    /// <summary>
    /// Fed from the interaction points of AL_EndConsumer objects.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_salesALItemWarehouse_pushInteractionPoint(ulong id
                                    , v3i offset
                                    , float rotationY
                                    , v3i transitionOffset
                                    , uint transitionTimerSeconds);

    /// <summary>
    /// signalCount and mode are passed as stored bytes.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_botTypeSpecific_dataSource(ulong id
                        , byte signalCount
                        , byte mode);

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_addTerrainBlockType
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , string name
        , byte byteIdx
        , IOBool destructible
        , ulong yieldItemOnDigId
        , ulong oreYieldId
        , float map_r
        , float map_g
        , float map_b
        , IOBool geologicalScanner_showOnScan
        , byte texIdx_default
        , byte texIdx_side
        , byte texIdx_bottom
        , int requiredMiningHardnessLevel
        , int rm_ticksPerItem
        , ulong rm_miningYieldItemTemplateId
        , int rm_totalYield
        , ulong oreVeinMineable_yieldItemTemplateId
    );

    /// <summary>
    /// byteIdx is the liquid's key in GameRoot.LiquidIdxLookupTable, and each of the four map
    /// colors is wrapped in a NativeColor.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addLiquidTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , string name
        , ulong elementTemplateId
        , byte byteIdx
        , NativeColor mapColor0
        , NativeColor mapColor1
        , NativeColor mapColor2
        , NativeColor mapColor3
    );

    /// <summary>
    /// Registers an empty layer by id. Its data entries and decor pointers are appended after it.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addBiomeLayer(ulong id);

    /// <summary>
    /// Reached only through templateManager_registerBiomeLayerWithBiomeWrapper.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_registerBiomeLayerWithBiome(ulong layerId, ulong biomeId);

    /// <summary>
    /// The noise parameters mirror those of templateManager_setNoiseFromNoiseTemplate, minus domain
    /// warp. The terrain types are byte indices from the terrain lookup table.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addBiomeLayerData
    (
          ulong id
        , uint type
        , uint vegetationChancePerBlockPercent
        , IOBool noiseBasedPlacement
        , int noiseSeed
        , uint noiseType
        , uint fractalType
        , float frequency
        , int octaves
        , float lacunarity
        , float weightedStrength
        , float gain
        , float pingPongStrength
        , uint cellularDistanceFunction
        , uint cellularReturnType
        , float cellularJitter
        , float noiseCutOffValue
        , ulong subLayerId
        , IOBool noiseBasedTerrainSpawn
        , byte topTerrainType
        , byte groundTerrainType
        , byte underwaterTopTerrainType
        , IOBool excludeWorldDecorEntity
        , IOBool excludeWorldDecorVegetation
        , IOBool hasNoiseBasedLiquid
        , ulong liquidTemplateId
        , uint maxLiquidDepth
    );

    /// <summary>
    /// layerDataIdx is the zero-based position of the layer data entry within its layer. decorPtr
    /// is the native-sized pointer returned by WorldDecorGenerationSystem.getDecorPtrForBiomeLayer.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addBiomeLayerDecor
    (
          ulong id
        , uint layerDataIdx
        , nint decorPtr
        , int biomeLayerType
    );

    /// <summary>
    /// Called once per TerrainTypeFlags value set on the terrain block type.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_setTerrainBlockTypeFlag(ulong id, int flag);

    /// <summary>
    /// Called once per DecorFlags value set on the terrain block type.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_setTerrainBlockTypeDecorFlag(ulong id, int flag);

    /// <summary>
    /// Marks a buildable object as modular. Its connection nodes, limits, item costs and rubble are
    /// sent after it.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_setAsModularBuilding
    (
          ulong id
        , byte modularBuildingType
        , v3i localSearchAnchor
        , uint amountItemCost
        , uint managedConstructionSiteGO_idx
        , IOBool requirePCMModule
    );

    /// <summary>
    /// Returns the index of the new connection node. The node data calls for that node pass it
    /// back.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern uint templateManager_registerModularBuildingConnectionNode(ulong id);

    /// <summary>
    /// Returns the index of the new node data within nodeIdx. The position data call uses it.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern uint templateManager_registerModularConnectionNodeData(ulong id, uint nodeIdx, ulong botId);

    /// <summary>
    /// Addresses one node data entry by both node index and node data index.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_registerModularConnectionNodeData_PositionData
    (
          ulong id
        , uint nodeIdx
        , uint nodeDataIdx
        , v3i pos
        , int orientationY
    );

    /// <summary>
    /// One call per module limit of a Base modular building.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_registerModularBuildingLimit
    (
          ulong id
        , ulong botId
        , int minAmount
        , int maxAmount
    );

    /// <summary>
    /// One call per item cost of a ModularEntityModule.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_registerModularItemCost(ulong id, ulong itemTemplateId, uint amount);

    /// <summary>
    /// One call per rubble entry of a ModularEntityModule.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_registerModularDemolishRubble(ulong id
                            , ulong itemTemplateId
                            , uint amount);

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_enableComponent_ConveyorConnectionManager(ulong id);

    /// <summary>
    /// The code calls templateManager_enableComponent_ConveyorConnectionManager for the same id
    /// before any of these connections.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_component_ConveyorConnectionManager_registerConnection
    (
          ulong id
        , v3i conveyorPosition
        , v3i localConnectionPoint
        , IOBool isInput
    );

    /// <summary>
    /// strutPillarBotId is the hash of sm_strutPillarBotIdentifier.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_enableComponent_StrutManager(ulong id, ulong strutPillarBotId);

    /// <summary>
    /// One call per strut pillar AABB, passed by value.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_component_StrutManager_registerStrutPillarAABB(ulong id
                                                , BuildableObjectTemplate.AdditionalAABB3D additionalAABB);

    /// <summary>
    /// Enabled before any data system connection is registered for the object.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_enableComponent_DataSystemManager(ulong id);

    /// <summary>
    /// sideFlag receives the connection's connectorFlag cast to uint.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_component_DataSystemManager_registerConnection
    (
          ulong id
        , v3i localOffset
        , uint sideFlag
    );

    /// <summary>
    /// Enabling the component comes before any fluid box registration for the same id.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_enableComponent_FluidBoxManager(ulong id, IOBool sendUpdateEventsForRegularFluidBoxes);

    /// <summary>
    /// Returns the index of the new fluid box. The connectors added next for that box pass it back
    /// as fluidBoxIdx.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern uint templateManager_component_FluidBoxManager_registerFluidBox(ulong id, float capacity_l);

    /// <summary>
    /// groupId is a 64-bit hash of the connector's group identifier.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_component_FluidBoxManager_registerFluidBoxConnector
    (
          ulong id
        , uint fluidBoxIdx
        , ulong groupId
        , v3i localOffset
        , uint connectorFlag
    );

    /// <summary>
    /// Returns the index of the new IO fluid box for its connectors. fixedTemplateId is 0 when no
    /// element is fixed.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern uint templateManager_component_FluidBoxManager_registerIOFluidBox(ulong id
                                                , byte type
                                                , byte transferSpeedType
                                                , float capacity_l
                                                , float transferRatePerSecond_l
                                                , IOBool isInput
                                                , ulong fixedTemplateId);

    /// <summary>
    /// Each IO connector has an origin and a target offset, unlike regular connectors, which have
    /// one offset and a flag.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_component_FluidBoxManager_registerIOFluidBoxConnector
    (
          ulong id
        , uint fluidBoxIdx
        , ulong groupId
        , v3i localOffset_origin
        , v3i localOffset_target
    );

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerSplineDataContainerTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , uint amountPoints
    );

    /// <summary>
    /// Each point is sent in three forms at once: a v3 position, its v3_fpm counterpart and a
    /// Quaternion orientation, all read at the same index.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addSplineDataContainerPoint
    (
          ulong id
        , uint ovIdx
        , v3 point
        , v3_fpm point_fpm
        , Quaternion quaternion
    );

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerResearchTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , uint flags
        , int miningHardness_unlockedLevel
        , uint secondsPerScienceItem
        , ulong manuelEndlessResearchId
    );

    /// <summary>
    /// itemCount is the research input's int value cast to uint.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_researchTemplate_addResearchRequirement(ulong id
                                    , ulong scienceItemTemplateId
                                    , uint itemCount);

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerOreVeinTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , ulong outerLayerBlockTypeId
        , ulong mineableBlockTypeId
        , ulong coreBlockTypeId
        , ulong requiredMiningFluidElementTemplateId
        , float requiredMiningFluid_literPerMinutePerMiner
        , NativeColor mapColor
        , uint spawnChancePerOreChunk
        , IOBool hasFixedVein
        , int fixedVein_startChunkX
        , int fixedVein_startChunkZ
        , int fixedVein_endChunkX
        , int fixedVein_endChunkZ
    );

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerAssemblyLineObjectTemplate(ulong id
                                        , string identifier
                                        , ulong modId
                                        , string modIdentifier
                                        , ulong parentItemTemplateId);

    /// <summary>
    /// Returns the index of the part just added. Its color variants are registered against that
    /// index.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern uint templateManager_addAssemblyLineObjectPart(ulong id, ulong partId, IOBool isInitialPart, long requiredPowerForPainting_kj_fpm);

    /// <summary>
    /// paintElementTemplateId is 0 when the variant has no paint element.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addAssemblyLineObjectPartColorVariant
    (
          ulong id
        , uint partIdx
        , ulong colorVariantId
        , int meshMaterialCombinationIdx
        , ulong paintElementTemplateId
        , long amountLiquidRequired_l_fpm
    );

    /// <summary>
    /// stageId is the 64-bit hash of the stage identifier.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addAssemblyLineObjectAssemblyStage(ulong id, ulong stageId);

    /// <summary>
    /// stageId must match the hash passed to templateManager_addAssemblyLineObjectAssemblyStage.
    /// relatedProducerActionId is 0 when the action has no producer action.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addAssemblyLineObjectAssemblyStageAction(ulong id
                                        , ulong stageId
                                        , ulong stageActionId
                                        , ulong relatedProducerActionId);

    /// <summary>
    /// parentStageActionId is the hash of the enclosing action's identifier, so nested actions are
    /// keyed by their parent action and not by their stage.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addAssemblyLineObjectAssemblyStageAction_nested(ulong id
                                                            , ulong parentStageActionId
                                                            , ulong stageActionId
                                                            , ulong relatedProducerActionId);

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerAssemblyLineProducerActionTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , ulong parentAlotId
        , long powerCost_kj_fpm
        , int partIdxToAttach
    );

    /// <summary>
    /// One call per required item of a producer action.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addAssemblyLineProducerActionItemRequirement(ulong id, ulong itemTemplateId, uint amount);

    /// <summary>
    /// One call per required element of a producer action, with a long amount.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addAssemblyLineProducerActionElementRequirement(ulong id, ulong elementTemplateId, long amount);

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerSpecialWorldObjectTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , ulong botId
        , uint minSpawnRangeInMeter
        , uint maxSpawnRangeInMeter
        , long spawnChancePerChunkInPercent
        , IOBool canSpawnOnLand
        , IOBool canSpawnInWater
        , IOBool canSpawnInEveryBiome
    );

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerSkyPlatformUpgradeTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , uint flags
        , IOBool isEndless
        , ulong narrativeTriggerHash
        , uint powerRequirement_mw
        , uint powerIncrease_mw
        , uint constructionDroneIncrease
    );

    /// <summary>
    /// requirementId is the id of another sky platform upgrade template.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addSkyPlatformUpgradeTemplateRequirement(ulong id, ulong requirementId);

    /// <summary>
    /// One call per cost entry, with the item id and amount.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addSkyPlatformUpgradeTemplateCost(ulong id, ulong itemTemplateId, uint amount);

    /// <summary>
    /// requirementId here is a research template id.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_addSkyPlatformResearchTemplateRequirement(ulong id, ulong requirementId);

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerBiomeIdWithSpecialWorldObjectTemplate(ulong id, ulong biomeId);

    /// <summary>
    /// Called only for critter identifiers that resolve to a template.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_registerCritterSpawnPossibilityForBiome(ulong biomeId, ulong critterTemplateId);

    /// <summary>
    /// modId and modIdentifier travel with the noise settings; the template identifier does not.
    /// </summary>
    [DllImport("FoundryNative")]
    private static extern void templateManager_setNoiseFromNoiseTemplate
    (
          ulong id
        , ulong modId
        , string modIdentifier
        , uint noiseUseType
        , uint noiseType
        , uint fractalType
        , float frequency
        , int octaves
        , float lacunarity
        , float weightedStrength
        , float gain
        , float pingPongStrength
        , uint cellularDistanceFunction
        , uint cellularReturnType
        , float cellularJitter
        , uint domainWarpType
        , float domainWarpAmp
    );

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_registerCritterTemplate
    (
          ulong id
        , string identifier
        , ulong modId
        , string modIdentifier
        , string name
        , string nameLocalized
        , uint managedGoIdx
        , byte critterType
        , IOBool canBePickedUp
        , ulong pickUpItemTemplateId
        , byte movementSlowDownModifier
    );

    //#################################################################

    [DllImport("FoundryNative")]
    private static extern void templateManager_postProcess();

#pragma warning restore IDE1006 // Naming Styles #################################################################

    //#################################################################

    public static void registerNativeLibData()
    {
        //#################################################################
        // App Start
        //#################################################################

        templateManager_initialize_gameStart();

        // Crafting tags go first, ahead of the items whose auto producer entries carry tag hashes.
        registerCraftingTagsAtNativeLib();

        // Items are registered before buildable objects, whose registration passes
        // parentItemTemplate.id.
        registerItemTemplatesAtNativeLib();
        // Elements are sent before buildable objects and recipes, which name element ids in fuel
        // managers, fluid boxes and elemental IO.
        registerElementTemplatesAtNativeLib();

        // Every buildable object is registered and finalized here, including its components and
        // type-specific data.
        registerBuildableObjectTemplatesAtNativeLib();

        // Runs once items and buildable objects are both registered, because each call names one
        // of each.
        linkItemTemplatesWithBuildableObjectTemplates();
                

        // Recipes are sent with their tags, item IO and elemental IO after the buildable object
        // pass.
        registerCraftingRecipesAtNativeLib();

        // Blast furnace modes name item and element ids registered above.
        registerBlastFurnaceModeTemplatesAtNativeLib();

        // Sends train tracks and then train vehicles; both carry a track set id.
        registerTrainTemplatesAtNativeLib();

        // Biome layers are sent before terrain block types. Their terrain bytes come from
        // GameRoot.TerrainIdxLookupTable, not from the native library.
        registerBiomeLayersAtNativeLib();
        // Terrain block types with their flags and decor flags.
        registerTerrainBlockTypesAtNativeLib();
        // Liquid templates name element ids that were registered earlier in this method.
        registerLiquidTemplatesAtNativeLib();

        // Rail miner mining targets are sent in this second item pass, after the terrain block
        // types they name have been registered.
        registerItemTemplatesAtNativeLib_secondIteration();

        // Assembly line object templates precede the producer action templates, which carry
        // parentAlot.id.
        registerAssemblyLineObjectTemplatesAtNativeLib();
        registerAssemblyLineProducerActionTemplatesAtNativeLib();

        // Research templates with their science item requirements.
        registerResearchTemplatesAtNativeLib();

        // Ore veins name terrain block types and a mining fluid element sent earlier in this
        // method.
        registerOreVeinTemplatesAtNativeLib();

        // Special world objects are registered here; their biome links are sent by
        // registerNativeLibDataPostProcess.
        registerSpecialWorldObjectTemplateAtNativeLib();

        // Sky platform upgrades name item and research ids registered above.
        registerSkyPlatformUpgradeTemplatesAtNativeLib();
        
        // Noise settings from each noise template.
        setNoisesFromNoiseTemplateAtNativeLib();

        // Critters are registered here; their biome spawn links come later, in the post-process
        // entry point.
        registerCritterTemplatesAtNativeLib();

        // Data signal templates are the last kind sent before the post-process call.
        registerDataSignalTemplatesAtNativeLib();

        //#################################################################

        templateManager_postProcess();
    }

    //#################################################################
    // GameStart
    //#################################################################

    public static void registerNativeLibDataPostProcess()
    {
        // Sends each recipe's unlocked state from isResearched, so it matches research progress at
        // the time of the call.
        registerCraftingRecipesUnlockedStateAtNativeLib();

        // Pairs biomes with special world objects and with critters, all of which
        // registerNativeLibData has already sent.
        registerBiomeIdWithSpecialWorldObjectTemplateAndCritterTemplates();

        // Adds growable terrain block types to world decor objects that can grow.
        registerTerrainBlockTypesForGrowingWorldDecor();
    }

    //#################################################################

    private static void registerItemTemplatesAtNativeLib()
    {
        //-----------------------------------------------------------------
        foreach (SplineDataContainer sdc in ItemTemplateManager.getAllSplineDataContainers().Values)
        {
            // The point count is read from the first orientation variant only. It stays 0 when the
            // variants, the first variant or its points are null, which skips every point call
            // below.
            uint amountPoints = 0;
            if (sdc.orientationVariants != null 
                && sdc.orientationVariants[ 0 ] != null 
                && sdc.orientationVariants[ 0 ].positionPoints != null)
            {
                // A first variant with 12 position points sets amountPoints to 12.
                amountPoints = ( uint )sdc.orientationVariants[ 0 ].positionPoints.Length;
            }

            // The container is registered with its point count before any point is added.
            templateManager_registerSplineDataContainerTemplate(sdc.id
                , sdc.identifier
                , sdc.modId
                , sdc.modIdentifier
                , amountPoints);

            // Walks four orientation variants, indices 0 to 3. Whenever amountPoints is above
            // zero, each variant needs at least that many entries in positionPoints,
            // positionPoints_fpm and orientations, or the indexing throws. With 12 points this
            // makes 48 point calls.
            for (uint ov_i = 0; ov_i < 4; ov_i++)
            {
                for (uint sp_i = 0; sp_i < amountPoints; sp_i++)
                {
                    // ov_i and sp_i select the same point in all three arrays.
                    templateManager_addSplineDataContainerPoint(sdc.id
                        , ov_i
                        , sdc.orientationVariants[ ov_i ].positionPoints[ sp_i ]
                        , sdc.orientationVariants[ ov_i ].positionPoints_fpm[ sp_i ]
                        , sdc.orientationVariants[ ov_i ].orientations[ sp_i ]);
                }
            }
        }

        //-----------------------------------------------------------------
        {
            // Main item pass. Each item is registered, then its flags and type-specific data are
            // sent, then it is finalized, before the next item starts.
            foreach (ItemTemplate kvpItTemplate in ItemTemplateManager.getAllItemTemplates().Values)
            {
                // The non-localized name fills the name parameter and the localized name fills
                // nameLocalized. Null burnable residual and rubble recycling templates are sent as
                // 0.
                templateManager_registerItemTemplate(kvpItTemplate.id
                                            , kvpItTemplate.identifier
                                            , kvpItTemplate.modId
                                            , kvpItTemplate.modIdentifier
                                            , kvpItTemplate.name_nonLocalized
                                            , kvpItTemplate.name
                                            , kvpItTemplate.stackSize
                                            , ( uint )kvpItTemplate.toggleableModeType
                                            , kvpItTemplate.skipForRunningIdxGeneration ? IOBool.iotrue : IOBool.iofalse
                                            , kvpItTemplate._runningTypeIdx_all
                                            , kvpItTemplate.burnable_fuelValueKJ_fpm
                                            , kvpItTemplate.burnable_residualItemTemplate == null ? 0ul : kvpItTemplate.burnable_residualItemTemplate.id
                                            , kvpItTemplate.burnable_residualItemTemplate_count
                                            , kvpItTemplate.meshScale
                                            , kvpItTemplate.minecartMaterialIdx
                                            , ( uint )kvpItTemplate.itemDestroyFlags
                                            , kvpItTemplate.warehouse_stackSize
                                            , kvpItTemplate.rubble_recyclingResultTemplate == null ? 0ul : kvpItTemplate.rubble_recyclingResultTemplate.id
                                            , kvpItTemplate._dataSignalIdx_all);

                //-----------------------------------------------------
                foreach (ItemTemplate.ItemTemplateFlags flag in ( ItemTemplate.ItemTemplateFlags[] )Enum.GetValues(typeof(ItemTemplate.ItemTemplateFlags)))
                {
                    // Tests every declared ItemTemplateFlags value against the item's flags.
                    // Enum.GetValues is evaluated again for each item.
                    if (kvpItTemplate.flags.HasFlagNonAlloc(flag))
                    {
                        // The flag value is sent as its uint number.
                        templateManager_setItemTemplateFlag(kvpItTemplate.id, ( uint )flag);
                    }
                }

                //-----------------------------------------------------
                if (kvpItTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.RAIL_MINER))
                {
                    // Speeds and slot length travel here. The mining targets follow in
                    // registerItemTemplatesAtNativeLib_secondIteration.
                    templateManager_itTypeSpecific_railMiner(kvpItTemplate.id
                        , kvpItTemplate.railminer_minecartSpeedInSlotsPerTick
                        , kvpItTemplate.railminer_speedInSlotsPerTick
                        , kvpItTemplate.railminer_slotLength);

                }//RAIL_MINER

                //-----------------------------------------------------
                if (kvpItTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.AL_STARTER))
                {
                    // Reads alStarter_alotTemplate and alStarter_sellItemTemplate without a null
                    // check, so both must be set on AL_STARTER items.
                    templateManager_itTypeSpecific_alStart_setALOT(kvpItTemplate.id
                        , kvpItTemplate.alStarter_alotTemplate.id
                        , kvpItTemplate.alStarter_sellItemTemplate.id);

                }//AL_START

                //-----------------------------------------------------
                if (kvpItTemplate.autoProducerRecipes.Length != 0)
                {
                    // Reached only when autoProducerRecipes holds at least one entry. Each entry
                    // sends the hash of its crafting tag identifier with its recipe id.
                    foreach (ItemTemplate.AutoProducerAction action in kvpItTemplate.autoProducerRecipes)
                    {
                        templateManager_itTypeSpecific_registerAutoProducerRecipe(kvpItTemplate.id
                            , GameRoot.generateStringHash64(action.craftingTagIdentifier)
                            , action.craftingRecipe.id);
                    }

                }//AUTO_PRODUCER

                //-----------------------------------------------------
                if (kvpItTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.SALES_ITEM)
                    || kvpItTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.SALES_ITEM_ASSEMBLY_LINE))
                {
                    // Sent once even when both sales flags are set, because the two flags are
                    // tested in one condition.
                    templateManager_itTypeSpecific_registerSalesItemData(kvpItTemplate.id
                        , kvpItTemplate.salesItem_currencyItemTemplate.id
                        , kvpItTemplate.salesItem_currencyAmount
                        , kvpItTemplate.salesItem_skyPlatformBaseCapacity);

                }//SALES_ITEM

                //-----------------------------------------------------
                if (kvpItTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.SALES_CURRENCY))
                {
                    // Items with SALES_CURRENCY send their own sky platform base capacity.
                    templateManager_itTypeSpecific_registerSalesCurrencyData(kvpItTemplate.id, kvpItTemplate.salesCurrency_skyPlatformBaseCapacity);
                }

                //-----------------------------------------------------
                templateManager_finalizeItemTemplate(kvpItTemplate.id);
            }//forEach-KVP ItemTemplateDictionary
        }//ItemTemplates
    }

    //#################################################################

    private static void registerItemTemplatesAtNativeLib_secondIteration()
    {
        // Runs after the terrain block types are registered. Only RAIL_MINER items take part.
        foreach (ItemTemplate kvpItTemplate in ItemTemplateManager.getAllItemTemplates().Values)
        {
            //-----------------------------------------------------
            if (kvpItTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.RAIL_MINER))
            {
                // Each terrain block type in the rail miner's target list becomes one mining
                // target call.
                foreach (TerrainBlockType tbt in kvpItTemplate.railMiner_terrainTargetList)
                {
                    templateManager_itTypeSpecific_railMiner_addMiningTarget(kvpItTemplate.id, tbt.id);
                }
            }
        }
    }

    //#################################################################

    private static void registerElementTemplatesAtNativeLib()
    {
        //-----------------------------------------------------------------
        foreach (ElementTemplate kvpElementTemplate in ItemTemplateManager.getAllElementTemplates().Values)
        {
            // The display name and both running indices are sent with the element's ids.
            templateManager_registerElementTemplate(kvpElementTemplate.id
                                        , kvpElementTemplate.identifier
                                        , kvpElementTemplate.modId
                                        , kvpElementTemplate.modIdentifier
                                        , kvpElementTemplate.name
                                        , kvpElementTemplate._runningTypeIdx_all
                                        , kvpElementTemplate._dataSignalIdx_all);

            //-----------------------------------------------------
            if (kvpElementTemplate.flags.HasFlagNonAlloc(ElementTemplate.ElementTemplateFlags.FUEL))
            {
                // A fuel element's residual element id is 0 when none is set. fuel_flags is
                // narrowed to a byte.
                templateManager_setElementTemplateAsFuel(kvpElementTemplate.id
                    , kvpElementTemplate.fuel_fuelValueKJPerL_fpm
                    , kvpElementTemplate.fuel_residualElementTemplate == null ? 0ul : kvpElementTemplate.fuel_residualElementTemplate.id
                    , kvpElementTemplate.fuel_residualAmountPerL
                    , ( byte )kvpElementTemplate.fuel_flags
                    , kvpElementTemplate.fuel_minViableVolumeL);
            }
        }
    }

    //#################################################################

    private static void registerBuildableObjectTemplatesAtNativeLib()
    {
        //-----------------------------------------------------------------
        {
            // For each buildable object: the base register call, shared component data, modular
            // data, type-specific data, and then finalize.
            foreach (BuildableObjectTemplate kvpBOTemplate in ItemTemplateManager.getAllBuildableObjectTemplates().Values)
            {
                // size and pole grid offset are converted to v3i. disableLoaders feeds
                // areLoadersDisabled. The default color's r, g and b are scaled from 0–1 to 0–255
                // with Mathf.RoundToInt, so 0.2 becomes 51. analyticsTrackerId passes through
                // sbyte before reaching the int parameter, so a value of 200 arrives as -56.
                templateManager_registerBuildableObjectTemplate(kvpBOTemplate.id
                                                , kvpBOTemplate.identifier
                                                , kvpBOTemplate.modId
                                                , kvpBOTemplate.modIdentifier
                                                , kvpBOTemplate.parentItemTemplate.id
                                                , ( int )kvpBOTemplate.type
                                                , ( int )kvpBOTemplate.simulationType
                                                , ( byte )kvpBOTemplate.simulationSleepFlags
                                                , kvpBOTemplate.simTypeSleep_initial ? IOBool.iotrue : IOBool.iofalse
                                                , new v3i(kvpBOTemplate.size)
                                                , kvpBOTemplate.hasToBeOnFoundation ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.floorShouldOutlineBuilding ? IOBool.iotrue : IOBool.iofalse
                                                , ( int )kvpBOTemplate.foundationConnection
                                                , kvpBOTemplate.isSuperBuilding ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.canBeDestroyedByDynamite ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.spawnFlyingDebrisWhenExploding ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.canBeRotatedAroundXAxis ? IOBool.iotrue : IOBool.iofalse
                                                , ( int )kvpBOTemplate.powerSubType
                                                , kvpBOTemplate.energyConsumption_kjPerTick_fpm
                                                , kvpBOTemplate.hasEnergyGridConnection ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.powerProducer_drawPriority
                                                , kvpBOTemplate.hasPoleGridConnection ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.poleGrid_connectionRange
                                                , new v3i(kvpBOTemplate.poleGrid_connectorOffset)
                                                , kvpBOTemplate.poleGrid_maxConnections
                                                , kvpBOTemplate.poleGrid_reservedConnections
                                                , ( int )kvpBOTemplate.poleGridType
                                                , ( int )kvpBOTemplate.poleGridConnectionMatrix
                                                , kvpBOTemplate.disableLoaders ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.hasPipeLoaderSupport ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.hasFuelManagerSolid ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.loaderLevel
                                                , kvpBOTemplate.hasLightSource ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.hasIntraBuildingWalkways ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.isVisibleOnMap ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate.mapColorPriority
                                                , kvpBOTemplate.skipForRunningIdxGeneration ? IOBool.iotrue : IOBool.iofalse
                                                , kvpBOTemplate._runningTypeIdx_all
                                                , kvpBOTemplate._runningTypeIdx_energyProducer
                                                , kvpBOTemplate._runningTypeIdx_transformer
                                                , kvpBOTemplate.hasAdjacentWalkwayOverrides ? IOBool.iotrue : IOBool.iofalse
                                                , ( int )kvpBOTemplate.powerComponentType
                                                , ( byte )Mathf.RoundToInt(kvpBOTemplate.defaultObjectColor.r * 255.0f)
                                                , ( byte )Mathf.RoundToInt(kvpBOTemplate.defaultObjectColor.g * 255.0f)
                                                , ( byte )Mathf.RoundToInt(kvpBOTemplate.defaultObjectColor.b * 255.0f)
                                                , ( sbyte )kvpBOTemplate.analyticsTrackerId);

                //-----------------------------------------------------
                foreach (BuildableObjectTemplate.AdditionalAABB3D additionalAABB in kvpBOTemplate.additionalAABBs_input)
                {
                    // Each input AABB is registered on its own call.
                    templateManager_bot_registerAdditionalAABB(kvpBOTemplate.id, additionalAABB);
                }

                //-----------------------------------------------------
                foreach (v3i blockedPos in kvpBOTemplate.blockedLoaderPositions)
                {
                    // Blocked loader positions are already v3i and pass through as they are.
                    templateManager_bot_registerBlockedLoaderPosition(kvpBOTemplate.id, blockedPos);
                }

                //-----------------------------------------------------
                if (kvpBOTemplate.lightEmitters != null && kvpBOTemplate.lightEmitters.Length != 0)
                {
                    // Skipped when lightEmitters is null or empty.
                    foreach (BuildableObjectTemplate.LightEmitter lightEmitter in kvpBOTemplate.lightEmitters)
                    {
                        templateManager_bot_registerLightEmitter(kvpBOTemplate.id, lightEmitter);
                    }
                }

                //-----------------------------------------------------
                if (kvpBOTemplate.hasFuelManagerElemental)
                {
                    // A null fme_lockedTemplate is sent as 0.
                    templateManager_bot_enableFuelManagerElemental(kvpBOTemplate.id
                        , ( byte )kvpBOTemplate.fme_fuelFlags
                        , kvpBOTemplate.fme_lockedTemplate == null ? 0ul : kvpBOTemplate.fme_lockedTemplate.id);
                }

                //-----------------------------------------------------
                if (kvpBOTemplate.hasConveyorConnectionManager)
                {
                    // The component is enabled before its connections are registered.
                    templateManager_enableComponent_ConveyorConnectionManager(kvpBOTemplate.id);
                    foreach (BuildableObjectTemplate.ModularBuildingConveyorConnectionData ccmCD in kvpBOTemplate.ccm_connectionData)
                    {
                        // Both positions are converted to v3i, and isInput becomes IOBool.
                        templateManager_component_ConveyorConnectionManager_registerConnection(kvpBOTemplate.id
                            , new v3i(ccmCD.conveyorPosition)
                            , new v3i(ccmCD.localConnectionPoint)
                            , ccmCD.isInput ? IOBool.iotrue : IOBool.iofalse);
                    }
                }
                //-----------------------------------------------------
                if (kvpBOTemplate.hasStrutManager)
                {
                    // The strut pillar object is named by the hash of its identifier, not by a
                    // template reference.
                    templateManager_enableComponent_StrutManager(kvpBOTemplate.id
                        , BuildableObjectTemplate.generateStringHash(kvpBOTemplate.sm_strutPillarBotIdentifier));
                    foreach (BuildableObjectTemplate.AdditionalAABB3D strutAABB in kvpBOTemplate.sm_strutPillars)
                    {
                        // Each strut pillar AABB is passed by value.
                        templateManager_component_StrutManager_registerStrutPillarAABB(kvpBOTemplate.id, strutAABB);
                    }
                }

                //-----------------------------------------------------
                if (kvpBOTemplate.hasDataSystemManager)
                {
                    // Enabled before its connections, the same order the other components use.
                    templateManager_enableComponent_DataSystemManager(kvpBOTemplate.id);
                    foreach (BuildableObjectTemplate.DataSystemConnection connData in kvpBOTemplate.dsm_connections)
                    {
                        // localOffset is converted to v3i, and connectorFlag is cast to uint.
                        templateManager_component_DataSystemManager_registerConnection(kvpBOTemplate.id
                            , new v3i(connData.localOffset)
                            , ( uint )connData.connectorFlag);
                    }
                }

                //-----------------------------------------------------
                if (kvpBOTemplate.hasFluidBoxManager)
                {
                    // The update event setting travels with the enable call.
                    templateManager_enableComponent_FluidBoxManager(kvpBOTemplate.id
                        , kvpBOTemplate.fbm_sendUpdateEventsForRegularFluidBoxes ? IOBool.iotrue : IOBool.iofalse);
                    foreach (BuildableObjectTemplate.FluidBoxData fluidBoxData in kvpBOTemplate.fbm_fluidBoxes)
                    {
                        // The returned index tmpIdx ties the connectors that follow to this fluid
                        // box.
                        uint tmpIdx = templateManager_component_FluidBoxManager_registerFluidBox(kvpBOTemplate.id
                                                                , fluidBoxData.capacity_l);
                        foreach (BuildableObjectTemplate.FluidBoxData.FluidBoxConnectionData connData in fluidBoxData.connectors)
                        {
                            // Group identifiers are hashed with generateStringHash64, the same
                            // hash used for pipe loader allowed groups.
                            templateManager_component_FluidBoxManager_registerFluidBoxConnector(kvpBOTemplate.id
                                                                        , tmpIdx
                                                                        , GameRoot.generateStringHash64(connData.groupIdentifier)
                                                                        , new v3i(connData.localOffset)
                                                                        , ( uint )connData.connectorFlag);
                        }
                    }

                    // IO fluid boxes are registered after the regular ones, each with its own
                    // returned index.
                    foreach (BuildableObjectTemplate.IOFluidBoxData ioFluidBoxData in kvpBOTemplate.fbm_ioFluidBoxes)
                    {
                        // type and transferSpeedType are narrowed to bytes, and a null
                        // fixedElementTemplate is sent as 0.
                        uint tmpIdx = templateManager_component_FluidBoxManager_registerIOFluidBox(kvpBOTemplate.id
                                                            , ( byte )ioFluidBoxData.type
                                                            , ( byte )ioFluidBoxData.transferSpeedType
                                                            , ioFluidBoxData.capacity_l
                                                            , ioFluidBoxData.transferRatePerSecond_l
                                                            , ioFluidBoxData.isInput ? IOBool.iotrue : IOBool.iofalse
                                                            , ioFluidBoxData.fixedElementTemplate == null ? 0ul : ioFluidBoxData.fixedElementTemplate.id);
                        foreach (BuildableObjectTemplate.IOFluidBoxData.IOFluidBoxConnectionData connData in ioFluidBoxData.connectors)
                        {
                            // Each IO connector sends origin and target offsets under the index
                            // returned above.
                            templateManager_component_FluidBoxManager_registerIOFluidBoxConnector(kvpBOTemplate.id
                                                                        , tmpIdx
                                                                        , GameRoot.generateStringHash64(connData.groupIdentifier)
                                                                        , new v3i(connData.localOffset_origin)
                                                                        , new v3i(connData.localOffset_target));
                        }
                    }
                }

                //-----------------------------------------------------
                if (kvpBOTemplate.hasIntraBuildingWalkways)
                {
                    // Runs only when hasIntraBuildingWalkways is set, matching the flag already
                    // sent in the base register call.
                    foreach (BuildableObjectTemplate.IntraBuildingWalkwayData iBWData in kvpBOTemplate.intraBuildingWalkwayData)
                    {
                        templateManager_bot_registerIntraBuildingWalkwayData(kvpBOTemplate.id
                                                                , ( byte )iBWData.type
                                                                    , iBWData.pos
                                                                    , ( byte )iBWData.orientation
                                                                    , ( byte )iBWData.overrideFlags);
                    }
                }

                //-----------------------------------------------------
                {
                    // The item buffer map is flattened for every object, whatever its type. Each
                    // slot sends its type as a byte.
                    foreach (BuildableObjectTemplate.ItemBufferUIRow itemBufferUI in kvpBOTemplate.itemBufferSlotMap)
                    {
                        foreach (BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot slotUI in itemBufferUI.slots)
                        {
                            templateManager_bot_addItemBufferMapEntry(kvpBOTemplate.id, ( byte )slotUI.type);
                        }
                    }


                    //-----------------------------------------------------
                    if (kvpBOTemplate.isModularBuilding)
                    {
                        // The construction site index is the constant
                        // MANAGED_GO_IDX_MODULAR_CONSTRUCTION_STRUTS for every modular object.
                        // requirePCMModule takes modularBuilding_forceRequirePCM for Base
                        // buildings and iofalse for any other modular type.
                        templateManager_setAsModularBuilding(kvpBOTemplate.id
                            , ( byte )kvpBOTemplate.modularBuildingType
                            , new v3i(kvpBOTemplate.modularBuildingLocalSearchAnchor)
                            , kvpBOTemplate.modularBuildingModule_amountItemCost
                            , ItemTemplateManager.MANAGED_GO_IDX_MODULAR_CONSTRUCTION_STRUTS
                            , kvpBOTemplate.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Base ?
                                ( kvpBOTemplate.modularBuilding_forceRequirePCM ? IOBool.iotrue : IOBool.iofalse )
                                    : IOBool.iofalse);

                        // Each node is registered first to get its index, then its node data
                        // entries are added.
                        foreach (BuildableObjectTemplate.ModularBuildingConnectionNode node in kvpBOTemplate.modularBuildingConnectionNodes)
                        {
                            uint tmpNodeIdx = templateManager_registerModularBuildingConnectionNode(kvpBOTemplate.id);
                            foreach (BuildableObjectTemplate.ModularBuildingConnectionNodeData nodeData in node.nodeData)
                            {
                                // The loop variable is copied into a local before its fields are
                                // read.
                                BuildableObjectTemplate.ModularBuildingConnectionNodeData nodeData_tmp = nodeData;
                                // The returned node data index is needed by the position data call
                                // right after it.
                                uint tmpNodeDataIdx = templateManager_registerModularConnectionNodeData(kvpBOTemplate.id
                                                                            , tmpNodeIdx
                                                                            , nodeData_tmp.botId);
                                // The offset is converted to v3i, and the orientation enum is sent
                                // as int.
                                templateManager_registerModularConnectionNodeData_PositionData(kvpBOTemplate.id
                                                                                , tmpNodeIdx
                                                                                , tmpNodeDataIdx
                                                                                , new v3i(nodeData_tmp.positionData.offset)
                                                                                , ( int )nodeData_tmp.positionData.orientation);
                            }
                        }

                        // Limits are sent only for Base modular buildings with a non-null,
                        // non-empty limit array.
                        if (kvpBOTemplate.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Base
                            && kvpBOTemplate.modularBuildingLimits != null
                            && kvpBOTemplate.modularBuildingLimits.Length != 0)
                        {
                            foreach (BuildableObjectTemplate.ModularBuildingModuleLimit limit in kvpBOTemplate.modularBuildingLimits)
                            {
                                // Each limit names a module object with its minimum and maximum
                                // amount.
                                templateManager_registerModularBuildingLimit(kvpBOTemplate.id, limit.botId, limit.minAmount, limit.maxAmount);
                            }
                        }

                        // Item costs and demolish rubble are sent only for ModularEntityModule
                        // objects, even if other types carry these arrays.
                        if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.ModularEntityModule)
                        {
                            foreach (BuildableObjectTemplate.ModularEntityItemCosts itemCost in kvpBOTemplate.modularBuildingItemCost)
                            {
                                // Each cost sends the item id and the itemCost count.
                                templateManager_registerModularItemCost(kvpBOTemplate.id, itemCost.itemTemplate.id, itemCost.itemCost);
                            }

                            foreach (BuildableObjectTemplate.ModularEntityItemCosts rubble in kvpBOTemplate.modularBuildingRubble)
                            {
                                // Rubble uses the same item cost shape as the module cost.
                                templateManager_registerModularDemolishRubble(kvpBOTemplate.id, rubble.itemTemplate.id, rubble.itemCost);
                            }
                        }
                    }//ModularBuilding

                    //-----------------------------------------------------
                    if (kvpBOTemplate.hasAdjacentWalkwayOverrides)
                    {
                        // Override data reuses the IntraBuildingWalkwayData shape.
                        foreach (BuildableObjectTemplate.IntraBuildingWalkwayData overrideData in kvpBOTemplate.adjacentWalkwayOverridesPos)
                        {
                            // Enum fields are narrowed to byte, the same way as for intra-building
                            // walkways.
                            templateManager_bot_registerAdjacentWalkwayOverrides(kvpBOTemplate.id
                                                                    , ( byte )overrideData.type
                                                                    , overrideData.pos
                                                                    , ( byte )overrideData.orientation
                                                                    , ( byte )overrideData.overrideFlags);
                        }
                    }

                    // Producer, AutoProducer and Greenhouse each register their finish sound the
                    // same way before their native call.
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Producer)
                    {
                        // When a clip is set it is registered for native access and its index is
                        // stored back on the template, overwriting
                        // producer_audioClipIdx_customItemFinishSound. Without a clip, the field's
                        // existing value is sent.
                        if (kvpBOTemplate.producer_audioClip_customItemFinishSound != null)
                        {
                            kvpBOTemplate.producer_audioClipIdx_customItemFinishSound = GameRoot.registerAudioClipForNativeAccess(kvpBOTemplate.producer_audioClip_customItemFinishSound);
                        }
                        // producerRecipeType is cast to uint. A null producer_rt_fixed is sent as
                        // 0.
                        templateManager_botTypeSpecific_producerEntity(kvpBOTemplate.id
                            , ( uint )kvpBOTemplate.producerRecipeType
                            , kvpBOTemplate.producer_recipeTimeModifier_fpm
                            , kvpBOTemplate.producer_rt_fixed == null ? 0ul : kvpBOTemplate.producer_rt_fixed.id
                            , kvpBOTemplate.producer_audioClipIdx_customItemFinishSound);

                        // Tag hashes are pushed after the producer call, one per entry.
                        foreach (ulong tagHash in kvpBOTemplate.producer_rt_tags)
                        {
                            templateManager_botTypeSpecific_producerEntity_pushTagHash(kvpBOTemplate.id, tagHash);
                        }
                    }//Producer

                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.AutoProducer)
                    {
                        if (kvpBOTemplate.producer_audioClip_customItemFinishSound != null)
                        {
                            kvpBOTemplate.producer_audioClipIdx_customItemFinishSound = GameRoot.registerAudioClipForNativeAccess(kvpBOTemplate.producer_audioClip_customItemFinishSound);
                        }
                        // The recipe type tag is hashed here rather than taken from a precomputed
                        // hash.
                        templateManager_botTypeSpecific_autoProducerEntity(kvpBOTemplate.id
                            , GameRoot.generateStringHash64(kvpBOTemplate.autoProducer_recipeType_tag)
                            , kvpBOTemplate.autoProducer_recipeTimeModifier_fpm
                            , kvpBOTemplate.producer_audioClipIdx_customItemFinishSound);
                    }//AutoProducer

                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Dissolver)
                    {
                        // The dissolver's consumption, its solids value and the elemental flag are
                        // sent together.
                        templateManager_botTypeSpecific_dissolver(kvpBOTemplate.id
                            , kvpBOTemplate.dissolver_elementalConsumptionPerSecond
                            , kvpBOTemplate.dissolver_solidsPerSecond_fpm
                            , kvpBOTemplate.dissolver_isElemental ? IOBool.iotrue : IOBool.iofalse);
                    }

                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Storage)
                    {
                        // Storage sends only its slot count.
                        templateManager_botTypeSpecific_storageEntity(kvpBOTemplate.id, kvpBOTemplate.storage_slotSize);
                    }//Storage


                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.DroneTransport)
                    {
                        // Energy, speed, prefab index, Y offset and type are sent for both start
                        // and non-start stations.
                        templateManager_botTypeSpecific_droneTransport(kvpBOTemplate.id
                            , kvpBOTemplate.droneTransport_isStartStation ? IOBool.iotrue : IOBool.iofalse
                            , kvpBOTemplate.droneTransport_energyConsumptionPerSecondFlightTime_kj_fpm
                            , kvpBOTemplate.droneTransport_energyRechargeRatePerSecond_kj_fpm
                            , kvpBOTemplate.droneTransport_travelSpeed_mPerSec
                            , kvpBOTemplate.droneTransport_rotationSpeedDegreePerSec
                            , ( uint )kvpBOTemplate.droneTransport_dronePrefabIdx
                            , kvpBOTemplate.droneTransport_droneYOffset
                            , kvpBOTemplate.droneTransport_type);
                    }//DroneTransport

                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.LvgGenerator)
                    {
                        // A null locked item is sent as 0.
                        templateManager_botTypeSpecific_lvgGenerator(kvpBOTemplate.id
                            , kvpBOTemplate.lvgGenerator_lockedItemTemplate == null ? 0ul : kvpBOTemplate.lvgGenerator_lockedItemTemplate.id
                            , kvpBOTemplate.lvgGenerator_transmissionRate_kjPerS_fpm
                            , kvpBOTemplate.lvgGenerator_efficiency_fpm);
                    }//LvgGenerator

                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.TerrainBlock)
                    {
                        // Reads terrainBlock_tbt without a null check, so TerrainBlock objects
                        // must have it set.
                        templateManager_botTypeSpecific_terrainBlock(kvpBOTemplate.id, kvpBOTemplate.terrainBlock_tbt.id);
                    }//TerrainBlock


                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Conveyor)
                    {
                        // conveyor_slopePartner is dereferenced for every Conveyor, so it must be
                        // set even on conveyors that are not slopes.
                        templateManager_botTypeSpecific_conveyor(kvpBOTemplate.id
                            , kvpBOTemplate.conveyor_isSlope ? IOBool.iotrue : IOBool.iofalse
                            , kvpBOTemplate.conveyor_slopePartner.id
                            , kvpBOTemplate.conveyor_speed_slotsPerTick);
                    }//Conveyor

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
                    {
                        // Balancers send only the id and the speed.
                        templateManager_botTypeSpecific_conveyorBalancer(
                             kvpBOTemplate.id
                            , kvpBOTemplate.conveyor_speed_slotsPerTick);
                    }//ConveyorBalancer

                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Loader)
                    {
                        // The belt offset is converted to v3i, and isFilter becomes IOBool.
                        templateManager_botTypeSpecific_loader(kvpBOTemplate.id
                            , new v3i(kvpBOTemplate.loader_localBeltOffset)
                            , kvpBOTemplate.loader_ticksPerAction
                            , kvpBOTemplate.loader_idlePowerConsumption_kjPerS
                            , kvpBOTemplate.loader_isFilter ? IOBool.iotrue : IOBool.iofalse);
                    }//Loader

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.PipeLoader)
                    {
                        // Throughput, idle power and three local offsets are sent first; allowed
                        // pipe groups follow.
                        templateManager_botTypeSpecific_pipeLoader(kvpBOTemplate.id
                            , kvpBOTemplate.pipeLoader_maxThroughputPerTickInLiter_fpm
                            , kvpBOTemplate.pipeLoader_idlePowerConsumption_kjPerS
                            , kvpBOTemplate.pipeLoader_fluidBoxPositionOrigin_localOffset
                            , kvpBOTemplate.pipeLoader_fluidBoxPositionTarget_localOffset
                            , kvpBOTemplate.pipeLoader_buildingPosition_localOffset);

                        foreach (string groupId in kvpBOTemplate.pipeLoader_allowedPipeGroupIdentifiers)
                        {
                            // Each allowed group identifier is hashed so it can match fluid box
                            // connector groups.
                            templateManager_botTypeSpecific_pipeLoader_registerAllowedPipeGroup(kvpBOTemplate.id, GameRoot.generateStringHash64(groupId));
                        }
                    }//PipeLoader


                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.BaseStation)
                    {
                        // Recipe ids are sent here, in the buildable object pass, ahead of
                        // registerCraftingRecipesAtNativeLib.
                        foreach (CraftingRecipe craftRecipe in kvpBOTemplate.baseStation_craftingRecipes)
                        {
                            templateManager_botTypeSpecific_baseStationEntity_addCraftingRecipe(kvpBOTemplate.id, craftRecipe.id);
                        }
                    }//BaseStation

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.OreVeinMiner)
                    {
                        // The last two arguments divide a per-second power value by 60. Both
                        // operands are scaled by 10000 before FixedPointMath.fpm_div_r, and the
                        // result fills the per-tick parameters. The other fields pass through
                        // unchanged.
                        templateManager_botTypeSpecific_oreVeinMiner(kvpBOTemplate.id
                            , kvpBOTemplate.oreVeinMiner_railMinerSlotLength
                            , kvpBOTemplate.oreVeinMiner_railMinerDrillSlotPadding
                            , kvpBOTemplate.oreVeinMiner_railMinerMoveSpeedSlotsPerTick
                            , kvpBOTemplate.oreVeinMiner_ticksPerOre_fpm
                            , kvpBOTemplate.oreVeinMiner_minecartInventorySlotSize
                            , kvpBOTemplate.oreVeinMiner_minecartMoveSpeedSlotsPerTick
                            , kvpBOTemplate.oreVeinMiner_minecartSpawnOffset_toDepot
                            , kvpBOTemplate.oreVeinMiner_minecartSpawnOffset_toMiner
                            , kvpBOTemplate.oreVeinMiner_minecartDespawnDeadzone_toDepot
                            , kvpBOTemplate.oreVeinMiner_minecartDespawnDeadzone_toMiner
                            , kvpBOTemplate.oreVeinMiner_minecartRenderingOffsetToDepot
                            , kvpBOTemplate.oreVeinMiner_minecartRenderingOffsetToMiner
                            , FixedPointMath.fpm_div_r(kvpBOTemplate.oreVeinMiner_powerConsumptionBase_kjPerSec * 10000L, 60L * 10000L)
                            , FixedPointMath.fpm_div_r(kvpBOTemplate.oreVeinMiner_powerConsumptionMining_kjPerSec * 10000L, 60L * 10000L));
                    }//OreVeinMiner

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Boiler)
                    {
                        // Source and output element ids, rates and energy pass through as stored.
                        templateManager_botTypeSpecific_boilerEntity(kvpBOTemplate.id
                            , kvpBOTemplate.boiler_elementTemplateId_source
                            , kvpBOTemplate.boiler_elementTemplateId_output
                            , kvpBOTemplate.boiler_consumptionPerSecond
                            , kvpBOTemplate.boiler_outputPerSecond
                            , kvpBOTemplate.boiler_energyConsumption_kjPerTick_fpm);
                    }//Boiler

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Battery)
                    {
                        // Battery capacity passes through unchanged.
                        templateManager_botTypeSpecific_battery(kvpBOTemplate.id, kvpBOTemplate.battery_capacityKJ_fpm);
                    }//Battery

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Transformer)
                    {
                        // Transformer rate passes through unchanged.
                        templateManager_botTypeSpecific_transformer(kvpBOTemplate.id, kvpBOTemplate.transformer_transmissionRate_kjPerS_fpm);
                    }//Transformer


                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.SolarPanel)
                    {
                        // rotatingPart becomes IOBool; both outputs pass through unchanged.
                        templateManager_botTypeSpecific_solarPanel(kvpBOTemplate.id
                            , kvpBOTemplate.solarPanel_outputMax_fpm
                            , kvpBOTemplate.solarPanel_outputMin_fpm
                            , kvpBOTemplate.solarPanel_rotatingPart ? IOBool.iotrue : IOBool.iofalse);
                    }//SolarPanel

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Pipe)
                    {
                        // The visual update index is sent even when pipe_hasVisualUpdate is false.
                        templateManager_botTypeSpecific_pipe(kvpBOTemplate.id
                            , kvpBOTemplate.pipe_hasVisualUpdate ? IOBool.iotrue : IOBool.iofalse
                            , kvpBOTemplate.pipe_visualUpdateFluidBoxTemplateIdx);
                    }//Pipe

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Pumpjack)
                    {
                        // The drill offset is converted to v3i.
                        templateManager_botTypeSpecific_pumpjack(kvpBOTemplate.id
                            , kvpBOTemplate.pumpjack_amountPerSec_fpm
                            , new v3i(kvpBOTemplate.pumpjack_drillOffset)
                            , kvpBOTemplate.pumpjack_maxDrillDepth);
                    }//Pumpjack

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.BurnerGenerator)
                    {
                        // Generation rate and efficiency pass through unchanged.
                        templateManager_botTypeSpecific_burnerGenerator(kvpBOTemplate.id
                            , kvpBOTemplate.burnerGenerator_powerGenertaionRate_kjPerS_fpm
                            , kvpBOTemplate.burnerGenerator_efficiency_fpm);
                    }//BurnerGenerator

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.ConstructionDronePort)
                    {
                        // constructionDronePort_itemContributionPerSecond_fpm is divided by 60
                        // with integer division, which truncates: 125 becomes 2. The drone prefab
                        // index is cast to uint.
                        templateManager_botTypeSpecific_constructionDronePort(kvpBOTemplate.id
                            , (kvpBOTemplate.constructionDronePort_itemContributionPerSecond_fpm / 60L)
                            , ( uint )kvpBOTemplate.constructionDronePort_dronePrefabIdx
                            , kvpBOTemplate.constructionDronePort_droneYOffset
                            , kvpBOTemplate.constructionDronePort_droneTravelHeight
                            , kvpBOTemplate.constructionDronePort_droneTravelSpeed_mPerS
                            , kvpBOTemplate.constructionDronePort_droneTravelRotation_degPerS
                            , kvpBOTemplate.constructionDronePort_energyBuffer_kj_fpm
                            , kvpBOTemplate.constructionDronePort_energyConsumptionPerItem_kj_fpm
                            , kvpBOTemplate.constructionDronePort_energyRechargeRate_kjPerS_fpm);
                    }//ConstructionDronePort

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.TransportDronePort)
                    {
                        // The drone prefab index is cast to uint; the drone positions follow.
                        templateManager_botTypeSpecific_transportDronePort(kvpBOTemplate.id
                            , ( uint )kvpBOTemplate.transportDronePort_transportDronePrefabIdx
                            , kvpBOTemplate.transportDronePort_droneInventoryCapacity
                            , kvpBOTemplate.transportDronePort_droneTravelHeight
                            , kvpBOTemplate.transportDronePort_droneTravelSpeed_mPerS
                            , kvpBOTemplate.transportDronePort_droneTravelRotation_degPerS);

                        foreach (v3i droneOffset in kvpBOTemplate.transportDronePort_dronePositions)
                        {
                            // Each drone position is pushed in list order.
                            templateManager_botTypeSpecific_transportDronePort_pushDroneOffset(kvpBOTemplate.id, droneOffset);
                        }
                    }//TransportDronePort

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.ConstructionWarehouse)
                    {
                        // The per-second recycling speed is converted to items per minute.
                        templateManager_botTypeSpecific_constructionWarehouse(kvpBOTemplate.id
                            , kvpBOTemplate.constructionWarehouse_recyclingSpeedItemsPerSecond * 60
                            , kvpBOTemplate.constructionWarehouse_powerDemandRecycling_kjPerS_fpm);

                        foreach (BuildableObjectTemplate.InteractionPointData ipData in kvpBOTemplate.constructionWarehouse_interactionPoints)
                        {
                            // Each interaction point sends offset, Y rotation, transition offset
                            // and timer.
                            templateManager_botTypeSpecific_constructionWarehouse_pushInteractionPoint(kvpBOTemplate.id
                                , ipData.offset
                                , ipData.rotationY
                                , ipData.transitionOffset
                                , ipData.transitionTimerSeconds);
                        }
                    }//ConstructionWarehouse

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.SalesItemWarehouse)
                    {
                        // Capacity first, then one push call per interaction point.
                        templateManager_botTypeSpecific_salesItemWarehouse(kvpBOTemplate.id, kvpBOTemplate.salesItemWarehouse_itemCapacity);

                        foreach (BuildableObjectTemplate.InteractionPointData ipData in kvpBOTemplate.salesItemWarehouse_interactionPoints)
                        {
                            // Uses the same interaction point shape as the construction warehouse.
                            templateManager_botTypeSpecific_salesItemWarehouse_pushInteractionPoint(kvpBOTemplate.id
                                , ipData.offset
                                , ipData.rotationY
                                , ipData.transitionOffset
                                , ipData.transitionTimerSeconds);
                        }
                    }//SalesItemWarehouse

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.SalesCurrencyWarehouse)
                    {
                        // Capacity first, then one push call per interaction point.
                        templateManager_botTypeSpecific_salesCurrencyWarehouse(kvpBOTemplate.id, kvpBOTemplate.salesCurrencyWarehouse_itemCapacity);

                        foreach (BuildableObjectTemplate.InteractionPointData ipData in kvpBOTemplate.salesCurrencyWarehouse_interactionPoints)
                        {
                            // Same shape as the other warehouse interaction points.
                            templateManager_botTypeSpecific_salesCurrencyWarehouse_pushInteractionPoint(kvpBOTemplate.id
                                , ipData.offset
                                , ipData.rotationY
                                , ipData.transitionOffset
                                , ipData.transitionTimerSeconds);
                        }
                    }//SalesCurrencyWarehouse

                    //-----------------------------------------------------
                    if (kvpBOTemplate.isSuperBuilding)
                    {
                        // Checked through isSuperBuilding rather than by type, so any object type
                        // can carry super building data.
                        templateManager_botTypeSpecific_superBuilding(kvpBOTemplate.id
                            , kvpBOTemplate.superBuilding_refundOnDemolish ? IOBool.iotrue : IOBool.iofalse);

                        foreach (Vector3Int loaderPos in kvpBOTemplate.superBuilding_allowedLoaderPositions)
                        {
                            // Each allowed loader position is converted from Vector3Int to v3i.
                            templateManager_botTypeSpecific_superBuilding_addAllowedLoaderPosition(kvpBOTemplate.id, new v3i(loaderPos));
                        }

                        // levelIdx counts the levels in order so that each requirement names the
                        // level added just before it. With two levels, the second level's
                        // requirements use index 1.
                        uint levelIdx = 0;
                        foreach (BuildableObjectTemplate.SuperBuildingLevel level in kvpBOTemplate.superBuilding_levels)
                        {
                            // Adds the level before its requirements, so the index counted here is
                            // already valid.
                            templateManager_botTypeSpecific_superBuilding_addLevel(kvpBOTemplate.id, level.constructionTimeSec);

                            foreach (BuildableObjectTemplate.SuperBuildingRequirement requirement in level.requirements)
                            {
                                // Reads requirement.itemTemplate without a null check.
                                templateManager_botTypeSpecific_superBuilding_addLevelRequirement(kvpBOTemplate.id
                                    , levelIdx
                                    , requirement.itemTemplate.id
                                    , requirement.amount);
                            }

                            // Advanced after the level's requirements so the next level gets the
                            // next index.
                            levelIdx++;
                        }
                    }//isSuperBuilding

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.ResearchLab)
                    {
                        // Reads researchLab_sciencePackItemTemplate without a null check.
                        templateManager_botTypeSpecific_researchLab(kvpBOTemplate.id, kvpBOTemplate.researchLab_sciencePackItemTemplate.id);
                    }//ResearchLab

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.ResearchEntity)
                    {
                        // Power demand first, then one call per science item.
                        templateManager_botTypeSpecific_researchEntity(kvpBOTemplate.id, kvpBOTemplate.researchEntity_powerDemand_kjPerSecond_fpm);

                        foreach (ItemTemplate itTemplate in kvpBOTemplate.researchEntity_scienceItemTemplates)
                        {
                            // Each science item template is sent by id.
                            templateManager_botTypeSpecific_researchEntity_addScienceItem(kvpBOTemplate.id, itTemplate.id);
                        }
                    }//ResearchEntity

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.WorldDecorMineAble)
                    {
                        // worldDecor_isDebris feeds isDynamiteDebris, and growTimeSec is cast to
                        // uint. The growable terrain list is not sent here but by
                        // registerTerrainBlockTypesForGrowingWorldDecor in the post-process step.
                        templateManager_botTypeSpecific_worldDecor(kvpBOTemplate.id
                            , kvpBOTemplate.worldDecor_isDebris ? IOBool.iotrue : IOBool.iofalse
                            , kvpBOTemplate.worldDecor_despawnPrefab != null ? IOBool.iotrue : IOBool.iofalse
                            , kvpBOTemplate.worldDecor_canGrow ? IOBool.iotrue : IOBool.iofalse
                            , ( uint )kvpBOTemplate.worldDecor_growTimeSec
                            , kvpBOTemplate.worldDecor_growStartScale
                            , kvpBOTemplate.worldDecor_plantSeedItemTemplateId);

                        foreach (BuildableObjectTemplate.WorldDecorMiningYield miningYield in kvpBOTemplate.worldDecor_miningYield)
                        {
                            // Each mining yield sends item id and amount.
                            templateManager_botTypeSpecific_worldDecor_addMiningYield(kvpBOTemplate.id, miningYield.itemTemplate.id, miningYield.amount);
                        }

                        foreach (BuildableObjectTemplate.WorldDecorSpecialDrop specialDrop in kvpBOTemplate.worldDecor_specialDrops)
                        {
                            // Each special drop sends item id, amount and its drop chance.
                            templateManager_botTypeSpecific_worldDecor_addSpecialDrop(kvpBOTemplate.id
                                , specialDrop.itemTemplate.id
                                , specialDrop.amount
                                , specialDrop.dropChancePercentage_fpm);
                        }
                    }//WorldDecorMineAble

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.DroneMiner)
                    {
                        // Dock positions are converted to v3i; allowed blocks follow.
                        templateManager_botTypeSpecific_droneMiner(kvpBOTemplate.id
                            , kvpBOTemplate.droneMiner_oreSearchRadius
                            , kvpBOTemplate.droneMiner_itemCapacityPerDrone
                            , kvpBOTemplate.droneMiner_miningSpeed_fpm
                            , kvpBOTemplate.droneMiner_droneCharge_fpm
                            , kvpBOTemplate.droneMiner_droneCount
                            , new v3i(kvpBOTemplate.droneMiner_dockPositionInside)
                            , new v3i(kvpBOTemplate.droneMiner_dockPositionOutside));

                        foreach (Vector3Int list_localBlocksAllowedToBeTraversed in kvpBOTemplate.droneMiner_list_localBlocksAllowedToBeTraversed)
                        {
                            // Each traversable local block is converted from Vector3Int to v3i.
                            templateManager_botTypeSpecific_droneMiner_addAllowedBlock(kvpBOTemplate.id, new v3i(list_localBlocksAllowedToBeTraversed));
                        }

                    }//DroneMiner

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.FreightElevator)
                    {
                        // Container speed and tier pass through unchanged.
                        templateManager_botTypeSpecific_freightElevator(kvpBOTemplate.id
                            , kvpBOTemplate.freightContainer_speedPerTick
                            , kvpBOTemplate.freightElevator_tierID);
                    }//FreightElevator

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.MinecartTracks)
                    {
                        // Indexes 0 and 1 of both arrays, so each needs at least two entries. The
                        // search directions are cast to int.
                        templateManager_botTypeSpecific_minecartTracks(kvpBOTemplate.id
                            , new v3i(kvpBOTemplate.minecartTracks_connectionPoints[ 0 ])
                            , new v3i(kvpBOTemplate.minecartTracks_connectionPoints[ 1 ])
                            , ( int )kvpBOTemplate.minecartTracks_connectionSearchDirection[ 0 ]
                            , ( int )kvpBOTemplate.minecartTracks_connectionSearchDirection[ 1 ]
                            , kvpBOTemplate.minecartTracks_slotLength);
                    }//MinecartTracks

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.MinecartDepot)
                    {
                        // The search direction is cast to int, and the autobuild track template is
                        // read without a null check.
                        templateManager_botTypeSpecific_minecartTrackDepot(kvpBOTemplate.id
                            , new v3i(kvpBOTemplate.minecartDepot_connectionPoint)
                            , ( int )kvpBOTemplate.minecartDepot_connectionSearchDirection
                            , kvpBOTemplate.minecartDepot_miningInventorySlots
                            , kvpBOTemplate.minecartDepot_cartInterval_sec
                            , kvpBOTemplate.minecartDepot_autobuildTrackTemplate.id);
                    }//MinecartDepot

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.ElevatorStation)
                    {
                        // Reads elevatorStation_structureBOT without a null check.
                        templateManager_botTypeSpecific_elevatorStation(kvpBOTemplate.id, kvpBOTemplate.elevatorStation_structureBOT.id);
                    }//ElevatorStation

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.TrainLoadingStation)
                    {
                        // The item type is narrowed to byte, and both track search offsets are
                        // converted to v3i.
                        templateManager_botTypeSpecific_trainLoadingStation(kvpBOTemplate.id
                            , ( byte )kvpBOTemplate.trainLoadingStation_itemType
                            , new v3i(kvpBOTemplate.trainLoadingStation_trackSearchOffset01)
                            , new v3i(kvpBOTemplate.trainLoadingStation_trackSearchOffset02));

                        // compatibleIdx counts the compatible tracks so the orientation calls can
                        // name the track they belong to.
                        int compatibleIdx = 0;
                        foreach (BuildableObjectTemplate.TrainLoadingStationCompatibleTrackTemplate ctw in kvpBOTemplate.trainLoadingStation_compatibleTrackTemplates)
                        {
                            // Adds the track before its orientations, so compatibleIdx already
                            // refers to it.
                            templateManager_botTypeSpecific_trainLoadingStation_addCompatibleTrackTemplate(kvpBOTemplate.id
                                    , ctw.trackTemplate.id);

                            // Each of the four Y orientations picks its own list of supported
                            // variant indices and sends one call per entry.
                            for (int orientationY = 0; orientationY < 4; ++orientationY)
                            {
                                // Starts null and is always replaced, because orientationY only
                                // takes the values 0 to 3.
                                List<int> supportedVariants = null;
                                if (orientationY == 0)
                                {
                                    supportedVariants = ctw.list_supportedOrientationVariantsByOrientationY0;
                                }
                                else if (orientationY == 1)
                                {
                                    supportedVariants = ctw.list_supportedOrientationVariantsByOrientationY1;
                                }
                                else if (orientationY == 2)
                                {
                                    supportedVariants = ctw.list_supportedOrientationVariantsByOrientationY2;
                                }
                                else if (orientationY == 3)
                                {
                                    supportedVariants = ctw.list_supportedOrientationVariantsByOrientationY3;
                                }

                                // The chosen list is iterated directly, so all four lists must be
                                // non-null.
                                foreach (int supportedVariant in supportedVariants)
                                {
                                    // With supported variants 0 and 2 at orientation 1 for the
                                    // first track, this sends (0, 1, 0) and (0, 1, 2).
                                    templateManager_botTypeSpecific_trainLoadingStation_addCompatibleTrackTemplateOrientation(kvpBOTemplate.id
                                            , ( uint )compatibleIdx
                                            , ( uint )orientationY
                                            , ( uint )supportedVariant);
                                }
                            }

                            // Advanced once per compatible track, after all four of its
                            // orientations.
                            compatibleIdx++;
                        }

                    }//TrainLoadingStation

                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.AL_Start)
                    {
                        // al_start_slotWidth fills the slot length parameter. The spline container
                        // is read without a null check.
                        templateManager_botTypeSpecific_AL_Start(kvpBOTemplate.id
                            , kvpBOTemplate.al_start_slotWidth
                            , kvpBOTemplate.al_start_speedInSlotsPerTick
                            , new v3i(kvpBOTemplate.al_start_localOffset_outputOrigin)
                            , new v3i(kvpBOTemplate.al_start_localOffset_outputTarget)
                            , kvpBOTemplate.alStart_requiredPowerPerAction_kj_fpm
                            , kvpBOTemplate.al_start_splineDataContainer.id);
                    }//AL_Start

                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.AL_Rail)
                    {
                        // Input and output offsets are converted to v3i, and the spline container
                        // is read without a null check.
                        templateManager_botTypeSpecific_AL_Rail(kvpBOTemplate.id
                            , kvpBOTemplate.al_rail_slotWidth
                            , kvpBOTemplate.al_rail_speedInSlotsPerTick
                            , new v3i(kvpBOTemplate.al_rail_localOffset_inputOrigin)
                            , new v3i(kvpBOTemplate.al_rail_localOffset_inputTarget)
                            , new v3i(kvpBOTemplate.al_rail_localOffset_outputOrigin)
                            , new v3i(kvpBOTemplate.al_rail_localOffset_outputTarget)
                            , kvpBOTemplate.al_rail_splineDataContainer.id);
                    }//AL_Rail

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.AL_Producer)
                    {
                        // The machine type is cast to int. Both input and output spline containers
                        // must be set.
                        templateManager_botTypeSpecific_AL_ProducerEntity(kvpBOTemplate.id
                            , ( int )kvpBOTemplate.al_producer_machineType
                            , kvpBOTemplate.al_producer_slotWidth_input
                            , kvpBOTemplate.al_producer_slotWidth_output
                            , kvpBOTemplate.al_producer_speedInSlotsPerTick
                            , new v3i(kvpBOTemplate.al_producer_localOffset_inputOrigin)
                            , new v3i(kvpBOTemplate.al_producer_localOffset_inputTarget)
                            , new v3i(kvpBOTemplate.al_producer_localOffset_outputOrigin)
                            , new v3i(kvpBOTemplate.al_producer_localOffset_outputTarget)
                            , kvpBOTemplate.al_producer_splineDataContainer_input.id
                            , kvpBOTemplate.al_producer_splineDataContainer_output.id);
                    }//AL_Producer

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.AL_EndConsumer)
                    {
                        // Registers capacity, speed, input offsets and spline; interaction points
                        // follow.
                        templateManager_botTypeSpecific_AL_EndConsumer(kvpBOTemplate.id
                            , kvpBOTemplate.al_endConsumer_itemCapacity
                            , kvpBOTemplate.al_endConsumer_slotWidth
                            , kvpBOTemplate.al_endConsumer_speedInSlotsPerTick
                            , new v3i(kvpBOTemplate.al_endConsumer_localOffset_inputOrigin)
                            , new v3i(kvpBOTemplate.al_endConsumer_localOffset_inputTarget)
                            , kvpBOTemplate.al_endConsumer_splineDataContainer.id);

                        foreach (BuildableObjectTemplate.InteractionPointData ipData in kvpBOTemplate.al_endConsumer_interactionPoints)
                        {
                            // End consumer interaction points go through the sales AL item
                            // warehouse push call.
                            templateManager_botTypeSpecific_salesALItemWarehouse_pushInteractionPoint(kvpBOTemplate.id
                                , ipData.offset
                                , ipData.rotationY
                                , ipData.transitionOffset
                                , ipData.transitionTimerSeconds);
                        }
                    }//AL_EndConsumer

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.AL_Merger)
                    {
                        // Every one of the seven spline containers is dereferenced, so each must
                        // be set on AL_Merger objects.
                        templateManager_botTypeSpecific_AL_MergerEntity(kvpBOTemplate.id
                            , kvpBOTemplate.al_merger_speedInSlotsPerTick
                            , kvpBOTemplate.al_merger_slotWidth_input01
                            , kvpBOTemplate.al_merger_slotWidth_input02
                            , kvpBOTemplate.al_merger_slotWidth_input03
                            , kvpBOTemplate.al_merger_slotWidth_input01_internal
                            , kvpBOTemplate.al_merger_slotWidth_input02_internal
                            , kvpBOTemplate.al_merger_slotWidth_input03_internal
                            , kvpBOTemplate.al_merger_slotWidth_output
                            , new v3i(kvpBOTemplate.al_merger_localOffset_inputOrigin01)
                            , new v3i(kvpBOTemplate.al_merger_localOffset_inputTarget01)
                            , new v3i(kvpBOTemplate.al_merger_localOffset_inputOrigin02)
                            , new v3i(kvpBOTemplate.al_merger_localOffset_inputTarget02)
                            , new v3i(kvpBOTemplate.al_merger_localOffset_inputOrigin03)
                            , new v3i(kvpBOTemplate.al_merger_localOffset_inputTarget03)
                            , new v3i(kvpBOTemplate.al_merger_localOffset_outputOrigin)
                            , new v3i(kvpBOTemplate.al_merger_localOffset_outputTarget)
                            , kvpBOTemplate.al_merger_splineDataContainer_input01.id
                            , kvpBOTemplate.al_merger_splineDataContainer_input02.id
                            , kvpBOTemplate.al_merger_splineDataContainer_input03.id
                            , kvpBOTemplate.al_merger_splineDataContainer_input01_internal.id
                            , kvpBOTemplate.al_merger_splineDataContainer_input02_internal.id
                            , kvpBOTemplate.al_merger_splineDataContainer_input03_internal.id
                            , kvpBOTemplate.al_merger_splineDataContainer_output.id);
                    }//AL_Merger

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.AL_Splitter)
                    {
                        // All four spline containers are dereferenced, so each must be set on
                        // AL_Splitter objects.
                        templateManager_botTypeSpecific_AL_SplitterEntity(kvpBOTemplate.id
                            , kvpBOTemplate.al_splitter_speedInSlotsPerTick
                            , kvpBOTemplate.al_splitter_slotWidth_output01
                            , kvpBOTemplate.al_splitter_slotWidth_output02
                            , kvpBOTemplate.al_splitter_slotWidth_output03
                            , kvpBOTemplate.al_splitter_slotWidth_input
                            , new v3i(kvpBOTemplate.al_splitter_localOffset_outputOrigin01)
                            , new v3i(kvpBOTemplate.al_splitter_localOffset_outputTarget01)
                            , new v3i(kvpBOTemplate.al_splitter_localOffset_outputOrigin02)
                            , new v3i(kvpBOTemplate.al_splitter_localOffset_outputTarget02)
                            , new v3i(kvpBOTemplate.al_splitter_localOffset_outputOrigin03)
                            , new v3i(kvpBOTemplate.al_splitter_localOffset_outputTarget03)
                            , new v3i(kvpBOTemplate.al_splitter_localOffset_inputOrigin)
                            , new v3i(kvpBOTemplate.al_splitter_localOffset_inputTarget)
                            , kvpBOTemplate.al_splitter_splineDataContainer_output01.id
                            , kvpBOTemplate.al_splitter_splineDataContainer_output02.id
                            , kvpBOTemplate.al_splitter_splineDataContainer_output03.id
                            , kvpBOTemplate.al_splitter_splineDataContainer_input.id);
                    }//AL_Splitter

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.BlastFurnace)
                    {
                        // The tower and gas exhaust drain modules are named by hashes of their
                        // identifiers. The hot air template is read without a null check.
                        templateManager_botTypeSpecific_blastFurnace(kvpBOTemplate.id
                            , kvpBOTemplate.blastFurnace_speedModifier_fpm
                            , kvpBOTemplate.blastFurnace_outputMultiplier_fpm
                            , kvpBOTemplate.blastFurnace_optimalRunningTemp_fpm
                            , kvpBOTemplate.blastFurnace_minRunningTemp_fpm
                            , kvpBOTemplate.blastFurnace_hotAirTemplate.id
                            , kvpBOTemplate.blastFurnace_shutdownTimer_base_sec
                            , kvpBOTemplate.blastFurnace_shutdownTimer_temp_sec
                            , kvpBOTemplate.blastFurnace_towerModule_capacity_fpm
                            , kvpBOTemplate.blastFurnace_towerModule_speedIncrease_fpm
                            , BuildableObjectTemplate.generateStringHash(kvpBOTemplate.blastFurnace_towerModuleBotIdentifier)
                            , BuildableObjectTemplate.generateStringHash(kvpBOTemplate.blastFurnace_gasExhaustDrainModuleBotIdentifier)
                            , kvpBOTemplate.blastFurnace_towerModule_hotAirConsumptionPercentIncrease_fpm
                            , kvpBOTemplate.blastFurnace_baseHotAirConsumptionPerTick_fpm
                            , kvpBOTemplate.blastFurnace_maxHeatLossPerTick_fpm
                            , kvpBOTemplate.blastFurnace_heatGainPerTick_fpm
                            , kvpBOTemplate.blastFurnace_speedPercentageAtMinRunningTemp_fpm);
                    }//BlastFurnace

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.ResourceConverter)
                    {
                        // Power is divided by 60 with integer division: 3000 becomes 50, and 59
                        // becomes 0.
                        templateManager_botTypeSpecific_resourceConverter(kvpBOTemplate.id
                            , kvpBOTemplate.resourceConverter_hasAdjacencyBonus ? IOBool.iotrue : IOBool.iofalse
                            , kvpBOTemplate.resourceConverter_powerDecreasePerAdjacentResourceConverter_fpm
                            , kvpBOTemplate.resourceConverter_adjacencyBonusAxis
                            , kvpBOTemplate.resourceConverter_powerConsumption_kjPerSec_fpm / 60L);

                        foreach (CraftingRecipe.CraftingRecipeElementalInput eInput in kvpBOTemplate.resourceConverter_input_elemental)
                        {
                            // The amount is parsed from amount_str with toFPM, and the element is
                            // named by the hash of its identifier.
                            templateManager_botTypeSpecific_resourceConverter_addElemental(IOBool.iotrue
                                , kvpBOTemplate.id
                                , ElementTemplate.generateStringHash(eInput.identifier)
                                , eInput.amount_str.toFPM());
                        }

                        foreach (CraftingRecipe.CraftingRecipeElementalInput eOutput in kvpBOTemplate.resourceConverter_output_elemental)
                        {
                            // Outputs use the same hashing and parsing as inputs, with isInput set
                            // to iofalse.
                            templateManager_botTypeSpecific_resourceConverter_addElemental(IOBool.iofalse
                                , kvpBOTemplate.id
                                , ElementTemplate.generateStringHash(eOutput.identifier)
                                , eOutput.amount_str.toFPM());
                        }

                        foreach (BuildableObjectTemplate.ResourceConverterModuleSpeedBonus speedBonusModule in kvpBOTemplate.resourceConverter_speedBonusModules)
                        {
                            // Reads speedBonusModule.bot without a null check.
                            templateManager_botTypeSpecific_resourceConverter_addSpeedBonusModule(kvpBOTemplate.id
                                , speedBonusModule.bot.id
                                , speedBonusModule.speedBonus_fpm
                                , speedBonusModule.numberOfIgnoredModules);
                        }
                    }//ResourceConverter

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.FrackingTower)
                    {
                        // frackingTower_drillOffset and the module id are passed as stored, with
                        // no conversion.
                        templateManager_botTypeSpecific_frackingTower(kvpBOTemplate.id
                            , kvpBOTemplate.frackingTower_drillOffset
                            , kvpBOTemplate.frackingTower_fluidThroughputPerTowerPerSecond
                            , kvpBOTemplate.frackingTower_maxDrillLength
                            , kvpBOTemplate.frackingTower_towerModuleBOT_id
                            , kvpBOTemplate.frackingTower_powerConsumptionPercentagePerOptionalTowerModule);
                    }//FrackingTower

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.ModularFluidTank)
                    {
                        // Capacities are floats and the module ids pass as stored.
                        templateManager_botTypeSpecific_modularFluidTank(kvpBOTemplate.id
                            , kvpBOTemplate.modularFluidTank_baseFluidCapacity
                            , kvpBOTemplate.modularFluidTank_towerModuleBOT_id
                            , kvpBOTemplate.modularFluidTank_topModuleBOT_id
                            , kvpBOTemplate.modularFluidTank_fluidCapacityPerTower);
                    }//ModularFluidTank

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Escalator)
                    {
                        // One native call per forward direction. Every call repeats the same type,
                        // groups, tier and offsets.
                        foreach (BuildingManager.BuildOrientation localForwardDirection in kvpBOTemplate.escalator_localForwardDirection)
                        {
                            // The five bot group identifiers are each hashed with
                            // BuildableObjectTemplate.generateStringHash, and the tier is cast to
                            // uint.
                            templateManager_botTypeSpecific_escalator(kvpBOTemplate.id
                                , ( byte )localForwardDirection
                                , ( int )kvpBOTemplate.escalator_type
                                , BuildableObjectTemplate.generateStringHash(kvpBOTemplate.escalator_botGroup_straight)
                                , BuildableObjectTemplate.generateStringHash(kvpBOTemplate.escalator_botGroup_slopeUp)
                                , BuildableObjectTemplate.generateStringHash(kvpBOTemplate.escalator_botGroup_slopeDown)
                                , BuildableObjectTemplate.generateStringHash(kvpBOTemplate.escalator_botGroup_curveLeft)
                                , BuildableObjectTemplate.generateStringHash(kvpBOTemplate.escalator_botGroup_curveRight)
                                , ( uint )kvpBOTemplate.escalator_tier
                                , kvpBOTemplate.escalator_connectionForward_localOffset_origin
                                , kvpBOTemplate.escalator_connectionForward_localOffset_target
                                , kvpBOTemplate.escalator_connectionBackward_localOffset_origin
                                , kvpBOTemplate.escalator_connectionBackward_localOffset_target);
                        }
                    }//Escalator

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.Greenhouse)
                    {
                        // Greenhouses register their finish sound the same way as producers.
                        if (kvpBOTemplate.producer_audioClip_customItemFinishSound != null)
                        {
                            kvpBOTemplate.producer_audioClipIdx_customItemFinishSound = GameRoot.registerAudioClipForNativeAccess(kvpBOTemplate.producer_audioClip_customItemFinishSound);
                        }

                        // Crafting time and the double output chance pass through unchanged.
                        templateManager_botTypeSpecific_greenhouse(kvpBOTemplate.id
                            , kvpBOTemplate.greenhouse_craftingTimeMs
                            , kvpBOTemplate.greenhouse_doubleOutputPercentChance
                            , kvpBOTemplate.producer_audioClipIdx_customItemFinishSound);

                        // Elemental inputs are sent with isElemental set to iotrue.
                        if (kvpBOTemplate.greenhouse_input_elemental_templates.Length != 0)
                        {
                            foreach (KeyValuePair<ElementTemplate, uint> entry in kvpBOTemplate.greenhouse_input_elemental_templates)
                            {
                                templateManager_botTypeSpecific_greenhouseInput(kvpBOTemplate.id
                                    , entry.Key.id
                                    , entry.Value
                                    , IOBool.iotrue);
                            }
                        }

                        // Item inputs are sent with isElemental set to iofalse.
                        if (kvpBOTemplate.greenhouse_input_item_templates.Length != 0)
                        {
                            foreach (KeyValuePair<ItemTemplate, uint> entry in kvpBOTemplate.greenhouse_input_item_templates)
                            {
                                templateManager_botTypeSpecific_greenhouseInput(kvpBOTemplate.id
                                    , entry.Key.id
                                    , entry.Value
                                    , IOBool.iofalse);
                            }
                        }
                    }//Greenhouse

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.EmergencyBeacon)
                    {
                        // The drop pod prefab index is cast to uint, and the yield item is named
                        // by the hash of its identifier.
                        templateManager_botTypeSpecific_emergencyBeacon(kvpBOTemplate.id
                            , ( uint )kvpBOTemplate.emergencyBeacon_dropPodPrefabIdx
                            , ItemTemplate.generateStringHash(kvpBOTemplate.emergencyBeacon_yieldItemTemplateIdentifier));
                    }//EmergencyBeacon

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.BuddyKennel)
                    {
                        // The critter is named by the hash of its identifier.
                        templateManager_botTypeSpecific_buddyKennel(kvpBOTemplate.id
                            , CritterTemplate.generateStringHash(kvpBOTemplate.buddyKennel_critterTemplateIdentifier)
                            , kvpBOTemplate.buddyKennel_critterPos_localOffset);
                    }//BuddyKennel

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.ScanningEntity)
                    {
                        // The speed and range modules are named by hashes of their identifiers.
                        templateManager_botTypeSpecific_scanningEntity(kvpBOTemplate.id
                            , kvpBOTemplate.scanningEntity_scanRange
                            , kvpBOTemplate.scanningEntity_secondsPerChunk
                            , kvpBOTemplate.scanningEntity_scanRangeAddPerModule
                            , kvpBOTemplate.scanningEntity_additionalScanSpeedPercentagePerModule
                            , BuildableObjectTemplate.generateStringHash(kvpBOTemplate.scanningEntity_speedModuleIdentifier)
                            , BuildableObjectTemplate.generateStringHash(kvpBOTemplate.scanningEntity_distanceModuleIdentifier)
                            , kvpBOTemplate.scanningEntity_additionalPowerConsumptionPercentagePerOptionalModule);

                    }//ScanningEntity

                    //-----------------------------------------------------
                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.DataSourceEntity)
                    {
                        // Signal slot count and mode pass through unchanged.
                        templateManager_botTypeSpecific_dataSource(kvpBOTemplate.id
                            , kvpBOTemplate.dataSourceEntity_signalSlots
                            , kvpBOTemplate.dataSourceEntity_mode);
                    }

                    if (kvpBOTemplate.type == BuildableObjectTemplate.BuildableObjectType.NPP_Reactor)
                    {
                        // All three liquid templates are dereferenced, including the optional
                        // cooling one, so each must be set on NPP_Reactor objects.
                        templateManager_botTypeSpecific_nppReactorEntity(kvpBOTemplate.id
                            , kvpBOTemplate.nppReactor_coolingLiquidTemplate.id
                            , kvpBOTemplate.nppReactor_coolingLiquidDemandPerTick
                            , kvpBOTemplate.nppReactor_optionalCoolingLiquidTemplate.id
                            , kvpBOTemplate.nppReactor_outputLiquidTemplate.id
                            , kvpBOTemplate.nppReactor_outputPerTick
                            , kvpBOTemplate.nppReactor_targetTemperature);

                        // Only elemental inputs are sent for the reactor.
                        if (kvpBOTemplate.nppReactor_input_elemental_templates.Length != 0)
                        {
                            foreach (KeyValuePair<ElementTemplate, uint> entry in kvpBOTemplate.nppReactor_input_elemental_templates)
                            {
                                templateManager_botTypeSpecific_registerNppReactorEntityInput(kvpBOTemplate.id
                                    , entry.Key.id
                                    , entry.Value);
                            }
                        }
                    }//npp_reactor

                    // A missing prefab is only logged; registration still finishes for the object.
                    if (kvpBOTemplate.prefab == null)
                    {
                        Debug.Log("Missing prefab for: " + kvpBOTemplate.identifier);
                    }
                    //-----------------------------------------------------
                    templateManager_finalizeBuildableObjectTemplate(kvpBOTemplate.id);
                }//forEach-KVP | BuildableObjectDictionary
            }//BOT
        }
    }

    /// <summary>
    /// Runs after items and buildable objects are registered and finalized, so each link names ids
    /// already known to the library.
    /// </summary>
    private static void linkItemTemplatesWithBuildableObjectTemplates()
    {
        foreach (ItemTemplate kvpItTemplate in ItemTemplateManager.getAllItemTemplates().Values)
        {
            // Only items flagged BUILDABLE_OBJECT are linked.
            if (kvpItTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT))
            {
                // A default-mode item links its single buildableObjectTemplate at mode 0.
                if (kvpItTemplate.toggleableModeType == ItemTemplate.ItemTemplateToggleableModeTypes.Default)
                {
                    templateManager_setBuildableObjectTemplate(kvpItTemplate.id, kvpItTemplate.buildableObjectTemplate.id, 0);
                }
                else
                {
                    // Toggleable items link one object per mode. With three modes, the indices are
                    // 0, 1 and 2 in list order.
                    int modeIdx = 0;
                    foreach (ItemTemplate.ItemMode itMode in kvpItTemplate.toggleableModes)
                    {
                        // Reads itMode.buildableObjectTemplate without a null check.
                        templateManager_setBuildableObjectTemplate(kvpItTemplate.id, itMode.buildableObjectTemplate.id, modeIdx);
                        modeIdx++;
                    }
                }
            }
        }
    }

    //#################################################################

    private static void registerCraftingRecipesAtNativeLib()
    {
        //-----------------------------------------------------------------
        {
            // Each recipe is sent on its own, in the order of the dictionary's values.
            foreach (CraftingRecipe craftRecipe in ItemTemplateManager.getAllCraftingRecipes().Values)
            {
                // An exception logs the recipe identifier and the loop moves on to the next
                // recipe. Calls already made for the failing recipe stay in the native library.
                try
                {
                    // Registers the recipe's time, priority and running index before its tags and
                    // IO.
                    templateManager_registerCraftingRecipe(craftRecipe.id
                                            , craftRecipe.identifier
                                            , craftRecipe.modId
                                            , craftRecipe.modIdentifier
                                            , craftRecipe.name
                                            , craftRecipe.timeMs
                                            , craftRecipe.recipePriority
                                            , craftRecipe._runningTypeIdx_all);

                    // Tag hashes are stored pre-hashed on the recipe.
                    foreach (ulong tagHash in craftRecipe.tagHashes)
                    {
                        templateManager_addCraftingRecipeTagHash(craftRecipe.id, tagHash);
                    }

                    foreach (CraftingRecipe.CraftingRecipeIO itemInput in craftRecipe.input)
                    {
                        // Item inputs carry iotrue and their percentage_fpm cast to int.
                        templateManager_addCraftingRecipeItemTemplateIO(craftRecipe.id
                                                    , IOBool.iotrue
                                                    , itemInput.itemTemplate.id
                                                    , itemInput.amount
                                                    , ( int )itemInput.percentage_fpm);
                    }

                    foreach (CraftingRecipe.CraftingRecipeIO itemOutput in craftRecipe.output)
                    {
                        // Item outputs carry iofalse and the same percentage handling.
                        templateManager_addCraftingRecipeItemTemplateIO(craftRecipe.id
                                                    , IOBool.iofalse
                                                    , itemOutput.itemTemplate.id
                                                    , itemOutput.amount
                                                    , ( int )itemOutput.percentage_fpm);
                    }

                    foreach (KeyValuePair<ElementTemplate, long> elementalInput in craftRecipe.input_elemental)
                    {
                        // Elemental inputs send the element id and the long amount from the
                        // dictionary.
                        templateManager_addCraftingRecipeElementTemplateIO(craftRecipe.id
                                                            , IOBool.iotrue
                                                            , elementalInput.Key.id
                                                            , elementalInput.Value);
                    }

                    foreach (KeyValuePair<ElementTemplate, long> elementalOutput in craftRecipe.output_elemental)
                    {
                        // Elemental outputs use the same shape with iofalse.
                        templateManager_addCraftingRecipeElementTemplateIO(craftRecipe.id
                                                            , IOBool.iofalse
                                                            , elementalOutput.Key.id
                                                            , elementalOutput.Value);
                    }
                }
                catch (Exception e)
                {
                    // The log line holds the recipe identifier and the exception text; the loop
                    // then continues.
                    Debug.LogError("cr error: " + craftRecipe.identifier + String.Format("\n{0}", e));
                }
            }//forEach-KVP CraftingRecipeDictionary
        }//CraftingRecipes
    }

    /// <summary>
    /// Public callers reach this through registerNativeLibDataPostProcess.
    /// </summary>
    private static void registerCraftingRecipesUnlockedStateAtNativeLib()
    {
        foreach (CraftingRecipe recipe in ItemTemplateManager.getAllCraftingRecipes().Values)
        {
            // An unresearched recipe is sent as iofalse, so the call also clears the state as well
            // as setting it.
            templateManager_setCraftingRecipeUnlockedState(recipe.id, recipe.isResearched() ? IOBool.iotrue : IOBool.iofalse);
        }
    }

    /// <summary>
    /// Called first by registerNativeLibData, before items.
    /// </summary>
    private static void registerCraftingTagsAtNativeLib()
    {
        foreach (CraftingTag craftTag in ItemTemplateManager.getAllCraftingTags().Values)
        {
            // Each tag sends its id, identifier, mod data and running index.
            templateManager_registerCraftingTag(craftTag.id
                                , craftTag.identifier
                                , craftTag.modId
                                , craftTag.modIdentifier
                                , craftTag._runningTypeIdx_all);
        }
    }

    //#################################################################

    private static void registerBlastFurnaceModeTemplatesAtNativeLib()
    {
        foreach (BlastFurnaceModeTemplate BFMode in ItemTemplateManager.getAllBlastFurnaceModeTemplates().Values)
        {
            // waste_gas is a key/value pair of element template and amount.
            // slagTemplateForShutdown is read without a null check.
            templateManager_registerBlastFurnaceMode(BFMode.id
                                                    , BFMode.identifier
                                                    , BFMode.modId
                                                    , BFMode.modIdentifier
                                                    , BFMode.name
                                                    , BFMode.waste_gas.Key.id
                                                    , BFMode.waste_gas.Value
                                                    , BFMode.slagTemplateForShutdown.id);
            // Item inputs only, each with its count.
            foreach (KeyValuePair<ItemTemplate, uint> entry in BFMode.input)
            {
                templateManager_addBlastFurnaceModeItemTemplateIO(BFMode.id, IOBool.iotrue, entry.Key.id, entry.Value);
            }

            // Elemental outputs only, each with its long amount.
            foreach (KeyValuePair<ElementTemplate, long> entry in BFMode.output_elemental)
            {
                templateManager_addBlastFurnaceModeElementTemplateIO(BFMode.id, IOBool.iofalse, entry.Key.id, entry.Value);
            }
        }
    }

    //#################################################################

    private static void registerTrainTemplatesAtNativeLib()
    {
        //-----------------------------------------------------------------
        foreach (TrainTrackTemplate trackTemplate in ItemTemplateManager.getAllTrainTrackTemplates().Values)
        {
            // The name comes from the UnityEngine.Object name of the track template, reached
            // through a cast. The track set is read without a null check.
            templateManager_registerTrainTrackTemplate(trackTemplate.id
                                                        , trackTemplate.identifier
                                                        , trackTemplate.modId
                                                        , trackTemplate.modIdentifier
                                                        , (( UnityEngine.Object )trackTemplate).name
                                                        , trackTemplate.trackSet.id
                                                        , trackTemplate.slotWidth);


            // ov_i counts variants so that each data and AABB call addresses the variant added
            // just before it.
            uint ov_i = 0;
            foreach (var ov in trackTemplate.orientationVariants)
            {
                // Creates the variant slot before its data is added.
                templateManager_addTrainTrackTemplateOrientationVariant(trackTemplate.id);

                TrainTrackTemplate.OrientationVariant orientationVariant_tmp = ov;
                // Connection point 01 goes in as index 0, with its anchor and search points
                // converted to v3i.
                templateManager_addTrainTrackTemplateOrientationVariantData(trackTemplate.id
                    , ov_i
                    , 0
                    , new v3i(orientationVariant_tmp.connectionPoint01.anchorPoint)
                    , new v3i(orientationVariant_tmp.connectionPoint01.connectorSearchPoint)
                    , orientationVariant_tmp.connectionPoint01.connectionAngleValue);
                // Connection point 02 goes in as index 1.
                templateManager_addTrainTrackTemplateOrientationVariantData(trackTemplate.id
                    , ov_i
                    , 1
                    , new v3i(orientationVariant_tmp.connectionPoint02.anchorPoint)
                    , new v3i(orientationVariant_tmp.connectionPoint02.connectorSearchPoint)
                    , orientationVariant_tmp.connectionPoint02.connectionAngleValue);

                foreach (TrainTrackTemplate.TrackAABB aabb in orientationVariant_tmp.list_aabbs)
                {
                    // Each AABB belongs to variant ov_i.
                    templateManager_addTrainTrackTemplateOrientationAABB(trackTemplate.id, ov_i, aabb);
                }

                // Advanced after the variant's data, so the third variant uses index 2.
                ov_i++;
            }
        }

        //-----------------------------------------------------------------
        foreach (TrainVehicleTemplate trainVehicleTemplate in ItemTemplateManager.getAllTrainVehicleTemplates().Values)
        {
            // displayName fills the name parameter; slot and speed values pass through as stored.
            templateManager_registerTrainVehicleTemplate(trainVehicleTemplate.id
                                                        , trainVehicleTemplate.identifier
                                                        , trainVehicleTemplate.modId
                                                        , trainVehicleTemplate.modIdentifier
                                                        , trainVehicleTemplate.displayName
                                                        , trainVehicleTemplate.trackSet.id
                                                        , trainVehicleTemplate.slotLength
                                                        , trainVehicleTemplate.bogieLengthInSlots
                                                        , trainVehicleTemplate.bogieDistanceToEnd
                                                        , trainVehicleTemplate.maxSpeedInSlotsPerTick);
        }
    }

    //#################################################################

    private static void registerBiomeLayersAtNativeLib()
    {
        // The decor generation system is fetched once and then used to turn each spawn entry into
        // a native pointer.
        WorldDecorGenerationSystem wdgSys = GameRoot.World.Systems.Get<WorldDecorGenerationSystem>();
        //-----------------------------------------------------------------
        foreach (BiomeLayerTemplate biomeLayer in ItemTemplateManager.getBiomeLayerTemplateDictionary().Values)
        {
            // The layer is added even when it has no data entries.
            templateManager_addBiomeLayer(biomeLayer.id);

            //-----------------------------------------------------------------
            uint layerData_idx = 0;
            // Layers with null or empty data get no data or decor calls; their layerData_idx stays
            // at 0 and is unused.
            if (biomeLayer.biomeLayerData != null && biomeLayer.biomeLayerData.Length != 0)
            {
                foreach (BiomeLayerData layerData in biomeLayer.biomeLayerData)
                {
                    // Surface, ground and underwater terrain identifiers are hashed and mapped
                    // through GameRoot.TerrainIdxLookupTable to byte indices. hasNoiseBasedLiquid
                    // is true only for the NoiseBasedLiquid type.
                    templateManager_addBiomeLayerData(biomeLayer.id
                        , ( uint )layerData.type
                        , layerData.vegetationChancePerBlockPercent
                        , layerData.noiseBasedPlacement ? IOBool.iotrue : IOBool.iofalse
                        , layerData.noiseSeed
                        , ( uint )layerData.noiseSettings.noiseType
                        , ( uint )layerData.noiseSettings.fractalType
                        , layerData.noiseSettings.frequency
                        , layerData.noiseSettings.octaves
                        , layerData.noiseSettings.lacunarity
                        , layerData.noiseSettings.weightedStrength
                        , layerData.noiseSettings.gain
                        , layerData.noiseSettings.pingPongStrength
                        , ( uint )layerData.noiseSettings.cellularDistanceFunction
                        , ( uint )layerData.noiseSettings.cellularReturnType
                        , layerData.noiseSettings.cellularJitter
                        , layerData.noiseCutOffValue
                        , layerData.subBiomeLayerId
                        , layerData.noiseBasedTerrainSpawn ? IOBool.iotrue : IOBool.iofalse
                        , ( byte )GameRoot.TerrainIdxLookupTable.getKeyByValue(TerrainBlockType.generateStringHash(layerData.surfaceBlock_identifier))
                        , ( byte )GameRoot.TerrainIdxLookupTable.getKeyByValue(TerrainBlockType.generateStringHash(layerData.groundBlock_identifier))
                        , ( byte )GameRoot.TerrainIdxLookupTable.getKeyByValue(TerrainBlockType.generateStringHash(layerData.underwaterSurfaceBlock_identifier))
                        , layerData.excludeWorldDecorEntity ? IOBool.iotrue : IOBool.iofalse
                        , layerData.excludeWorldDecorVegetation ? IOBool.iotrue : IOBool.iofalse
                        , layerData.type == BiomeLayerData.BiomeLayerDataType.NoiseBasedLiquid ? IOBool.iotrue : IOBool.iofalse
                        , layerData.liquidTemplateId
                        , layerData.maxLiquidDepth);

                    //-----------------------------------------------------
                    if (layerData.vegetation != null)
                    {
                        // Vegetation, underwater vegetation, decor and underwater decor are sent
                        // the same way. Each non-null list adds its pointers to the current layer
                        // data entry.
                        foreach (WorldDecorSpawnInfo wdgSpawnInfo in layerData.vegetation)
                        {
                            IntPtr ptr = wdgSys.getDecorPtrForBiomeLayer(wdgSpawnInfo);

                            // The layer data type is passed again with each decor pointer.
                            templateManager_addBiomeLayerDecor(biomeLayer.id, layerData_idx, ptr, ( int )layerData.type);
                        }
                    }

                    // Underwater vegetation attaches to the same layerData_idx as the surface
                    // lists.
                    if (layerData.underwaterVegetation != null)
                    {
                        foreach (WorldDecorSpawnInfo wdgSpawnInfo in layerData.underwaterVegetation)
                        {
                            IntPtr ptr = wdgSys.getDecorPtrForBiomeLayer(wdgSpawnInfo);

                            templateManager_addBiomeLayerDecor(biomeLayer.id, layerData_idx, ptr, ( int )layerData.type);
                        }
                    }

                    // Decor entries share the layer data index with the vegetation lists.
                    if (layerData.decor != null)
                    {
                        foreach (WorldDecorSpawnInfo wdgSpawnInfo in layerData.decor)
                        {
                            IntPtr ptr = wdgSys.getDecorPtrForBiomeLayer(wdgSpawnInfo);

                            templateManager_addBiomeLayerDecor(biomeLayer.id, layerData_idx, ptr, ( int )layerData.type);
                        }
                    }

                    // The last of the four lists, handled like the others.
                    if (layerData.underwaterDecor != null)
                    {
                        foreach (WorldDecorSpawnInfo wdgSpawnInfo in layerData.underwaterDecor)
                        {
                            IntPtr ptr = wdgSys.getDecorPtrForBiomeLayer(wdgSpawnInfo);

                            templateManager_addBiomeLayerDecor(biomeLayer.id, layerData_idx, ptr, ( int )layerData.type);
                        }
                    }

                    // Advanced once per layer data entry, so the second entry's decor uses index
                    // 1.
                    layerData_idx++;
                }
            }
        }
    }

    /// <summary>
    /// Public wrapper that lets code outside this class link a biome layer to a biome through the
    /// private extern.
    /// </summary>
    public static void templateManager_registerBiomeLayerWithBiomeWrapper(ulong layerId, ulong biomeId)
    {
        templateManager_registerBiomeLayerWithBiome(layerId, biomeId);
    }

    //#################################################################

    private static void registerTerrainBlockTypesAtNativeLib()
    {
        //-----------------------------------------------------------------
        foreach (TerrainBlockType tbt in ItemTemplateManager.getAllTerrainTemplates().Values)
        {
            // byteIdx is the block type's key in GameRoot.TerrainIdxLookupTable. Map colors are
            // scaled to 0–255 as floats without rounding. Null yield templates are sent as 0.
            templateManager_addTerrainBlockType(tbt.id
            , tbt.identifier
            , tbt.modId
            , tbt.modIdentifier
            , tbt.name
            , ( byte )GameRoot.TerrainIdxLookupTable.getKeyByValue(tbt.id)
            , tbt.destructible ? IOBool.iotrue : IOBool.iofalse
            , tbt.yieldItemOnDig_template == null ? 0ul : tbt.yieldItemOnDig_template.id
            , tbt.ore_yield_template == null ? 0ul : tbt.ore_yield_template.id
            , tbt.mapColor.r * 255.0f
            , tbt.mapColor.g * 255.0f
            , tbt.mapColor.b * 255.0f
            , tbt.geologicalScanner_showOnScan ? IOBool.iotrue : IOBool.iofalse
            , tbt.txArrayIdx_default
            , tbt.txArrayIdx_side
            , tbt.txArrayIdx_bottom
            , tbt.requiredMiningHardnessLevel
            , tbt.rmd_ticksPerItem
            , tbt.rmd_miningYieldTemplate == null ? 0ul : tbt.rmd_miningYieldTemplate.id
            , tbt.rmd_totalYield
            , tbt.oreVeinMineable_yieldItem_template == null ? 0ul : tbt.oreVeinMineable_yieldItem_template.id);

            //-----------------------------------------------------
            foreach (TerrainBlockType.TerrainTypeFlags flag in ( TerrainBlockType.TerrainTypeFlags[] )Enum.GetValues(typeof(TerrainBlockType.TerrainTypeFlags)))
            {
                // Every TerrainTypeFlags value is tested, and each set one is sent as an int.
                if (tbt.flags.HasFlagNonAlloc(flag))
                {
                    templateManager_setTerrainBlockTypeFlag(tbt.id, ( int )flag);
                }
            }

            //-----------------------------------------------------
            foreach (TerrainBlockType.DecorFlags flag in ( TerrainBlockType.DecorFlags[] )Enum.GetValues(typeof(TerrainBlockType.DecorFlags)))
            {
                // Decor flags follow the same one-call-per-set-flag pattern.
                if (tbt.decorFlags.HasFlagNonAlloc(flag))
                {
                    templateManager_setTerrainBlockTypeDecorFlag(tbt.id, ( int )flag);
                }
            }
        }//TerrainBlockType Iteration
    }

    //#################################################################

    private static void registerDataSignalTemplatesAtNativeLib()
    {
        //-----------------------------------------------------------------
        foreach (DataSignalTemplate signalTemplate in ItemTemplateManager.getAllDataSignalTemplates().Values)
        {
            // Each signal sends its name and _dataSignalIdx_all.
            templateManager_registerDataSignalTemplate(signalTemplate.id
                                                        , signalTemplate.identifier
                                                        , signalTemplate.modId
                                                        , signalTemplate.modIdentifier
                                                        , signalTemplate.name
                                                        , signalTemplate._dataSignalIdx_all);
        }
    }

    /// <summary>
    /// Liquids are read from AssetManager rather than from ItemTemplateManager.
    /// </summary>
    private static void registerLiquidTemplatesAtNativeLib()
    {
        //-----------------------------------------------------------------
        foreach (LiquidTemplate lt in AssetManager.getAllAssetsOfType<LiquidTemplate>().Values)
        {
            // The element template is read without a null check, and each of the four map colors
            // is wrapped in NativeColor.
            templateManager_addLiquidTemplate(lt.id
            , lt.identifier
            , lt.modId
            , lt.modIdentifier
            , lt.name
            , lt.elementTemplate.id
            , ( byte )GameRoot.LiquidIdxLookupTable.getKeyByValue(lt.id)
            , new NativeColor(lt.mapColor0)
            , new NativeColor(lt.mapColor1)
            , new NativeColor(lt.mapColor2)
            , new NativeColor(lt.mapColor3));
        }
    }

    //#################################################################

    private static void registerAssemblyLineObjectTemplatesAtNativeLib()
    {
        // Each assembly line object sends parts with color variants, then stages with nested
        // actions.
        foreach (AssemblyLineObjectTemplate alot in ItemTemplateManager.getAllAssemblyLineObjectTemplates().Values)
        {
            templateManager_registerAssemblyLineObjectTemplate(alot.id
                                    , alot.identifier
                                    , alot.modId
                                    , alot.modIdentifier
                                    , alot.parentItemTemplate.id);

            foreach (AssemblyLineObjectTemplate.AssemblyLineObjectPart part in alot.objectParts)
            {
                // The returned partIdx ties this part's color variants to it.
                uint partIdx = templateManager_addAssemblyLineObjectPart(alot.id
                                                        , part.id
                                                        , part.isInitialPart ? IOBool.iotrue : IOBool.iofalse
                                                        , part.requiredPowerForPainting_kj_fpm);

                foreach (AssemblyLineObjectTemplate.ComponentColorVariant colorVariant in part.colorVariants)
                {
                    // A null paint element is sent as 0.
                    templateManager_addAssemblyLineObjectPartColorVariant(alot.id
                                                            , partIdx
                                                            , colorVariant.id
                                                            , colorVariant.runningIdx_meshMaterialCombination_all
                                                            , colorVariant.paintElementTemplate == null ? 0ul : colorVariant.paintElementTemplate.id
                                                            , colorVariant.amountLiquidRequired_l_fpm);
                }
            }

            // Stages are keyed by the hash of their identifier, which the stage action calls
            // repeat.
            foreach (AssemblyLineObjectTemplate.AssemblyStage stage in alot.stages)
            {
                templateManager_addAssemblyLineObjectAssemblyStage(alot.id, GameRoot.generateStringHash64(stage.identifier));

                foreach (AssemblyLineObjectTemplate.AssemblyStage.AssemblyStageAction stageSubAction in stage.stageSubActions)
                {
                    // Top-level actions name their stage by hash. relatedProducerActionId is 0
                    // when none is set.
                    templateManager_addAssemblyLineObjectAssemblyStageAction(alot.id
                                        , GameRoot.generateStringHash64(stage.identifier)
                                        , GameRoot.generateStringHash64(stageSubAction.identifier)
                                        , stageSubAction.relatedProducerActionTemplate == null ? 0ul : stageSubAction.relatedProducerActionTemplate.id);

                    // Nested actions are keyed by this action's hash rather than the stage hash.
                    // For stage A, action B, sub-action C and C's sub-action D, the calls go
                    // stage(A, B), nested(B, C), nested(C, D).
                    _pushNestedSubActions(alot.id, GameRoot.generateStringHash64(stageSubAction.identifier), stageSubAction);
                }
            }
        }
    }

    /// <summary>
    /// Recurses depth-first. The stageId parameter carries the hash of the parent action, which
    /// becomes parentStageActionId in the native call.
    /// </summary>
    private static void _pushNestedSubActions(ulong alotId, ulong stageId, AssemblyLineObjectTemplate.AssemblyStage.AssemblyStageAction actionItr)
    {
        // Ends the recursion at an action with null or empty subActions.
        if (actionItr.subActions == null || actionItr.subActions.Length == 0)
        {
            return;
        }

        foreach (AssemblyLineObjectTemplate.AssemblyStage.AssemblyStageAction subAction in actionItr.subActions)
        {
            // Each sub-action is registered before its own children, so a parent is always sent
            // ahead of them.
            templateManager_addAssemblyLineObjectAssemblyStageAction_nested(alotId
                                , stageId
                                , GameRoot.generateStringHash64(subAction.identifier)
                                , subAction.relatedProducerActionTemplate == null ? 0ul : subAction.relatedProducerActionTemplate.id);
            // Recursion depth equals the nesting depth of the action tree.
            _pushNestedSubActions(alotId, GameRoot.generateStringHash64(subAction.identifier), subAction);
        }
    }

    //#################################################################

    private static void registerAssemblyLineProducerActionTemplatesAtNativeLib()
    {
        foreach (AssemblyLineProducerActionTemplate aLineTemplate in ItemTemplateManager.getAllAssemblyLineProducerActionTemplates().Values)
        {
            // parentAlot is read without a null check, and partIdxToAttach passes through as
            // stored.
            templateManager_registerAssemblyLineProducerActionTemplate(aLineTemplate.id
                                                    , aLineTemplate.identifier
                                                    , aLineTemplate.modId
                                                    , aLineTemplate.modIdentifier
                                                    , aLineTemplate.parentAlot.id
                                                    , aLineTemplate.powerCost_kj_fpm
                                                    , aLineTemplate.partIdxToAttach);
            foreach (AssemblyLineProducerActionTemplate.ItemRequirementData itemData in aLineTemplate.requiredItems)
            {
                // Each required item sends its id and amount.
                templateManager_addAssemblyLineProducerActionItemRequirement(aLineTemplate.id, itemData.itemTemplate.id, itemData.amount);
            }

            foreach (AssemblyLineProducerActionTemplate.ElementRequirementData elementData in aLineTemplate.requiredElements)
            {
                // Each required element sends its id and long amount.
                templateManager_addAssemblyLineProducerActionElementRequirement(aLineTemplate.id, elementData.elementTemplate.id, elementData.amount);
            }
        }
    }

    //#################################################################

    private static void registerResearchTemplatesAtNativeLib()
    {
        //-----------------------------------------------------------------
        foreach (ResearchTemplate researchTemplate in ItemTemplateManager.getResearchTemplateDictionary().Values)
        {
            // The manual endless research id is sent only when _isManualEndlessResearch is true
            // and manualEndlessResearchTemplate is set; otherwise 0 is sent.
            templateManager_registerResearchTemplate(researchTemplate.id
                                                    , researchTemplate.identifier
                                                    , researchTemplate.modId
                                                    , researchTemplate.modIdentifier
                                                    , ( uint )researchTemplate.flags
                                                    , researchTemplate.miningHardness_unlockedLevel
                                                    , researchTemplate.secondsPerScienceItem
                                                    , ( ulong )(researchTemplate._isManualEndlessResearch()
                                                        && researchTemplate.manualEndlessResearchTemplate != null ? researchTemplate.manualEndlessResearchTemplate.id
                                                        : 0) );

            // Input keys are science item ids and values are counts, so the value is cast to uint.
            foreach (KeyValuePair<ulong, int> researchReq in researchTemplate.input)
            {
                templateManager_researchTemplate_addResearchRequirement(researchTemplate.id, researchReq.Key, ( uint )researchReq.Value);
            }
        }
    }

    private static void registerOreVeinTemplatesAtNativeLib()
    {
        foreach (OreVeinTemplate oreVeinTemplate in ItemTemplateManager.getOreVeinTemplateDictionary().Values)
        {
            // All three block types and the mining fluid element are read without null checks. The
            // spawn chance sent is the modified one.
            templateManager_registerOreVeinTemplate(oreVeinTemplate.id
                                                    , oreVeinTemplate.identifier
                                                    , oreVeinTemplate.modId
                                                    , oreVeinTemplate.modIdentifier
                                                    , oreVeinTemplate.outerLayerBlockType.id
                                                    , oreVeinTemplate.mineableBlockType.id
                                                    , oreVeinTemplate.coreBlockType.id
                                                    , oreVeinTemplate.requiredMiningFluidElementTemplate.id
                                                    , oreVeinTemplate.requiredMiningFluid_literPerMinutePerMiner
                                                    , new NativeColor(oreVeinTemplate.mapColor)
                                                    , oreVeinTemplate.spawnChancePerOreChunk_withModifier
                                                    , oreVeinTemplate.hasFixedVein ? IOBool.iotrue : IOBool.iofalse
                                                    , oreVeinTemplate.fixedVein_startChunkX
                                                    , oreVeinTemplate.fixedVein_startChunkZ
                                                    , oreVeinTemplate.fixedVein_endChunkX
                                                    , oreVeinTemplate.fixedVein_endChunkZ);
        }
    }

    //#################################################################

    private static void registerSpecialWorldObjectTemplateAtNativeLib()
    {
        foreach (SpecialWorldObjectTemplate specialWorldObjTemplate in ItemTemplateManager.getAllSpecialWorldObjectTemplates().Values)
        {
            // botId, spawn ranges and the chance pass through as stored; the three spawn flags
            // become IOBool.
            templateManager_registerSpecialWorldObjectTemplate(specialWorldObjTemplate.id
                                                                , specialWorldObjTemplate.identifier
                                                                , specialWorldObjTemplate.modId
                                                                , specialWorldObjTemplate.modIdentifier
                                                                , specialWorldObjTemplate.botId
                                                                , specialWorldObjTemplate.minSpawnRangeInMeter
                                                                , specialWorldObjTemplate.maxSpawnRangeInMeter
                                                                , specialWorldObjTemplate.spawnChancePerChunkInPercent_fpm
                                                                , specialWorldObjTemplate.canSpawnOnLand ? IOBool.iotrue : IOBool.iofalse
                                                                , specialWorldObjTemplate.canSpawnInWater ? IOBool.iotrue : IOBool.iofalse
                                                                , specialWorldObjTemplate.canSpawnInEveryBiome ? IOBool.iotrue : IOBool.iofalse);
        }
    }

    //#################################################################

    private static void registerSkyPlatformUpgradeTemplatesAtNativeLib()
    {
        foreach (SkyPlatformUpgradeTemplate skUpgrade in ItemTemplateManager.getAllSkyPlatformUpgradeTemplates().Values)
        {
            // Stays 0 when no narrative trigger is given.
            ulong narrativeTriggerHash = 0;
            // An empty trigger string is sent as 0 rather than hashed.
            if (skUpgrade.narrativeTrigger != "")
            {
                narrativeTriggerHash = GameRoot.generateStringHash64(skUpgrade.narrativeTrigger);
            }

            // Flags are cast to uint, and the power and drone values pass through as stored.
            templateManager_registerSkyPlatformUpgradeTemplate(skUpgrade.id
                , skUpgrade.identifier
                , skUpgrade.modId
                , skUpgrade.modIdentifier
                , ( uint )skUpgrade.flags
                , skUpgrade.isEndless ? IOBool.iotrue : IOBool.iofalse
                , narrativeTriggerHash
                , skUpgrade.powerRequirement_mw
                , skUpgrade.powerIncrease_mw
                , skUpgrade.constructionDroneIncrease);

            foreach (SkyPlatformUpgradeTemplate upgradeReq in skUpgrade.requirements)
            {
                // Each required upgrade is named by its template id.
                templateManager_addSkyPlatformUpgradeTemplateRequirement(skUpgrade.id, upgradeReq.id);
            }

            foreach (SkyPlatformUpgradeTemplate.UpgradeCostData upgradeReq in skUpgrade.cost_array)
            {
                // Each cost entry sends item id and amount.
                templateManager_addSkyPlatformUpgradeTemplateCost(skUpgrade.id, upgradeReq.itemTemplate.id, upgradeReq.amount);
            }

            foreach (ResearchTemplate upgradeReq in skUpgrade.research_requirements)
            {
                // Research requirements go through their own call, separate from upgrade
                // requirements.
                templateManager_addSkyPlatformResearchTemplateRequirement(skUpgrade.id, upgradeReq.id);
            }
        }
    }

    //#################################################################

    private static void registerBiomeIdWithSpecialWorldObjectTemplateAndCritterTemplates()
    {
        // The special object dictionary is fetched once and scanned again for every biome.
        Dictionary<ulong, SpecialWorldObjectTemplate> specialWorldObjects = ItemTemplateManager.getAllSpecialWorldObjectTemplates();
        // Cost grows as biomes times special objects times their biome ids.
        foreach (BiomeTemplate biomeTemplate in ItemTemplateManager.getAllBiomeTemplates().Values)
        {
            foreach (SpecialWorldObjectTemplate specialObject in specialWorldObjects.Values)
            {
                // Every biome id of every special object is compared with the current biome.
                for (uint biomeIdx = 0; biomeIdx < (uint)specialObject.biomeIds.Length; ++biomeIdx)
                {
                    if (specialObject.biomeIds[ biomeIdx ] == biomeTemplate.id)
                    {
                        // The id sent is the matched one, equal to biomeTemplate.id. A special
                        // object that lists the same biome twice is sent twice.
                        templateManager_registerBiomeIdWithSpecialWorldObjectTemplate(specialObject.id, specialObject.biomeIds[ biomeIdx ]);
                    }
                }
            }

            foreach (string critterIdentifier in biomeTemplate.critterTemplates)
            {
                // Critters are looked up by identifier, since biomes store identifiers and not
                // templates.
                CritterTemplate critter = ItemTemplateManager.getCritterTemplate(critterIdentifier);
                if (critter != null)
                {
                    // The biome comes first in this call, unlike the special object call above.
                    templateManager_registerCritterSpawnPossibilityForBiome(biomeTemplate.id, critter.id);
                }
                else
                {
                    // An unknown critter identifier is logged and skipped; the remaining
                    // identifiers are still processed.
                    Debug.LogError("registerBiomeIdWithSpecialWorldObjectTemplateAndCritterTemplates: invalid critter id " + critterIdentifier + ", at biome " + biomeTemplate.identifier);
                }
            }
        }
    }

    //#################################################################

    private static void setNoisesFromNoiseTemplateAtNativeLib()
    {
        //-----------------------------------------------------------------
        foreach (NoiseTemplate noiseTemplate in ItemTemplateManager.getAllNoiseTemplates().Values)
        {
            // Sends the use type and the full noise settings, including domain warp, with enums
            // cast to uint.
            templateManager_setNoiseFromNoiseTemplate(noiseTemplate.id
                                                    , noiseTemplate.modId
                                                    , noiseTemplate.modIdentifier
                                                    , ( uint )noiseTemplate.noiseUseType

                                                    , ( uint )noiseTemplate.noiseSettings.noiseType
                                                    , ( uint )noiseTemplate.noiseSettings.fractalType
                                                    , noiseTemplate.noiseSettings.frequency
                                                    , noiseTemplate.noiseSettings.octaves
                                                    , noiseTemplate.noiseSettings.lacunarity
                                                    , noiseTemplate.noiseSettings.weightedStrength
                                                    , noiseTemplate.noiseSettings.gain
                                                    , noiseTemplate.noiseSettings.pingPongStrength
                                                    , ( uint )noiseTemplate.noiseSettings.cellularDistanceFunction
                                                    , ( uint )noiseTemplate.noiseSettings.cellularReturnType
                                                    , noiseTemplate.noiseSettings.cellularJitter
                                                    , ( uint )noiseTemplate.noiseSettings.domainWarpType
                                                    , noiseTemplate.noiseSettings.domainWarpAmp);
        }
    }

    //#################################################################

    private static void registerTerrainBlockTypesForGrowingWorldDecor()
    {
        // Runs in the post-process step, separate from the world decor data sent during the
        // buildable object pass.
        foreach (BuildableObjectTemplate botTemplate in ItemTemplateManager.getAllBuildableObjectTemplates().Values)
        {
            // Only WorldDecorMineAble objects with worldDecor_canGrow set take part.
            if (botTemplate.type == BuildableObjectTemplate.BuildableObjectType.WorldDecorMineAble
                && botTemplate.worldDecor_canGrow)
            {
                foreach (TerrainBlockType tbtTemplate in botTemplate.worldDecor_allowedGrowableTerrainBlocks_templates)
                {
                    // Each allowed terrain block type is sent by id.
                    templateManager_botTypeSpecific_worldDecor_addGrowableTerrainBlockType(botTemplate.id, tbtTemplate.id);
                }
            }
        }
    }

    //#################################################################

    private static void registerCritterTemplatesAtNativeLib()

    {
        foreach (CritterTemplate critterTemplate in ItemTemplateManager.getAllCritterTemplates().Values)
        {
            // name fills the name parameter and name_nonLocalized fills nameLocalized. The pick-up
            // item id is sent only when canBePickedUp is set, otherwise 0, and the prefab index
            // and critter type are narrowed to uint and byte.
            templateManager_registerCritterTemplate(critterTemplate.id
                , critterTemplate.identifier
                , critterTemplate.modId
                , critterTemplate.modIdentifier
                , critterTemplate.name
                , critterTemplate.name_nonLocalized
                , ( uint )critterTemplate.managedGoPrefabIdx
                , ( byte )critterTemplate.critterType
                , critterTemplate.canBePickedUp ? IOBool.iotrue : IOBool.iofalse
                , critterTemplate.canBePickedUp ? critterTemplate.pickUpItemTemplate.id : 0L
                , critterTemplate.movementSlowDownModifier
            );
        }
    }
}
