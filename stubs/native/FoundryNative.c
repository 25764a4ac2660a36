// Plain stand-in for the native library that the [DllImport]s of src/ name (the game's simulation core): every imported function with its signature, returning neutral values and keeping the callbacks that the game registers; it keeps no save data, and its compression stores the bytes as they are.
#include <stddef.h>
#include <stdint.h>
#include <string.h>

struct AL_EndConsumerPollingUpdateData;
struct AL_MergerUpdateData;
struct AL_ProducerPollingUpdateData;
struct AL_SplitterUpdateData;
struct AL_StartPollingUpdateData;
struct ActiveRegion;
struct AssemblyLineObjectColliderSystem_AssembyLineObjectCollider;
struct AssemblyLineSystem_AlItemDetailsPollingData;
struct AutoProducerDataSystemControls;
struct AutoProducerPollingUpdateData;
struct BaseStationFurnacePollingUpdateData;
struct BaseStationPollingUpdateData;
struct BatteryDataSystemControls;
struct BatteryPollingUpdateData;
struct BlastFurnacePollingUpdateData;
struct BoilerPollingUpdateData;
struct BurnerGeneratorDataSystemControls;
struct BurnerGeneratorPollingUpdateData;
struct ChunkRenderVertex;
struct ChunkShadowVertex;
struct ChunkTrimVertex;
struct Chunk_AdditionalBlockData;
struct Chunk_InternalAABB3D;
struct Chunk_ReservoirData;
struct Chunk_VegetationDecorData;
struct ConstructionDronePortPollingUpdateData;
struct ConstructionWarehousePollingUpdateData;
struct ConveyorDataSystemControls;
struct ConveyorEntityNativeData;
struct DataCompareEntityDataSystemControls;
struct DataMemoryEntityDataSystemControls;
struct DataProcessingEntityDataSystemControls;
struct DissolverPollingUpdateData;
struct DoorDataSystemControls;
struct DroneMinerDataSystemControls;
struct DroneMinerPollingUpdateData;
struct DronePathInstruction;
struct DroneTransportPollingUpdateData;
struct ElevatorSegmentPollingUpdateData;
struct ElevatorStationPollingUpdateData;
struct EmergencyBeaconPollingUpdateData;
struct FrackingTowerPollingUpdateData;
struct GreenhousePollingUpdateData;
struct IOFluidBoxPollingData;
struct ItemBufferPollingUpdateData;
struct LightDataSystemControls;
struct LiquidMapUpdatingSystem_LiquidMapChange;
struct LoaderDataSystemControls;
struct LvgGeneratorDataSystemControls;
struct LvgGeneratorPollingUpdateData;
struct Matrix4x4;
struct MinecartDepotPollingUpdateData;
struct ModularFluidTankPollingUpdateData;
struct NativeCraftingQueue_NativeCraftingLagCompData;
struct NativeCraftingQueue_NativeCraftingQueueData;
struct NativeElevatorConstructionModeValidationData;
struct NativeElevatorStationData;
struct NppReactorPollingUpdateData;
struct OreVeinMinerDataSystemControls;
struct OreVeinMinerPollingUpdateData;
struct PipeFlowVisualChange;
struct PipeIntakePollingUpdateData;
struct PollEvent;
struct ProducerDataSystemControls;
struct ProducerPollingUpdateData;
struct PumpDataSystemControls;
struct PumpPollingUpdateData;
struct PumpjackDataSystemControls;
struct PumpjackPollingUpdateData;
struct RadioTowerPollingUpdateData;
struct ResearchEntityPollingUpdateData;
struct ResourceConverterPollingUpdateData;
struct SalesCurrencyWarehousePollingUpdateData;
struct SalesItemWarehousePollingUpdateData;
struct ScanningEntityPollingUpdateData;
struct SolarPanelDataSystemControls;
struct SolarPanelPollingUpdateData;
struct SuperBuildingConstructionUpdateData;
struct TankPollingUpdateData;
struct TerrainModification;
struct TransformerDataSystemControls;
struct TransformerPollingUpdateData;
struct TransportDronePortPollingUpdateData;

struct v3i {
	int32_t x;
	int32_t y;
	int32_t z;
};
_Static_assert(sizeof(struct v3i) == 12, "v3i");
_Static_assert(offsetof(struct v3i, x) == 0, "v3i.x");
_Static_assert(offsetof(struct v3i, y) == 4, "v3i.y");
_Static_assert(offsetof(struct v3i, z) == 8, "v3i.z");

struct Quaternion { float x; float y; float z; float w; };
struct v3 {
	float x;
	float y;
	float z;
};
_Static_assert(sizeof(struct v3) == 12, "v3");
_Static_assert(offsetof(struct v3, x) == 0, "v3.x");
_Static_assert(offsetof(struct v3, y) == 4, "v3.y");
_Static_assert(offsetof(struct v3, z) == 8, "v3.z");

struct BuildableEntity_BuildableEntityGeneralData {
	uint64_t buildableObjectTemplateId;
	struct v3i pos;
	struct v3 center;
	uint64_t _aabbPtr;
	struct Quaternion orientationUnlocked;
	uint8_t orientationY;
	uint8_t itemMode;
	uint8_t _pad0[6];
};
_Static_assert(sizeof(struct BuildableEntity_BuildableEntityGeneralData) == 64, "BuildableEntity_BuildableEntityGeneralData");
_Static_assert(offsetof(struct BuildableEntity_BuildableEntityGeneralData, buildableObjectTemplateId) == 0, "BuildableEntity_BuildableEntityGeneralData.buildableObjectTemplateId");
_Static_assert(offsetof(struct BuildableEntity_BuildableEntityGeneralData, pos) == 8, "BuildableEntity_BuildableEntityGeneralData.pos");
_Static_assert(offsetof(struct BuildableEntity_BuildableEntityGeneralData, center) == 20, "BuildableEntity_BuildableEntityGeneralData.center");
_Static_assert(offsetof(struct BuildableEntity_BuildableEntityGeneralData, _aabbPtr) == 32, "BuildableEntity_BuildableEntityGeneralData._aabbPtr");
_Static_assert(offsetof(struct BuildableEntity_BuildableEntityGeneralData, orientationUnlocked) == 40, "BuildableEntity_BuildableEntityGeneralData.orientationUnlocked");
_Static_assert(offsetof(struct BuildableEntity_BuildableEntityGeneralData, orientationY) == 56, "BuildableEntity_BuildableEntityGeneralData.orientationY");
_Static_assert(offsetof(struct BuildableEntity_BuildableEntityGeneralData, itemMode) == 57, "BuildableEntity_BuildableEntityGeneralData.itemMode");

struct Vector3 { float x; float y; float z; };
struct Vector3Int { int32_t x; int32_t y; int32_t z; };
struct FastAABB3D {
	int32_t x;
	int32_t y;
	int32_t z;
	int32_t wX;
	int32_t wY;
	int32_t wZ;
};

#pragma pack(push, 4)
struct LongChunk_Entity_ExtraData {
	int32_t posX;
	int32_t posY;
	int32_t posZ;
	int32_t sizeX;
	int32_t sizeY;
	int32_t sizeZ;
	uint64_t subTypeId;
	int32_t miningLayerHardness;
	int32_t isSurface;
	int32_t isFixedStartObject;
};
#pragma pack(pop)

struct LongChunk_Entity {
	uint64_t regularChunkId;
	uint64_t entityId;
	struct FastAABB3D aabb;
	struct LongChunk_Entity_ExtraData sharedData;
};

struct BuildableObjectTemplate_AdditionalAABB3D {
	struct v3i size;
	struct v3i localOffset;
};
_Static_assert(sizeof(struct BuildableObjectTemplate_AdditionalAABB3D) == 24, "BuildableObjectTemplate_AdditionalAABB3D");
_Static_assert(offsetof(struct BuildableObjectTemplate_AdditionalAABB3D, size) == 0, "BuildableObjectTemplate_AdditionalAABB3D.size");
_Static_assert(offsetof(struct BuildableObjectTemplate_AdditionalAABB3D, localOffset) == 12, "BuildableObjectTemplate_AdditionalAABB3D.localOffset");

struct BuildableObjectTemplate_LightEmitter {
	struct v3i localOffset;
	uint8_t lightIntensity;
	uint8_t lightType;
	uint8_t _pad0[2];
};
_Static_assert(sizeof(struct BuildableObjectTemplate_LightEmitter) == 16, "BuildableObjectTemplate_LightEmitter");
_Static_assert(offsetof(struct BuildableObjectTemplate_LightEmitter, localOffset) == 0, "BuildableObjectTemplate_LightEmitter.localOffset");
_Static_assert(offsetof(struct BuildableObjectTemplate_LightEmitter, lightIntensity) == 12, "BuildableObjectTemplate_LightEmitter.lightIntensity");
_Static_assert(offsetof(struct BuildableObjectTemplate_LightEmitter, lightType) == 13, "BuildableObjectTemplate_LightEmitter.lightType");

struct TrainTrackTemplate_TrackAABB {
	struct v3i pos;
	struct v3i size;
};
_Static_assert(sizeof(struct TrainTrackTemplate_TrackAABB) == 24, "TrainTrackTemplate_TrackAABB");
_Static_assert(offsetof(struct TrainTrackTemplate_TrackAABB, pos) == 0, "TrainTrackTemplate_TrackAABB.pos");
_Static_assert(offsetof(struct TrainTrackTemplate_TrackAABB, size) == 12, "TrainTrackTemplate_TrackAABB.size");

struct NativeColor {
	uint8_t r;
	uint8_t g;
	uint8_t b;
	uint8_t a;
};

typedef void (*cb_BuildableEntityEventDispatchingSystem_buildableEntitySpawnedCB)(uint64_t, void*, uint64_t, uint8_t);
typedef void (*cb_BuildableEntityEventDispatchingSystem_buildableEntityDestroyedCB)(uint64_t, uint64_t);
typedef void (*cb_BuildingManager__nativeCB_createDemolitionPlaceholder)(struct BuildableEntity_BuildableEntityGeneralData, uint64_t);
typedef void (*cb_BuildingManager__nativeHandler_superBuildingConstrctionFinished)(uint64_t);
typedef void (*cb_BuildingManager__nativeSpawnShatterCube)(uint64_t, struct v3i, uint8_t);
typedef void (*cb_ChunkManager__nativeCB_flagChunkVisualsAsDirty)(uint64_t, uint8_t, uint8_t);
typedef void (*cb_ChunkManager__nativeCB_chunkRegisteredWithSimulation)(uint64_t, uint8_t);
typedef void (*cb_ChunkManager__nativeCB_chunkRegisteredWithRendering)(uint64_t, uint8_t);
typedef void (*cb_ChunkManager__nativeCB_finishChunkMeshing)(uint64_t, int32_t, int32_t, int32_t, struct Vector3, struct Vector3, struct Vector3*, uint16_t*, uint32_t*, struct Vector3, struct Vector3, int32_t, int32_t, struct ChunkRenderVertex*, uint16_t*, uint32_t*, int32_t, int32_t, struct ChunkShadowVertex*, uint16_t*, uint32_t*, int32_t, int32_t, struct ChunkRenderVertex*, uint16_t*, uint32_t*, int32_t, int32_t, struct ChunkShadowVertex*, uint16_t*, uint32_t*, int32_t, int32_t, struct ChunkTrimVertex*, uint16_t*, uint32_t*, uint32_t, uint8_t*, uint8_t*);
typedef void (*cb_ChunkManager__nativeCB_queueDelayedVisualObjectSpawn)(int32_t, uint64_t, struct v3, struct Quaternion, struct v3, uint8_t, float, struct v3, float);
typedef void (*cb_ChunkManager__nativeHandler_queueChunkGeneration)(struct v3, int32_t);
typedef uint8_t (*cb_EnergySystemManager__nativeHelper_perIteratedTransformer)(uint64_t, uint64_t, uint64_t, uint8_t);
typedef void (*cb_EnergySystemManager__nativeHelper_checkForConnectedHvgCB)(uint64_t);
typedef void (*cb_EnvironmentEffectSpawningSystem__nativeHandler_spawnEnvironmentEffectsAsyncCB)(uint64_t, uint8_t*, struct Chunk_InternalAABB3D*, int32_t);
typedef void (*cb_ErrorMessageSystem__nativeErrorMessageCallback)(uint16_t);
typedef void (*cb_ErrorReporter__nativeCB_unityExceptionHandler)(uint16_t*, int32_t);
typedef void (*cb_GameRoot__pushChunkGenerationForBenchmarkTests)(uint64_t);
typedef void (*cb_GlobalStateManager__nativeDebugCallback)(void*, int32_t);
typedef void (*cb_GlobalStateManager__nativeStaticMethodCallback)(uint32_t);
typedef void (*cb_GlobalStateManager__nativeDrawGizmosCallback)(float, float, float, float, uint32_t, struct Vector3, struct Vector3, float);
typedef void (*cb_GameRoot__nativePlayAudioClipAtPosition)(int32_t, struct v3);
typedef void (*cb_InfoMessageSystem__nativeItemPickupCharacterInfoMessage)(uint32_t, uint64_t, uint64_t, uint32_t);
typedef void (*cb_LiquidSystem_finishChunkGenerationCB)(uint64_t, uint8_t*, int32_t, uint8_t*, int32_t);
typedef uint8_t (*cb_LiquidSystem_tryGetLiquidCellContentsCB)(uint64_t, int32_t, uint8_t*, uint8_t*);
typedef void (*cb_LongChunkSystem_native_longChunkGenerateEntitiesCB)(uint64_t);
typedef void (*cb_LongChunkSystem_native_longChunkDestroyEntityCB)(uint64_t, uint64_t);
typedef void (*cb_LongChunkSystem_native_longChunkAddedToSimCB)(uint64_t, uint8_t);
typedef void (*cb_NarrativeSystem__nativeUnlockNarrativeTriggerCallback)(uint64_t);
typedef void (*cb_NativeProfiler__nativeCB_nativeProfilerBegin)(int32_t, uint16_t*, int32_t);
typedef void (*cb_NativeProfiler__nativeCB_nativeProfilerEnd)(int32_t, uint16_t*, int32_t);
typedef void (*cb_OreVeinSpawningSystem__nativeHandler_stampOreVeinAsyncCB)(uint64_t, uint8_t*, void*, uint8_t*, uint8_t*);
typedef void (*cb_PowerGridFrame__nativeHelper_perIteratedTransformerGroup)(uint64_t, uint64_t);
typedef uint8_t (*cb_ScannedChunkTrackingSystem_isChunkScannedCB)(uint64_t);
typedef void (*cb_ScannedChunkTrackingSystem_scanChunkCB)(uint64_t);
typedef void (*cb_SkyPlatformFrame__nativeOnSkyPlatformUpgradeCompleteCallback)(uint64_t, int32_t);


// src/AL_EndConsumerGO.cs
uint8_t alEndConsumer_queryPollingData(uint64_t entityId, struct AL_EndConsumerPollingUpdateData* data) { return 0; }

// src/AL_MergerGO.cs
uint8_t alMergerEntity_queryPollingData(uint64_t entityId, struct AL_MergerUpdateData* data) { return 0; }

// src/AL_MergerTogglePriorityEvent.cs
void alMergerEntity_togglePriority(uint64_t entityId, uint8_t laneIdx) { }

// src/AL_ProducerGO.LockStepEvent.cs
void alProducerEntity_setAction(uint64_t entityId, uint64_t characterId, uint64_t actionId) { }
void alProducerEntity_setPaintingAction(uint64_t entityId, uint64_t characterId, uint64_t alotId) { }
void alProducerEntity_setPaintingStep(uint64_t entityId, uint64_t characterId, uint64_t objectPartId, uint64_t colorVariantId) { }
void alProducerEntity_finalizeSetPaintingAction(uint64_t entityId, uint64_t characterId) { }

// src/AL_ProducerGO.cs
uint8_t alProducerEntity_getActionTemplateId(uint64_t entityId, uint64_t* actionTemplateId) { return 0; }
uint8_t alProducerEntity_tryGetNextEntityWithDirtyActionTemplate(uint64_t* entityId) { return 0; }
uint8_t alProducerEntity_queryAnimationData(uint64_t entityId, float* animationProgress, uint8_t* showAnimationObject) { return 0; }
uint8_t alProducerEntity_queryPollingData(uint64_t entityId, struct AL_ProducerPollingUpdateData* data, struct ItemBufferPollingUpdateData* itemBufferPollingData, uint32_t itemBufferPollingDataArraySize, struct IOFluidBoxPollingData* iofbData, uint32_t iofbDataArraySize) { return 0; }
uint8_t alProducerEntity_queryColorVariantByObjectPartId(uint64_t entityId, uint64_t objectPartId, uint64_t* out_colorVariantId) { return 0; }

// src/AL_SplitterGO.LockStepEvent.cs
void alSplitterEntity_togglePriority(uint64_t entityId, uint8_t laneIdx) { }

// src/AL_SplitterGO.cs
uint8_t alSplitterEntity_queryPollingData(uint64_t entityId, struct AL_SplitterUpdateData* data) { return 0; }

// src/AL_StartGO.cs
uint8_t alStartEntity_queryPollingData(uint64_t entityId, struct AL_StartPollingUpdateData* data) { return 0; }

// src/AL_StartSetAlotEvent.cs
void alStartEntity_setAlot(uint64_t entityId, uint64_t characterId, uint64_t alotId) { }

// src/AssemblyLineObjectColliderSystem.cs
int32_t buildingManager_queryAssemblyLineObjectColliders(struct v3i characterPos) { return -1; } // no assembly line objects near
int32_t buildingManager_populateAssemblyLineColliderData(uint32_t idx, struct AssemblyLineObjectColliderSystem_AssembyLineObjectCollider* dataOut, uint32_t dataOutSize, uint64_t* alotIdOut, uint32_t* amountCopiedOut) { return 0; }

// src/AssemblyLineSystem.cs
uint8_t AssemblyLineSystem_getAlItemDetails(uint64_t alItemId, struct AssemblyLineSystem_AlItemDetailsPollingData* out_pollData) { return 0; }
uint8_t AssemblyLineSystem_populateFinishedAlItemActions(uint64_t alItemId, uint64_t* out_array, uint32_t arraySize) { return 0; }

// src/AutoProducerGO.cs
uint8_t autoProducerEntity_queryPollingData(uint64_t entityId, struct AutoProducerPollingUpdateData* data, struct ItemBufferPollingUpdateData* itemBufferPollingData, uint32_t itemBufferPollingDataArraySize, struct IOFluidBoxPollingData* iofbData, uint32_t iofbDataArraySize) { return 0; }

// src/BaseStationFurnaceInteractionEvent.cs
void baseStationEntity_processFurnaceInteraction(uint64_t characterId, uint64_t entityId, uint32_t furnaceIdx, uint8_t isInput, uint64_t itemTemplateId) { }

// src/BaseStationGO.cs
uint8_t baseStationEntity_queryPollingData(uint64_t entityId, struct BaseStationPollingUpdateData* data) { return 0; }

// src/BatteryGO.cs
uint8_t batteryEntity_queryPollingData(uint64_t entityId, struct BatteryPollingUpdateData* data) { return 0; }

// src/BiomassBurnerGO.cs
uint8_t lvgGeneratorEntity_queryPollingData(uint64_t entityId, struct LvgGeneratorPollingUpdateData* data) { return 0; }

// src/BlastFurnaceBaseGO.cs
uint8_t blastFurnaceEntity_queryPollingData(uint64_t entityId, struct BlastFurnacePollingUpdateData* data) { return 0; }

// src/BlastFurnaceSetModeEvent.cs
uint8_t blastFurnaceEntity_setModeTemplate(uint64_t entityId, uint64_t modeTemplateId, uint64_t characterId) { return 0; }

// src/BoilerGO.cs
uint8_t boilerEntity_queryPollingData(uint64_t entityId, struct BoilerPollingUpdateData* data) { return 0; }

// src/BuildableEntity.cs
uint8_t buildableEntity_getFilterTemplate(uint64_t entityId, int32_t type, uint64_t* templateIdOut, uint32_t filterIdx) { return 0; }
uint8_t buildableEntity_hasAnyDataCableConnected(uint64_t entityId) { return 0; }

// src/BuildableEntityEventDispatchingSystem.cs
static cb_BuildableEntityEventDispatchingSystem_buildableEntitySpawnedCB s_buildingManager_registerbuildableEntitySpawnedCB_cb;
void buildingManager_registerbuildableEntitySpawnedCB(cb_BuildableEntityEventDispatchingSystem_buildableEntitySpawnedCB cb) { s_buildingManager_registerbuildableEntitySpawnedCB_cb = cb; }
static cb_BuildableEntityEventDispatchingSystem_buildableEntityDestroyedCB s_buildingManager_registerbuildableEntityDestroyedCB_cb;
void buildingManager_registerbuildableEntityDestroyedCB(cb_BuildableEntityEventDispatchingSystem_buildableEntityDestroyedCB cb) { s_buildingManager_registerbuildableEntityDestroyedCB_cb = cb; }

// src/BuildableObjectGO_ConveyorBalancer.cs
void conveyorBalancerEntity_processSetConfigEvent(uint64_t characterHash, uint64_t entityId, int32_t inputPriority, int32_t outputPriority) { }

// src/BuildableObjectInteraction.cs
void buildableObjectInteraction_processEvent(uint64_t entityId, int32_t interactionIdx, uint64_t characterId) { }

// src/BuildingManager.cs
uint64_t buildingManager_getEntityPtr(uint64_t entityId) { return 0; }
uint8_t buildingManager_validateConstruction_buildableEntityWrapper(struct v3i pos, uint8_t orientationY, struct Quaternion orientationUnlocked, uint64_t buildableObjectTemplateId, uint8_t* errorCode, uint8_t ignoreReservedAreas) { return 0; }
uint64_t buildingManager_constructBuildableWrapper(struct v3i pos, uint64_t buildableObjectTemplateId, int32_t itemMode, uint8_t orientationY, struct Quaternion orientationUnlocked, int32_t placeholderId, uint64_t additionalData01, uint8_t usePasteConfigSettings, uint64_t pasteConfigSettings_01, uint64_t pasteConfigSettings_02) { return 0; }
uint8_t buildingManager_validateDemolitionWrapper(uint64_t characterHash, uint64_t entityId, uint8_t printErrorMessage, uint64_t upgradeInventoryId, uint64_t* out_data01) { return 0; }
uint8_t buildingManager_demolishBuildableWrapper(uint64_t entityId, uint64_t characterHash, uint64_t upgradeInventoryId, uint8_t forceShowErrors) { return 0; }
uint8_t buildingManager_demolishBuildingEntityForDynamite(uint64_t entityId) { return 0; }
void buildingManager_startDynamiteExplosion(void) { }
void buildingManager_processDynamiteExplosion(struct v3i dynamiteBlockPos, int32_t explosionRadius, int32_t worlDecorShatteringSettingValue, struct v3 explosionPosition) { }
void buildingManager_finalizeDynamiteExplosion(void) { }
void buildingManager_renderModularBuildingAttachmentPoints(uint64_t entityId, uint64_t botId, struct v3 hitPoint, int32_t* out_allowedNodeAmount, int32_t* out_autoSnapNodeIdx, struct v3i* out_targetCube, int32_t* out_buildOrientationY) { }
uint8_t buildingManager_getBuildableEntityGeneralData(uint64_t entityId, struct BuildableEntity_BuildableEntityGeneralData* data) { return 0; }
void buildingManager_populateAABB(uint64_t aabbPtr, struct Chunk_InternalAABB3D* aabbOut) { }
uint8_t buildingManager_processBulkDemolishEvent(struct v3i demolitionAreaAABB_pos, struct v3i demolitionAreaAABB_size, uint64_t characterHash) { return 0; }
uint8_t buildingManager_getInventoryAccessors(uint64_t entityId, uint32_t inventoryIdx, uint64_t* inventorIdOut) { return 0; }
void buildingManager_validateBuildingRequirementTask(uint64_t botId, int32_t amount, int32_t* amountProgress) { }
uint32_t buildingManager_queryItemRenderingDataVectorCount(int32_t itemTemplateRunningIdx) { return 0; }
uint32_t buildingManager_queryItemRenderingData(int32_t itemTemplateRunningIdx, uint32_t vectorIdx, struct Matrix4x4* m4x4_out) { return 0; }
uint32_t buildingManager_queryAssemblyLineItemRenderingDataVectorCount(int32_t meshMaterialCombinationIdx) { return 0; }
uint32_t buildingManager_queryAssemblyLineItemRenderingData(int32_t meshMaterialCombinationIdx, uint32_t vectorIdx, struct Matrix4x4* m4x4_out) { return 0; }
uint32_t buildingManager_queryFreightContainerRenderingDataVectorCount(void) { return 0; }
uint32_t buildingManager_queryFreightContainerRenderingData(uint32_t vectorIdx, struct Matrix4x4* m4x4_out) { return 0; }
uint32_t buildingManager_queryMinecartRenderingData(uint32_t vectorIdx, struct Matrix4x4* m4x4_out, uint32_t type, uint32_t subIdx) { return 0; }
void buildingManager_hostOnly_checkNewChunkCreations(void) { }
uint8_t buildingManager_hasAnyOperationalRadioTower(void) { return 0; }
uint8_t buildingManager_getConveyorTypeForPosition(struct v3i worldPos, uint8_t orientationY) { return 0; }
void buildingManager_managedRenderingSystem_resetForNextFrame(void) { }
uint32_t buildingManager_managedRenderingSystem_getAmountOfInstancesUsed(void) { return 0; }
uint8_t buildingManager_managedRenderingSystem_queryDrawMeshInstanced(uint32_t instanceIdx, uint32_t vectorIdx, struct Matrix4x4* m4x4_out, uint32_t* meshIdx_out, uint32_t* materialIdx_out, int32_t* instanceCount_out) { return 0; }
uint32_t buildingManager_debugRenderer_queueDrawMeshInstanced(uint32_t objectId, struct Matrix4x4* m4x4_out) { return 0; }
uint32_t buildingManager_managedGoRenderingSystem_getAmountOfInstancesUsed(void) { return 0; }
uint64_t buildingManager_managedGoRenderingSystem_getDataArrayPtr(uint32_t instanceId) { return 0; }
uint8_t buildingManager_managedGoRenderingSystem_getAuxData(uint32_t instanceId, uint32_t idx, uint64_t* out_parentEntityId, uint64_t* out_genericData01) { return 0; }
static cb_BuildingManager__nativeCB_createDemolitionPlaceholder s_registerNativeCB_createDemolitionPlaceholder_createDemolitionPlaceholderCB;
void registerNativeCB_createDemolitionPlaceholder(cb_BuildingManager__nativeCB_createDemolitionPlaceholder createDemolitionPlaceholderCB) { s_registerNativeCB_createDemolitionPlaceholder_createDemolitionPlaceholderCB = createDemolitionPlaceholderCB; }
void buildingManager_spawnInitialBuildings(void) { }
void buildingManager_setAutoResearchState(uint8_t newState) { }
void buildingManager_setCheapModularBuildingsState(uint8_t newState) { }
uint8_t buildingManager_getAutoResearchState(void) { return 0; }
uint8_t buildingManager_getCheapModularBuildingsState(void) { return 0; }
int32_t buildingManager_getCharacterSpawnHeigthForXZ(int32_t voxelX, int32_t voxelZ) { return 0; }
uint8_t buildingManager_validateConveyorTask(void) { return 0; }
static cb_BuildingManager__nativeHandler_superBuildingConstrctionFinished s_registerNativeCB_superBuildingConstructionFinished_cb;
void registerNativeCB_superBuildingConstructionFinished(cb_BuildingManager__nativeHandler_superBuildingConstrctionFinished cb) { s_registerNativeCB_superBuildingConstructionFinished_cb = cb; }
static cb_BuildingManager__nativeSpawnShatterCube s_registerNativeCB_spawnShatterCube_cb;
void registerNativeCB_spawnShatterCube(cb_BuildingManager__nativeSpawnShatterCube cb) { s_registerNativeCB_spawnShatterCube_cb = cb; }
void buildingManager_setNumberOfSegmentsToMergePerTick(int32_t numberPerTick) { }
void buildingManager_populateBuildingStats(int64_t* out_amountBuildings, int64_t* out_amountBuildingBlocks, int32_t* out_trackingIdArray, uint32_t trackingIdArraySize) { }

// src/BurnerGeneratorGO.cs
uint8_t burnerGeneratorEntity_queryPollingData(uint64_t entityId, struct BurnerGeneratorPollingUpdateData* data) { return 0; }

// src/Character.cs
uint32_t buildingManager_demolishWorldDecor(uint64_t worldDecorEntityId, uint64_t characterHash, uint8_t validateOnly, uint8_t useVisualInventory, uint8_t placeholderAlreadySpawned, uint8_t showPickUpNotificationsOnValidation) { return 0; }
uint64_t buildingManager_tryGetBuildableEntityByAnchorPos(struct v3i anchorPos, uint64_t botId) { return 0; }
uint8_t ConveyorItemPickUp_processEvent(uint64_t characterHash, uint64_t entityId, uint8_t hitPos) { return 0; }
uint8_t ConveyorItemPickUp_validatePickUpTarget(uint64_t entityId, uint8_t hitPos) { return 0; }
void AssemblyLineItemPickUp_processEvent(uint64_t characterHash, uint64_t alItemId) { }
uint8_t character_checkHasAvailableFuelForJetpack(uint64_t characterHash, uint64_t targetInventoryId) { return 0; }
uint8_t character_consumeFuelForJetpack(uint64_t characterHash, uint64_t targetInventoryId, int64_t* out_fuelValue) { return 0; }
void enableCritterSimulationEvent_process(uint64_t tickId, int32_t worldX, int32_t worldZ) { }
void character_craftingQueueInteraction(uint64_t characterHash, uint32_t interactionType, uint64_t data01, uint64_t data02, uint64_t data03, uint64_t data04, struct NativeCraftingQueue_NativeCraftingLagCompData* lagCompData) { }
void character_getLastHashData(uint64_t characterHash, uint64_t* out_hash_inventory, uint64_t* out_hash_craftingQueue) { }
void character_getDataForCraftableTooltip(uint64_t characterHash, uint64_t craftingRecipeId, uint8_t useVisualInventory, uint8_t* out_data, uint32_t out_dataLength) { }
void character_populateMaxCraftableArray(uint64_t characterHash, int32_t* out_maxCraftableArray, uint32_t maxCraftableArrayLength) { }
void character_triggerManualMaxCraftableRefresh(uint64_t characterHash) { }
int64_t character_getTotalFuelValueFromInventory(uint64_t targetInventoryId, uint8_t useVisualInventory) { return 0; }
void character_ensureInventorySize(uint64_t characterHash, uint32_t researchedSlotCount) { }

// src/CharacterManager.cs
void characterManager_createNew(uint64_t characterNameHash, const char* characterName, uint64_t* inventoryIdOut) { }
void characterManager_setClientCharacter(uint64_t characterNameHash) { }
void characterManager_setLastCharacterPosition(uint64_t characterId, struct v3 lastPos) { }
uint8_t characterManager_validateItemRequirementTask(uint64_t itemTemplateId, int32_t amount, int32_t* amountProgress) { return 0; }
void characterManager_setCharacterCraftingSpeedDecrementPercentage(int64_t newValue) { }

// src/CharacterTabletUsabilityManager.cs
uint8_t fluidBoxManager_getHandheldData(uint64_t entityId, uint64_t* elementTemplateIdOut, float* amountOut, uint32_t* additionalElementCountOut, float* additionalElementAmountOut, uint32_t* amountDifferentElementsInSegment, uint64_t* elementInSegment01, uint64_t* elementInSegment02) { return 0; }
uint8_t dataCableEntity_querySignalData(uint64_t entityId, uint64_t lastProcessedTickId, int32_t* out_signalData, uint32_t signalDataSize) { return 0; }

// src/ChunkManager.cs
uint8_t chunks_getTerrainData(uint64_t chunkIdx, uint32_t blockIdx) { return 0; }
uint8_t chunks_removeTerrainBlock(uint64_t chunkIdx, uint32_t blockIdx, uint8_t* terrainType) { return 0; }
uint8_t chunks_getBuildingPartBlock(uint64_t chunkIdx, uint32_t blockIdx, uint64_t* entityIdOut) { return 0; }
uint8_t chunks_checkBlockEmpty(int32_t worldX, int32_t worldY, int32_t worldZ, uint8_t checkTerrain, uint8_t checkBuildingParts) { return 0; }
uint8_t chunks_getAdditionalBlockData(uint64_t chunkIdx, uint32_t blockIdx, struct Chunk_AdditionalBlockData* data) { return 0; }
uint8_t chunks_tryGetVegetationCount(uint64_t chunkIdx, uint32_t* vegetationCount) { return 0; }
void chunks_populateVegetationData(uint64_t chunkIdx, struct Chunk_VegetationDecorData* decorArray, uint32_t decorArraySize) { }
void chunks_registerBedrockIdx(uint8_t bedrockIdx) { }
void chunks_registerWorldLayer(int32_t noiseLevel, uint32_t noiseHeight, uint8_t blockTypeBelow, float frequency, float perturb, uint32_t mapSeedAddition) { }
void chunks_registerBiome(uint64_t id, uint8_t topTerrainType, uint8_t groundTerrainType, uint32_t critterSpawnChance) { }
void chunks_loadBiomeGridFromPath(const char* path) { }
uint32_t chunks_getVegetationDespawnCount(uint64_t chunkIdx) { return 0; }
void chunks_populateVegetationDespawnData(uint64_t chunkIdx, struct Chunk_VegetationDecorData* decorArray, uint32_t decorArraySize) { }
uint8_t chunks_getReservoirData(uint64_t chunkIdx, uint64_t reservoirId, struct Chunk_ReservoirData* reservoirData) { return 0; }
int32_t chunks_getReservoirCount(uint64_t chunkIdx) { return 0; }
uint32_t chunks_getOrePatchCount(uint64_t chunkIdx) { return 0; }
uint32_t chunks_toSavegame_getRequiredByteSizeForLibData(void) { return 0; } /* no chunk state is kept, so none is saved: the 0 bytes asked for are written and read back */
uint8_t chunks_toSavegame_writeLibData(uint8_t* data, uint32_t dataSize) { return 1; }
uint8_t chunks_fromSavegame_readLibData(uint8_t* data, uint32_t dataSize) { return 1; }
void chunks_populateMapArray(uint64_t chunkIdx, void* mapArray, void* mapArray_buildings, void* mapArray_liquid_depth, void* mapArray_liquid_type, uint32_t tileX, uint32_t tileZ, uint32_t chunksPerTile, uint32_t lastMapUpdateId, uint32_t lastMapUpdateId_buildings, uint32_t* out_lastMapUpdateId, uint32_t* out_lastMapUpdateId_buildings, uint32_t* out_chunkExists) { }
uint8_t chunks_canPushMeshGenerationJob(uint64_t chunkId) { return 0; }
void chunks_pushMeshGenerationJob(uint64_t chunkId, int32_t jobSubPriority, uint8_t lightOnly) { }
uint64_t chunks_createTerrainRemovalPlaceholder(uint64_t chunkId, uint32_t blockX, uint32_t blockY, uint32_t blockZ) { return 0; }
void chunks_removeTerrainRemovalPlaceholder(uint64_t placeholderId) { }
uint64_t chunks_createTerrainRemovalPlaceholder_BuildingParts(uint64_t chunkId, uint32_t blockX, uint32_t blockY, uint32_t blockZ) { return 0; }
void chunks_removeTerrainRemovalPlaceholder_BuildingParts(uint64_t placeholderId) { }
void chunks_refreshAllLightInterfaces(void) { }
void chunks_createLongChunkThatOverlapsRegularChunk(uint64_t chunkId) { }
uint32_t chunks_getMeshGenerationJobsInFlight(void) { return 0; }
void chunkManager_slidingWindowUpdateCallback(uint64_t chunkId) { }
void chunkManager_addVisibleChunk(uint64_t chunkId) { }
void chunkManager_removeVisibleChunk(uint64_t chunkId) { }
void chunkManager_setIfChunkIsWithinCameraFrustum(uint64_t chunkId, uint8_t newState) { }
uint8_t removeTerrainEvent_process(struct v3i worldPos, uint64_t characterHash, uint32_t maxAmountToMine) { return 0; }
void chunkManager_setDebugChunkCell(uint64_t chunkIdx, uint32_t terrainArrayIdx) { }
void chunkManager_setLightmapDebuggingEnabled(uint8_t newState) { }
void _dbg_visualizeConveyorSegments(void) { }
static cb_ChunkManager__nativeCB_flagChunkVisualsAsDirty s_registerNativeCB_flagChunkVisualsAsDirty_flagChunkVisualsAsDirtyCB;
void registerNativeCB_flagChunkVisualsAsDirty(cb_ChunkManager__nativeCB_flagChunkVisualsAsDirty flagChunkVisualsAsDirtyCB) { s_registerNativeCB_flagChunkVisualsAsDirty_flagChunkVisualsAsDirtyCB = flagChunkVisualsAsDirtyCB; }
uint8_t* chunkManager_getTerrainPtr(uint64_t chunkdId) { return 0; }
void* chunkManager_getChunkPtr(uint64_t chunkdId) { return 0; }
void chunkManager_flushCompressionQueue(void) { }
int32_t chunkManager_getHeightValueAtWorldPos(int32_t worldX, int32_t worldZ) { return 0; }
uint8_t chunkManager_doesChunkHaveAnyBuildings(uint64_t chunkId) { return 0; }
void chunkManager_fixMissingOrePatches(uint64_t chunkId, uint8_t* liquidContentsArray, uint8_t* liquidAmountsArray, void* mtPtr) { }
static cb_ChunkManager__nativeCB_chunkRegisteredWithSimulation s_registerNativeCB_chunkRegisteredWithSimulation_chunkRegisteredWithSimulationCB;
void registerNativeCB_chunkRegisteredWithSimulation(cb_ChunkManager__nativeCB_chunkRegisteredWithSimulation chunkRegisteredWithSimulationCB) { s_registerNativeCB_chunkRegisteredWithSimulation_chunkRegisteredWithSimulationCB = chunkRegisteredWithSimulationCB; }
static cb_ChunkManager__nativeCB_chunkRegisteredWithRendering s_registerNativeCB_chunkRegisteredWithRendering_chunkRegisteredWithRenderingCB;
void registerNativeCB_chunkRegisteredWithRendering(cb_ChunkManager__nativeCB_chunkRegisteredWithRendering chunkRegisteredWithRenderingCB) { s_registerNativeCB_chunkRegisteredWithRendering_chunkRegisteredWithRenderingCB = chunkRegisteredWithRenderingCB; }
static cb_ChunkManager__nativeCB_finishChunkMeshing s_registerNativeCB_finishChunkMeshing_finishChunkMeshingCB;
void registerNativeCB_finishChunkMeshing(cb_ChunkManager__nativeCB_finishChunkMeshing finishChunkMeshingCB) { s_registerNativeCB_finishChunkMeshing_finishChunkMeshingCB = finishChunkMeshingCB; }
static cb_ChunkManager__nativeCB_queueDelayedVisualObjectSpawn s_registerNativeCB_queueDelayedVisualObjectSpawn_cb;
void registerNativeCB_queueDelayedVisualObjectSpawn(cb_ChunkManager__nativeCB_queueDelayedVisualObjectSpawn cb) { s_registerNativeCB_queueDelayedVisualObjectSpawn_cb = cb; }
static cb_ChunkManager__nativeHandler_queueChunkGeneration s_registerNativeCB_queueChunkGeneration_cb;
void registerNativeCB_queueChunkGeneration(cb_ChunkManager__nativeHandler_queueChunkGeneration cb) { s_registerNativeCB_queueChunkGeneration_cb = cb; }

// src/ColorTool.cs
void buildableEntity_setObjectColor(uint64_t entityId, uint8_t r, uint8_t g, uint8_t b, uint8_t isReset) { }

// src/ConstructionDronePortGO.cs
uint8_t constructionDronePortEntity_queryPollingData(uint64_t entityId, struct ConstructionDronePortPollingUpdateData* data) { return 0; }
uint64_t constructionDronePortEntity_queryConstructionTargetEntityId(uint64_t entityId) { return 0; }

// src/ConstructionWarehouseGO.cs
uint8_t constructionWarehouseEntity_queryPollingData(uint64_t entityId, struct ConstructionWarehousePollingUpdateData* data) { return 0; }
void constructionWarehouseEntity_queryItemData(uint64_t entityId, uint64_t itemTemplateId, uint8_t isMaterial, int32_t* out_amount, int32_t* out_maxAmount) { }

// src/ConstructionWarehouseItemEntry.cs
void constructionWarehouseEntity_processInventoryInteractionEvent(uint64_t entityId, uint64_t characterHash, uint64_t itemTemplateId, int32_t modifierValue, uint8_t isInsert) { }

// src/ControlFP.cs
int32_t controlfp_s(uint32_t* currentControl, uint32_t newControl, uint32_t mask) { return 0; }

// src/ConveyorEntityNativeData.cs
uint8_t conveyorEntity_queryNativeData(uint64_t entityId, struct ConveyorEntityNativeData* data) { return 0; }

// src/CreateChunkAsyncEvent.cs
void createChunkAsyncEvent_processEvent(uint64_t chunkIdx) { }

// src/CritterChatEvent.cs
uint32_t critterChatEvent_process(uint64_t critterEntityId, uint64_t characterHash, uint64_t tickId, int32_t amountVoiceLines, int32_t amountAngryVoiceLines, uint32_t* out_voiceLineIdxToPlay) { return 0; }
void critterManager_setCritterTalking(uint64_t critterEntityId, uint64_t untilTickId) { }

// src/CritterInteractionEvent.cs
void critterInteractionEvent_process(uint64_t characterHash, uint64_t critterEntityId, int32_t tickTimer, int32_t interactionType) { }

// src/CritterInteractionFrame.cs
void critterManager_getCritterInfo(uint64_t critterEntityId, uint64_t tickId, uint64_t* out_chatDisabledUntilTickId, uint8_t* out_isNextChatAngry, uint64_t* out_chatMessageActiveUntilTickId) { }

// src/CritterPickUpEvent.cs
void critterPickUpEvent_process(uint64_t characterHash, uint64_t critterEntityId) { }

// src/CritterPlaceEvent.cs
uint32_t critterManager_validateTryPlaceCritter(struct v3i pos, uint64_t critterTemplateId) { return 0; }
void critterPlaceEvent_process(uint64_t characterHash, uint64_t critterTemplateId, uint64_t itemTemplateId, struct v3i pos) { }

// src/DSF_AutoProducer.cs
void autoProducerEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct AutoProducerDataSystemControls* dsc) { }

// src/DSF_Battery.cs
void batteryEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct BatteryDataSystemControls* dsc) { }

// src/DSF_BurnerGenerator.cs
void burnerGeneratorEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct BurnerGeneratorDataSystemControls* dsc) { }

// src/DSF_Conveyor.cs
void conveyorEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct ConveyorDataSystemControls* dsc) { }

// src/DSF_DataCompare.cs
void dataCompareEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct DataCompareEntityDataSystemControls* dsc) { }

// src/DSF_DataMemory.cs
void dataMemoryEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct DataMemoryEntityDataSystemControls* dsc) { }
int32_t dataMemoryEntity_getStoredValue(uint64_t entityId) { return 0; }

// src/DSF_DataProcessor.cs
void dataProcessorEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct DataProcessingEntityDataSystemControls* dsc) { }

// src/DSF_DataSource.cs
void dataSourceEntity_ioDSC(uint64_t entityId, int32_t* array_signalIdx, int32_t* array_signalValues, int32_t arraySize, uint8_t isRead) { }
void dataSourceEntity_setBroadcastState(uint64_t entityId, uint8_t newState) { }
void dataSourceEntity_getBroadcastState(uint64_t entityId, uint8_t* out_state) { }

// src/DSF_Door.cs
void doorEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct DoorDataSystemControls* dsc) { }

// src/DSF_DroneMiner.cs
void droneEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct DroneMinerDataSystemControls* dsc) { }

// src/DSF_Light.cs
void lightEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct LightDataSystemControls* dsc) { }

// src/DSF_Loader.cs
void loaderEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct LoaderDataSystemControls* dsc) { }

// src/DSF_LvgGenerator.cs
void lvgGeneratorEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct LvgGeneratorDataSystemControls* dsc) { }

// src/DSF_OreVeinMiner.cs
void oreVeinMinerEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct OreVeinMinerDataSystemControls* dsc) { }

// src/DSF_Producer.cs
void producerEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct ProducerDataSystemControls* dsc) { }

// src/DSF_Pump.cs
void pumpEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct PumpDataSystemControls* dsc) { }

// src/DSF_Pumpjack.cs
void pumpjackEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct PumpjackDataSystemControls* dsc) { }

// src/DSF_SolarPanel.cs
void solarPanelEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct SolarPanelDataSystemControls* dsc) { }

// src/DSF_Transformer.cs
void transformerEntity_modifyDSC(uint64_t entityId, uint8_t isRead, struct TransformerDataSystemControls* dsc) { }

// src/DebugFillPipeEvent.cs
uint8_t DebugFillPipeEvent_processEvent(uint64_t entityId, uint64_t elementTemplateId) { return 0; }

// src/DebugFrame.cs
void _dbg_reservedAreas(void) { }
void _dbg_dronePaths(void) { }
void _dbg_loaderSleepStates(void) { }
void _dbg_trainSystem(void) { }

// src/DecorRenderingSystem.cs
int32_t chunkManager_getNumberOfChunksWithRemovedVegetation(void) { return 0; }
void chunkManager_getAndClearChunksWithRemovedVegetation(uint64_t* chunkIds) { }

// src/DeterministicRandomWrapper.cs
intptr_t DeterministicRandomWrapper_createRandomNumberGenerator(uint64_t seed) { return 0; }
uint64_t DeterministicRandomWrapper_next(intptr_t randomNumberGeneratorPtr) { return 0; }
uint64_t DeterministicRandomWrapper_setSeed(intptr_t randomNumberGeneratorPtr, uint64_t seed) { return 0; }
void DeterministicRandomWrapper_destroyRandomNumberGenerator(intptr_t randomNumberGeneratorPtr) { }

// src/DictionaryBenchmarkSystem.cs
void DictionaryBenchmark_resetBenchmark(uint64_t newValueCount, uint64_t* newValues) { }
void DictionaryBenchmark_insertNative(void) { }
void DictionaryBenchmark_iterateNative(void) { }
void DictionaryBenchmark_lookupNative(void) { }
void DictionaryBenchmark_removeNative(void) { }
uint64_t DictionaryBenchmark_getSum(void) { return 0; }

// src/DissolverGO.cs
uint8_t dissolverEntity_queryPollingData(uint64_t entityId, struct DissolverPollingUpdateData* data) { return 0; }

// src/DroneMinerGO.cs
uint8_t droneMinerEntity_queryPollingData(uint64_t entityId, struct DroneMinerPollingUpdateData* data) { return 0; }

// src/DroneTransportGO.cs
uint8_t droneTransportEntity_queryPollingData(uint64_t entityId, struct DroneTransportPollingUpdateData* data, struct ItemBufferPollingUpdateData* itemBufferPollingData, uint32_t itemBufferPollingDataArraySize) { return 0; }
void droneTransportEntity_setStationName(uint64_t entityId, uint8_t* stationName, uint32_t stationNameLength) { }
void droneTransportEntity_getStationName(uint64_t entityId, uint8_t type, uint8_t* out_stationName, uint32_t stationNameLength, uint32_t* out_stationNameLength) { }
void droneTransportEntity_setDestinationName(uint64_t entityId, uint8_t* stationName, uint32_t stationNameLength) { }
void droneTransportEntity_setLoadConditions(uint64_t entityId, uint8_t loadConditionFlags, uint8_t loadCondition_fillRatePercentage, uint32_t loadCondition_seconds, uint8_t loadCondition_comparisonType) { }

// src/DroppedItemInteractionEvent.cs
void DroppedItemInteractionEvent_processEvent(uint64_t characterHash, uint64_t entityId, uint64_t chunkId) { }

// src/ElevatorCabinGO.cs
uint8_t elevatorSegmentEntity_queryPollingData(uint64_t entityId, struct ElevatorSegmentPollingUpdateData* data) { return 0; }
uint32_t elevatorSegmentEntity_getStationCount(uint64_t entityId) { return 0; }
uint8_t elevatorSegmentEntity_populateStationData(uint64_t entityId, struct NativeElevatorStationData* stationData, int32_t stationDataLength) { return 0; }

// src/ElevatorCancelConstructionEvent.cs
void elevatorSegment_tryCancelConstructionMode(uint64_t segmentId) { }

// src/ElevatorEditFrame.cs
uint8_t elevatorSegment_validateConstructionModeStart(uint64_t segmentId, struct NativeElevatorStationData* array_stationData, uint32_t array_stationData_count, uint8_t isPreValidation, struct NativeElevatorConstructionModeValidationData* validationData, int32_t* newBounds_upper, int32_t* newBounds_lower) { return 0; }
int32_t elevatorSegment_tryStartConstructionMode(uint64_t segmentId, struct NativeElevatorStationData* array_stationData, uint32_t array_stationData_count) { return 0; }

// src/ElevatorStationGO.cs
uint8_t elevatorStationEntity_queryPollingData(uint64_t entityId, struct ElevatorStationPollingUpdateData* data) { return 0; }

// src/ElevatorTriggerMoveEvent.cs
void ElevatorTriggerMoveEvent_processEvent(uint64_t entityId, int32_t height) { }

// src/EmergencyBeaconGO.cs
uint8_t emergencyBeaconEntity_queryPollingData(uint64_t entityId, struct EmergencyBeaconPollingUpdateData* data) { return 0; }

// src/EmptyPipeEvent.cs
uint8_t EmptyFluidBoxEntityEvent_processEvent(uint64_t entityId, uint64_t elementTemplateFilterId) { return 0; }

// src/EmptyPipeSegmentEvent.cs
uint8_t EmptyFluidBoxSegmentEvent_processEvent(uint64_t entityId, uint64_t elementTemplateFilterId, int32_t* entitiesFlushedOut) { return 0; }

// src/EnergySystemManager.cs
uint8_t energySystem_getUIDataForEnergyGrid(uint64_t energySystemId, uint16_t* enabledBuildingsOut, uint16_t* disabledBuildingsOut, int64_t* energyProducerOut, int64_t* energyProvidedTotalOut, int64_t* powerDrawOut, int64_t* maxTotalOutput, int64_t* totalRequested, int64_t* satisfaction) { return 0; }
uint8_t energySystem_getUIDataForPoleGrid(uint64_t poleGridId, int32_t* enabledBuildingsOut, int32_t* disabledBuildingsOut, int64_t* stats_powerRequestedOut, int64_t* stats_energyProvidedOut, int64_t* energyRequestedPerTick, int64_t* energyDrawnPerTick, int64_t* stats_batteryChargePerTick, int64_t* energySatisfactionLevel, int64_t* battery_capacity_kj, int64_t* battery_storedCharge_kj, int64_t* maxTotalProducerOutputPerTick_current, int64_t* stats_energyProvidedTotal) { return 0; }
uint8_t energySystem_getUIDataForTransformerGroup(uint64_t poleGridId, uint64_t energyGridId, int32_t* enabledTransformerArray, int32_t* disabledTransformerArray, int64_t* transformersEnabledCount, int64_t* transformersDisabledCount, int64_t* stats_actualThroughput, int64_t* demandUncapped) { return 0; }
uint64_t energySystem_getEnergySystemIdByEntityId(uint64_t entityId) { return 0; }
uint64_t energySystem_getPoleGridIdByEntityId(uint64_t entityId) { return 0; }
uint64_t _pgfHelper_getAnyPoleGridIdForLvg(uint64_t lvgId) { return 0; }
void _pgfHelper_buildFullGridNetwork_iteratePoleGridTransformerGroups(uint64_t poleGridId) { }
void _pgfHelper_checkForConnectedHvg(uint64_t lvgId) { }
uint8_t _pgfHelper_validateHvgToLvgConnection(uint64_t lvgId, uint64_t hvgId) { return 0; }
uint8_t energySystem_validateEnergySystemId(uint64_t energySystemId) { return 0; }
uint8_t energySystem_validatePoleGridId(uint64_t poleGridId) { return 0; }
void dbg_visualizeTransformerGroups(void) { }
static cb_EnergySystemManager__nativeHelper_perIteratedTransformer s_energySystem_iterateTransformers_cb_perIteratedTransformer;
uint8_t energySystem_iterateTransformers(uint64_t poleGridId, uint64_t energyGridId, cb_EnergySystemManager__nativeHelper_perIteratedTransformer cb_perIteratedTransformer) { s_energySystem_iterateTransformers_cb_perIteratedTransformer = cb_perIteratedTransformer; return 0; }
static cb_EnergySystemManager__nativeHelper_checkForConnectedHvgCB s_energySystem_pfgHelper_checkForConnectedHvgCB_cb;
void energySystem_pfgHelper_checkForConnectedHvgCB(cb_EnergySystemManager__nativeHelper_checkForConnectedHvgCB cb) { s_energySystem_pfgHelper_checkForConnectedHvgCB_cb = cb; }
void energySystem_processRestartShortCircuitedTransformersEvent(uint64_t transformerEntityId) { }

// src/EnergySystemManager.cs
uint8_t poleConnectionEvent_processEvent(uint64_t characterHash, uint64_t itemTemplateId, uint64_t entityId1, uint64_t entityId2, int32_t* errorCode, uint64_t* errorItemTemplateId) { return 0; }
uint8_t poleDisconnectionEvent_processEvent(uint64_t characterHash, uint64_t itemTemplateId, uint64_t entityId1, uint64_t entityId2) { return 0; }
uint8_t poleDisconnectionEventByEntityId_processEvent(uint64_t characterHash, uint64_t itemTemplateId, uint64_t powerlineEntityId) { return 0; }

// src/EnvironmentEffectSpawningSystem.cs
static cb_EnvironmentEffectSpawningSystem__nativeHandler_spawnEnvironmentEffectsAsyncCB s_chunks_registerSpawnEnvironmentEffectsAsyncCB_cb;
void chunks_registerSpawnEnvironmentEffectsAsyncCB(cb_EnvironmentEffectSpawningSystem__nativeHandler_spawnEnvironmentEffectsAsyncCB cb) { s_chunks_registerSpawnEnvironmentEffectsAsyncCB_cb = cb; }

// src/EnvironmentSystem.cs
uint64_t chunkManager_getBiomeInArea(int32_t worldX, int32_t worldY, int32_t worldZ) { return 0; }

// src/ErrorMessageSystem.cs
static cb_ErrorMessageSystem__nativeErrorMessageCallback s_registerNativeErrorMessageCallback_cb_errorMessage;
void registerNativeErrorMessageCallback(cb_ErrorMessageSystem__nativeErrorMessageCallback cb_errorMessage) { s_registerNativeErrorMessageCallback_cb_errorMessage = cb_errorMessage; }

// src/ErrorReporter.cs
void exceptionHandler_triggerException(void) { }
static cb_ErrorReporter__nativeCB_unityExceptionHandler s_registerNativeCB_unityExceptionHandler_unityExceptionHandlerCB;
void registerNativeCB_unityExceptionHandler(cb_ErrorReporter__nativeCB_unityExceptionHandler unityExceptionHandlerCB) { s_registerNativeCB_unityExceptionHandler_unityExceptionHandlerCB = unityExceptionHandlerCB; }

// src/FactoryStamper.cs
uint64_t FactoryStamper_stampTemplate(struct Vector3Int pos, uint8_t orientation, struct Quaternion orientationUnlocked, uint64_t botId, uint8_t itemMode, uint8_t isInputLoader, uint64_t entityToConnectPowerTo) { return 0; }
uint8_t FactoryStamper_addItem(uint64_t entityId, uint64_t itemTemplateId) { return 0; }
void FactoryStamper_fillWithElement(uint64_t entityId, uint64_t elementId) { }
void FactoryStamper_setAssemblyLineProducerActionTemplate(uint64_t entityId, uint64_t assemblyLineProducerActionTemplate) { }
void FactoryStamper_setAssemblyLineObjectTemplate(uint64_t entityId, uint64_t assemblyLineObjectTemplate) { }
void FactoryStamper_destroyEntity(uint64_t entityId) { }

// src/FastNoiseWrapper.cs
intptr_t FastNoiseWrapper_createNoiseGenerator(void) { return 0; }
void FastNoiseWrapper_destroyNoiseGenerator(intptr_t noiseGeneratorPtr) { }
int32_t FastNoiseWrapper_getScaledNoiseXY(intptr_t noiseGeneratorPtr, int32_t x, int32_t y, int32_t noiseScale) { return 0; }
void FastNoiseWrapper_setSeed(intptr_t noiseGeneratorPtr, int32_t seed) { }
void FastNoiseWrapper_setNoiseType(intptr_t noiseGeneratorPtr, int32_t noiseType) { }
void FastNoiseWrapper_setFractalType(intptr_t noiseGeneratorPtr, int32_t fractalType) { }
void FastNoiseWrapper_setFrequency(intptr_t noiseGeneratorPtr, float frequency) { }
void FastNoiseWrapper_setOctaves(intptr_t noiseGeneratorPtr, int32_t octaves) { }
void FastNoiseWrapper_setLacunarity(intptr_t noiseGeneratorPtr, float lacunarity) { }
void FastNoiseWrapper_setWeightedStrength(intptr_t noiseGeneratorPtr, float weightedStrength) { }
void FastNoiseWrapper_setFractalGain(intptr_t noiseGeneratorPtr, float fractalGain) { }
void FastNoiseWrapper_setPingPongStrength(intptr_t noiseGeneratorPtr, float pingPongStrength) { }
void FastNoiseWrapper_setCellularDistanceFunction(intptr_t noiseGeneratorPtr, int32_t cellularDistanceFunction) { }
void FastNoiseWrapper_setCellularReturnType(intptr_t noiseGeneratorPtr, int32_t cellularReturnType) { }
void FastNoiseWrapper_setCellularJitter(intptr_t noiseGeneratorPtr, float cellularJitter) { }

// src/FrackingTowerBaseGO.cs
uint8_t frackingTowerEntity_queryPollingData(uint64_t entityId, struct FrackingTowerPollingUpdateData* data) { return 0; }

// src/GameRoot.cs
uint32_t getCompilerVersion(void) { return 0; }
void initializeNativePlugin(uint64_t mapSeed, uint8_t isMultiplayer, uint8_t isHostMode, uint8_t useDesyncDebugging, uint8_t useVerboseDesyncChecks, uint8_t useLowPerformanceDesyncDebugChecks, uint8_t useVisualInventories, uint8_t isDebugMode, int64_t libVersion_major, int64_t libVersion_minor, int64_t libVersion_revision, int64_t libVersion_cl, int32_t jobQueueThreadCount, uint8_t shouldLimitNumberOfErrorsLogged, uint8_t isEditor, uint8_t isDedicatedServer, uint8_t isDemo) { }
static uint32_t s_interopStringCount; // the strings registered so far: each gets the next slot, as the game's InteropString enum counts them
void cleanupNativePlugin(void) { s_interopStringCount = 0; }
uint8_t isNativePluginBuiltInRelease(void) { return 0; }
void chunks_registerTerrainType(uint8_t byteIdx, uint8_t texIdx_default, uint8_t texIdx_side, uint8_t texIdx_bottom, uint8_t mapColor_r, uint8_t mapColor_g, uint8_t mapColor_b, uint32_t flags, uint32_t decorFlags, uint8_t hasEdgeMask, uint8_t hasTrim) { }
int32_t chunks_createVoxelMesher(int32_t* terrainToMesh, int32_t terrainToMeshCount, int32_t uniqueMeshCount, int32_t lodCount, uint8_t priority) { return 0; }
void chunks_addVoxelMeshToMesher(int32_t voxelMesherId, int32_t meshId, int32_t lod, struct Vector3* positions, struct Vector3* normals, int32_t* triangles, int32_t vertexCount, int32_t triangleCount) { }
void chunks_setTerrainTypeVoxelMesher(int32_t terrainIdx, int32_t voxelMesherId) { }
void validateVoxelMeshers(void) { }
void chunks_registerOreType(uint64_t id, uint32_t byteIdx, uint32_t minHeight, uint32_t maxHeight, int32_t oreSpawnFlags, uint32_t minSizeX, uint32_t minSizeY, uint32_t minSizeZ, uint32_t maxSizeX, uint32_t maxSizeY, uint32_t maxSizeZ, uint32_t sizeRng, uint32_t averageYield, int64_t yieldVariety_fpm, uint32_t depthIncreasePerTile, uint32_t chancePerChunk_ground, uint32_t chancePerChunk_surface) { }
void chunks_registerFixedOrePatchData(uint64_t id, int32_t startChunkPosX, int32_t startChunkPosZ, int32_t endChunkPosX, int32_t endChunkPosZ, int32_t startLocationYModifier, int32_t miningHardnessSpawnLayer) { }
void chunks_registerReservoirType(uint64_t id, uint64_t elementId, int64_t maxContent, uint8_t terrainByteIdx, int64_t minContent, uint32_t minHeight, uint32_t maxHeight, uint32_t minSizeX, uint32_t minSizeY, uint32_t minSizeZ, uint32_t maxSizeX, uint32_t maxSizeY, uint32_t maxSizeZ, int64_t contentIncreasePerTile, uint32_t oreSpawnFlags, uint32_t chancePerChunk_ground, uint32_t chancePerChunk_surface, int32_t oreStartChunkX, int32_t oreStartChunkZ) { }
void chunks_registerBuildingPartType(uint64_t buildableObjectTemplateId, uint8_t byteIdx, uint8_t texIdx_default, uint8_t texIdx_side, uint8_t texIdx_bottom) { }
void chunks_createVoxelTiler(uint8_t byteIdx, int32_t* textureMapping, uint32_t textureMappingCount) { }
/* "compressed" data is stored as it is (see savegameManager_serializeInPlace), so it decompresses to a copy of itself */
uint64_t decompressZSTD_getRequiredBufferSize(uint8_t* data, uint64_t dataSize) { return dataSize; }
uint8_t decompressZSTD(uint8_t* data, uint64_t dataSize, uint8_t* zstdBuffer, uint64_t zstdBufferSize, uint32_t* errorCodeOut, uint64_t* decompressedDataSizeOut)
{
	*errorCodeOut = dataSize > zstdBufferSize;
	if (*errorCodeOut) return 0;
	memcpy(zstdBuffer, data, dataSize);
	*decompressedDataSizeOut = dataSize;
	return 1;
}
void chunks_registerMapColorPriority(uint8_t priority, uint8_t a, uint8_t r, uint8_t g, uint8_t b) { }
void unmanagedSpinlock_acquire(uint32_t idx) { }
void unmanagedSpinlock_release(uint32_t idx) { }
void savegameManager_prepareSavegame(void) { }
uint8_t savegameManager_populateSavegame(void) { return 1; } /* done at once: no global state is kept, so its raw data is 0 bytes */
uint32_t savegameManager_finalizeSavegame(void) { return 0; }
void savegameManager_populateByteData(uint8_t* data, uint32_t size) { }
void savegameManager_loadData(uint8_t* data, uint32_t size, uint32_t savegameVersion_major, uint32_t savegameVersion_minor, uint32_t savegameVersion_revision, int32_t savegameVersion_cl, uint8_t isGlobalRawDateCompressed) { }
uint64_t savegameManager_serializeInPlace(uint8_t* data, uint64_t dataLength) { return dataLength; }
void lockstepTickUpdate_eventLevelActions(uint64_t tickId, uint64_t* hashOut) { }
void lockstep_tickUpdate(uint64_t tickId, uint64_t* hashOut) { }
void lockstepSimulation_populateHashData(void* out_generalHashData) { }
void lockstepSimulation_populateLogisticsSystemHashData(void* out_logisticsSystemHashData) { }
void lockstepSimulation_populateSkyPlatformSystemHashData(void* out_skyPlatformSystemHashData) { }
void lockstepSimulation_populateCharacterHashData(void* out_characterHashData) { }
int32_t lockstepSimulation_generateDesyncDebugString(void) { return 0; }
void lockstepSimulation_getDesyncDebugString(uint8_t* buffer, int32_t bufferLength) { }
void nativeRenderUpdate(void) { }
void setSunAngle(int64_t sunAngle_fpm) { }
uint32_t registerInteropString(uint8_t* str, uint32_t strLength) { return s_interopStringCount++; }
uint8_t waitUntilAllChunksForInitialStartup(int32_t amountOfChunksRequired) { return 1; } // no chunk generation runs here, so none is still expected
void buildingManager_conveyorSystemUpgradeHandler(uint64_t lookTargetEntityId, int32_t mode, uint64_t selectedItem_buildableObjectTemplateId, uint8_t* out_hasItemForInitialReplace, int32_t* out_straightCount, int32_t* out_slopeCount, int32_t* out_missingStraights, int32_t* out_missingSlopes, uint8_t* out_hasEnoughItems) { }
void buildingManager_escalatorSystemUpgradeHandler(uint64_t lookTargetEntityId, int32_t mode, uint64_t selectedItem_buildableObjectTemplateId, uint8_t* out_hasItemForInitialReplace, int32_t* out_itemCount, int32_t* out_missingItems, uint8_t* out_hasEnoughItems) { }
void _dbg_createBenchmarkFactory(int32_t subfactoryId, int32_t amountX, int32_t amountY, int32_t amountZ) { }
void _dbg_createResourceDistributionMap(int32_t amountX, int32_t amountZ, int32_t miningLayerHardness, uint8_t showOreVeins, uint8_t showOrePatches, uint8_t generateDecor) { }
uint32_t _dbg_profileCraftingCheck(uint32_t amountToExecute) { return 0; }
static cb_GameRoot__pushChunkGenerationForBenchmarkTests s_registerNativeCB_dbgPushChunkGenerationForBenchmarkTests_cb_dbgPushChunkGenerationForBenchmarkTests;
void registerNativeCB_dbgPushChunkGenerationForBenchmarkTests(cb_GameRoot__pushChunkGenerationForBenchmarkTests cb_dbgPushChunkGenerationForBenchmarkTests) { s_registerNativeCB_dbgPushChunkGenerationForBenchmarkTests_cb_dbgPushChunkGenerationForBenchmarkTests = cb_dbgPushChunkGenerationForBenchmarkTests; }

// src/GeologicalScannerInitializeScanEvent.cs
void geologicalScannerEntity_processEvent_startScan(uint64_t entityId) { }

// src/GlobalStateManager.cs
static cb_GlobalStateManager__nativeDebugCallback s_registerNativeDebugCallback_cb_debugLog;
void registerNativeDebugCallback(cb_GlobalStateManager__nativeDebugCallback cb_debugLog) { s_registerNativeDebugCallback_cb_debugLog = cb_debugLog; }
static cb_GlobalStateManager__nativeStaticMethodCallback s_registerNativeCB_invokeStaticMethod_cb_invokeStaticMethod;
void registerNativeCB_invokeStaticMethod(cb_GlobalStateManager__nativeStaticMethodCallback cb_invokeStaticMethod) { s_registerNativeCB_invokeStaticMethod_cb_invokeStaticMethod = cb_invokeStaticMethod; }
static cb_GlobalStateManager__nativeDrawGizmosCallback s_registerNativeCB_drawGizmo_cb_drawGizmo;
void registerNativeCB_drawGizmo(cb_GlobalStateManager__nativeDrawGizmosCallback cb_drawGizmo) { s_registerNativeCB_drawGizmo_cb_drawGizmo = cb_drawGizmo; }
static cb_GameRoot__nativePlayAudioClipAtPosition s_registerNativeCB_playAudioClipAtPosition_cb_playAudioClipAtPosition;
void registerNativeCB_playAudioClipAtPosition(cb_GameRoot__nativePlayAudioClipAtPosition cb_playAudioClipAtPosition) { s_registerNativeCB_playAudioClipAtPosition_cb_playAudioClipAtPosition = cb_playAudioClipAtPosition; }

// src/GreenhouseGO.cs
uint8_t greenhouseEntity_queryPollingData(uint64_t entityId, struct GreenhousePollingUpdateData* data, struct ItemBufferPollingUpdateData* itemBufferPollingData, uint32_t itemBufferPollingDataArraySize, struct IOFluidBoxPollingData* iofbData, uint32_t iofbDataArraySize) { return 0; }

// src/InfoMessageSystem.cs
static cb_InfoMessageSystem__nativeItemPickupCharacterInfoMessage s_registerNativeInfoMessageItemPickupCharacterCallback_cb;
void registerNativeInfoMessageItemPickupCharacterCallback(cb_InfoMessageSystem__nativeItemPickupCharacterInfoMessage cb) { s_registerNativeInfoMessageItemPickupCharacterCallback_cb = cb; }

// src/InventoryManager.cs
void inventoryManager_enlargeInventory(uint64_t inventoryId, uint32_t newSlots) { }
uint8_t inventoryManager_hasItem(uint64_t inventoryId, uint64_t itemTempalteId, uint32_t count, uint8_t useVisualInventoryIfAvailable) { return 0; }
uint8_t inventoryManager_tryAddItemAtAnyPosition(uint64_t inventoryId, uint64_t itemTemplateId, uint32_t count, uint8_t useVisualInventoryIfAvailable) { return 0; }
uint8_t inventoryManager_tryRemoveItem(uint64_t inventoryId, uint64_t itemTempalteId, uint32_t count, uint8_t useVisualInventoryIfAvailable) { return 0; }
uint32_t inventoryManager_getCapacityForItemTemplate(uint64_t inventoryId, uint64_t itemTemplateId, uint8_t useVisualInventoryIfAvailable) { return 0; }
void inventoryManager_setFirstSoftLockedSlotIdx(uint64_t inventoryId, uint32_t firstSlotIdxToLock, uint8_t useVisualInventoryIfAvailable) { }
uint32_t inventoryManager_getUpdateCounterById(uint64_t inventoryId, uint8_t useVisualInventoryIfAvailable) { return 0; }
uint32_t inventoryManager_accessSlotDataById(uint64_t inventoryId, void* data, uint8_t useVisualInventoryIfAvailable) { return 0; }
void inventoryManager_getAuxiliaryDataById(uint64_t inventoryId, uint32_t* slotCountOut, uint32_t* categoryLockOut, uint32_t* firstSoftLockedSlotIdxOut, uint8_t useVisualInventoryIfAvailable) { }
void itemSplitStackEvent_wrapper(uint64_t inventoryIdOrigin, uint32_t slotIdOrigin, uint64_t inventoryIdTarget, uint32_t slotIdTarget, uint32_t movedStackSize, uint64_t characterHash, int32_t callType) { }
uint8_t itemMoveEvent_wrapper(uint64_t inventoryIdOrigin, uint32_t slotIdOrigin, uint64_t inventoryIdTarget, uint32_t slotIdTarget, uint64_t characterHash, uint32_t callType) { return 0; }
void inventoryManager_sortInventoryWrapper(uint64_t inventoryId, uint8_t useVisualInventoryIfAvailable) { }
uint8_t itemQuickMoveEvent_wrapper(uint64_t inventoryIdTarget, uint64_t inventoryIdOrigin, uint32_t originSlotId, uint64_t characterHash, uint32_t callType) { return 0; }
void inventoryManager_enableVisualInventory(uint64_t inventoryId) { }
uint8_t inventoryManager_isVisualInventoryAvailable(uint64_t inventoryId) { return 0; }
void buildableEntity_populateItemBufferData(uint64_t entityId, struct ItemBufferPollingUpdateData* pollingData, uint32_t pollingDataSize) { }
uint32_t inventoryManager_countByItemTemplateById(uint64_t inventoryId, uint64_t itemTempalteId, uint8_t useVisualInventoryIfAvailable) { return 0; }
uint64_t inventoryManager_getInventoryPtr(uint64_t inventoryId) { return 0; }
uint32_t inventoryManager_getInventorySlotCountByPtr(uint64_t inventoryPtr) { return 0; }
uint32_t inventoryManager_getUpdateCounterByPtr(uint64_t inventoryPtr, uint8_t useVisualInventoryIfAvailable) { return 0; }
void inventoryManager_getSingleSlotDataByPtr(uint64_t inventoryPtr, uint32_t slotId, uint16_t* itemTemplateRunningIdx, uint32_t* itemCount, uint16_t* lockedTemplateRunningIdx, uint8_t* isLocked, uint8_t useVisualInventoryIfAvailable) { }
uint32_t inventoryManager_accessSlotDataByPtr(uint64_t inventoryPtr, void* data, uint8_t useVisualInventoryIfAvailable) { return 0; }
uint32_t inventoryManager_countByItemTemplateByPtr(uint64_t inventoryPtr, uint64_t itemTempalteId, uint8_t useVisualInventoryIfAvailable) { return 0; }
uint32_t itemBuffer_countByItemTemplate(uint64_t entityId, uint64_t itemTemplateId) { return 0; }

// src/ItemDropEvent.cs
void ItemDropEvent_processEvent(uint64_t characterHash, uint64_t inventoryId, uint32_t slotId, uint32_t amountToDrop, uint64_t itemTemplateId, int64_t fpm_posX, int64_t fpm_posY, int64_t fpm_posZ, uint8_t isLagCompensation) { }
void ItemBufferDropEvent_processEvent(uint64_t characterHash, uint64_t entityId, uint32_t slotId, uint32_t amountToDrop, uint64_t itemTemplateId, int64_t fpm_posX, int64_t fpm_posY, int64_t fpm_posZ) { }

// src/ItemEvents.cs
void ItemMoveItemBufferEvent_processEvent(uint64_t characterHash, uint64_t inventoryId, uint32_t inventorySlotId, uint64_t itemBufferEntityId, uint32_t itemBufferSlotId, uint32_t direction, uint32_t itemCount) { }
void ItemMoveItemBuffer2BufferEvent_processEvent(uint64_t characterHash, uint64_t itemBufferEntityId_origin, uint32_t itemBufferSlotId_origin, uint64_t itemBufferEntityId_target, uint32_t itemBufferSlotId_target, uint32_t itemCountToMove) { }
void itemDestroyEvent_wrapper(uint64_t characterHash, uint64_t inventoryId, uint32_t slotId, uint32_t amountToDrop, uint8_t isLagCompensation) { }
void itemDestroyAllEvent_wrapper(uint64_t inventoryId, uint64_t itemTemplateId, uint64_t characterHash, int32_t callType) { }
void QuickMoveItemBufferEvent_processEvent(uint64_t characterHash, uint64_t inventoryId, uint64_t itemBufferEntityId, uint32_t slotId, uint32_t direction) { }
void ItemBufferDestroyEvent_processEvent(uint64_t characterHash, uint64_t relatedParentEntityId, uint64_t itemTemplateToDestroyId, uint32_t slotId, uint32_t count, uint8_t isDestroyAll) { }

// src/ItemQuickInsertEntityEvent.cs
void buildableEntity_quickInsertHandler(uint64_t entityId, uint64_t characterHash) { }

// src/ItemQuickTakeEntityEvent.cs
void buildableEntity_quickTakeHandler(uint64_t entityId, uint64_t characterHash) { }

// src/LiquidMapUpdatingSystem.cs
void chunkManager_updateLiquidMap(uint64_t chunkId, int32_t numMapChanges, struct LiquidMapUpdatingSystem_LiquidMapChange* mapChanges) { }

// src/LiquidSystem.cs
void LiquidSystem_postProcessActiveRegions(struct ActiveRegion* activeRegions, int32_t activeRegionCount) { }
uint8_t LiquidSystem_doesTerrainChunkExist(uint64_t chunkId) { return 0; }
uint8_t* LiquidSystem_getTerrainArrayForChunkId(uint64_t chunkId) { return 0; }
uint32_t chunkManager_getTerrainModificationCount(void) { return 0; }
struct TerrainModification* chunkManager_getTerrainModifications(void) { return 0; }
void chunkManager_clearTerrainModifications(void) { }
int32_t LiquidSystem_getChunkCompressedSize(uint64_t chunkId) { return 0; }
int32_t LiquidSystem_fillTerrainArray(uint64_t chunkId, uint8_t* terrainArray) { return 0; }
static cb_LiquidSystem_finishChunkGenerationCB s_LiquidSystem_registerFinishChunkGenerationCB_finishChunkGenerationCB;
void LiquidSystem_registerFinishChunkGenerationCB(cb_LiquidSystem_finishChunkGenerationCB finishChunkGenerationCB) { s_LiquidSystem_registerFinishChunkGenerationCB_finishChunkGenerationCB = finishChunkGenerationCB; }
static cb_LiquidSystem_tryGetLiquidCellContentsCB s_LiquidSystem_registerTryGetLiquidCellContentsCB_tryGetLiquidCellContentsCB;
void LiquidSystem_registerTryGetLiquidCellContentsCB(cb_LiquidSystem_tryGetLiquidCellContentsCB tryGetLiquidCellContentsCB) { s_LiquidSystem_registerTryGetLiquidCellContentsCB_tryGetLiquidCellContentsCB = tryGetLiquidCellContentsCB; }

// src/LoaderAnimationSystem.cs
void loaderEntity_getLastItemMovedInfo(uint64_t entityId, uint64_t* lastTickIdItemMoved, uint16_t* lastItemMovedIdx) { }

// src/LongChunk.cs
void LongChunkSystem_validateEntityStructSize(int32_t structSize) { }
int32_t LongChunkSystem_getEntityCountForLongChunk(uint64_t longChunkId) { return 0; }
struct LongChunk_Entity LongChunkSystem_getEntityInLongChunkByIdx(uint64_t longChunkId, int32_t entityIdx) { struct LongChunk_Entity result = {0}; return result; }
void LongChunkSystem_registerEntity(uint64_t longChunkId, struct LongChunk_Entity entity) { }
static cb_LongChunkSystem_native_longChunkGenerateEntitiesCB s_LongChunkSystem_registerLongChunkGenerateEntitiesCB_longChunkGeneratedEntitiesCB;
void LongChunkSystem_registerLongChunkGenerateEntitiesCB(cb_LongChunkSystem_native_longChunkGenerateEntitiesCB longChunkGeneratedEntitiesCB) { s_LongChunkSystem_registerLongChunkGenerateEntitiesCB_longChunkGeneratedEntitiesCB = longChunkGeneratedEntitiesCB; }
static cb_LongChunkSystem_native_longChunkDestroyEntityCB s_LongChunkSystem_registerDestroyEntityCB_longChunkDestroyEntityCB;
void LongChunkSystem_registerDestroyEntityCB(cb_LongChunkSystem_native_longChunkDestroyEntityCB longChunkDestroyEntityCB) { s_LongChunkSystem_registerDestroyEntityCB_longChunkDestroyEntityCB = longChunkDestroyEntityCB; }
static cb_LongChunkSystem_native_longChunkAddedToSimCB s_LongChunkSystem_registerLongChunkAddedToSimCB_longChunkAddedToSimCB;
void LongChunkSystem_registerLongChunkAddedToSimCB(cb_LongChunkSystem_native_longChunkAddedToSimCB longChunkAddedToSimCB) { s_LongChunkSystem_registerLongChunkAddedToSimCB_longChunkAddedToSimCB = longChunkAddedToSimCB; }

// src/MinecartDepotGo.cs
uint8_t minecartDepotEntity_queryPollingData(uint64_t entityId, struct MinecartDepotPollingUpdateData* data) { return 0; }
uint8_t minecartDepotEntity_getRailMinerPositionData(uint64_t minecartDepotEntityId, struct v3* pos, struct Quaternion* rot) { return 0; }

// src/MinecartDepotTransitionEvent.cs
void minecartDepotEntity_processTransitionEvent(uint64_t minecartDepotEntityId) { }

// src/MiningDroneGO.cs
int32_t droneMiner_queryVisualStateForDrone(uint64_t entityId, uint32_t droneIdx, struct DronePathInstruction* commandOut, uint32_t* ticksUntilCurrentActionIsCompleteOut, uint8_t* isLastInstruction) { return 0; }

// src/ModularBuildingManagerFrame.cs
uint32_t modularEntityBase_getTotalModuleCount(uint64_t entityId, uint32_t type) { return 0; }
void modularEntityBase_getModuleDataForModuleId(uint64_t entityId, uint32_t id, uint64_t* botId, uint32_t* parentId, uint32_t* parentAttachmentPointIdx, uint32_t type) { }
void modularEntityBase_getGenericData(uint64_t entityId, uint8_t* out_mbState, uint8_t* out_isEnabled, uint8_t* out_canBeEnabled, uint8_t* out_constructionIsDismantle, uint32_t* out_assignedConstructionDronePorts) { }
uint8_t modularEntityBase_canModularBuildingBeModifiedAtTheMoment(uint64_t entityId, uint32_t* errorCode) { return 0; }
uint8_t modularEntityBase_runComparison(uint64_t entityId, uint32_t type, uint64_t* out_itemTemplates, uint32_t* out_itemCount, uint32_t outArraySizes) { return 0; }
void modularEntityBase_initPushConstructionModeData(uint64_t entityId, uint32_t type) { }
void modularEntityBase_pushConstructionModeData(uint64_t entityId, uint32_t type, uint32_t id, uint64_t botId, uint32_t parentId, uint32_t parentAttachmentPointIdx) { }
void modularEntityBase_getConstructionProgress(uint64_t entityId, uint64_t* out_itemTemplates, uint32_t* out_itemCount, uint32_t* out_itemsProcessed, int64_t* out_itemsConstructionProgress, uint32_t outArraySizes) { }
uint8_t modularEntityBase_getNextDroneTarget(uint64_t entityId, struct v3* out_aabbCenter) { return 0; }
uint8_t modularEntityBase_validateStartConstruction(uint64_t entityId, uint32_t* out_errorCode) { return 0; }
uint8_t modularEntityBase_validateDismantle(uint64_t entityId) { return 0; }

// src/ModularBuildingPlannerHH.cs
void modularEntityBase_populateHighlighterAABBArray(uint64_t entityId, struct Chunk_InternalAABB3D* aabbArray, uint32_t aabbArrayLength, uint32_t* out_writtenMatrices) { }

// src/ModularBuildingSetStateEvent.cs
uint8_t modularEntityBase_setState(uint64_t entityId, uint8_t desiredState, uint64_t characterId, uint16_t* ec_out, uint64_t* out_ecData01, uint64_t* out_ecData02, uint64_t* out_ecData03, uint64_t* out_ecData04) { return 0; }

// src/ModularEntityBaseManager.cs
uint8_t modularEntityBase_populateModuleCountArray(uint64_t entityId, int32_t* moduleCountArray, int32_t moduleCountArraySize, uint64_t lastHash, uint64_t* currentHash_out) { return 0; }

// src/ModularEntityModuleManager.cs
uint64_t modularEntityModule_getBaseBotId(uint64_t entityId) { return 0; }
uint64_t modularEntityModule_getBaseEntityId(uint64_t entityId) { return 0; }

// src/ModularFluidTankBaseGO.cs
uint8_t modularFluidTankEntity_queryPollingData(uint64_t entityId, struct ModularFluidTankPollingUpdateData* data) { return 0; }

// src/NarrativeSystem.cs
static cb_NarrativeSystem__nativeUnlockNarrativeTriggerCallback s_registerUnlockNarrativeTriggerCallback_cb_unlockNarrativeTrigger;
void registerUnlockNarrativeTriggerCallback(cb_NarrativeSystem__nativeUnlockNarrativeTriggerCallback cb_unlockNarrativeTrigger) { s_registerUnlockNarrativeTriggerCallback_cb_unlockNarrativeTrigger = cb_unlockNarrativeTrigger; }

// src/NativeCraftingQueue.cs
uint8_t nativeCraftingQueue_populatePollingData(uint64_t characterId, struct NativeCraftingQueue_NativeCraftingQueueData* data) { return 0; }

// src/NativeEntities.cs
uint64_t NativeEntities_getEntityTemplateId(void* entityPtr) { return 0; }

// src/NativeProfiler.cs
static cb_NativeProfiler__nativeCB_nativeProfilerBegin s_registerNativeCB_nativeProfilerBegin_nativeProfilerBeginCB;
void registerNativeCB_nativeProfilerBegin(cb_NativeProfiler__nativeCB_nativeProfilerBegin nativeProfilerBeginCB) { s_registerNativeCB_nativeProfilerBegin_nativeProfilerBeginCB = nativeProfilerBeginCB; }
static cb_NativeProfiler__nativeCB_nativeProfilerEnd s_registerNativeCB_nativeProfilerEnd_nativeProfilerBeginCB;
void registerNativeCB_nativeProfilerEnd(cb_NativeProfiler__nativeCB_nativeProfilerEnd nativeProfilerBeginCB) { s_registerNativeCB_nativeProfilerEnd_nativeProfilerBeginCB = nativeProfilerBeginCB; }

// src/NativeWrapper.cs
void templateManager_initialize_appStart(void) { }
void templateManager_initialize_gameStart(void) { }
void templateManager_registerItemTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, const char* name, const char* nameLocalized, uint32_t stackSize, uint32_t toggleableModeType, uint8_t skipForRunningIdxGeneration, int32_t runningIdx_all, int64_t burnable_fuelValueKJ_fpm, uint64_t burnable_residualItemTemplateId, uint32_t burnable_residualItemTemplate_count, struct Vector3 meshScale, uint32_t minecartMaterialIdx, uint32_t itemDestroyFlags, uint32_t warehouse_stackSize, uint64_t rubble_recyclingResultId, int32_t dataSignalIdx_all) { }
void templateManager_setItemTemplateFlag(uint64_t id, uint32_t flag) { }
void templateManager_setBuildableObjectTemplate(uint64_t id, uint64_t botId, int32_t itemModeIdx) { }
void templateManager_itTypeSpecific_railMiner(uint64_t id, int32_t minecart_speedInSlotsPerTick, int32_t railMiner_speedInSlotsPerTick, int32_t slotLength) { }
void templateManager_itTypeSpecific_railMiner_addMiningTarget(uint64_t id, uint64_t tbtId) { }
void templateManager_itTypeSpecific_alStart_setALOT(uint64_t id, uint64_t alotId, uint64_t sellItemTemplateId) { }
void templateManager_itTypeSpecific_registerAutoProducerRecipe(uint64_t id, uint64_t categoryHash, uint64_t craftingRecipeId) { }
void templateManager_itTypeSpecific_registerSalesItemData(uint64_t id, uint64_t currencyItemTemplateId, uint32_t currencyAmount, int64_t skyPlatformBaseCapacity) { }
void templateManager_itTypeSpecific_registerSalesCurrencyData(uint64_t id, int64_t skyPlatformBaseCapacity) { }
void templateManager_finalizeItemTemplate(uint64_t id) { }
void templateManager_registerBuildableObjectTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, uint64_t parentItemTemplateId, int32_t type, int32_t simulationType, uint8_t simulationSleepFlags, uint8_t simTypeSleep_initial, struct v3i size, uint8_t hasToBeOnFoundation, uint8_t floorShouldOutlineBuilding, int32_t foundationConnection, uint8_t isSuperBuilding, uint8_t canBeDestroyedByDynamite, uint8_t spawnFlyingDebrisWhenExploding, uint8_t canBeRotatedAroundXAxis, int32_t powerSubType, int64_t genericEnergyConsumption_kjPerTick, uint8_t hasEnergyGridConnection, int32_t powerProducer_drawPriority, uint8_t hasPoleGridConnection, int32_t poleGrid_connectionRange, struct v3i poleGrid_connectorOffset, int32_t poleGrid_maxConnections, int32_t poleGrid_reservedConnections, int32_t poleGridType, int32_t poleGridConnectionMatrix, uint8_t areLoadersDisabled, uint8_t hasPipeLoaderSupport, uint8_t hasFuelManagerSolid, int32_t loaderLevel, uint8_t hasLightSource, uint8_t hasIntraBuildingWalkways, uint8_t isVisibleOnMap, uint8_t mapColorPriority, uint8_t skipForRunningIdxGeneration, int32_t runningIdx_all, int32_t runningTypeIdx_energyProducer, int32_t runningTypeIdx_transformer, uint8_t hasAdjacentWalkwayOverrides, int32_t powerComponentType, uint8_t defaultObjectColor_r, uint8_t defaultObjectColor_g, uint8_t defaultObjectColor_b, int32_t trackingId) { }
void templateManager_bot_registerAdditionalAABB(uint64_t id, struct BuildableObjectTemplate_AdditionalAABB3D additionalAABB) { }
void templateManager_bot_registerBlockedLoaderPosition(uint64_t id, struct v3i blockedPosition) { }
void templateManager_bot_registerLightEmitter(uint64_t id, struct BuildableObjectTemplate_LightEmitter lightEmitter) { }
void templateManager_bot_registerIntraBuildingWalkwayData(uint64_t id, uint8_t type, struct v3i pos, uint8_t orientation, uint8_t overrideFlags) { }
void templateManager_bot_addItemBufferMapEntry(uint64_t id, uint8_t value) { }
void templateManager_bot_enableFuelManagerElemental(uint64_t id, uint8_t fuelTypeFlags, uint64_t lockedElementTemplateId) { }
void templateManager_bot_registerAdjacentWalkwayOverrides(uint64_t id, uint8_t type, struct v3i pos, uint8_t orientation, uint8_t overrideFlags) { }
void templateManager_botTypeSpecific_trainLoadingStation(uint64_t id, uint8_t type, struct v3i trackPos01, struct v3i trackPos02) { }
void templateManager_botTypeSpecific_trainLoadingStation_addCompatibleTrackTemplate(uint64_t id, uint64_t trackTemplateId) { }
void templateManager_botTypeSpecific_trainLoadingStation_addCompatibleTrackTemplateOrientation(uint64_t id, uint32_t compatibleIdx, uint32_t stationOrientationY, uint32_t supportedOrientationVarian) { }
void templateManager_finalizeBuildableObjectTemplate(uint64_t id) { }
void templateManager_registerElementTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, const char* name, int32_t runningIdx_all, int32_t dataSignalIdx_all) { }
void templateManager_setElementTemplateAsFuel(uint64_t id, int64_t burnable_fuelValueKJPerL_fpm, uint64_t burnable_residualElementTemplateId, float burnable_residualAmountPerL, uint8_t fuelFlag, float fuel_minViableVolumeL) { }
void templateManager_registerCraftingRecipe(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, const char* name, int64_t timeMs, int32_t recipePriority, int32_t runningIdx_all) { }
void templateManager_addCraftingRecipeTagHash(uint64_t id, uint64_t tagHash) { }
void templateManager_addCraftingRecipeItemTemplateIO(uint64_t id, uint8_t isInput, uint64_t itemTemplateId, uint32_t count, int32_t outputPercentage_fpm) { }
void templateManager_addCraftingRecipeElementTemplateIO(uint64_t id, uint8_t isInput, uint64_t elementTemplateId, int64_t amount) { }
void templateManager_setCraftingRecipeUnlockedState(uint64_t id, uint8_t isUnlocked) { }
void templateManager_registerCraftingTag(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, int32_t runningIdx_all) { }
void templateManager_registerBlastFurnaceMode(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, const char* name, uint64_t wasteGasTemplateId, int64_t wasteGasAmount, uint64_t slagTemplateId) { }
void templateManager_addBlastFurnaceModeItemTemplateIO(uint64_t id, uint8_t isInput, uint64_t itemTemplateId, uint32_t count) { }
void templateManager_addBlastFurnaceModeElementTemplateIO(uint64_t id, uint8_t isInput, uint64_t elementTemplateId, int64_t amount) { }
void templateManager_registerTrainTrackTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, const char* name, uint64_t trackSetId, int64_t slotWidth) { }
void templateManager_addTrainTrackTemplateOrientationVariant(uint64_t id) { }
void templateManager_addTrainTrackTemplateOrientationVariantData(uint64_t id, uint32_t orientationVariantIdx, uint32_t connPointIdx, struct v3i anchorPoint, struct v3i connectorSearchPoint, int32_t connectionAngleValue) { }
void templateManager_addTrainTrackTemplateOrientationAABB(uint64_t id, uint32_t orientationVariantIdx, struct TrainTrackTemplate_TrackAABB trackAABB) { }
void templateManager_registerTrainVehicleTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, const char* name, uint64_t trackSetId, int64_t slotLength, int64_t bogieLengthInSlots, int64_t bogieDistanceToEnd, int64_t maxSpeedInSlotsPerTick) { }
void templateManager_registerDataSignalTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, const char* name, int32_t dataSignalIdx) { }
void templateManager_botTypeSpecific_storageEntity(uint64_t id, uint32_t slotCount) { }
void templateManager_botTypeSpecific_droneTransport(uint64_t id, uint8_t isStartStation, int64_t energyConsumptionPerSecondFlightTime_kj_fpm, int64_t energyRechargeRatePerSecond_kj_fpm, float travelSpeed_mPerSec, float rotationSpeedDegreePerSec, uint32_t managedGoIdx, float droneYOffset, uint8_t type) { }
void templateManager_botTypeSpecific_producerEntity(uint64_t id, uint32_t recipeTypeMode, int64_t recipeTimeModifier, uint64_t fixedCraftingRecipeId, int32_t audioClipIdx_customItemFinishSound) { }
void templateManager_botTypeSpecific_producerEntity_pushTagHash(uint64_t id, uint64_t tagHash) { }
void templateManager_botTypeSpecific_autoProducerEntity(uint64_t id, uint64_t tagHash, int64_t recipeTimeModifier, int32_t audioClipIdx_customItemFinishSound) { }
void templateManager_botTypeSpecific_lvgGenerator(uint64_t id, uint64_t lockedBurnableTemplateId, int64_t transmissionRate_kjPerS_fpm, int64_t efficiency_fpm) { }
void templateManager_botTypeSpecific_terrainBlock(uint64_t id, uint64_t tbtId) { }
void templateManager_botTypeSpecific_conveyor(uint64_t id, uint8_t isSlope, uint64_t slopePartnerId, int32_t speedInSlotsPerTick) { }
void templateManager_botTypeSpecific_conveyorBalancer(uint64_t id, int32_t speedInSlotsPerTick) { }
void templateManager_botTypeSpecific_loader(uint64_t id, struct v3i localBeltOffset, int32_t ticksPerAction, int64_t idlePowerConsumption_kjPerS, uint8_t isFilter) { }
void templateManager_botTypeSpecific_pipeLoader(uint64_t id, int64_t maxThroughputPerTickInLiter, int64_t idlePowerConsumption_kjPerS, struct v3i fluidBoxPositionOrigin_localOffset, struct v3i fluidBoxPositionTarget_localOffset, struct v3i buildingPosition_localOffset) { }
void templateManager_botTypeSpecific_pipeLoader_registerAllowedPipeGroup(uint64_t id, uint64_t groupId) { }
void templateManager_botTypeSpecific_battery(uint64_t id, int64_t capacityKJ_fpm) { }
void templateManager_botTypeSpecific_transformer(uint64_t id, int64_t transmissionRate_kjPerS_fpm) { }
void templateManager_botTypeSpecific_solarPanel(uint64_t id, int64_t outputMax_fpm, int64_t outputMin_fpm, uint8_t rotatingPart) { }
void templateManager_botTypeSpecific_pipe(uint64_t id, uint8_t hasVisualUpdate, uint32_t visualUpdateFluidBoxTemplateIdx) { }
void templateManager_botTypeSpecific_pumpjack(uint64_t id, int64_t amountPerSec_fpm, struct v3i drillOffset, int32_t maxDrillDepth) { }
void templateManager_botTypeSpecific_burnerGenerator(uint64_t id, int64_t powerGeneration_kjPerS_fpm, int64_t efficiency_fpm) { }
void templateManager_botTypeSpecific_superBuilding(uint64_t id, uint8_t refundOnDemolish) { }
void templateManager_botTypeSpecific_superBuilding_addAllowedLoaderPosition(uint64_t id, struct v3i loaderPos) { }
void templateManager_botTypeSpecific_superBuilding_addLevel(uint64_t id, int32_t constructionTimeSec) { }
void templateManager_botTypeSpecific_superBuilding_addLevelRequirement(uint64_t id, uint32_t level, uint64_t itemTemplateId, uint32_t amount) { }
void templateManager_botTypeSpecific_researchLab(uint64_t id, uint64_t itemTemplateId_sciencePack) { }
void templateManager_botTypeSpecific_worldDecor_addSpecialDrop(uint64_t id, uint64_t itemTemplateId, uint32_t amount, int64_t dropChance_fpm) { }
void templateManager_botTypeSpecific_worldDecor_addGrowableTerrainBlockType(uint64_t id, uint64_t terrainBlockTypeId) { }
void templateManager_botTypeSpecific_droneMiner(uint64_t id, int32_t oreSearchRadius, int32_t itemCapacityPerDrone, int64_t miningSpeed_fpm, int64_t droneCharge_fpm, int32_t droneCount, struct v3i dockPositionInside, struct v3i dockPositionOutside) { }
void templateManager_botTypeSpecific_droneMiner_addAllowedBlock(uint64_t id, struct v3i localOffset) { }
void templateManager_botTypeSpecific_dissolver(uint64_t id, float consumptionPerSecond, int64_t secondsPerSolid_fpm, uint8_t isElemental) { }
void templateManager_botTypeSpecific_worldDecor(uint64_t id, uint8_t isDynamiteDebris, uint8_t hasDespawnPrefab, uint8_t canGrow, uint32_t growTimeSec, float growStartScale, uint64_t plantSeedItemTemplateId) { }
void templateManager_botTypeSpecific_worldDecor_addMiningYield(uint64_t id, uint64_t itemTemplateId, uint32_t amount) { }
void templateManager_botTypeSpecific_freightElevator(uint64_t id, int32_t container_speedPerTick, int64_t tierID) { }
void templateManager_botTypeSpecific_minecartTracks(uint64_t id, struct v3i connectionPoint0, struct v3i connectionPoint1, int32_t connectionSearchDirection0, int32_t connectionSearchDirection1, int32_t slotLength) { }
void templateManager_botTypeSpecific_minecartTrackDepot(uint64_t id, struct v3i connectionPoint, int32_t connectionSearchDirection, uint32_t miningInventorySlots, uint32_t cartInterval_sec, uint64_t autobuildTrackTemplateId) { }
void templateManager_botTypeSpecific_elevatorStation(uint64_t id, uint64_t structureBOT_id) { }
void templateManager_botTypeSpecific_AL_Start(uint64_t id, uint32_t slotLength, uint32_t speedInSlotsPerTick, struct v3i localOffset_outputOrigin, struct v3i localOffset_outputTarget, int64_t requiredPowerPerAction_kj, uint64_t splineDataContainerId) { }
void templateManager_botTypeSpecific_AL_Rail(uint64_t id, uint32_t slotLength, uint32_t speedInSlotsPerTick, struct v3i localOffset_inputOrigin, struct v3i localOffset_inputTarget, struct v3i localOffset_outputOrigin, struct v3i localOffset_outputTarget, uint64_t splineDataContainerId) { }
void templateManager_botTypeSpecific_AL_ProducerEntity(uint64_t id, int32_t machineType, uint32_t slotLength_input, uint32_t slotLength_output, uint32_t speedInSlotsPerTick, struct v3i localOffset_inputOrigin, struct v3i localOffset_inputTarget, struct v3i localOffset_outputOrigin, struct v3i localOffset_outputTarget, uint64_t splineDataContainerId_input, uint64_t splineDataContainerId_output) { }
void templateManager_botTypeSpecific_AL_EndConsumer(uint64_t id, uint32_t itemCapacity, uint32_t slotLength, uint32_t speedInSlotsPerTick, struct v3i localOffset_inputOrigin, struct v3i localOffset_inputTarget, uint64_t splineDataContainerId) { }
void templateManager_botTypeSpecific_AL_MergerEntity(uint64_t id, uint32_t speedInSlotsPerTick, uint32_t slotLength_input01, uint32_t slotLength_input02, uint32_t slotLength_input03, uint32_t slotLength_input01_internal, uint32_t slotLength_input02_internal, uint32_t slotLength_input03_internal, uint32_t slotLength_output, struct v3i localOffset_inputOrigin01, struct v3i localOffset_inputTarget01, struct v3i localOffset_inputOrigin02, struct v3i localOffset_inputTarget02, struct v3i localOffset_inputOrigin03, struct v3i localOffset_inputTarget03, struct v3i localOffset_outputOrigin, struct v3i localOffset_outputTarget, uint64_t splineDataContainerId_input01, uint64_t splineDataContainerId_input02, uint64_t splineDataContainerId_input03, uint64_t splineDataContainerId_input01_internal, uint64_t splineDataContainerId_input02_internal, uint64_t splineDataContainerId_input03_internal, uint64_t splineDataContainerId_output) { }
void templateManager_botTypeSpecific_AL_SplitterEntity(uint64_t id, uint32_t speedInSlotsPerTick, uint32_t slotLength_output01, uint32_t slotLength_output02, uint32_t slotLength_output03, uint32_t slotLength_input, struct v3i localOffset_outputOrigin01, struct v3i localOffset_outputTarget01, struct v3i localOffset_outputOrigin02, struct v3i localOffset_outputTarget02, struct v3i localOffset_outputOrigin03, struct v3i localOffset_outputTarget03, struct v3i localOffset_inputOrigin, struct v3i localOffset_inputTarget, uint64_t splineDataContainerId_output01, uint64_t splineDataContainerId_output02, uint64_t splineDataContainerId_output03, uint64_t splineDataContainerId_input) { }
void templateManager_botTypeSpecific_blastFurnace(uint64_t id, int64_t speedModifier, int64_t outputBuffer_capacityMultiplier_fpm, int64_t optimalRunningTemp_fpm, int64_t minRunningTemp_fpm, uint64_t elementTemplateId_hotAir, int32_t shutdownTimer_base_sec, int32_t shutdownTimer_temp_sec, int64_t towerModule_capacity, int64_t towerModule_speedIncrease, uint64_t towerModuleBotId, uint64_t gasExhaustDrainBotId, int64_t towerModule_hotAirConsumptionPercentIncrease_fpm, int64_t baseHotAirConsumptionPerTick_fpm, int64_t maxHeatLossPerTick_fpm, int64_t heatGainPerTick_fpm, int64_t speedPercentageAtMinRunningTemp) { }
void templateManager_botTypeSpecific_resourceConverter(uint64_t id, uint8_t hasAdjacencyBonus, int64_t powerReductionPerAdjacentResourceConverter_fpm, uint8_t adjacencyBonusAxis, int64_t powerDraw_kjPerTick) { }
void templateManager_botTypeSpecific_resourceConverter_addElemental(uint8_t isInput, uint64_t id, uint64_t elementTemplateId, int64_t amount) { }
void templateManager_botTypeSpecific_resourceConverter_addSpeedBonusModule(uint64_t id, uint64_t moduleBotId, int64_t speedBonus_fpm, int32_t numberOfIgnoredModules) { }
void templateManager_botTypeSpecific_frackingTower(uint64_t id, struct v3i drillOffset, float fluidThroughputPerTowerPerSecond, uint32_t maxDrillLength, uint64_t towerModuleBOT_id, uint32_t powerConsumptionPercentagePerOptionalTowerModule) { }
void templateManager_botTypeSpecific_modularFluidTank(uint64_t id, float baseCapacity_l, uint64_t towerModuleBOT_id, uint64_t topModuleBOT_id, float fluidCapacityPerTower) { }
void templateManager_botTypeSpecific_escalator(uint64_t id, uint8_t localForwardDirection, int32_t escalatorType, uint64_t botGroup_straightId, uint64_t botGroup_slopeUpId, uint64_t botGroup_slopeDownId, uint64_t botGroup_curveLeftId, uint64_t botGroup_curveRightId, uint32_t escalatorTier, struct v3i connectionForward_localOffset_origin, struct v3i connectionForward_localOffset_target, struct v3i connectionBackward_localOffset_origin, struct v3i connectionBackward_localOffset_target) { }
void templateManager_botTypeSpecific_researchEntity(uint64_t id, int64_t powerDemand_kjPerSecond_fpm) { }
void templateManager_botTypeSpecific_researchEntity_addScienceItem(uint64_t id, uint64_t scienceItemTemplateId) { }
void templateManager_botTypeSpecific_baseStationEntity_addCraftingRecipe(uint64_t id, uint64_t craftingRecipeId) { }
void templateManager_botTypeSpecific_oreVeinMiner(uint64_t id, uint32_t railMinerSlotLength, uint32_t railMinerDrillSlotPadding, uint32_t railMinerMoveSpeedSlotsPerTick, int64_t ticksPerOre_fpm, uint32_t minecartInventorySlotSize, uint32_t minecartMoveSpeedSlotsPerTick, uint32_t minecartSpawnOffset_toDepot, uint32_t minecartSpawnOffset_toMiner, uint32_t minecartDespawnDeadzone_toDepot, uint32_t minecartDespawnDeadzone_toMiner, float minecartRenderingOffsetToDepot, float minecartRenderingOffsetToMiner, int64_t powerConsumptionPerTickBase_fpm, int64_t powerConsumptionPerTickMining_fpm) { }
void templateManager_botTypeSpecific_boilerEntity(uint64_t id, uint64_t elementTemplateId_source, uint64_t elementTemplateId_output, float consumptionPerSecond, float outputPerSecond, int64_t energyRequired_kjPerTick) { }
void templateManager_botTypeSpecific_constructionDronePort(uint64_t id, int64_t constructionMaterialContributionPerTick, uint32_t constructionDroneManagedGoIdx, float droneYOffset, float droneShip_travelHeight, float droneShip_travelSpeed_mPerS, float droneShip_travelRotation_degPerS, int64_t energyBuffer_kj_fpm, int64_t energyConsumptionPerItem_kj_fpm, int64_t energyRechargeRate_kjPerS_fpm) { }
void templateManager_botTypeSpecific_transportDronePort(uint64_t id, uint32_t transportDroneManagedGoIdx, uint32_t droneInventoryCapacity, float droneShip_travelHeight, float droneShip_travelSpeed_mPerS, float droneShip_travelRotation_degPerS) { }
void templateManager_botTypeSpecific_transportDronePort_pushDroneOffset(uint64_t id, struct v3i droneOffset) { }
void templateManager_botTypeSpecific_constructionWarehouse(uint64_t id, uint32_t recyclingSpeedItemsPerMinute, int64_t powerDemandRecycling_kjPerS_fpm) { }
void templateManager_botTypeSpecific_constructionWarehouse_pushInteractionPoint(uint64_t id, struct v3i offset, float rotationY, struct v3i transitionOffset, uint32_t transitionTimerSeconds) { }
void templateManager_botTypeSpecific_greenhouse(uint64_t id, uint32_t craftingTimeMs, uint32_t doubleOutputPercentChance, int32_t audioClipIdx_customItemFinishSound) { }
void templateManager_botTypeSpecific_greenhouseInput(uint64_t id, uint64_t templateId, uint32_t amount, uint8_t isElemental) { }
void templateManager_botTypeSpecific_emergencyBeacon(uint64_t id, uint32_t dropPodManagedGoIdx, uint64_t yieldItemTemplateId) { }
void templateManager_botTypeSpecific_buddyKennel(uint64_t id, uint64_t critterTemplateId, struct v3i critterPos_localOffset) { }
void templateManager_botTypeSpecific_scanningEntity(uint64_t id, uint32_t scanRange, uint32_t secondsPerChunk, uint32_t scanRangeAddPerModule, uint32_t additionalScanSpeedPercentagePerModule, uint64_t botId_speedModule, uint64_t botId_rangeModule, uint32_t additionalPowerConsumptionPercentagePerOptionalModule) { }
void templateManager_botTypeSpecific_nppReactorEntity(uint64_t id, uint64_t coolingTemplateId, uint32_t coolingDemandPerTick, uint64_t optinalCoolingTemplateId, uint64_t outputTemplateId, uint32_t outputPerTick, uint32_t targetTemperature) { }
void templateManager_botTypeSpecific_registerNppReactorEntityInput(uint64_t id, uint64_t templateId, uint32_t amount) { }
void templateManager_botTypeSpecific_salesItemWarehouse(uint64_t id, uint32_t itemCapacity) { }
void templateManager_botTypeSpecific_salesItemWarehouse_pushInteractionPoint(uint64_t id, struct v3i offset, float rotationY, struct v3i transitionOffset, uint32_t transitionTimerSeconds) { }
void templateManager_botTypeSpecific_salesCurrencyWarehouse(uint64_t id, uint32_t itemCapacity) { }
void templateManager_botTypeSpecific_salesCurrencyWarehouse_pushInteractionPoint(uint64_t id, struct v3i offset, float rotationY, struct v3i transitionOffset, uint32_t transitionTimerSeconds) { }
void templateManager_botTypeSpecific_salesALItemWarehouse_pushInteractionPoint(uint64_t id, struct v3i offset, float rotationY, struct v3i transitionOffset, uint32_t transitionTimerSeconds) { }
void templateManager_botTypeSpecific_dataSource(uint64_t id, uint8_t signalCount, uint8_t mode) { }
void templateManager_addTerrainBlockType(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, const char* name, uint8_t byteIdx, uint8_t destructible, uint64_t yieldItemOnDigId, uint64_t oreYieldId, float map_r, float map_g, float map_b, uint8_t geologicalScanner_showOnScan, uint8_t texIdx_default, uint8_t texIdx_side, uint8_t texIdx_bottom, int32_t requiredMiningHardnessLevel, int32_t rm_ticksPerItem, uint64_t rm_miningYieldItemTemplateId, int32_t rm_totalYield, uint64_t oreVeinMineable_yieldItemTemplateId) { }
void templateManager_addLiquidTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, const char* name, uint64_t elementTemplateId, uint8_t byteIdx, struct NativeColor mapColor0, struct NativeColor mapColor1, struct NativeColor mapColor2, struct NativeColor mapColor3) { }
void templateManager_addBiomeLayer(uint64_t id) { }
void templateManager_registerBiomeLayerWithBiome(uint64_t layerId, uint64_t biomeId) { }
void templateManager_addBiomeLayerData(uint64_t id, uint32_t type, uint32_t vegetationChancePerBlockPercent, uint8_t noiseBasedPlacement, int32_t noiseSeed, uint32_t noiseType, uint32_t fractalType, float frequency, int32_t octaves, float lacunarity, float weightedStrength, float gain, float pingPongStrength, uint32_t cellularDistanceFunction, uint32_t cellularReturnType, float cellularJitter, float noiseCutOffValue, uint64_t subLayerId, uint8_t noiseBasedTerrainSpawn, uint8_t topTerrainType, uint8_t groundTerrainType, uint8_t underwaterTopTerrainType, uint8_t excludeWorldDecorEntity, uint8_t excludeWorldDecorVegetation, uint8_t hasNoiseBasedLiquid, uint64_t liquidTemplateId, uint32_t maxLiquidDepth) { }
void templateManager_addBiomeLayerDecor(uint64_t id, uint32_t layerDataIdx, intptr_t decorPtr, int32_t biomeLayerType) { }
void templateManager_setTerrainBlockTypeFlag(uint64_t id, int32_t flag) { }
void templateManager_setTerrainBlockTypeDecorFlag(uint64_t id, int32_t flag) { }
void templateManager_setAsModularBuilding(uint64_t id, uint8_t modularBuildingType, struct v3i localSearchAnchor, uint32_t amountItemCost, uint32_t managedConstructionSiteGO_idx, uint8_t requirePCMModule) { }
uint32_t templateManager_registerModularBuildingConnectionNode(uint64_t id) { return 0; }
uint32_t templateManager_registerModularConnectionNodeData(uint64_t id, uint32_t nodeIdx, uint64_t botId) { return 0; }
void templateManager_registerModularConnectionNodeData_PositionData(uint64_t id, uint32_t nodeIdx, uint32_t nodeDataIdx, struct v3i pos, int32_t orientationY) { }
void templateManager_registerModularBuildingLimit(uint64_t id, uint64_t botId, int32_t minAmount, int32_t maxAmount) { }
void templateManager_registerModularItemCost(uint64_t id, uint64_t itemTemplateId, uint32_t amount) { }
void templateManager_registerModularDemolishRubble(uint64_t id, uint64_t itemTemplateId, uint32_t amount) { }
void templateManager_enableComponent_ConveyorConnectionManager(uint64_t id) { }
void templateManager_component_ConveyorConnectionManager_registerConnection(uint64_t id, struct v3i conveyorPosition, struct v3i localConnectionPoint, uint8_t isInput) { }
void templateManager_enableComponent_StrutManager(uint64_t id, uint64_t strutPillarBotId) { }
void templateManager_component_StrutManager_registerStrutPillarAABB(uint64_t id, struct BuildableObjectTemplate_AdditionalAABB3D additionalAABB) { }
void templateManager_enableComponent_DataSystemManager(uint64_t id) { }
void templateManager_component_DataSystemManager_registerConnection(uint64_t id, struct v3i localOffset, uint32_t sideFlag) { }
void templateManager_enableComponent_FluidBoxManager(uint64_t id, uint8_t sendUpdateEventsForRegularFluidBoxes) { }
uint32_t templateManager_component_FluidBoxManager_registerFluidBox(uint64_t id, float capacity_l) { return 0; }
void templateManager_component_FluidBoxManager_registerFluidBoxConnector(uint64_t id, uint32_t fluidBoxIdx, uint64_t groupId, struct v3i localOffset, uint32_t connectorFlag) { }
uint32_t templateManager_component_FluidBoxManager_registerIOFluidBox(uint64_t id, uint8_t type, uint8_t transferSpeedType, float capacity_l, float transferRatePerSecond_l, uint8_t isInput, uint64_t fixedTemplateId) { return 0; }
void templateManager_component_FluidBoxManager_registerIOFluidBoxConnector(uint64_t id, uint32_t fluidBoxIdx, uint64_t groupId, struct v3i localOffset_origin, struct v3i localOffset_target) { }
void templateManager_registerSplineDataContainerTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, uint32_t amountPoints) { }
void templateManager_addSplineDataContainerPoint(uint64_t id, uint32_t ovIdx, struct v3 point, void* point_fpm, struct Quaternion quaternion) { }
void templateManager_registerResearchTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, uint32_t flags, int32_t miningHardness_unlockedLevel, uint32_t secondsPerScienceItem, uint64_t manuelEndlessResearchId) { }
void templateManager_researchTemplate_addResearchRequirement(uint64_t id, uint64_t scienceItemTemplateId, uint32_t itemCount) { }
void templateManager_registerOreVeinTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, uint64_t outerLayerBlockTypeId, uint64_t mineableBlockTypeId, uint64_t coreBlockTypeId, uint64_t requiredMiningFluidElementTemplateId, float requiredMiningFluid_literPerMinutePerMiner, struct NativeColor mapColor, uint32_t spawnChancePerOreChunk, uint8_t hasFixedVein, int32_t fixedVein_startChunkX, int32_t fixedVein_startChunkZ, int32_t fixedVein_endChunkX, int32_t fixedVein_endChunkZ) { }
void templateManager_registerAssemblyLineObjectTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, uint64_t parentItemTemplateId) { }
uint32_t templateManager_addAssemblyLineObjectPart(uint64_t id, uint64_t partId, uint8_t isInitialPart, int64_t requiredPowerForPainting_kj_fpm) { return 0; }
void templateManager_addAssemblyLineObjectPartColorVariant(uint64_t id, uint32_t partIdx, uint64_t colorVariantId, int32_t meshMaterialCombinationIdx, uint64_t paintElementTemplateId, int64_t amountLiquidRequired_l_fpm) { }
void templateManager_addAssemblyLineObjectAssemblyStage(uint64_t id, uint64_t stageId) { }
void templateManager_addAssemblyLineObjectAssemblyStageAction(uint64_t id, uint64_t stageId, uint64_t stageActionId, uint64_t relatedProducerActionId) { }
void templateManager_addAssemblyLineObjectAssemblyStageAction_nested(uint64_t id, uint64_t parentStageActionId, uint64_t stageActionId, uint64_t relatedProducerActionId) { }
void templateManager_registerAssemblyLineProducerActionTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, uint64_t parentAlotId, int64_t powerCost_kj_fpm, int32_t partIdxToAttach) { }
void templateManager_addAssemblyLineProducerActionItemRequirement(uint64_t id, uint64_t itemTemplateId, uint32_t amount) { }
void templateManager_addAssemblyLineProducerActionElementRequirement(uint64_t id, uint64_t elementTemplateId, int64_t amount) { }
void templateManager_registerSpecialWorldObjectTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, uint64_t botId, uint32_t minSpawnRangeInMeter, uint32_t maxSpawnRangeInMeter, int64_t spawnChancePerChunkInPercent, uint8_t canSpawnOnLand, uint8_t canSpawnInWater, uint8_t canSpawnInEveryBiome) { }
void templateManager_registerSkyPlatformUpgradeTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, uint32_t flags, uint8_t isEndless, uint64_t narrativeTriggerHash, uint32_t powerRequirement_mw, uint32_t powerIncrease_mw, uint32_t constructionDroneIncrease) { }
void templateManager_addSkyPlatformUpgradeTemplateRequirement(uint64_t id, uint64_t requirementId) { }
void templateManager_addSkyPlatformUpgradeTemplateCost(uint64_t id, uint64_t itemTemplateId, uint32_t amount) { }
void templateManager_addSkyPlatformResearchTemplateRequirement(uint64_t id, uint64_t requirementId) { }
void templateManager_registerBiomeIdWithSpecialWorldObjectTemplate(uint64_t id, uint64_t biomeId) { }
void templateManager_registerCritterSpawnPossibilityForBiome(uint64_t biomeId, uint64_t critterTemplateId) { }
void templateManager_setNoiseFromNoiseTemplate(uint64_t id, uint64_t modId, const char* modIdentifier, uint32_t noiseUseType, uint32_t noiseType, uint32_t fractalType, float frequency, int32_t octaves, float lacunarity, float weightedStrength, float gain, float pingPongStrength, uint32_t cellularDistanceFunction, uint32_t cellularReturnType, float cellularJitter, uint32_t domainWarpType, float domainWarpAmp) { }
void templateManager_registerCritterTemplate(uint64_t id, const char* identifier, uint64_t modId, const char* modIdentifier, const char* name, const char* nameLocalized, uint32_t managedGoIdx, uint8_t critterType, uint8_t canBePickedUp, uint64_t pickUpItemTemplateId, uint8_t movementSlowDownModifier) { }
void templateManager_postProcess(void) { }

// src/NativelyManagedConstructionModuleGO.cs
uint8_t modularEntityBase_getUnderConstructionModuleData(uint64_t entityId, uint32_t managedGoIdx, struct Chunk_InternalAABB3D* out_aabb, uint8_t* out_buildOrientationY, uint8_t* out_isRootAABB, uint8_t* out_type, uint64_t* out_botId) { return 0; }

// src/NativelyManagedCritterGO.cs
uint64_t getCritterInteractionTarget(uint64_t critterEntityId) { return 0; }
uint8_t getCritterSpecialInteractionTarget(uint64_t critterEntityId, uint64_t* out_characterId, int32_t* out_interactionId, uint8_t* out_updateId) { return 0; }

// src/NppReactorBaseGO.cs
uint8_t nppReactorEntity_queryPollingData(uint64_t entityId, struct NppReactorPollingUpdateData* data, struct IOFluidBoxPollingData* iofbData, uint32_t iofbDataArraySize) { return 0; }

// src/OreVeinMinerGO.cs
uint8_t oreVeinMinerEntity_queryPollingData(uint64_t entityId, struct OreVeinMinerPollingUpdateData* data, struct ItemBufferPollingUpdateData* itemBufferPollingData, uint32_t itemBufferPollingDataArraySize) { return 0; }

// src/OreVeinSpawningSystem.cs
static cb_OreVeinSpawningSystem__nativeHandler_stampOreVeinAsyncCB s_chunks_registerStampOreVeinAsyncCB_cb;
void chunks_registerStampOreVeinAsyncCB(cb_OreVeinSpawningSystem__nativeHandler_stampOreVeinAsyncCB cb) { s_chunks_registerStampOreVeinAsyncCB_cb = cb; }
void oreVeinSystem_spawnOreVein(uint64_t id, uint64_t templateId, struct Vector3Int worldCellPos) { }
void chunks_setOreVeinDebuggingEnabled(uint8_t isDebuggingEnabled) { }

// src/OreVeinStamper.cs
void oreVeinSystem_setAdditionalBlockDataByPtr(void* chunkPtr, uint32_t blockIdx, uint8_t type, uint64_t relatedId, int32_t oreYieldLeft) { }

// src/PipeFlowVisualSystem.cs
void chunkManager_markPipeFlowVisualCachesAsDirty(uint64_t* entityIds, int32_t numEntities) { }
struct PipeFlowVisualChange* chunkManager_gatherPipeFlowVisualChanges(int32_t* numChanges) { return 0; }

// src/PipeGO.cs
void fluidBoxManager_getFluidBoxDbgData(uint64_t entityId, uint32_t fluidBoxIdx, float* fillRate_out, float* content_l_out, float* flowArray_out) { }

// src/PipeIntakeGO.cs
uint8_t pipeIntakeEntity_queryPollingData(uint64_t entityId, struct PipeIntakePollingUpdateData* data) { return 0; }

// src/PlumberToolHH.cs
void EmptyFluidBoxSegmentEvent_renderHandler(uint64_t entityId, void* renderEntityIdArray, int32_t maxRenderIds, int32_t* renderIdsWritten, int32_t* pipesFlushedCounter) { }

// src/PollingSystem.cs
uint32_t pollingManager_pollEvents(struct PollEvent* eventOut, int32_t eventOutCapacity) { return 0; }

// src/PowerGridFrame.cs
static cb_PowerGridFrame__nativeHelper_perIteratedTransformerGroup s_energySystem_pfgHelper_perIteratedTransformerGroup_cb;
void energySystem_pfgHelper_perIteratedTransformerGroup(cb_PowerGridFrame__nativeHelper_perIteratedTransformerGroup cb) { s_energySystem_pfgHelper_perIteratedTransformerGroup_cb = cb; }

// src/PowerLineHH.cs
uint8_t buildingManager_powerlineHandheld_generateSplineAndValidate(struct v3i e1, struct v3i e2, uint64_t entityId01, uint64_t entityId02, int32_t* firstInvalidBlockIdx, struct v3i* v3iArrayOut, int32_t v3iArrayOutSize, int32_t* v3iAmountWritten) { return 0; }
uint8_t buildingManager_powerlineHandheld_generateSplinePreview(struct v3 e1, struct v3 e2, void* renderPointOutArray, int32_t renderPointOutArraySize, int32_t* renderPointsWritten) { return 0; }
uint8_t buildingManager_powerlineHandheld_getPgmConnectionData(uint64_t entityId, int32_t* connectedPowerlineCount, int32_t* internalPowerlineCounter) { return 0; }
uint8_t buildingManager_powerlineHandheld_checkIfAlreadyConnected(uint64_t entityId01, uint64_t entityId02) { return 0; }
uint8_t buildingManager_powerlineDemolish_getLineAnchors(uint64_t powerlineEntityId, struct v3i* e1_lineAnchor, struct v3i* e2_lineAnchor) { return 0; }
uint8_t buildingManager_powerlineHandheld_checkDistance(uint64_t entityId01, uint64_t entityId02, int64_t* smallerConnectionRange, int64_t* distanceSquared, struct v3i* e1_lineAnchor, struct v3i* e2_lineAnchor) { return 0; }

// src/ProducerGO.cs
uint8_t producerEntity_queryPollingData(uint64_t entityId, struct ProducerPollingUpdateData* data, struct ItemBufferPollingUpdateData* itemBufferPollingData, uint32_t itemBufferPollingDataArraySize, struct IOFluidBoxPollingData* iofbData, uint32_t iofbDataArraySize) { return 0; }
uint8_t producerEntity_setTask(uint64_t entityId, uint64_t craftingRecipeId, uint64_t characterId) { return 0; }

// src/PumpGO.cs
uint8_t pumpEntity_queryPollingData(uint64_t entityId, struct PumpPollingUpdateData* data) { return 0; }

// src/PumpjackGO.cs
uint8_t pumpjackEntity_queryPollingData(uint64_t entityId, struct PumpjackPollingUpdateData* data) { return 0; }

// src/RENMETIX/ModEntityBenchmarkSystem.cs
void BuildableObjectProfilingSystem_update(void) { }

// src/RadioTowerBaseGO.cs
uint8_t radioTowerEntity_queryPollingData(uint64_t entityId, struct RadioTowerPollingUpdateData* data) { return 0; }

// src/ResearchEntityGO.cs
uint8_t researchEntity_queryPollingData(uint64_t entityId, struct ResearchEntityPollingUpdateData* data, struct ItemBufferPollingUpdateData* itemBufferPollingData, uint32_t itemBufferPollingDataArraySize) { return 0; }

// src/ResearchSystem.cs
void researchManager_registerActiveResearchFromManaged(uint64_t researchTemplateId, int32_t amountOfCompletedEndlessResearch) { }
uint8_t researchManager_checkActiveResearchComplete(void) { return 0; }
void researchManager_postProcessResearchComplete(uint64_t researchTemplateId) { }
float researchManager_getProgressForUI(uint64_t researchTemplateId) { return 0; }
void researchManager_ensureResearchedRTExistsInNative(uint64_t id, uint32_t amountCompleted) { }

// src/ResourceConverterBaseGO.cs
uint8_t resourceConverterEntity_queryPollingData(uint64_t entityId, struct ResourceConverterPollingUpdateData* data) { return 0; }

// src/SPP_BaseStationFurnace.cs
uint8_t baseStationEntity_queryFurnacePollingData(uint64_t entityId, struct BaseStationFurnacePollingUpdateData* data, uint32_t dataLength) { return 0; }

// src/SPP_ConstructionWarehouse.cs
void constructionWarehouseEntity_processDestroyContentEvent(uint64_t entityId, uint64_t characterHash) { }
void constructionWarehouseEntity_processToggleEmptyEvent(uint64_t entityId, uint64_t characterHash) { }

// src/SPP_SuperBuilding.cs
void superBuildingEntity_tryGetInventoryEntry(uint64_t superBuildingPtr, uint64_t itemTemplateId, uint32_t* amountOut) { }

// src/SP_StrutManager.cs
uint8_t strutManager_getState(uint64_t entityId) { return 0; }
void strutManager_setExternalState(uint64_t entityId, uint8_t command) { }

// src/SalesCurrencyWarehouseGO.cs
uint8_t salesCurrencyWarehouseEntity_queryPollingData(uint64_t entityId, struct SalesCurrencyWarehousePollingUpdateData* data) { return 0; }

// src/SalesItemWarehouseGO.cs
uint8_t salesItemWarehouseEntity_queryPollingData(uint64_t entityId, struct SalesItemWarehousePollingUpdateData* data) { return 0; }

// src/SalesWarehouseConfigFrame.cs
int32_t salesItemWarehouseEntity_setItemTemplate(uint64_t entityId, uint64_t itemTemplateId) { return 0; }
int32_t alEndConsumer_setItemTemplate(uint64_t entityId, uint64_t itemTemplateId) { return 0; }
void alEndConsumer_emptyItems(uint64_t entityId) { }
int32_t salesCurrencyWarehouseEntity_setItemTemplate(uint64_t entityId, uint64_t itemTemplateId) { return 0; }

// src/ScannedChunkTrackingSystem.cs
static cb_ScannedChunkTrackingSystem_isChunkScannedCB s_ScanningSystem_registerIsChunkScannedCB_tryGetLiquidCellContentsCB;
void ScanningSystem_registerIsChunkScannedCB(cb_ScannedChunkTrackingSystem_isChunkScannedCB tryGetLiquidCellContentsCB) { s_ScanningSystem_registerIsChunkScannedCB_tryGetLiquidCellContentsCB = tryGetLiquidCellContentsCB; }
static cb_ScannedChunkTrackingSystem_scanChunkCB s_ScanningSystem_registerScanChunkCB_tryGetLiquidCellContentsCB;
void ScanningSystem_registerScanChunkCB(cb_ScannedChunkTrackingSystem_scanChunkCB tryGetLiquidCellContentsCB) { s_ScanningSystem_registerScanChunkCB_tryGetLiquidCellContentsCB = tryGetLiquidCellContentsCB; }

// src/ScanningEntityGO.cs
uint8_t scanningEntity_queryPollingData(uint64_t entityId, struct ScanningEntityPollingUpdateData* data) { return 0; }

// src/SessionSettingsManager.cs
void registerNativeCB_sessionSettingOption(uint64_t id, int64_t value) { }

// src/SetFilterEvent.cs
void setFilterEvent_processEvent(uint64_t characterHash, uint64_t entityId, uint64_t templateId, int32_t type, uint32_t filterIdx) { }

// src/SetLoaderConfig.cs
void loaderEntity_processSetConfigEvent(uint64_t characterHash, uint64_t entityId, uint64_t filterItemTemplateId, uint8_t isInput) { }

// src/SetModularEntityConstructionStateDataEvent.cs
uint32_t modularEntityBase_startConstruction(uint64_t entityId) { return 0; }
uint32_t modularEntityBase_stopConstruction(uint64_t entityId) { return 0; }
uint32_t modularEntityBase_dismantleConstruction(uint64_t entityId) { return 0; }

// src/SetPipeLoaderConfig.cs
void pipeLoaderEntity_processSetConfigEvent(uint64_t characterHash, uint64_t entityId, uint64_t filterItemTemplateId, uint8_t isInput) { }

// src/SignGo.cs
uint8_t signEntity_setSignText(uint64_t entityId, uint8_t* newText, int32_t newTextLength, uint8_t useAutoTextSize, float textMinSize, float textMaxSize) { return 0; }
int32_t signEntity_getSignTextLength(uint64_t entityId) { return 0; }
void signEntity_getSignText(uint64_t entityId, uint8_t* signText, int32_t signTextSize, uint8_t* useAutoTextSize, float* textMinSize, float* textMaxSize) { }

// src/SkyPlatformFrame.cs
uint8_t skyPlatformManager_isUpgradeCompleted(uint64_t upgradeTemplateId, int32_t* out_amountCompleted) { return 0; }
uint8_t skyPlatformManager_areUpgradeRequirementsMet(uint64_t upgradeTemplateId) { return 0; }
uint8_t skyPlatformManager_startUpgrade(uint64_t upgradeTemplateId) { return 0; }
/* a new world's platform: no upgrade under way, none finished, no power, cargo bay level 0, and one construction drone, as the frame divides the expected time by it */
void skyPlatformManager_getSkyPlatformInfoData(uint64_t* out_currentUpgrade, uint32_t* out_finishedUpgradeCounter, int32_t* out_availablePower, int32_t* out_amountConstructionDrones, int32_t* out_storageLevel, float* out_constructionProgress)
{
	*out_currentUpgrade = 0;
	*out_finishedUpgradeCounter = 0;
	*out_availablePower = 0;
	*out_amountConstructionDrones = 1;
	*out_storageLevel = 0;
	*out_constructionProgress = 0;
}
uint32_t skyPlatformManager_getDeliveredItemsForUpgrade(uint64_t upgradeId, uint64_t itemTemplateId) { return 0; }
int64_t skyPlatformManager_getStoredItemCount(uint64_t itemTemplateId) { return 0; }
void statManager_getPerDayData(uint64_t uniqueId, int64_t* out_total, int64_t* out_array, uint32_t arraySize) { }
static cb_SkyPlatformFrame__nativeOnSkyPlatformUpgradeCompleteCallback s_registerOnSkyPlatformUpgradeCompleteCBCallback_cb_onSkyPlatformUpgradeCompleteCallback;
void registerOnSkyPlatformUpgradeCompleteCBCallback(cb_SkyPlatformFrame__nativeOnSkyPlatformUpgradeCompleteCallback cb_onSkyPlatformUpgradeCompleteCallback) { s_registerOnSkyPlatformUpgradeCompleteCBCallback_cb_onSkyPlatformUpgradeCompleteCallback = cb_onSkyPlatformUpgradeCompleteCallback; }

// src/SolarPanelGO.cs
uint8_t solarPanelEntity_queryPollingData(uint64_t entityId, struct SolarPanelPollingUpdateData* data) { return 0; }

// src/StreamingSystem.cs
uint8_t buildingManager_populatePowerlineRenderPoints(uint64_t entityId, void* renderPointOutArray, int32_t renderPointOutArraySize, int32_t* renderPointsWritten) { return 0; }

// src/SuperBuildingAddResourcesEvent.cs
void SuperBuildingAddResourcesEvent_processEvent(uint64_t entityId, uint64_t characterHash, uint64_t itemTemplateId) { }

// src/SuperBuildingConstructionSiteGO.cs
uint8_t superBuildingEntity_queryConstructionPollingData(uint64_t entityId, struct SuperBuildingConstructionUpdateData* data) { return 0; }
uint8_t superBuildingEntity_isConstructionFinished(uint64_t entityId) { return 0; }

// src/SuperBuildingQuickInsertEvent.cs
void SuperBuildingQuickInsertEvent_processEvent(uint64_t entityId, uint64_t characterHash) { }

// src/SuperBuildingRemoveResourcesEvent.cs
void SuperBuildingRemoveResourcesEvent_processEvent(uint64_t entityId, uint64_t characterHash, uint64_t itemTemplateId) { }

// src/SuperBuildingStartOrFinishConstructionEvent.cs
void SuperBuildingStartOrFinishConstructionEvent_processEvent(uint64_t entityId, uint64_t characterHash) { }

// src/TankGO.cs
uint8_t tankEntity_queryPollingData(uint64_t entityId, struct TankPollingUpdateData* data) { return 0; }

// src/TaskElement_StatsRequirement.cs
int64_t statManager_getStatCounter(uint64_t identifierHash) { return 0; }
int64_t statManager_getProducerCreatedItemCounter(uint32_t runningIdx) { return 0; }
int64_t statManager_getWorldDecorDropCounter(uint32_t runningIdx) { return 0; }
int64_t statManager_getPlayerCreatedItemCounter(uint32_t runningIdx) { return 0; }

// src/TintableObjectPatchingSystem.cs
void buildingManager_fixupEntityColors(uint64_t templateId, uint8_t red, uint8_t green, uint8_t blue) { }

// src/ToggleBuildableEntity.cs
void toggleBuildableEntity_processEvent(uint64_t entityId, uint64_t characterHash) { }

// src/TrainSystem.cs
void trainSystemManager_constructTracks(uint64_t trainTrackTemplateId, struct v3i anchorPos, uint32_t orientationY) { }
void trainSystemManager_tryDemolishTracks(uint64_t characterHash, uint64_t trackEntityId) { }
void trainSystemManager_tryDemolishVehicle(uint64_t characterHash, uint64_t vehicleEntityId) { }
void trainSystemManager_placeTrackVehicle(uint64_t trainVehicleTemplateId, uint64_t trackEntityId, uint8_t invertRotation) { }
void trainSystem_setDesiredTrainSpeed(uint64_t id, int64_t speedInSlotsPerTick, uint8_t controlsPointTowardsVehicleFront) { }
void trainSystemManager_appendTrackVehicleToTrain(uint64_t trackVehicleTemplateId, uint64_t vehicleId, uint8_t isVehicleFront, uint8_t invertRotation) { }
void trainSystemManager_tryDecoupleTrain(uint64_t vehicleEntityId, uint32_t couplingIdx) { }

// src/TransformerDismissShortCircuitEvent.cs
void transformerEntity_processDismissShortCircuitEvent(uint64_t entityId) { }

// src/TransformerGO.cs
uint8_t transformerEntity_queryPollingData(uint64_t entityId, struct TransformerPollingUpdateData* data) { return 0; }

// src/TransportDronePortGO.cs
uint8_t transportDronePortEntity_queryPollingData(uint64_t entityId, struct TransportDronePortPollingUpdateData* data) { return 0; }
uint64_t transportDronePortEntity_getLastTargetEntityId(uint64_t entityId, int32_t droneIdx) { return 0; }

// src/UpgradeEntityEvent.cs
void buildingManager_processUpgradeEvent(uint64_t characterHash, uint64_t itemTemplateId, int32_t itemMode, uint64_t targetEntityId, int64_t additionalData) { }

// src/WorldDecorGenerationSystem.cs
void WorldDecorGenerationSystem_registerDecorWithTerrainBlockType(uint64_t oreId, void* decorPtr) { }
void WorldDecorGenerationSystem_mapDecorIdToBot(uint64_t decorId, uint64_t botId) { }
void* WorldDecorGenerationSystem_createDecorType(uint64_t id, uint32_t id32, uint32_t type, uint32_t sizeX, uint32_t sizeY, uint32_t sizeZ, uint8_t allowRotationY, int64_t maxUpScale_fpm, int64_t amountPerChunkMin, int64_t amountPerChunkMax, uint32_t vegetationSpawnRatio, uint32_t decorFlags, uint64_t botId, int32_t variationCount) { return 0; }

// src/YogsToolsSystem.cs
void enableCrtDebugHeap(void) { }
void debugLogTest(void) { }

// src/ZSTDWrapper.cs
void* ZSTDWrapper_createCCtx(void) { return 0; }
void ZSTDWrapper_freeCCtx(void* cctxPtr) { }
/* compression stores the bytes as they are; too small a destination is an error (a negative size) */
int32_t ZSTDWrapper_compressCCtx(void* cctxPtr, uint8_t* dst, int32_t dstCapacity, uint8_t* src, int32_t srcSize, int32_t compressionLevel)
{
	if (srcSize > dstCapacity) return -70;
	memcpy(dst, src, srcSize);
	return srcSize;
}
void* ZSTDWrapper_createDCTx(void) { return 0; }
void ZSTDWrapper_freeDCtx(void* cctxPtr) { }
int32_t ZSTDWrapper_decompressDCtx(void* dctxPtr, uint8_t* dst, int32_t dstCapacity, uint8_t* src, int32_t srcSize)
{
	if (srcSize > dstCapacity) return -70;
	memcpy(dst, src, srcSize);
	return srcSize;
}
int32_t ZSTDWrapper_compressBound(int32_t srcSize) { return srcSize + (srcSize >> 8) + 64; } /* a worst-case size, as callers size their buffers with it */
