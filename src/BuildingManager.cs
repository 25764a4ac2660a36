using AOT;
using C3.Profiling;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Almost every member is static and reaches its per-session state through singleton, so Init must
/// have run first; fields without static live on that instance and are discarded whenever Init
/// builds a new one.
/// </summary>
public class BuildingManager
{

    /// <summary>
    /// Assigned only by Init; each Init replaces it, which drops every placeholder, cabin, rail
    /// miner and modular container dictionary held by the previous instance.
    /// </summary>
    private static BuildingManager singleton = null;

    /// <summary>
    /// Both id counters are pre-incremented before use, so the first id handed out is 1; a
    /// placeholder id of 0 is what client_tryBuild sends for building parts and terrain blocks and
    /// what spawnBuildableGameObject treats as no placeholder.
    /// </summary>
    private ulong lastUsedGenericPlaceholderId = 0;
    /// <summary>
    /// Int counter behind client_getPlaceholderId; the ids it yields key
    /// dict_existingDissolvePlaceholder and travel in BuildEntityEvent, so they must stay unique
    /// for the lifetime of one singleton.
    /// </summary>
    private int lastUsedPlaceholderId = 0;

    /// <summary>
    /// The values are quarter turns about the Y axis: every place that builds a rotation multiplies
    /// the value by 90 degrees, so zNeg (1) becomes 90 and zPos (3) becomes 270, and
    /// getWidthFromOrientation swaps the X and Z widths for the two odd values.
    /// </summary>
    public enum BuildOrientation
    {
        xPos            = 0,
        zNeg            = 1,
        xNeg            = 2,
        zPos            = 3
    };

    /// <summary>
    /// Byte-backed so the native validation call can write it through a ref byte;
    /// getErrorCodeString turns most codes into text, while Success, DroneMinerOnly_NoOreInRange,
    /// ModularBuilding_MissingModuleAttachmentPoint and ModularBuilding_ModuleValidationFailed have
    /// no branch there and come back as an empty string.
    /// </summary>
    public enum CheckBuildableErrorCode : byte
    {
        Success                                 =  0,
        InvalidYPos                             =  1,
        BlockedByTerrainOrBuildingParts         =  2,
        BlockedByBuildableObject_Building       =  3,
        BlockedByPowerlineBlocks                =  4,
        BlockedByReservedArea                   =  5,
        LoaderOnly_BeltPositionBlocked          =  6,
        PumpjackOnly_MissingReservoir           =  7,
        ResearchLabOnly_MaxAmountReached        =  8,
        DroneMinerOnly_NoOreInRange             =  9,
        OnlyForNonSlopeConveyor                 = 10,
        BlockedByBuildableObject_WorldDecor     = 11,
        ModularBuilding_MissingModuleAttachmentPoint = 12,
        ModularBuilding_ModuleValidationFailed  = 13,
        ModularBuilding_MissingFoundation       = 14,
        ModularBuilding_BuildingIsEnabled       = 15,
        OreVeinMinerOnly_UnableToHitCoreBlock   = 16,
        OreVeinMinerOnly_HitRegularOre          = 17,
        FrackingTowerOnly_UnableToHitOreVein    = 18,
        WorldDecor_MissingOrganicSoil           = 19,
        WorldDecor_InvalidTerrainBlockType      = 20

    }

    #region Native ManagedGO API with client-side spawning/despawning/rendering

    /// <summary>
    /// Explicit 32-byte layout that must match one element of a native data array, because
    /// handleManagedGameObjects reads these elements straight from native memory through a Span: 12
    /// bytes of position, 16 bytes of rotation, then flags01, goIdx and a ushort at bytes 28, 29
    /// and 30.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 32)]
    public struct ManagedGameObjectData
    {
        [FieldOffset(0)]
        public v3 position;
        [FieldOffset(12)]
        public ManagedGameObjectDataQuaternion rotation;
        /// <summary>
        /// handleManagedGameObjects treats bit 0 as "object should exist" and the upper four bits
        /// as a running id; for example 0x31 means the object exists with running id 3, and 0x30
        /// means it should be despawned.
        /// </summary>
        [FieldOffset(28)]
        public byte flags01;
        /// <summary>
        /// Index of the registered managed GameObject prefab; a change in this value for a slot
        /// makes handleManagedGameObjects despawn the current object and spawn a new one.
        /// </summary>
        [FieldOffset(29)]
        public byte goIdx;
        [FieldOffset(30)]
        public ushort additionalData01;
    }

    /// <summary>
    /// Plain x, y, z, w floats in 16 bytes so the native rotation can be read in place inside
    /// ManagedGameObjectData without conversion.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public struct ManagedGameObjectDataQuaternion
    {
        [FieldOffset(0)]
        public float x;
        [FieldOffset(4)]
        public float y;
        [FieldOffset(8)]
        public float z;
        [FieldOffset(12)]
        public float w;

        /// <summary>
        /// Copies the four components in the same x, y, z, w order Unity's Quaternion constructor
        /// expects, with no normalisation.
        /// </summary>
        public Quaternion toUnityQuaternion()
        {
            return new Quaternion(this.x, this.y, this.z, this.w);
        }

        public override string ToString()
        {
            return ("("+this.x.ToString()+ "," + this.y.ToString() +"," + this.z.ToString() + "," + this.w.ToString() + ")");
        }
    }

    [DllImport("FoundryNative", EntryPoint = "buildingManager_getEntityPtr")]
    public extern static ulong buildingManager_getEntityPtr(ulong entityId);


    /// <summary>
    /// The native side writes the CheckBuildableErrorCode value into errorCode; orientationY is the
    /// BuildOrientation as a byte and orientationUnlocked is the free rotation used for templates
    /// that can rotate around the X axis.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "buildingManager_validateConstruction_buildableEntityWrapper")]
    public extern static IOBool buildingManager_validateConstruction_buildableEntityWrapper(v3i pos, byte orientationY, Quaternion orientationUnlocked,
        ulong buildableObjectTemplateId, ref byte errorCode, IOBool ignoreReservedAreas = IOBool.iofalse);

    /// <summary>
    /// placeholderId is the client ghost id from client_getPlaceholderId, and the two
    /// pasteConfigSettings values are only read when usePasteConfigSettings is true, matching the
    /// values client_tryBuild puts into BuildEntityEvent.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "buildingManager_constructBuildableWrapper")]
    public extern static ulong buildingManager_constructBuildableWrapper(v3i pos, ulong buildableObjectTemplateId, int itemMode, byte orientationY, Quaternion orientationUnlocked,
         int placeholderId, ulong additionalData01, IOBool usePasteConfigSettings = IOBool.iofalse, ulong pasteConfigSettings_01 = 0, ulong pasteConfigSettings_02 = 0);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_validateDemolitionWrapper")]
    public extern static IOBool buildingManager_validateDemolitionWrapper(ulong characterHash, ulong entityId, IOBool printErrorMessage, ulong upgradeInventoryId, ref ulong out_data01);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_demolishBuildableWrapper")]
    public extern static IOBool buildingManager_demolishBuildableWrapper(ulong entityId, ulong characterHash, ulong upgradeInventoryId,  IOBool forceShowErrors);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_demolishBuildingEntityForDynamite")]
    public extern static IOBool buildingManager_demolishBuildingEntityForDynamite(ulong entityId);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_startDynamiteExplosion")]
    public extern static void buildingManager_startDynamiteExplosion();

    [DllImport("FoundryNative", EntryPoint = "buildingManager_processDynamiteExplosion")]
    public extern static void buildingManager_processDynamiteExplosion(v3i dynamiteBlockPos, int explosionRadius, int worlDecorShatteringSettingValue, v3 explosionPosition);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_finalizeDynamiteExplosion")]
    public extern static void buildingManager_finalizeDynamiteExplosion();

    [DllImport("FoundryNative", EntryPoint = "buildingManager_renderModularBuildingAttachmentPoints")]
    public extern static void buildingManager_renderModularBuildingAttachmentPoints(ulong entityId, ulong botId, v3 hitPoint, ref int out_allowedNodeAmount, ref int out_autoSnapNodeIdx, ref v3i out_targetCube, ref int out_buildOrientationY);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_getBuildableEntityGeneralData")]
    public extern static IOBool buildingManager_getBuildableEntityGeneralData(ulong entityId, ref BuildableEntity.BuildableEntityGeneralData data);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_populateAABB")]
    public extern static void buildingManager_populateAABB(ulong aabbPtr, ref Chunk.InternalAABB3D aabbOut);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_processBulkDemolishEvent")]
    public extern static IOBool buildingManager_processBulkDemolishEvent(v3i demolitionAreaAABB_pos, v3i demolitionAreaAABB_size, ulong characterHash);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_getInventoryAccessors")]
    public extern static IOBool buildingManager_getInventoryAccessors(ulong entityId, uint inventoryIdx, ref ulong inventorIdOut);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_validateBuildingRequirementTask")]
    public extern static void buildingManager_validateBuildingRequirementTask(ulong botId, int amount, ref int amountProgress);

    /// <summary>
    /// Item rendering is a two-step protocol: the count call returns how many batches exist for an
    /// item template index, and the data call fills the caller's matrix buffer for one batch and
    /// returns how many matrices it wrote; callers pass a buffer of 1023 matrices.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "buildingManager_queryItemRenderingDataVectorCount")]
    public extern static uint buildingManager_queryItemRenderingDataVectorCount(int itemTemplateRunningIdx);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_queryItemRenderingData")]
    public unsafe extern static uint buildingManager_queryItemRenderingData(int itemTemplateRunningIdx, uint vectorIdx, Matrix4x4* m4x4_out);

    /// <summary>
    /// Same two-step count-then-fill protocol as the conveyor item queries, indexed by assembly
    /// line mesh-material combination instead of item template.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "buildingManager_queryAssemblyLineItemRenderingDataVectorCount")]
    public extern static uint buildingManager_queryAssemblyLineItemRenderingDataVectorCount(int meshMaterialCombinationIdx);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_queryAssemblyLineItemRenderingData")]
    public unsafe extern static uint buildingManager_queryAssemblyLineItemRenderingData(int meshMaterialCombinationIdx, uint vectorIdx, Matrix4x4* m4x4_out);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_queryFreightContainerRenderingDataVectorCount")]
    public extern static uint buildingManager_queryFreightContainerRenderingDataVectorCount();

    [DllImport("FoundryNative", EntryPoint = "buildingManager_queryFreightContainerRenderingData")]
    public unsafe extern static uint buildingManager_queryFreightContainerRenderingData(uint vectorIdx, Matrix4x4* m4x4_out);
    

    /// <summary>
    /// Unlike the other queries there is no count call; renderMinecarts keeps asking for the next
    /// vectorIdx until a batch comes back with fewer than 1023 instances.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "buildingManager_queryMinecartRenderingData")]
    public unsafe extern static uint buildingManager_queryMinecartRenderingData(uint vectorIdx, Matrix4x4* m4x4_out, uint type, uint subIdx);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_hostOnly_checkNewChunkCreations")]
    public extern static void buildingManager_hostOnly_checkNewChunkCreations();

    [DllImport("FoundryNative", EntryPoint = "buildingManager_hasAnyOperationalRadioTower")]
    public extern static IOBool buildingManager_hasAnyOperationalRadioTower();

    [DllImport("FoundryNative", EntryPoint = "buildingManager_getConveyorTypeForPosition")]
    public extern static byte buildingManager_getConveyorTypeForPosition(v3i worldPos, byte orientationY);

    /// <summary>
    /// Called by managedRenderingSystem_poll after every instance has been drained, and only when
    /// at least one instance was in use.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "buildingManager_managedRenderingSystem_resetForNextFrame")]
    public extern static void buildingManager_managedRenderingSystem_resetForNextFrame();

    [DllImport("FoundryNative", EntryPoint = "buildingManager_managedRenderingSystem_getAmountOfInstancesUsed")]
    public extern static uint buildingManager_managedRenderingSystem_getAmountOfInstancesUsed();

    /// <summary>
    /// Returns true while another batch exists for this instance and vectorIdx, writing the
    /// matrices plus indices into ResourceDB's mesh and material arrays and the batch size.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "buildingManager_managedRenderingSystem_queryDrawMeshInstanced")]
    public unsafe extern static IOBool buildingManager_managedRenderingSystem_queryDrawMeshInstanced(uint instanceIdx, uint vectorIdx, Matrix4x4* m4x4_out, ref uint meshIdx_out, ref uint materialIdx_out, ref int instanceCount_out);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_debugRenderer_queueDrawMeshInstanced")]
    public unsafe extern static uint buildingManager_debugRenderer_queueDrawMeshInstanced(uint objectId, Matrix4x4* m4x4_out);
    

    [DllImport("FoundryNative", EntryPoint = "buildingManager_managedGoRenderingSystem_getAmountOfInstancesUsed")]
    public extern static uint buildingManager_managedGoRenderingSystem_getAmountOfInstancesUsed();

    /// <summary>
    /// Returns the address of one native array of 128 ManagedGameObjectData elements for the given
    /// block index; handleManagedGameObjects reinterprets it as a pointer.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "buildingManager_managedGoRenderingSystem_getDataArrayPtr")]
    public extern static ulong buildingManager_managedGoRenderingSystem_getDataArrayPtr(uint instanceId);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_managedGoRenderingSystem_getAuxData")]
    public extern static IOBool buildingManager_managedGoRenderingSystem_getAuxData(uint instanceId, uint idx, ref ulong out_parentEntityId, ref ulong out_genericData01);


    /// <summary>
    /// Mirrors one native 128-slot block: dataArray slot j holds the spawned NativelyManagedGO for
    /// native element j, or null when nothing is spawned there.
    /// </summary>
    public class ManagedGameObjectContainer
    {
        /// <summary>
        /// The length 128 must equal the Span length used in handleManagedGameObjects, since slots
        /// are addressed by the same index j.
        /// </summary>
        public NativelyManagedGO[] dataArray = new NativelyManagedGO[128];

        /// <summary>
        /// Takes a GameObject for data.goIdx from ItemTemplateManager's registered pool, keeps its
        /// NativelyManagedGO component in slot idx, and initialises it with the element data, the
        /// block and slot indices and the running id that handleManagedGameObjects later compares
        /// against.
        /// </summary>
        public void spawnObject(int parentInstanceIdx, int idx, ManagedGameObjectData data, byte runningId)
        {
            dataArray[idx] = ItemTemplateManager.getRegisteredManagedGO(data.goIdx).GetComponent<NativelyManagedGO>();
            if(dataArray[idx] == null)
            {
                Debug.LogError("ManagedGameObjectContainer.spawnObject is null!");
            }
            dataArray[idx].init(data, parentInstanceIdx, idx, runningId);
        }
        /// <summary>
        /// Order matters: cleanUp runs first, the GameObject goes back to the pool under its own
        /// goIdx, and the slot is cleared last so the null check in handleManagedGameObjects can
        /// refill it.
        /// </summary>
        public void despawnObject(int idx)
        {
            dataArray[idx].cleanUp();
            ItemTemplateManager.returnRegisteredManagedGO(dataArray[idx].getGoIdx(), dataArray[idx].gameObject);
            dataArray[idx] = null;
        }
    }

    /// <summary>
    /// renderDistance is overwritten by Init from the view settings; list_dataArrays holds one
    /// container per native block and only grows, in handleManagedGameObjects.
    /// </summary>
    public class ManagedGoRenderingSystemManager
    {
        public float renderDistance = 300.0f;
        public List<ManagedGameObjectContainer> list_dataArrays = new List<ManagedGameObjectContainer>();

        public ManagedGoRenderingSystemManager()
        {
            // Starts with one container so block 0 has a mirror even before the first frame grows
            // the list.
            this.list_dataArrays.Add(new ManagedGameObjectContainer());
        }
    }

    [DllImport("FoundryNative", EntryPoint = "registerNativeCB_createDemolitionPlaceholder")]
    public extern static void registerNativeCB_createDemolitionPlaceholder(_nativeCB_createDemolitionPlaceholder createDemolitionPlaceholderCB);

    /// <summary>
    /// Native code passes the entity's general data and an extra value, which
    /// nativeHandler_createDemolitionPlaceholder forwards as additionalData01 to choose special
    /// demolition prefabs.
    /// </summary>
    public delegate void _nativeCB_createDemolitionPlaceholder(BuildableEntity.BuildableEntityGeneralData buildableEntityGeneralData, ulong out_data01);

    /// <summary>
    /// One per singleton, so calling Init again starts with a single empty container and drops all
    /// tracked managed GameObjects.
    /// </summary>
    ManagedGoRenderingSystemManager managedGoRenderingSystemManager = new ManagedGoRenderingSystemManager();

    [DllImport("FoundryNative", EntryPoint = "buildingManager_spawnInitialBuildings")]
    public extern static void buildingManager_spawnInitialBuildings();

    [DllImport("FoundryNative", EntryPoint = "buildingManager_setAutoResearchState")]
    public extern static void buildingManager_setAutoResearchState(IOBool newState);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_setCheapModularBuildingsState")]
    public extern static void buildingManager_setCheapModularBuildingsState(IOBool newState);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_getAutoResearchState")]
    public extern static IOBool buildingManager_getAutoResearchState();

    [DllImport("FoundryNative", EntryPoint = "buildingManager_getCheapModularBuildingsState")]
    public extern static IOBool buildingManager_getCheapModularBuildingsState();

    [DllImport("FoundryNative", EntryPoint = "buildingManager_getCharacterSpawnHeigthForXZ")]
    public extern static int buildingManager_getCharacterSpawnHeigthForXZ(int voxelX, int voxelZ);

    [DllImport("FoundryNative", EntryPoint = "buildingManager_validateConveyorTask")]
    public extern static IOBool buildingManager_validateConveyorTask();

    [DllImport("FoundryNative", EntryPoint = "registerNativeCB_superBuildingConstructionFinished")]
    public extern static void registerNativeCB_superBuildingConstructionFinished(_nativeHandler_superBuildingConstrctionFinished cb);
    public delegate void _nativeHandler_superBuildingConstrctionFinished(ulong botId);

    /// <summary>
    /// The attribute marks this static method as the managed target the native side may call
    /// through the registered delegate type; it only forwards the data to
    /// client_createDemolitionPlaceholder and discards the returned placeholder.
    /// </summary>
    [MonoPInvokeCallbackAttribute(typeof(_nativeCB_createDemolitionPlaceholder))]
    public static void nativeHandler_createDemolitionPlaceholder(BuildableEntity.BuildableEntityGeneralData buildableEntityGeneralData, ulong out_data01)
    {

        BuildingManager.client_createDemolitionPlaceholder(buildableEntityGeneralData, out_data01);

    }

    [DllImport("FoundryNative", EntryPoint = "registerNativeCB_spawnShatterCube")]
    public extern static void registerNativeCB_spawnShatterCube(_nativeSpawnShatterCube cb);
    /// <summary>
    /// Native code reports a shattered block by chunk id, world position and the byte index of its
    /// terrain block type.
    /// </summary>
    public delegate void _nativeSpawnShatterCube(ulong chunkId, v3i worldPos, byte tbtIdx);

    /// <summary>
    /// This callback only logs an error and does nothing else with botId.
    /// </summary>
    [MonoPInvokeCallbackAttribute(typeof(_nativeHandler_superBuildingConstrctionFinished))]
    public static void nativeHandler_superBuildingConstructionFinished(ulong botId)
    {
        Debug.LogError("DEPRECATED!");
    }

    /// <summary>
    /// Resolves the byte index to a terrain block template before handing the cube to
    /// ShatterCubeSystem, which receives the template rather than the raw index.
    /// </summary>
    [MonoPInvokeCallbackAttribute(typeof(_nativeSpawnShatterCube))]
    public static void nativeHandler_spawnShatterCube(ulong chunkId, v3i worldPos, byte terrainBlockTypeIdx)
    {
        var tbt = ItemTemplateManager.getTerrainBlockTemplateByByteIdx(terrainBlockTypeIdx);
        GameRoot.World.Systems.Get<ShatterCubeSystem>().SpawnShatterCube(chunkId, worldPos, tbt);
    }

    [DllImport("FoundryNative", EntryPoint = "buildingManager_setNumberOfSegmentsToMergePerTick")]
    public extern static void buildingManager_setNumberOfSegmentsToMergePerTick(int numberPerTick);

    /// <summary>
    /// The int array is marshalled with its length so the native side knows how many tracking ids
    /// it may write; the two counts come back through the ref parameters.
    /// </summary>
    [DllImport("FoundryNative", EntryPoint = "buildingManager_populateBuildingStats")]
    public extern static void buildingManager_populateBuildingStats(ref long out_amountBuildings, ref long out_amountBuildingBlocks, int[] out_trackingIdArray, uint trackingIdArraySize);

    #endregion

    /// <summary>
    /// Replaces the singleton and then sets the managed GameObject render distance; for example a
    /// default view distance of 4 and a terrain render distance of 2 give (4 + 2) * 32 + 128 = 320
    /// units.
    /// </summary>
    public static void Init(CubeSavegame savegame)
    {
        BuildingManager.singleton = new BuildingManager();

        BuildingManager.singleton.managedGoRenderingSystemManager.renderDistance = (GlobalStateManager.DefaultChunkViewDistance + GlobalStateManager.getSettingsData().terrainRenderDistance) * 32 + 128.0f;

        initFromSavegame(savegame);
    }

    public static void Destroy()
    {

    }

    /// <summary>
    /// Shared by the conveyor item, assembly line, minecart and freight container renderers, which
    /// run one after another and refill it for each batch; 1023 is the most instances
    /// DrawMeshInstanced accepts in one call.
    /// </summary>
    private static Matrix4x4[] _m4x4_managedRenderContainer = new Matrix4x4[1023];
    public static bool shouldRenderConveyorItems = true;
    /// <summary>
    /// Draws items on conveyors: for each item template index it drains every native batch into the
    /// shared buffer and issues one instanced draw per non-empty batch with the template's conveyor
    /// mesh and material, without casting or receiving shadows.
    /// </summary>
    public static unsafe void renderConveyorItems()
    {
        if(!shouldRenderConveyorItems)
        {
            return;
        }
        // Pinning the array lets the native side write matrices through the pointer; the same
        // managed array is then handed to DrawMeshInstanced, so it sees exactly what the query
        // just wrote.
        fixed (Matrix4x4* pM4x4 = &_m4x4_managedRenderContainer[0])
        {
            // highestUsedKey is an index, so one is added to get the number of slots to visit; a
            // highest key of 41 visits indices 0 through 41.
            uint amountOfUsedItemTemplates = (uint)(GameRoot.RunningIdxTable_itemTemplates_all.highestUsedKey + 1);

            for (int j = 0; j < amountOfUsedItemTemplates; j++)
            {
                ItemTemplate item = GameRoot.RunningIdxTable_itemTemplates_all.table_data[j];

                uint instanceCount = 0;
                uint vectorAmount = buildingManager_queryItemRenderingDataVectorCount(j);
                for (uint vectorIdx = 0; vectorIdx < vectorAmount; vectorIdx++)
                {
                    instanceCount = buildingManager_queryItemRenderingData(j, vectorIdx, pM4x4);

                    // A batch with zero instances is skipped, since there is nothing to draw for
                    // it.
                    if (instanceCount > 0)
                    {
                        Graphics.DrawMeshInstanced(item.conveyorMesh, 0, item.meshMaterial, _m4x4_managedRenderContainer, (int)instanceCount, null, ShadowCastingMode.Off, false);
                    }
                }
            }
        }
    }

    public static bool shouldRenderAssemblyLineItems = true;
    /// <summary>
    /// Same drain-and-draw pattern as renderConveyorItems, but over assembly line mesh-material
    /// combinations and their own mesh and material.
    /// </summary>
    public static unsafe void renderAssemblyLineItems()
    {
        if (!shouldRenderAssemblyLineItems)
        {
            return;
        }
        fixed (Matrix4x4* pM4x4 = &_m4x4_managedRenderContainer[0])
        {
            uint amountOfUsedItemTemplates = (uint)(ItemTemplateManager.RunningIdxTable_assemblyLineMeshMaterialCombination_all_highestUsedIdx + 1);
            for (int j = 0; j < amountOfUsedItemTemplates; j++)
            {
                ItemTemplateManager.AssemblyLineObjectMeshMaterialCombination item = ItemTemplateManager.RunningIdxTable_assemblyLineMeshMaterialCombination_all[j];

                // The warning's trailing digit is 1 when the mesh is the missing part and 0 when
                // only the material is missing; drawing still goes ahead afterwards.
                if (item.mesh == null || item.material == null)
                {
                    Debug.LogWarning("issue with meshmat " + j.ToString() + ". is mesh:" + (item.mesh == null ? "1" : "0"));
                }

                uint instanceCount = 0;
                uint vectorAmount = buildingManager_queryAssemblyLineItemRenderingDataVectorCount(j);
                for (uint vectorIdx = 0; vectorIdx < vectorAmount; vectorIdx++)
                {
                    instanceCount = buildingManager_queryAssemblyLineItemRenderingData(j, vectorIdx, pM4x4);

                    if (instanceCount > 0)
                    {
                        Graphics.DrawMeshInstanced(item.mesh, 0, item.material, _m4x4_managedRenderContainer, (int)instanceCount, null, ShadowCastingMode.Off, false);
                    }
                }
            }
        }
    }

    public static bool shouldRenderMineCarts = true;
    /// <summary>
    /// Draws minecarts in two groups: type 0 uses the full-cart mesh once per minecart material,
    /// type 1 uses the plain cart mesh with a single material, and each group is drained batch by
    /// batch from the native side.
    /// </summary>
    public static unsafe void renderMinecarts()
    {
        if (!shouldRenderMineCarts)
        {
            return;
        }
        fixed (Matrix4x4* pM4x4 = &_m4x4_managedRenderContainer[0])
        {
            for (uint type = 0; type <= 1; type++)
            {
                // Type 0 visits one subIdx per entry in minecartMaterialArray; type 1 has a single
                // subIdx of 0.
                uint upperLimitSubIdx = (type == 1 ? 1u : ItemTemplateManager.getMinecartMaterialCount());
                for (uint subIdx = 0; subIdx < upperLimitSubIdx; subIdx++)
                {
                    uint vectorIdx = 0;
                    uint instanceCount = 0;

                    var currentMesh = (type == 0 ? ResourceDB.resourceLinker.minecart_mesh_full : ResourceDB.resourceLinker.minecart_mesh);
                    var currentMat = (type == 1 ? ResourceDB.resourceLinker.minecart_meshMaterial : ItemTemplateManager.minecartMaterialArray[subIdx]);

                    // A batch of exactly 1023 is full and may be followed by another, so the loop
                    // asks again; 2100 carts arrive as 1023, 1023 and 54, and exactly 1023 carts
                    // take a second query that returns 0 and ends the loop.
                    do
                    {
                        instanceCount = buildingManager_queryMinecartRenderingData(vectorIdx, pM4x4, type, subIdx);
                        vectorIdx++;

                        if (instanceCount > 0)
                        {
                            Graphics.DrawMeshInstanced(currentMesh, 0, currentMat, _m4x4_managedRenderContainer, (int)instanceCount, null, ShadowCastingMode.Off, false);
                        }
                    } while (instanceCount == 1023);
                }
            }
        }
    }

    public static bool shouldRenderFreightContainers = true;
    /// <summary>
    /// Draws all freight containers with one shared mesh and material, one instanced draw per
    /// non-empty native batch.
    /// </summary>
    public static unsafe void renderFreightContainers()
    {
        if (!shouldRenderFreightContainers)
        {
            return;
        }
        fixed (Matrix4x4* pM4x4 = &_m4x4_managedRenderContainer[0])
        {
            uint vectorAmount = buildingManager_queryFreightContainerRenderingDataVectorCount();
            for (uint vectorIdx = 0; vectorIdx < vectorAmount; vectorIdx++)
            {
                uint instanceCount = buildingManager_queryFreightContainerRenderingData(vectorIdx, pM4x4);

                if (instanceCount > 0)
                {
                    Graphics.DrawMeshInstanced(ResourceDB.resourceLinker.freightContainer_mesh, 0, ResourceDB.resourceLinker.freightContainer_meshMaterial, _m4x4_managedRenderContainer, (int)instanceCount, null, ShadowCastingMode.Off, false);
                }
            }
        }
    }

    public static bool shouldRenderManagedGameObjects = true;
    /// <summary>
    /// Keeps client-side GameObjects in step with the native managed-GO arrays each frame: an
    /// element whose exist flag is set and which lies within renderDistance of the camera gets a
    /// spawned object, one that changed goIdx or running id gets respawned, and everything else is
    /// despawned.
    /// </summary>
    public static unsafe void handleManagedGameObjects()
    {
        if (!shouldRenderManagedGameObjects)
        {
            return;
        }
        var clientMainCam = GameRoot.getMainCamera();
        // Without a main camera there is no position to measure distance from, so the whole pass
        // is skipped and existing objects stay as they are.
        if (clientMainCam == null)
        {
            return;
        }
        Vector3 camPos = clientMainCam.transform.position;


        int dataArrayCount = (int)buildingManager_managedGoRenderingSystem_getAmountOfInstancesUsed();

        // Grows the mirror list until every native block index has a container; the list never
        // shrinks, so containers for blocks no longer reported just stop being visited.
        while (dataArrayCount > singleton.managedGoRenderingSystemManager.list_dataArrays.Count)
        {
            singleton.managedGoRenderingSystemManager.list_dataArrays.Add(new ManagedGameObjectContainer());
        }

        for (int i = 0; i < dataArrayCount; i++)
        {
            byte* ptrToDataArray = (byte*)buildingManager_managedGoRenderingSystem_getDataArrayPtr((uint)i);
            // The Span reads the native elements in place each frame, so the values reflect the
            // native state at this moment rather than a copy.
            var dataArrayView = new Span<ManagedGameObjectData>(ptrToDataArray, 128);

            var container = singleton.managedGoRenderingSystemManager.list_dataArrays[i];

            for (int j = 0; j < 128; j++)
            {
                bool objectShouldExist = false;
                // Both the exist bit and the distance test must pass; an object that drifts beyond
                // renderDistance is despawned exactly like one whose flag was cleared.
                if (dataArrayView[j].flags01.checkFlag((byte)1) &&
                    Vector3.Distance(dataArrayView[j].position.toUnityV3(), camPos) < singleton.managedGoRenderingSystemManager.renderDistance)
                {
                    if (container.dataArray[j] is not null)
                    {
                        // Same slot but a different prefab index or running id means the native
                        // slot now describes a different object, so the old GameObject is
                        // despawned and the null check below spawns a fresh one.
                        if (container.dataArray[j].getGoIdx() != dataArrayView[j].goIdx ||
                            container.dataArray[j].getRunningId() != (byte)(dataArrayView[j].flags01 >> 4))
                        {
                            container.despawnObject(j);
                        }
                    }
                    if (container.dataArray[j] is null)
                    {
                        // The running id is the upper four bits of flags01, for example 0x31 >> 4
                        // = 3, and is stored so the next frame can detect a reused slot.
                        container.spawnObject(i, j, dataArrayView[j], (byte)(dataArrayView[j].flags01 >> 4));
                        objectShouldExist = true;
                    }
                    else
                    {
                        objectShouldExist = true;
                    }
                } else
                {
                    if (container.dataArray[j] is not null)
                    {
                        container.despawnObject(j);
                    }
                }


                // Every object that should exist, whether just spawned or already present, gets
                // the current element data for this frame.
                if (objectShouldExist)
                {
                    container.dataArray[j].renderUpdate(dataArrayView[j]);
                }

            }
        }
    }

    /// <summary>
    /// Keyed by placeholder id; when spawnBuildableGameObject finds an entry for an incoming
    /// entity's placeholder id, it hides the new GameObject and stores the entity id in that entry.
    /// </summary>
    public static Dictionary<int, DemolishedPlaceholderData> dict_activePlaceholderDemolitions = new Dictionary<int, DemolishedPlaceholderData>();
    /// <summary>
    /// Reused scratch list of finished dissolve ids, so entries are removed only after the inner
    /// dictionary has been enumerated, since removing during enumeration would throw.
    /// </summary>
    private List<ulong> _list_dissolveInstancesToRemoveByTickId = new List<ulong>();
    /// <summary>
    /// Advances every dissolve effect in the given dictionary; when an effect reports it has
    /// finished, each placeholder linked to it is removed and, for default dissolves whose
    /// placeholder was linked to an entity, the hidden real building is shown again.
    /// </summary>
    private static void processDissolveMaterials(Dictionary<int, Dictionary<ulong, ResourceDB.DissolveMaterialInstance>> dict_dissolveMaterialsByMaterialId)
    {
        foreach (KeyValuePair<int, Dictionary<ulong, ResourceDB.DissolveMaterialInstance>> tuple in dict_dissolveMaterialsByMaterialId)
        {
            // Cleared per material id because the collected ids are removed from that material's
            // inner dictionary only.
            singleton._list_dissolveInstancesToRemoveByTickId.Clear();
            foreach (KeyValuePair<ulong, ResourceDB.DissolveMaterialInstance> subTuple in tuple.Value)
            {
                if(subTuple.Value.advanceDissolveEffect())
                {
                    singleton._list_dissolveInstancesToRemoveByTickId.Add(subTuple.Key);

                    foreach (int placeholderIdToRemove in subTuple.Value.list_relatedPlaceholderIds)
                    {
                        BuildableObjectGO foundPlaceholderGO;
                        if (BuildingManager.singleton.dict_existingDissolvePlaceholder.TryGetValue(placeholderIdToRemove, out foundPlaceholderGO))
                        {
                            // Only default dissolves reveal a building, and only when
                            // client_linkBoGoWithPlaceholderIfExisting has set relatedEntityId on
                            // the placeholder; an id of 0 means no entity was ever linked.
                            if (subTuple.Value.dissolveType == ResourceDB.DissolveMaterialInstance.DissolveType.Default && foundPlaceholderGO.relatedEntityId != 0)
                            {
                                StreamingSystem.showHiddenBuildingAfterPlaceholderFinish(foundPlaceholderGO.relatedEntityId);
                            }
                            // The dictionary key and the placeholder's own id are expected to
                            // match; a mismatch is only logged and the placeholder is still
                            // removed.
                            if (foundPlaceholderGO.placeholderId != placeholderIdToRemove)
                            {
                                Debug.LogError("placeholder removal error 01");
                            }
                            BuildingManager.client_removePlaceholder(foundPlaceholderGO);
                        }
                    }
                }

            }
            // cleanUp runs on the instance before it is dropped from the dictionary, while it can
            // still be looked up by id.
            foreach (ulong removeId in singleton._list_dissolveInstancesToRemoveByTickId)
            {
                tuple.Value[removeId].cleanUp();
                tuple.Value.Remove(removeId);
            }
        }
    }

    /// <summary>
    /// Processes the default, demolition and terrain dissolve dictionaries in that order once per
    /// call.
    /// </summary>
    public static void renderUpdate()
    {
        processDissolveMaterials(ResourceDB.dict_dissolveMaterialsByMaterialId_default);
        processDissolveMaterials(ResourceDB.dict_dissolveMaterialsByMaterialId_demolition);
        processDissolveMaterials(ResourceDB.dict_dissolveMaterialsByMaterialId_terrain);
    }



    /// <summary>
    /// Chooses between the free-rotation and the quarter-turn width calculation depending on
    /// whether the template can rotate around the X axis.
    /// </summary>
    public static void getWidthFromOrientation(BuildableObjectTemplate buildableObject, BuildingManager.BuildOrientation orientation, Quaternion orientationUnlocked,
                                                                             out int wx,                          out int wy,       out int wz)
    {
        if (buildableObject.canBeRotatedAroundXAxis)
        {
            getWidthFromUnlockedOrientation(buildableObject, orientationUnlocked, out wx, out wy, out wz);
        } else
        {
            getWidthFromOrientation(buildableObject, orientation, out wx, out wy, out wz);
        }
    }

    /// <summary>
    /// Uses the template's unrotated size as the starting point for the quarter-turn swap.
    /// </summary>
    public static void getWidthFromOrientation(BuildableObjectTemplate buildableObject, BuildingManager.BuildOrientation orientation,
                                                                         out int wx,                          out int wy,       out int wz)
    {

        getWidthFromOrientation(buildableObject.size, orientation, out wx, out wy, out wz);
    }


    /// <summary>
    /// Returns the footprint after a quarter turn: xPos and xNeg keep the size, zNeg and zPos swap
    /// X and Z, so a size of (3, 2, 5) facing zNeg becomes (5, 2, 3).
    /// </summary>
    public static void getWidthFromOrientation(Vector3Int size, BuildingManager.BuildOrientation orientation,
                                                                         out int wx,                          out int wy,       out int wz)
    {
        wx = size.x;
        wy = size.y;
        wz = size.z;

        if (orientation == BuildingManager.BuildOrientation.zNeg || orientation == BuildingManager.BuildOrientation.zPos)
        {
            wx = size.z;
            wz = size.x;
        }
    }



    /// <summary>
    /// Rotates the size vector by the free rotation, rounds each component and drops the sign; a
    /// size of (3, 2, 5) turned 90 degrees about X becomes (3, -5, 2) and so (3, 5, 2).
    /// </summary>
    public static void getWidthFromUnlockedOrientation(BuildableObjectTemplate bot, Quaternion orientation,
                                                                         out int wx,                                out int wy,       out int wz)
    {
        Vector3 worldSize = orientation * bot.size;
        wx = Math.Abs(Mathf.RoundToInt(worldSize.x));
        wy = Math.Abs(Mathf.RoundToInt(worldSize.y));
        wz = Math.Abs(Mathf.RoundToInt(worldSize.z));
    }

    //calculates what blocks are taken in front, back, left and right
    public static void getOrientationDataForBlock(BuildingManager.BuildOrientation orientation, Vector3Int pos,
        out Vector3Int posFront, out Vector3Int posBack, out Vector3Int posRight, out Vector3Int posLeft)
    {
        // All four outputs start at pos; each orientation then moves front and back along its
        // facing axis and right and left along the other horizontal axis.
        posFront = pos;
        posBack = pos;
        posRight = pos;
        posLeft = pos;

        // For xPos at (10, 0, 10): front (11, 0, 10), back (9, 0, 10), right (10, 0, 9), left (10,
        // 0, 11); the other orientations are the same pattern turned a quarter step at a time.
        if (orientation == BuildingManager.BuildOrientation.xPos)
        {
            posFront.x = posFront.x + 1;
            posBack.x = posBack.x - 1;
            posRight.z = posRight.z - 1;
            posLeft.z = posLeft.z + 1;
        }

        if (orientation == BuildingManager.BuildOrientation.zNeg)
        {
            posFront.z = posFront.z - 1;
            posBack.z = posBack.z + 1;
            posRight.x = posRight.x - 1;
            posLeft.x = posLeft.x + 1;
        }

        if (orientation == BuildingManager.BuildOrientation.xNeg)
        {
            posFront.x = posFront.x - 1;
            posBack.x = posBack.x + 1;
            posRight.z = posRight.z + 1;
            posLeft.z = posLeft.z - 1;
        }

        if (orientation == BuildingManager.BuildOrientation.zPos)
        {
            posFront.z = posFront.z + 1;
            posBack.z = posBack.z - 1;
            posRight.x = posRight.x + 1;
            posLeft.x = posLeft.x - 1;
        }

    }




    /// <summary>
    /// The native side updates amountProgress for the template; once it reaches amount, the value
    /// is clamped to amount and true is returned, so amount 10 with a reported 12 leaves progress
    /// at 10 and returns true.
    /// </summary>
    public static bool validateBuildingRequirementTask(BuildableObjectTemplate buildableObjectTemplate, int amount, ref int amountProgress)
    {
        
        buildingManager_validateBuildingRequirementTask(buildableObjectTemplate.id, amount, ref amountProgress);

        if (amountProgress >= amount)
        {
            amountProgress = Mathf.Min(amountProgress, amount);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pre-increments the ulong counter, so generic placeholder ids start at 1 and are never reused
    /// within one singleton.
    /// </summary>
    public static ulong client_getGenericPlaceholderId()
    {
        singleton.lastUsedGenericPlaceholderId++;
        return BuildingManager.singleton.lastUsedGenericPlaceholderId;
    }

    /// <summary>
    /// A duplicate id keeps the placeholder already stored and only logs a warning; the new object
    /// is not added.
    /// </summary>
    public static void client_insertGenericPlaceholderToDictionary(ulong id, System.Object placeholder)
    {
        if (!singleton.dict_genericPlaceholders.ContainsKey(id))
        {
            singleton.dict_genericPlaceholders.Add(id, placeholder);
        } else
        {
            Debug.LogWarning("client_insertGenericPlaceholderToDictionary: id collision");
        }
    }

    /// <summary>
    /// Returns false with a null placeholder when the id is unknown; when it is found, the cast to
    /// T throws InvalidCastException if the stored object is of another type.
    /// </summary>
    public static bool client_tryGetGenericPlaceholder<T>(ulong id, out T placeholder) where T : class
    {
        placeholder = null;
        System.Object foundPlaceholder;
        if (singleton.dict_genericPlaceholders.TryGetValue(id, out foundPlaceholder))
        {
            placeholder = (T)(foundPlaceholder);
            return true;
        }
        return false;

    }

    /// <summary>
    /// Removing an id that is not present does nothing, since Dictionary.Remove just returns false.
    /// </summary>
    public static void client_removeGenericPlaceholderFromDictionary(ulong id)
    {
        singleton.dict_genericPlaceholders.Remove(id);
    }

    /// <summary>
    /// Gets a new id for a building placeholder
    /// </summary>
    public static int client_getPlaceholderId()
    {
        // Pre-increments, so the first placeholder id is 1 and 0 stays free to mean no
        // placeholder.
        singleton.lastUsedPlaceholderId++;
        return BuildingManager.singleton.lastUsedPlaceholderId;
    }

    /// <summary>
    /// Generic placeholders of any type, keyed by the ulong ids from
    /// client_getGenericPlaceholderId.
    /// </summary>
    private Dictionary<ulong, object> dict_genericPlaceholders = new Dictionary<ulong, object>();
    /// <summary>
    /// Every placeholder GameObject created by createPlaceholder and
    /// client_createDemolitionPlaceholder, keyed by placeholder id; entries leave only through
    /// client_removePlaceholder.
    /// </summary>
    private Dictionary<int, BuildableObjectGO> dict_existingDissolvePlaceholder = new Dictionary<int, BuildableObjectGO>();

    /// <summary>
    /// Cancel the construction of a building (remove the shadow)
    /// </summary>
    public static void client_placeholderCancel(ulong usernameHash, int placeholderId)
    {
        // Only the local player's own cancellations are acted on; a different username hash, a
        // missing client character or an unknown placeholder id leave everything untouched.
        Character player = GameRoot.getClientCharacter();

        if (player == null || player.usernameHash != usernameHash)
        {
            return;
        }

        BuildableObjectGO placeholderGO = BuildingManager.client_getPlaceholderById(placeholderId);

        if (placeholderGO != null)
        {
            BuildingManager.client_removePlaceholder(placeholderGO);
        }
    }

    /// <summary>
    /// Client method try to build a building
    /// </summary>
    public static void client_tryBuild(Vector3Int worldPos, BuildingManager.BuildOrientation buildOrientationY, Quaternion buildOrientationUnlocked, ItemTemplate itemTemplate, bool playSound = true,
        ulong additionalData_ulong_01 = 0, ulong additionalData_ulong_02 = 0)
    {
        // Places the player's item: resolves the concrete template and cost, and if the inventory
        // holds enough it creates a ghost placeholder, collects any pasted configuration, queues a
        // BuildEntityEvent for lockstep processing and plays a sound; without enough items only
        // building parts and terrain blocks show an error.
        Character player = GameRoot.getClientCharacter();
        
        if (player == null)
        {
            return;
        }

        // itemMode selects the variant the player has toggled for this item and is used for the
        // template, the placeholder and the event.
        player.getItemMode(itemTemplate.id, out int itemMode);
        BuildableObjectTemplate buildableObject = itemTemplate.buildableObjectTemplate;

        // For items that toggle between several buildings, itemMode picks which building template
        // is placed.
        if (itemTemplate.toggleableModeType == ItemTemplate.ItemTemplateToggleableModeTypes.MultipleBuildings)
        {
            buildableObject = itemTemplate.toggleableModes[itemMode].buildableObjectTemplate;
        }

        // Modules cost their configured item amount with a floor of 1, so a cost of 0 still
        // consumes one item and a cost of 4 consumes four.
        int amount = 1;
        if (buildableObject.isModularBuilding && buildableObject.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Module)
        {
            amount = Math.Max(1, (int)buildableObject.modularBuildingModule_amountItemCost);
        }

        Vector3Int size;

        // The rotated size feeds the placeholder's position and bounding box, so it uses the same
        // choice between quarter-turn and free rotation as the placeholder's rotation.
        if (!buildableObject.canBeRotatedAroundXAxis)
        {
            getWidthFromOrientation(buildableObject.size, buildOrientationY, out int wx, out int wy, out int wz);
            size = new Vector3Int(wx, wy, wz);

        } else
        {
            getWidthFromUnlockedOrientation(buildableObject, buildOrientationUnlocked, out int wx, out int wy, out int wz);

            size = new Vector3Int(wx, wy, wz);
        }
        

        // The inventory check uses the full amount, so a module costing 4 needs four items before
        // anything is created.
        if (InventoryManager.inventoryManager_hasItem(player.inventoryId, itemTemplate.id, (uint)amount, IOBool.iofalse) == IOBool.iotrue)
        {
            //CUSTO WorldDecor
            if (buildableObject.type == BuildableObjectTemplate.BuildableObjectType.WorldDecorMineAble)
            {
                // Rotation and extra scale are derived deterministically from the position, the
                // item identifier hash and the player hash, so the same inputs always give the
                // same look; the rotation falls in 0 to 359, and the scale is 1.0 minus 0 to 9
                // hundredths, giving 0.91 to 1.0.
                float xRotPosition = Mathf.Abs((((ulong)((long)worldPos.y * (long)worldPos.x * 0x91EC39L * (long)GameRoot.generateStringHash64(itemTemplate.identifier)) ^ (ulong)player.usernameHash)) % (360));
                float scaleAdditional = 1.0f - (Mathf.Abs((((ulong)((long)worldPos.y * (long)worldPos.x * 0x12E9C4L * (long)GameRoot.generateStringHash64(itemTemplate.identifier)) ^ (ulong)player.usernameHash)) % (10))) * 0.01f;

                // The two floats are copied byte for byte into one ulong so they fit the event's
                // additional data; createPlaceholder passes the same value to
                // WorldDecorMineAbleGO.postInit for the ghost.
                float[] tempF = new float[2] { xRotPosition, scaleAdditional };
                byte[] tempBytes = new byte[8];
                Buffer.BlockCopy(tempF,         0, tempBytes, 0, tempBytes.Length);
                additionalData_ulong_01 = BitConverter.ToUInt64(tempBytes, 0);
            }

            // For loaders the toggled mode travels as additional data and itemMode becomes 0;
            // createPlaceholder then picks the auto dummy prefab for value 1 and the output dummy
            // for value 2.
            if (buildableObject.type == BuildableObjectTemplate.BuildableObjectType.Loader)
            {
                additionalData_ulong_01 = (ulong)itemMode;
                itemMode = 0;
            }

            // The placeholder is created before the event so its id can be sent with it and later
            // matched to the spawned entity.
            BuildableObjectGO placeholderGO = BuildingManager.createPlaceholder(worldPos, (int)buildOrientationY, buildOrientationUnlocked, buildableObject, size, itemMode, additionalData_ulong_01);

            bool usePasteConfigSettings = false;
            ulong pasteConfigSettings_01 = 0;
            ulong pasteConfigSettings_02 = 0;
            // Pasted configuration applies only when the copied template has the same type as the
            // one being placed; each matching type serializes its own configuration with
            // MessagePack, and some also send values in the two pasteConfigSettings slots.
            BuildableObjectTemplate copiedBot = player.clientData.getCopyWithSettingsMode();
            byte[] dcsMsgpackArray = new byte[0];
            if (copiedBot != null && copiedBot.type == buildableObject.type)
            {
                CharacterTabletUsabilityManager.CopiedConfigurationData copiedConfigurationData = player.tabletUsabilityManager._getLastCopiedConfigurationData();
                if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.Battery)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.battery_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.BurnerGenerator)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.burnerGenerator_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.Conveyor)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.conveyor_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.DataCompareEntity)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.dataCompare_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.DataMemoryEntity)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.dataMemory_dcs, GlobalStateManager.msgp_options_fast); 
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.DataProcessingEntity)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.dataProcessor_dcs, GlobalStateManager.msgp_options_fast);
                }
                else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.DataSourceEntity)
                {
                    usePasteConfigSettings = true;
                    // Packs 41 ints: indices 0 to 19 hold the signal indices, 20 to 39 the signal
                    // values and 40 the broadcast state, so broadcasting sets intArray[40] to 1.
                    int[] intArray = new int[41];
                    for (int idx = 0; idx < 20; idx++)
                    {
                        intArray[idx] = copiedConfigurationData.dataSource_signalIdxArray[idx];
                        intArray[20 + idx] = copiedConfigurationData.dataSource_signalValueArray[idx];
                    }
                    intArray[intArray.Length - 1] = (copiedConfigurationData.dataSource_broadcastState ? 1 : 0);
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(intArray, GlobalStateManager.msgp_options_fast);
                }
                else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.Door)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.door_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.DroneMiner)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.droneMiner_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.Light)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.light_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.Loader)
                {
                    usePasteConfigSettings = true;
                    // Slot 01 carries the input flag as 1 or 0 and slot 02 the filter template id,
                    // or 0 when no filter is set.
                    pasteConfigSettings_01 = (copiedConfigurationData.loader_isInput ? 1u : 0);
                    pasteConfigSettings_02 = (copiedConfigurationData.loader_filterTemplate == null ? 0 : copiedConfigurationData.loader_filterTemplate.id);
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.loader_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.LvgGenerator)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.lvgGenerator_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.OreVeinMiner)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.oreVeinMiner_dcs, GlobalStateManager.msgp_options_fast);
                }else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.Producer)
                {
                    usePasteConfigSettings = true;
                    // Slot 01 carries the crafting recipe id, or 0 when no recipe was copied.
                    pasteConfigSettings_01 = (copiedConfigurationData.producer_craftingRecipe == null ? 0 : copiedConfigurationData.producer_craftingRecipe.id);
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.producer_dcs, GlobalStateManager.msgp_options_fast);
                }else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.Pump)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.pump_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.Pumpjack)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.pumpjack_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.SolarPanel)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.solarPanel_dcs, GlobalStateManager.msgp_options_fast);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.Transformer)
                {
                    usePasteConfigSettings = true;
                    dcsMsgpackArray = MessagePack.MessagePackSerializer.Serialize(copiedConfigurationData.transformer_dcs, GlobalStateManager.msgp_options_fast);
                }
                else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.PipeLoader)
                {
                    // Pipe loaders send only the two settings slots; dcsMsgpackArray stays the
                    // empty array.
                    usePasteConfigSettings = true;
                    pasteConfigSettings_01 = (copiedConfigurationData.pipeLoader_isInput ? 1u : 0);
                    pasteConfigSettings_02 = (copiedConfigurationData.pipeLoader_filterTemplate == null ? 0 : copiedConfigurationData.pipeLoader_filterTemplate.id);
                } else if (copiedBot.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
                {
                    // Balancer priorities are sent as raw ulong values in the two settings slots
                    // with no serialized payload.
                    usePasteConfigSettings = true;
                    pasteConfigSettings_01 = (ulong)copiedConfigurationData.conveyorBalancer_inputPriority;
                    pasteConfigSettings_02 = (ulong)copiedConfigurationData.conveyorBalancer_outputPriority;
                }
            }
            
            // Building parts and terrain blocks send 0 as the placeholder id, so
            // spawnBuildableGameObject does not link them, although their ghost is still
            // registered in dict_existingDissolvePlaceholder.
            GameRoot.addLockstepEvent(new BuildEntityEvent(
                player.usernameHash, itemTemplate.id, itemMode, worldPos, (int)buildOrientationY, buildOrientationUnlocked, amount,
                    (buildableObject.type == BuildableObjectTemplate.BuildableObjectType.BuildingPart ||
                     buildableObject.type == BuildableObjectTemplate.BuildableObjectType.TerrainBlock) ? 0 : placeholderGO.placeholderId, playSound, additionalData_ulong_01, additionalData_ulong_02,
                usePasteConfigSettings,
                pasteConfigSettings_01,
                pasteConfigSettings_02,
                dcsMsgpackArray));

            // A template's own build sound takes precedence over the shared placing sound, and
            // both play at the build position.
            if (playSound)
            {
                if (buildableObject.audioClip_customBuildSound == null)
                {
                    AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_placingObjects, worldPos, 1.0f, 15);
                } else
                {
                    AudioManager.playSoundEffectAtPosition(buildableObject.audioClip_customBuildSound, worldPos, 1.0f, 15);
                }
            }
        }
        else if (buildableObject.type == BuildableObjectTemplate.BuildableObjectType.BuildingPart ||
                 buildableObject.type == BuildableObjectTemplate.BuildableObjectType.TerrainBlock)
        {
            // Shown only for building parts and terrain blocks; other templates without enough
            // items fail without a message.
            ErrorMessageSystem.showCharacterErrorMessage(1003, player, "", "", false);
        }
    }

    /// <summary>
    /// Create a ghost building placeholder
    /// </summary>
    public static BuildableObjectGO createPlaceholder(Vector3Int worldPos, int orientationY, Quaternion orientationUnlocked, BuildableObjectTemplate buildableObjectTemplate, Vector3Int sizeAfterRotation, int itemMode, 
        ulong additionalData_ulong_01)
    {

        // Objects that can rotate around X are positioned by their centre, so half of the rotated
        // height is added; a rotated height of 3 lifts the pivot by 1.5.
        float posYAdditional = 0;

        if (buildableObjectTemplate.canBeRotatedAroundXAxis)
        {
            posYAdditional = sizeAfterRotation.y / 2.0f;
        }

        // Building parts and terrain blocks use their normal prefab placed at the block centre in
        // X and Z at the block's base height, rather than the placeholder prefab centred on the
        // full footprint.
        if (buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.BuildingPart ||
            buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.TerrainBlock)
        {
            BuildableObjectGO placeholderGO = UnityEngine.Object.Instantiate(buildableObjectTemplate.prefab, new Vector3(worldPos.x + 0.5f, worldPos.y, worldPos.z + 0.5f),
                (!buildableObjectTemplate.canBeRotatedAroundXAxis ? Quaternion.Euler(0f, orientationY * 90f, 0f) : orientationUnlocked)).GetComponent<BuildableObjectGO>();
            placeholderGO.gameObject.SetActive(true);
            // Scaled to 1.01 so the ghost is marginally larger than the single block it occupies.
            placeholderGO.transform.localScale = new Vector3(1.01f, 1.01f, 1.01f);
            placeholderGO.placeholderId = BuildingManager.client_getPlaceholderId();
            // The bounding box and additional boxes are set before init so the placeholder already
            // has its rotated extent when it initialises.
            placeholderGO._aabb = new AABB3D(worldPos.x, worldPos.y, worldPos.z, sizeAfterRotation.x, sizeAfterRotation.y, sizeAfterRotation.z);
            placeholderGO.buildOrientation = (BuildingManager.BuildOrientation)orientationY;
            BuildableEntity.setAdditionalAABBS(buildableObjectTemplate, placeholderGO.aabb, (BuildingManager.BuildOrientation)orientationY);
            placeholderGO.init(ResourceDB.BuildableObjectRenderMode.DemolitionPlaceholder, buildableObjectTemplate, 0, itemMode, null, Color.white);

            // Dictionary.Add throws on a duplicate key; ids from client_getPlaceholderId are
            // unique within one singleton, so each placeholder gets its own entry.
            BuildingManager.singleton.dict_existingDissolvePlaceholder.Add(placeholderGO.placeholderId, placeholderGO);
            if (buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.TerrainBlock)
            {
                // Terrain placeholders also receive the terrain block type of their template.
                placeholderGO.GetComponent<TerrainPlaceholderGO>().tbt = buildableObjectTemplate.terrainBlock_tbt;
            }

            return placeholderGO;
        }

        // Loader placeholders switch to the auto dummy prefab when the value is 1 and to the
        // output dummy when it is 2, falling back to the normal placeholder prefab when that dummy
        // is not assigned.
        GameObject prefabToUse = buildableObjectTemplate.placeholderPrefab;
        if (buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Loader)
        {
            if (additionalData_ulong_01 == 1 && buildableObjectTemplate.loader_prefabAutoDummy != null)
            { 
                prefabToUse = buildableObjectTemplate.loader_prefabAutoDummy; 
            }
            if (additionalData_ulong_01 == 2 && buildableObjectTemplate.loader_prefabOutputDummy != null)
            {
                prefabToUse = buildableObjectTemplate.loader_prefabOutputDummy;
            }
        }

        // Placed at the centre of the rotated footprint: position (10, 5, 20) with size (3, 2, 4)
        // gives (11.5, 5, 22).
        BuildableObjectGO placeholderGO2 = UnityEngine.Object.Instantiate(prefabToUse,
               new Vector3(worldPos.x + sizeAfterRotation.x / 2.0f, worldPos.y + posYAdditional, worldPos.z + sizeAfterRotation.z / 2.0f),
               (!buildableObjectTemplate.canBeRotatedAroundXAxis ? Quaternion.Euler(0f, orientationY * 90f, 0f) : orientationUnlocked)).GetComponent<BuildableObjectGO>();

        placeholderGO2.gameObject.SetActive(true);
        
        placeholderGO2.placeholderId = BuildingManager.client_getPlaceholderId();
        placeholderGO2._aabb = new AABB3D(worldPos.x, worldPos.y, worldPos.z, sizeAfterRotation.x, sizeAfterRotation.y, sizeAfterRotation.z);
        placeholderGO2.buildOrientation = (BuildingManager.BuildOrientation)orientationY;
        BuildableEntity.setAdditionalAABBS(buildableObjectTemplate, placeholderGO2.aabb, (BuildingManager.BuildOrientation)orientationY);
        placeholderGO2.init(ResourceDB.BuildableObjectRenderMode.DemolitionPlaceholder, buildableObjectTemplate, 0, itemMode, null, Color.white);

        //Custom World Decor (use same code from real gameobject)
        if (buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.WorldDecorMineAble)
        {
            ((WorldDecorMineAbleGO)placeholderGO2).postInit(0, additionalData_ulong_01);
        }
        //CUSTOM END

        BuildingManager.singleton.dict_existingDissolvePlaceholder.Add(placeholderGO2.placeholderId, placeholderGO2);
        return placeholderGO2;
    }

    /// <summary>
    /// An unknown id is ignored, so calling this twice for the same placeholder is harmless.
    /// </summary>
    public static void client_removePlaceholder(int placeholderId)
    {
        BuildableObjectGO foundPlaceholder = client_getPlaceholderById(placeholderId);
        if (foundPlaceholder != null)
        {
            BuildingManager.client_removePlaceholder(foundPlaceholder);
        }
    }

    /// <summary>
    /// The dictionary entry is removed before removeDissolvePlaceholder runs, using the
    /// placeholder's own id as the key.
    /// </summary>
    public static void client_removePlaceholder(BuildableObjectGO placeholderGO)
    {
        singleton.dict_existingDissolvePlaceholder.Remove(placeholderGO.placeholderId);
        placeholderGO.removeDissolvePlaceholder();
    }

    /// <summary>
    /// Looks up the template and converts the native general data into orientation, item mode and
    /// position before building the demolition ghost.
    /// </summary>
    public static BuildableObjectGO client_createDemolitionPlaceholder(BuildableEntity.BuildableEntityGeneralData entityData, ulong additionalData01 = 0)
    {
        return client_createDemolitionPlaceholder(ItemTemplateManager.getBuildableObjectTemplate(entityData.buildableObjectTemplateId),
            (BuildingManager.BuildOrientation)entityData.orientationY, entityData.orientationUnlocked, (int)entityData.itemMode, entityData.pos.x, entityData.pos.y, entityData.pos.z, additionalData01);
    }

    /// <summary>
    /// Builds a fading-out copy of a demolished building at its footprint centre and registers it
    /// by a new placeholder id; unlike createPlaceholder it sets no bounding box and uses the
    /// demolition render mode.
    /// </summary>
    public static BuildableObjectGO client_createDemolitionPlaceholder(BuildableObjectTemplate buildableObjectTemplate, BuildingManager.BuildOrientation orientation, Quaternion orientationUnlocked, int itemMode,
        int x0, int y0, int z0, ulong additionalData01 = 0)
    {

        Vector3Int vec3i;
        if (!buildableObjectTemplate.canBeRotatedAroundXAxis)
        {
            getWidthFromOrientation(buildableObjectTemplate.size, orientation, out int wx, out int wy, out int wz);
            vec3i = new Vector3Int(wx, wy, wz);

        }
        else
        {
            getWidthFromUnlockedOrientation(buildableObjectTemplate, orientationUnlocked, out int wx, out int wy, out int wz);
            vec3i = new Vector3Int(wx, wy, wz);
        }

        float posYAdditional = 0;

        if (buildableObjectTemplate.canBeRotatedAroundXAxis)
        {
            posYAdditional = vec3i.y / 2.0f;
        }

        GameObject prefabToUse = buildableObjectTemplate.placeholderPrefab;
        if (buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.Loader)
        {
            // In this demolition path a loader value of 1 selects the output dummy, and an
            // emergency beacon value of 1 selects its custom demolition prefab when one is
            // assigned.
            if (additionalData01 == 1 && buildableObjectTemplate.loader_prefabOutputDummy != null)
            {
                prefabToUse = buildableObjectTemplate.loader_prefabOutputDummy;
            }

        } else if (buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.EmergencyBeacon)
        {
            if (additionalData01 == 1 && buildableObjectTemplate.emergencyBeacon_customDemolitionPrefab != null)
            {
                prefabToUse = buildableObjectTemplate.emergencyBeacon_customDemolitionPrefab;
            }
        }

        BuildableObjectGO placeholderGO = UnityEngine.Object.Instantiate(prefabToUse,
            new Vector3(x0 + vec3i.x / 2.0f, y0 + posYAdditional, z0 + vec3i.z / 2.0f),
            (!buildableObjectTemplate.canBeRotatedAroundXAxis ? Quaternion.Euler(0f, (int)orientation * 90f, 0f) : orientationUnlocked)).GetComponent<BuildableObjectGO>();

        placeholderGO.gameObject.SetActive(true);
        placeholderGO.placeholderId = BuildingManager.client_getPlaceholderId();
        placeholderGO.init(ResourceDB.BuildableObjectRenderMode.DemolitionFadingOut, buildableObjectTemplate, 0, itemMode, null, Color.white);

        BuildingManager.singleton.dict_existingDissolvePlaceholder.Add(placeholderGO.placeholderId, placeholderGO);
        return placeholderGO;
    }

    /// <summary>
    /// Stores the entity id on a registered placeholder so processDissolveMaterials can reveal the
    /// real building when the dissolve ends; returns false, linking nothing, when the id is not
    /// registered.
    /// </summary>
    public static bool client_linkBoGoWithPlaceholderIfExisting(int placeholderId, ulong entityIdToLink)
    {
        if (singleton.dict_existingDissolvePlaceholder.ContainsKey(placeholderId))
        {
            // The stored placeholder's own id must also equal the key before the link is made.
            if (singleton.dict_existingDissolvePlaceholder[placeholderId].placeholderId == placeholderId)
            {
                singleton.dict_existingDissolvePlaceholder[placeholderId].relatedEntityId = entityIdToLink;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns null for an unknown or already removed placeholder id, which callers check before
    /// removing.
    /// </summary>
    public static BuildableObjectGO client_getPlaceholderById(int placeholderId)
    {
        BuildableObjectGO placeholderToReturn;
        if (singleton.dict_existingDissolvePlaceholder.TryGetValue(placeholderId, out placeholderToReturn))
        {
            return placeholderToReturn;
        }
        else
        {
            return null;
        }
    }

    class Markers
    {
        /// <summary>
        /// Profiler marker around managedRenderingSystem_poll, so its cost appears under one label.
        /// </summary>
        public static readonly ProfilerMarker managedRenderingSystem = new ProfilerMarker("managedRenderingSystem");
    }

    /// <summary>
    /// Buffer of 1023 matrices shared by managedRenderingSystem_poll and _debugRenderer_poll, which
    /// run one after the other.
    /// </summary>
    static Matrix4x4[] _m4x4_dbg = new Matrix4x4[1023];
    /// <summary>
    /// For every native instance it drains batches until the query returns false, drawing each
    /// batch with the mesh and material found by the returned indices in ResourceDB's arrays, then
    /// tells the native side to reset for the next frame.
    /// </summary>
    public static unsafe void managedRenderingSystem_poll()
    {
        // The using declaration keeps the marker open until the method returns.
        using var markerScope = Markers.managedRenderingSystem.Auto();

        uint managedInstanceAmount = buildingManager_managedRenderingSystem_getAmountOfInstancesUsed();
        if (managedInstanceAmount > 0)
        {
            for (uint iInstance = 0; iInstance < managedInstanceAmount; iInstance++)
            {
                fixed (Matrix4x4* pM4x4 = &_m4x4_dbg[0])
                {
                    int instanceCount = 0;
                    uint vectorIdx = 0u;

                    uint meshIdx = 0;
                    uint materialIdx = 0;

                    while (buildingManager_managedRenderingSystem_queryDrawMeshInstanced(iInstance, vectorIdx, pM4x4, ref meshIdx, ref materialIdx, ref instanceCount) == IOBool.iotrue)
                    {
                        // These draws use DrawMeshInstanced's default shadow settings, unlike the
                        // item renderers that turn shadows off.
                        Graphics.DrawMeshInstanced(ResourceDB.resourceLinker.mrs_mesh_array[meshIdx], 0, ResourceDB.resourceLinker.mrs_material_array[materialIdx], _m4x4_dbg, instanceCount);
                        vectorIdx++;
                    }
                }
            }
            // The reset happens only when instances were reported, after every instance's batches
            // have been drained.
            buildingManager_managedRenderingSystem_resetForNextFrame();
        }
    }

    public static void visualize()
    {
    }


    /// <summary>
    /// Drains 32 native debug queues; queues 0 and 1 draw blue and yellow arrows, 2 and 4 yellow
    /// and green lines, 3, 5, 6 and 7 red, yellow, orange and purple cubes, and queues 8 to 31 are
    /// drained without drawing.
    /// </summary>
    public static unsafe void _debugRenderer_poll()
    {
        fixed (Matrix4x4* pM4x4 = &_m4x4_dbg[0])
        {
            for (uint vectorIdx = 0; vectorIdx < 32; vectorIdx++)
            {
                uint instanceCount = 0;
                // Each queue is read until it returns zero, so a queue with more than 1023 entries
                // is drawn in several batches.
                while ((instanceCount = buildingManager_debugRenderer_queueDrawMeshInstanced(vectorIdx, pM4x4)) > 0)
                {
                    if (vectorIdx == 0)
                    {
                        Graphics.DrawMeshInstanced(ResourceDB.resourceLinker.mesh_dbg_arrow, 0, ResourceDB.material_glow_blue, _m4x4_dbg, (int)instanceCount, null, ShadowCastingMode.Off, false);
                    }
                    if (vectorIdx == 1)
                    {
                        Graphics.DrawMeshInstanced(ResourceDB.resourceLinker.mesh_dbg_arrow, 0, ResourceDB.material_glow_yellow, _m4x4_dbg, (int)instanceCount, null, ShadowCastingMode.Off, false);
                    }
                    if (vectorIdx == 2)
                    {
                        Graphics.DrawMeshInstanced(ResourceDB.resourceLinker.mesh_dbg_line, 0, ResourceDB.material_glow_yellow, _m4x4_dbg, (int)instanceCount, null, ShadowCastingMode.Off, false);
                    }
                    if (vectorIdx == 3)
                    {
                        Graphics.DrawMeshInstanced(ResourceDB.mesh_cubeCenterPivot, 0, ResourceDB.material_glow_red, _m4x4_dbg, (int)instanceCount, null, ShadowCastingMode.Off, false);
                    }
                    if (vectorIdx == 4)
                    {
                        Graphics.DrawMeshInstanced(ResourceDB.resourceLinker.mesh_dbg_line, 0, ResourceDB.material_glow_green, _m4x4_dbg, (int)instanceCount, null, ShadowCastingMode.Off, false);
                    }
                    if (vectorIdx == 5)
                    {
                        Graphics.DrawMeshInstanced(ResourceDB.mesh_cubeCenterPivot, 0, ResourceDB.material_glow_yellow, _m4x4_dbg, (int)instanceCount, null, ShadowCastingMode.Off, false);
                    }
                    if (vectorIdx == 6)
                    {
                        Graphics.DrawMeshInstanced(ResourceDB.mesh_cubeCenterPivot, 0, ResourceDB.material_glow_orange, _m4x4_dbg, (int)instanceCount, null, ShadowCastingMode.Off, false);
                    }
                    if (vectorIdx == 7)
                    {
                        Graphics.DrawMeshInstanced(ResourceDB.mesh_cubeCenterPivot, 0, ResourceDB.material_glow_purple, _m4x4_dbg, (int)instanceCount, null, ShadowCastingMode.Off, false);
                    }
                }
            }
        }

    }

    public static void populateSavegame(ref CubeSavegame savegame)
    {

    }


    public static void initFromSavegame(CubeSavegame savegame)
    {

    }

    #region BuildableObjectGO handling

    /// <summary>
    /// Creates the client GameObject for an entity reported by a visibility poll event: picks the
    /// prefab, positions and sizes it, initialises it, applies type-specific data from the event's
    /// additional fields, and either hides it behind a matching placeholder or registers it for
    /// native polling.
    /// </summary>
    public static BuildableObjectGO spawnBuildableGameObject(PollEventData_MachineVisibility pollEvent)
    {
        // The template comes from the event's template id, and its profiler marker wraps all of
        // the spawning work.
        BuildableObjectTemplate buildableObjectTemplate = ItemTemplateManager.getBuildableObjectTemplate(pollEvent.buildableObjectTemplateId);

        using (buildableObjectTemplate.profilerMarker.Auto())
        { 
            BuildableObjectGO buildableObjectGO = null;

            Vector3Int size;
            if (!buildableObjectTemplate.canBeRotatedAroundXAxis)
            {
                getWidthFromOrientation(buildableObjectTemplate, (BuildingManager.BuildOrientation)pollEvent.buildingOrientationY, out int wx, out int wy, out int wz);
                size = new Vector3Int(wx, wy, wz);
        
            } else
            {
                getWidthFromUnlockedOrientation(buildableObjectTemplate, pollEvent.buildingOrientationUnlocked, out int wx, out int wy, out int wz);
                size = new Vector3Int(wx, wy, wz);
            }

            float posYAdditional = 0;
            
            if (buildableObjectTemplate.canBeRotatedAroundXAxis)
            {
                posYAdditional = size.y / 2.0f;
            }

            // Super buildings use the prefab of the level in additionalData01 and always rotate
            // only around Y; the value is cast to int, so an all-ones ulong becomes -1 and falls
            // through to the normal prefab.
            if (buildableObjectTemplate.isSuperBuilding && (int)pollEvent.additionalData01 > -1)
            {
                buildableObjectGO = UnityEngine.Object.Instantiate(buildableObjectTemplate.superBuilding_levels[(int)pollEvent.additionalData01].prefab, 
                    new Vector3(    pollEvent.pos.x + (size.x / 2.0f), pollEvent.pos.y + posYAdditional, pollEvent.pos.z + (size.z / 2.0f)),
                    Quaternion.Euler(0f, (pollEvent.buildingOrientationY * 90.0f), 0f)
                ).GetComponent<BuildableObjectGO>();

            } else if (buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.WorldDecorMineAble)
            {
                //CUSTOM World Decor BEGIN
                buildableObjectGO = UnityEngine.Object.Instantiate(buildableObjectTemplate.prefab,
                   new Vector3(pollEvent.pos.x + (size.x / 2.0f), pollEvent.pos.y + posYAdditional, pollEvent.pos.z + (size.z / 2.0f)),
                   (!buildableObjectTemplate.canBeRotatedAroundXAxis ? Quaternion.Euler(0f, (pollEvent.buildingOrientationY * 90.0f), 0f) : pollEvent.buildingOrientationUnlocked)).GetComponent<BuildableObjectGO>();

                buildableObjectGO.gameObject.SetActive(true);
                //CUSTOM World Decor END
            } else
            {
                buildableObjectGO = UnityEngine.Object.Instantiate(buildableObjectTemplate.prefab,
                   new Vector3(pollEvent.pos.x + (size.x / 2.0f), pollEvent.pos.y + posYAdditional, pollEvent.pos.z + (size.z / 2.0f)),
                   (!buildableObjectTemplate.canBeRotatedAroundXAxis ? Quaternion.Euler(0f, (pollEvent.buildingOrientationY * 90.0f), 0f) : pollEvent.buildingOrientationUnlocked)).GetComponent<BuildableObjectGO>();

                buildableObjectGO.gameObject.SetActive(true);
            }

            // The orientation and bounding box are set before init, using the same rotated size as
            // the position.
            buildableObjectGO.buildOrientation = (BuildingManager.BuildOrientation)pollEvent.buildingOrientationY;
            buildableObjectGO._aabb = new AABB3D(pollEvent.pos.x, pollEvent.pos.y, pollEvent.pos.z, size.x, size.y, size.z);
            BuildableEntity.setAdditionalAABBS(buildableObjectTemplate, buildableObjectGO.aabb, (BuildingManager.BuildOrientation)pollEvent.buildingOrientationY);

            // Modules also receive the base building's template, found through the module's entity
            // id, and additionalData02.
            if (buildableObjectTemplate.isModularBuilding && buildableObjectTemplate.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Module)
            {
                buildableObjectGO.initModularEntityModule(pollEvent.additionalData02, ItemTemplateManager.getBuildableObjectTemplate(ModularEntityModuleManager.modularEntityModule_getBaseBotId(pollEvent.entityId)));
            }

            // The anchored chunk is the one containing the entity's X and Z origin;
            // registerBuildableGOAtPollingSystem later registers with that chunk.
            Chunk anchoredChunk = ChunkManager.getChunkByWorldCoords(pollEvent.pos.x, pollEvent.pos.z);
            // Colour channels arrive as bytes and are scaled to 0..1, so 255 becomes 1.0 and 128
            // about 0.5.
            buildableObjectGO.init(ResourceDB.BuildableObjectRenderMode.Normal, buildableObjectTemplate, pollEvent.entityId, (int)pollEvent.itemMode, anchoredChunk, new Color(pollEvent.objectColor_r / 255.0f, pollEvent.objectColor_g / 255.0f, pollEvent.objectColor_b / 255.0f));

            //PUMP JACK
            if (EntityManager.checkForEntityType(pollEvent.entityId, 41))
            {
                ((PumpjackGO)buildableObjectGO).spawnDrill((int)pollEvent.additionalData01);
            }
            //CONVEYOR DIRECTION
            if (EntityManager.checkForEntityType(pollEvent.entityId, 6))
            {
                ((ConveyorGO)buildableObjectGO).setGameObjectType((byte)(pollEvent.additionalData01 & 255), (byte)((pollEvent.additionalData01 >> 8) & 255));
            }
            //DOOR
            if (EntityManager.checkForEntityType(pollEvent.entityId, 52))
            {
                ((DoorGO)buildableObjectGO).refreshDoorPanelGOs((int)pollEvent.additionalData01);
            }
            //GEO SCANNER TECH/GEO
            if (EntityManager.checkForEntityType(pollEvent.entityId, 56))
            {
                // A geological scanner starts its scan only when additionalData01 is exactly 1.
                if (pollEvent.additionalData01 == 1)
                {
                    ((GeologicalScannerGO)buildableObjectGO).initializeScan();
                }
            }
            //FREIGHT ELEVATOR
            if (EntityManager.checkForEntityType(pollEvent.entityId, 51))
            {
                // additionalData01 packs four fields: bits 24 to 27, 16 to 23, 8 to 15 and 0 to 7;
                // 0x020A0503 gives 2, 10, 5 and 3, and note that setLinkedState takes them in the
                // order level, sH, cO, sL.
                int elevatorLevel = (int)((pollEvent.additionalData01 >> 24) & 15);
                int sH = (int)((pollEvent.additionalData01 >> 16) & 255);
                int sL = (int)((pollEvent.additionalData01 >> 8) & 255);
                int cO = (int)((pollEvent.additionalData01 >> 0) & 255);

                ((FreightElevatorGO)buildableObjectGO).setLinkedState(elevatorLevel, sH, cO, sL, pollEvent.additionalData02);
            }
            //MINECART/RAILTRACK
            if (EntityManager.checkForEntityType(pollEvent.entityId, 49))
            {
                ((MinecartTracksGO)buildableObjectGO).setStructureType((int)pollEvent.additionalData01);
            }
            // For entity type 54 the station GO stores additionalData02 as its parent cabin id.
            if (EntityManager.checkForEntityType(pollEvent.entityId, 54))
            {
                ((ElevatorStationGO)buildableObjectGO).parentCabinId = pollEvent.additionalData02;

            }
            //WALKWAY Railings
            if (EntityManager.checkForEntityType(pollEvent.entityId, 60))
            {
                ((WalkwayGO)buildableObjectGO).refreshRailings((byte)pollEvent.additionalData01);
            }
            //ESCALATOR refreshType
            if (EntityManager.checkForEntityType(pollEvent.entityId, 92))
            {
                ((EscalatorGO)buildableObjectGO).refreshType((byte)pollEvent.additionalData01);
            }
            //DATA CABLE variant
            if (EntityManager.checkForEntityType(pollEvent.entityId, 120))
            {
                ((DataCableGO)buildableObjectGO).updateVariant((byte)pollEvent.additionalData01);
            }
            //DATA PROCESSOR
            if (EntityManager.checkForEntityType(pollEvent.entityId, 122))
            {
                ((DataProcessorGO)buildableObjectGO).refreshOperatorMaterial((byte)pollEvent.additionalData01);
            }
            //DATA COMPARE
            if (EntityManager.checkForEntityType(pollEvent.entityId, 126))
            {
                ((DataCompareGO)buildableObjectGO).refreshOperatorMaterial((byte)pollEvent.additionalData01);
            }
            // For entity type 123 the data source GO refreshes from additionalData01 as an int.
            if (EntityManager.checkForEntityType(pollEvent.entityId, 123))
            {
                ((DataSourceGO)buildableObjectGO).refreshGOs((int)pollEvent.additionalData01);
            }
            //DATA MEMORY
            if (EntityManager.checkForEntityType(pollEvent.entityId, 127))
            {
                ((DataMemoryGO)buildableObjectGO).setMemoryState(pollEvent.additionalData01 == 1);
            }
            // For entity type 23 the world decor GO receives additionalData01 truncated to uint
            // together with additionalData02.
            if (EntityManager.checkForEntityType(pollEvent.entityId, 23))
            {
                ((WorldDecorMineAbleGO)buildableObjectGO).postInit((uint)pollEvent.additionalData01, pollEvent.additionalData02);
            }

            // The low byte of additionalData03 is the host cable renderer and the next byte the
            // remote one; 0x0302 gives host 2 and remote 3.
            if (buildableObjectGO.template.hasDataSystemManager)
            {
                byte hostCableRenderer = (byte)((pollEvent.additionalData03      ) & 255);
                byte remoteCableRenderer = (byte)((pollEvent.additionalData03 >> 8) & 255);
                buildableObjectGO.refreshDataCabelConnectors(hostCableRenderer, remoteCableRenderer);
            }
            // A GO whose placeholder is still dissolving, or whose placeholder has a demolition
            // record, starts hidden and is not registered for polling here;
            // processDissolveMaterials shows the building once the placeholder finishes.
            bool placeholderLinkFound = false;
            if (pollEvent.placeholderId != 0)
            {
                if (BuildingManager.client_linkBoGoWithPlaceholderIfExisting(pollEvent.placeholderId, pollEvent.entityId))
                {
                    buildableObjectGO.gameObject.SetActive(false);
                    placeholderLinkFound = true;
                } else if (BuildingManager.dict_activePlaceholderDemolitions.TryGetValue(pollEvent.placeholderId, out DemolishedPlaceholderData demoPlaceholderData))
                {
                    buildableObjectGO.gameObject.SetActive(false);
                    placeholderLinkFound = true;
                    demoPlaceholderData.entityId = pollEvent.entityId;

                }
            }
            if (!placeholderLinkFound)
            {
                registerBuildableGOAtPollingSystem(buildableObjectGO);
            }

            // The GO is returned whether or not it was linked to a placeholder.
            return buildableObjectGO;
        }
    }

    /// <summary>
    /// Demolition record kept in dict_activePlaceholderDemolitions; the constructor sets everything
    /// except entityId, which spawnBuildableGameObject fills in when the matching entity arrives.
    /// </summary>
    public class DemolishedPlaceholderData
    {
        public int fadeInPlaceholderId;
        public int fadeOutPlaceholderId;
        public float time;
        public ulong entityId;
        public ulong blockPatchPlaceholderId;

        public DemolishedPlaceholderData(int fadeInPlaceholderId, int fadeOutPlaceholderId, float time, ulong blockPatchPlaceholderId)
        {
            this.fadeInPlaceholderId = fadeInPlaceholderId;
            this.fadeOutPlaceholderId = fadeOutPlaceholderId;
            this.time = time;
            this.blockPatchPlaceholderId = blockPatchPlaceholderId;
        }
    }

    /// <summary>
    /// Only GOs implementing IHasNativePollingUpdate are registered, at their anchored chunk under
    /// their entity id and template; all other GOs are ignored.
    /// </summary>
    public static void registerBuildableGOAtPollingSystem(BuildableObjectGO relatedGameObject)
    {
        if (relatedGameObject is IHasNativePollingUpdate hasNativePolling)
        {
            relatedGameObject.anchoredChunk.registerIHasNativePollingEntity(relatedGameObject.relatedEntityId, hasNativePolling, relatedGameObject.template);
        }
    }

    /// <summary>
    /// Mirror of registration, using the same chunk, entity id and template, so those must not
    /// change between the two calls.
    /// </summary>
    public static void deRegisterBuildableGOAtPollingSystem(BuildableObjectGO buildableObjectGO)
    {
        if (buildableObjectGO is IHasNativePollingUpdate hasNativePolling)
        {
            buildableObjectGO.anchoredChunk.deRegisterIHasNativePollingEntity(buildableObjectGO.relatedEntityId, buildableObjectGO.template);
        }
    }

    /// <summary>
    /// The GO is deregistered before cleanUp and deactivated at once, while the actual Destroy is
    /// queued with DeferredObjectDestructionSystem.
    /// </summary>
    public static void despawnBuildableGameObject(BuildableObjectGO buildableObjectGO)
    {
        deRegisterBuildableGOAtPollingSystem(buildableObjectGO);

        buildableObjectGO.cleanUp();
        buildableObjectGO.gameObject.SetActive(false);

        GameRoot.World.Systems.Get<DeferredObjectDestructionSystem>().QueueObjectForDestruction(buildableObjectGO.gameObject);
    }

    #endregion

    #region ElevatorCabinGO handling

    /// <summary>
    /// Elevator cabins keyed by segment id; spawning twice for the same id keeps the first cabin.
    /// </summary>
    Dictionary<ulong, ElevatorCabinGO> dict_elevatorCabins = new Dictionary<ulong, ElevatorCabinGO>();

    /// <summary>
    /// Creates one cabin per segment at the centre of its footprint with height cabinSlotPosition /
    /// 12000, so 36000 places it at 3.0; its bounding box has zero height and the station template
    /// is initialised with the segment id as entity id.
    /// </summary>
    public static void elevatorSegment_spawnGameObjects(ulong segmentId, BuildableObjectTemplate bot_station, int posX, int posZ, int wx, int wz, int cabinSlotPosition, int segmentOrientation)
    {
        if (singleton.dict_elevatorCabins.ContainsKey(segmentId))
        {
            return;
        }
        ElevatorCabinGO elevatorCabinGO = UnityEngine.Object.Instantiate(bot_station.elevatorStation_cabinPrefab,
            new Vector3(posX + wx / 2.0f, cabinSlotPosition / 12000.0f, posZ + wz / 2.0f),
            Quaternion.Euler(0f, 90.0f * segmentOrientation, 0f)).GetComponent<ElevatorCabinGO>();
        elevatorCabinGO.buildOrientation = (BuildingManager.BuildOrientation)segmentOrientation;
        elevatorCabinGO._aabb = new AABB3D(posX, 0, posZ, wx, 0, wz);

        Chunk anchoredChunkForCabin = ChunkManager.getChunkByWorldCoords(posX, posZ);
        elevatorCabinGO.init(ResourceDB.BuildableObjectRenderMode.Normal, bot_station, segmentId, 0, anchoredChunkForCabin, Color.white);

        singleton.dict_elevatorCabins.Add(segmentId, elevatorCabinGO);

        // Registered with ScreenPanelManagerStreamingSystem so the despawn path can unregister it.
        GameRoot.World.Systems.Get<ScreenPanelManagerStreamingSystem>().registerBGO(elevatorCabinGO);
    }

    /// <summary>
    /// Tear-down order: the inertia anchor is told first, then the cabin is unregistered from the
    /// panel system, cleaned up and destroyed, and only then removed from the dictionary; an
    /// unknown segment id does nothing.
    /// </summary>
    public static void elevatorSegment_deSpawnGameObjects(ulong segmentId)
    {
        ElevatorCabinGO cabinGO;
        if (!singleton.dict_elevatorCabins.TryGetValue(segmentId, out cabinGO))
        {
            return;
        }

        cabinGO.inertiaAnchor.onParentDestroyCallback();

        GameRoot.World.Systems.Get<ScreenPanelManagerStreamingSystem>().unregisterBGO(cabinGO);
        cabinGO.cleanUp();

        UnityEngine.Object.Destroy(cabinGO.gameObject);
        singleton.dict_elevatorCabins.Remove(segmentId);
    }

    /// <summary>
    /// The lookup key is the segment id used when the cabin was spawned.
    /// </summary>
    public static bool tryGetElevatorCabin(ulong entityId, out ElevatorCabinGO cabin)
    {
        return singleton.dict_elevatorCabins.TryGetValue(entityId, out cabin);
    }

    /// <summary>
    /// An unknown segment id is ignored.
    /// </summary>
    public static void elevatorSegment_refreshTextpads(ulong segmentId)
    {
        ElevatorCabinGO cabinGO;
        if (!singleton.dict_elevatorCabins.TryGetValue(segmentId, out cabinGO))
        {
            return;
        }
        cabinGO.refreshStationTextpads();
    }

    /// <summary>
    /// An unknown segment id is ignored; otherwise the bounds and both station ids are handed to
    /// the cabin unchanged.
    /// </summary>
    public static void elevatorSegment_refreshCloseOffPositions(ulong segmentId, int boundsLower, int boundsUpper, ulong stationIdUpper, ulong stationIdLower)
    {
        ElevatorCabinGO cabinGO;
        if (!singleton.dict_elevatorCabins.TryGetValue(segmentId, out cabinGO))
        {
            return;
        }
        cabinGO.refreshCloseOffPositions(boundsLower, boundsUpper, stationIdUpper, stationIdLower);
    }

    #endregion

    #region RailMiner handling GO

    /// <summary>
    /// Rail miner GOs keyed by depot id, at most one per depot.
    /// </summary>
    private Dictionary<ulong, RailMinerGO> dict_railMinerGOsByDepotId = new Dictionary<ulong, RailMinerGO>();

    /// <summary>
    /// A depot that already has a GO is left alone; a new one is instantiated at (0, -100, 0) with
    /// no rotation, and its init receives the depot id and item template.
    /// </summary>
    public static void railMiner_spawnGameObject(ulong depotId, ulong railMinerTemplateId)
    {
        if (singleton.dict_railMinerGOsByDepotId.ContainsKey(depotId))
        {
            return;
        }

        ItemTemplate railMinerItemTemplate = ItemTemplateManager.getItemTemplate(railMinerTemplateId);
        RailMinerGO newRailMinerGO = UnityEngine.Object.Instantiate(railMinerItemTemplate.railminer_prefab, new Vector3(0f, -100f, 0f), Quaternion.identity).GetComponent<RailMinerGO>();
        newRailMinerGO.init(depotId, railMinerItemTemplate);
        singleton.dict_railMinerGOsByDepotId.Add(depotId, newRailMinerGO);
    }

    /// <summary>
    /// Destroys the GO and drops its entry; an unknown depot id does nothing.
    /// </summary>
    public static void railMiner_deSpawnGameObject(ulong depotId)
    {
        RailMinerGO railMinerGO;
        if (!singleton.dict_railMinerGOsByDepotId.TryGetValue(depotId, out railMinerGO))
        {
            return;
        }
        UnityEngine.Object.Destroy(railMinerGO.gameObject);
        singleton.dict_railMinerGOsByDepotId.Remove(depotId);
    }

    #endregion

    /// <summary>
    /// Each code matches at most one of the independent checks and gets red colour tags around its
    /// text; codes without a branch return an empty string, and the out-of-bounds text receives 255
    /// as its format argument.
    /// </summary>
    public static string getErrorCodeString(CheckBuildableErrorCode ec)
    {
        string errorText = "";
        if (ec == CheckBuildableErrorCode.InvalidYPos)
        {
            errorText = "<color=red>" + PoMgr._po("BM_OUT_OF_BOUNDS", "Structure is outside of buildable area, maximum height is {0} blocks.", 255) + "</color>";
        }
        if (ec == CheckBuildableErrorCode.BlockedByTerrainOrBuildingParts)
        {
            errorText = "<color=red>" + PoMgr._po("BM_BLOCKED_BY_TERRAIN", "Structure is blocked by terrain or building blocks.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.BlockedByBuildableObject_Building)
        {
            errorText = "<color=red>" + PoMgr._po("BM_BLOCKED_BY_STRUCTURE", "Structure is blocked by other structure/building.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.BlockedByPowerlineBlocks)
        {
            errorText = "<color=red>" + PoMgr._po("BM_BLOCKED_BY_POWERLINE", "Structure is blocked by powerline.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.BlockedByReservedArea)
        {
            errorText = "<color=red>" + PoMgr._po("BM_BLOCKED_BY_RESERVED", "Structure is blocked by reserved area.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.LoaderOnly_BeltPositionBlocked)
        {
            errorText = "<color=red>" + PoMgr._po("BM_LOADER_BELT_BLOCKED", "Loaders belt position is blocked.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.PumpjackOnly_MissingReservoir)
        {
            errorText = "<color=red>" + PoMgr._po("BM_PUMPJACK_MISSING_RESERVOIR", "Pumpjack is not hitting a reservoir below it.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.ResearchLabOnly_MaxAmountReached)
        {
            errorText = "<color=red>" + PoMgr._po("BM_RESEARCH_LAB_MAX_AMOUNT_REACHED", "Each research lab can only be built once.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.OreVeinMinerOnly_UnableToHitCoreBlock)
        {
            errorText = "<color=red>" + PoMgr._po("BM_OVM_UNABLE_TO_HIT_CORE_BLOCK", "Ore Vein Miners need to be pointed towards a mineable ore seam.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.OreVeinMinerOnly_HitRegularOre)
        {
            errorText = "<color=red>" + PoMgr._po("BM_OVM_HIT_REGULAR_ORE", "Ore Vein Miners can only mine ore veins, not regular ore blocks.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.FrackingTowerOnly_UnableToHitOreVein)
        {
            errorText = "<color=red>" + PoMgr._po("BM_FRACKING_TOWER_UNABLE_TO_HIT_ORE_VEIN", "Fracking towers need to be placed above the ore veins in a way to allow the drill to hit the vein.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.OnlyForNonSlopeConveyor)
        {
            errorText = "<color=red>" + PoMgr._po("BM_ONLY_FOR_NON_SLOPE_CONVEYOR", "Only a regular (non-sloped) conveyor is allowed here.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.BlockedByBuildableObject_WorldDecor)
        {
            errorText = "<color=red>" + PoMgr._po("BM_BLOCKED_BY_WORLD_DECOR", "Structure is blocked by a world object (f.i. vegetation).") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.WorldDecor_MissingOrganicSoil)
        {
            errorText = "<color=red>" + PoMgr._po("BM_MISSING_ORGANIC_SOIL", "Organic soil required for planting.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.WorldDecor_InvalidTerrainBlockType)
        {
            errorText = "<color=red>" + PoMgr._po("BM_INVALID_TERRAIN_BLOCK_TYPE", "Invalid terrain type for planting.") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.ModularBuilding_MissingFoundation)
        {
            errorText = "<color=red>" + PoMgr._po("BM_MODULAR_BUILDING_MISSING_FOUNDATION", "This modular building type needs to be fully placed on a foundation (building blocks).") + "</color>";
        }
        if (ec == CheckBuildableErrorCode.ModularBuilding_BuildingIsEnabled)
        {
            errorText = "<color=red>" + PoMgr._po("BM_MODULAR_BUILDING_IS_ENABLED", "Modular buildings needs to be shut down before adding new modules.") + "</color>";
        }
        return errorText;
    }


    /// <summary>
    /// Per modular base entity, the sets of module managers that follow the base machine's state;
    /// the HashSets let registerModule reject a module added twice.
    /// </summary>
    public class ModularBuildingSpawnedGOs{
        /// <summary>
        /// Set by registerModularBase and reset to 0 by unregisterModularBase, while the container
        /// and its module sets remain.
        /// </summary>
        public ulong baseEntityId;

        public HashSet<IHasParticleSystemManager> modulesWithParticleSystemManagers = new HashSet<IHasParticleSystemManager>();
        public HashSet<IHasAudioSourceFaderManager> modulesWithAudioSourceFaderManagers = new HashSet<IHasAudioSourceFaderManager>();
        public HashSet<IHasAnimationManager> modulesWithAnimationManagers = new HashSet<IHasAnimationManager>();

        /// <summary>
        /// Fans one machine state out to every registered module: particle systems get isOn and -1,
        /// audio faders get the fade target, animations get isOn.
        /// </summary>
        public void machineUpdates(bool isOn, float asfTarget)
        {
            foreach(IHasParticleSystemManager particleSystemManager in modulesWithParticleSystemManagers)
            {
                particleSystemManager.ParticleSystemManager.machineUpdates(isOn, -1);
            }

            foreach(IHasAudioSourceFaderManager audioFaderManager in modulesWithAudioSourceFaderManagers)
            {
                audioFaderManager.AudioSourceFaderManager.machineUpdates(asfTarget);
            }

            foreach(IHasAnimationManager animationManager in modulesWithAnimationManagers)
            {
                animationManager.AnimationManager.machineUpdates(isOn);
            }
        }
    }

    /// <summary>
    /// Containers are created on first use by any register or unregister call, so modules
    /// registered before their base still land in the right container.
    /// </summary>
    Dictionary<ulong, ModularBuildingSpawnedGOs> modularBuildingSpawnedGos = new Dictionary<ulong, ModularBuildingSpawnedGOs>();
    /// <summary>
    /// Uses get-or-create so a base that registers after its modules picks up the container they
    /// already populated.
    /// </summary>
    public static ModularBuildingSpawnedGOs registerModularBase(ulong baseEntityId)
    {
        var containerToRegisterAt = getOrCreateModularBuildingSpawnedGOs(baseEntityId);
        containerToRegisterAt.baseEntityId = baseEntityId;
        return containerToRegisterAt;
    }

    /// <summary>
    /// Only clears the base id; the container and its module sets stay in the dictionary.
    /// </summary>
    public static void unregisterModularBase(ulong baseEntityId)
    {
        var containerToUnregisterAt = getOrCreateModularBuildingSpawnedGOs(baseEntityId);
        containerToUnregisterAt.baseEntityId = 0;
    }

    /// <summary>
    /// Adds the module to each set whose manager reports something enabled or configured, then
    /// initialises that manager with the module's own GO data; adding the same module twice throws.
    /// </summary>
    public static void registerModule(BuildableObjectGO parentGO, ulong baseEntityId, IHasModularEntityModuleManager moduleSharedData)
    {
        var containerToRegisterAt = getOrCreateModularBuildingSpawnedGOs(baseEntityId);

        if(parentGO is IHasParticleSystemManager particleSystemGO && particleSystemGO.ParticleSystemManager.HasAnyParticleSystemsEnabled())
        {
            if(!containerToRegisterAt.modulesWithParticleSystemManagers.Add(particleSystemGO))
                throw new Exception($"Module {particleSystemGO} has already been added!");
                    
            particleSystemGO.ParticleSystemManager.init(parentGO, parentGO.getRenderMode(), parentGO.template, parentGO.relatedEntityId, parentGO.itemMode, parentGO.anchoredChunk);
        }

        if(parentGO is IHasAudioSourceFaderManager audioSourceFaderGO && audioSourceFaderGO.AudioSourceFaderManager.HasAnyAudioSourceFadersEnabled())
        {
            if(!containerToRegisterAt.modulesWithAudioSourceFaderManagers.Add(audioSourceFaderGO))
                throw new Exception($"Module {audioSourceFaderGO} has already been added!");

            audioSourceFaderGO.AudioSourceFaderManager.init(parentGO, parentGO.getRenderMode(), parentGO.template, parentGO.relatedEntityId, parentGO.itemMode, parentGO.anchoredChunk);
        }

        if(parentGO is IHasAnimationManager animationGO && animationGO.AnimationManager.HasAnyAnimationsConfigured(parentGO.getRenderMode()))
        {
            if(!containerToRegisterAt.modulesWithAnimationManagers.Add(animationGO))
                throw new Exception($"Module {animationGO} has already been added!");

            animationGO.AnimationManager.init(parentGO, parentGO.getRenderMode(), parentGO.template, parentGO.relatedEntityId, parentGO.itemMode, parentGO.anchoredChunk);
        }
    }

    /// <summary>
    /// Re-evaluates the same enabled and configured checks as registerModule, so they must give the
    /// same answers for the matching set entries to be removed; a module missing from a set throws,
    /// and an unknown base id yields a fresh empty container, so any removal from it throws.
    /// </summary>
    public static void unregisterModule(BuildableObjectGO parentGO, ulong baseEntityId, IHasModularEntityModuleManager moduleSharedData)
    {
        var containerToUnregisterAt = getOrCreateModularBuildingSpawnedGOs(baseEntityId);

        if(parentGO is IHasParticleSystemManager particleSystemGO && particleSystemGO.ParticleSystemManager.HasAnyParticleSystemsEnabled())
        {
            if(!containerToUnregisterAt.modulesWithParticleSystemManagers.Remove(particleSystemGO))
                throw new Exception($"Module {particleSystemGO} is missing from the spawned modular gos!");

            particleSystemGO.ParticleSystemManager.cleanUp(parentGO.getRenderMode());
        }

        if(parentGO is IHasAudioSourceFaderManager audioSourceFaderGO && audioSourceFaderGO.AudioSourceFaderManager.HasAnyAudioSourceFadersEnabled())
        {
            if(!containerToUnregisterAt.modulesWithAudioSourceFaderManagers.Remove(audioSourceFaderGO))
                throw new Exception($"Module {audioSourceFaderGO} is missing from the spawned modular gos!");

            audioSourceFaderGO.AudioSourceFaderManager.cleanUp(parentGO.getRenderMode());
        }

        if(parentGO is IHasAnimationManager animationGO && animationGO.AnimationManager.HasAnyAnimationsConfigured(parentGO.getRenderMode()))
        {
            if(!containerToUnregisterAt.modulesWithAnimationManagers.Remove(animationGO))
                throw new Exception($"Module {animationGO} is missing from the spawned modular gos!");

            animationGO.AnimationManager.cleanUp(parentGO.getRenderMode());
        }
    }

    /// <summary>
    /// Creates and stores an empty container for an unknown base id, so callers always receive a
    /// container.
    /// </summary>
    public static ModularBuildingSpawnedGOs getOrCreateModularBuildingSpawnedGOs(ulong baseEntityId)
    {
        if(!singleton.modularBuildingSpawnedGos.TryGetValue(baseEntityId, out var container))
        {
            container = new ModularBuildingSpawnedGOs();
            singleton.modularBuildingSpawnedGos[baseEntityId] = container;
        }
        return container;
    }

    /// <summary>
    /// Finds the limit entry for the module template and returns the larger of its minimum and the
    /// installed count at the same index; returns 0 if no limit entry matches, so minimum 1 with 0
    /// installed gives 1.
    /// </summary>
    private static int _getModuleCount(BuildableObjectTemplate bot, int[] moduleCountArray, ulong botId)
    {
        int moduleCount = 0;
        for (int ctr = 0; ctr < bot.modularBuildingLimits.Length; ctr++)
        {
            if (bot.modularBuildingLimits[ctr].botId == botId)
            {
                moduleCount = Math.Max(bot.modularBuildingLimits[ctr].minAmount, moduleCountArray[ctr]);
                break;
            }
        }
        return moduleCount;
    }

    private static void modifyColorOnCondition(bool condition, ref Color c, Color newColor)
    {
        if (condition)
        {
            c = newColor;
        }
    }

    /// <summary>
    /// Builds the stat text for a modular building; when moduleCountArray is null or shorter than
    /// the template's limits, only the base values are shown in white, otherwise the numbers
    /// include the installed modules and improved values turn green while higher costs turn red.
    /// </summary>
    public static string getModularBuildingInfoText(BuildableObjectTemplate bot, int[] moduleCountArray)
    {
        string strToReturn = "";

        if (bot.type == BuildableObjectTemplate.BuildableObjectType.ScanningEntity)
        {
            uint scanDistance = bot.scanningEntity_scanRange;
            float scanSpeed = bot.scanningEntity_secondsPerChunk;
            long powerConsumption_fpm = bot.energyConsumptionKW_fpm;

            Color scanDistanceColor = Color.white;
            Color scanSpeedColor = Color.white;
            Color powerConsumptionColor = Color.white;

            if (moduleCountArray != null && moduleCountArray.Length >= bot.modularBuildingLimits.Length)
            {
                int aPulse = 0;
                int bDistance = 0;

                // Distance and speed modules are identified by their template identifiers, and
                // each count uses the same minimum-amount floor as _getModuleCount.
                for (int ilimit = 0; ilimit < bot.modularBuildingLimits.Length; ilimit++)
                {
                    if (bot.modularBuildingLimits[ilimit].bot_identifier == bot.scanningEntity_distanceModuleIdentifier)
                    {
                        bDistance = Math.Max(bot.modularBuildingLimits[ilimit].minAmount, moduleCountArray[ilimit]);
                    }
                    if (bot.modularBuildingLimits[ilimit].bot_identifier == bot.scanningEntity_speedModuleIdentifier)
                    {
                        aPulse = Math.Max(bot.modularBuildingLimits[ilimit].minAmount, moduleCountArray[ilimit]);
                    }
                }

                // The first distance module is included in the base, so base range 3 with 3
                // modules and 2 per module gives 3 + 2 * 2 = 7.
                scanDistance = scanDistance + ((uint)(bDistance - 1) * bot.scanningEntity_scanRangeAddPerModule);
                // Seconds per chunk are divided by 1 + (modules - 1) * percent / 100, computed in
                // ten-thousandths; 10 seconds, 3 speed modules and 25 percent give 10 / 1.5 =
                // 6.67, shown as 6.7.
                scanSpeed /= ((10000 + ((long)((aPulse - 1) * ((long)(bot.scanningEntity_additionalScanSpeedPercentagePerModule * 10000UL) / 100L)))) / 10000f);
                // Power is scaled by 10000 + (speed + distance - 2) * percent * 10000 / 100; 50
                // percent with 2 and 2 modules gives a factor of 20000, twice the untouched 10000.
                powerConsumption_fpm = FixedPointMath.fpm_mul_r(powerConsumption_fpm, (10000 + ((long)((aPulse + bDistance - 2) * ((long)(bot.scanningEntity_additionalPowerConsumptionPercentagePerOptionalModule * 10000UL)) / 100L))));

                if (bDistance > 1)
                {
                    scanDistanceColor = Color.green;
                }
                if(aPulse > 1)
                { 
                    scanSpeedColor = Color.green;
                }
                if(aPulse > 1 || bDistance > 1)
                {
                    powerConsumptionColor = Color.red;
                }
            }

            strToReturn += PoMgr._po("MB_SCANNING_PROP_TXT_1", "Scan Range: <color={0}>{1}</color> Chunks", ExtensionMethods.ColorToHex(scanDistanceColor, true), scanDistance);
            strToReturn += "\n" + PoMgr._po("MB_SCANNING_PROP_TXT_2", "Scan Speed: <color={0}>{1}</color> seconds per Chunk", ExtensionMethods.ColorToHex(scanSpeedColor, true), Math.Round(scanSpeed, 1));
            strToReturn += "\n" + PoMgr._po("MB_SCANNING_PROP_TXT_3", "Power Consumption: <color={0}>{1}</color>", ExtensionMethods.ColorToHex(powerConsumptionColor, true), ExtensionMethods.toKiloWatt(powerConsumption_fpm, 0, 1, 2, true));
            
            strToReturn += "\n\n" + PoMgr._po("MB_SCANNING_PROP_TXT_4", "Range per optional Range Module: +{0} Chunks", bot.scanningEntity_scanRangeAddPerModule);
            strToReturn += "\n" + PoMgr._po("MB_SCANNING_PROP_TXT_5", "Speed per optional Speed Module: +{0}%", bot.scanningEntity_additionalScanSpeedPercentagePerModule);
            strToReturn += "\n" + PoMgr._po("MB_SCANNING_PROP_TXT_6", "Power Consumption per optional Module: +{0}%", bot.scanningEntity_additionalPowerConsumptionPercentagePerOptionalModule);

        } else if (bot.type == BuildableObjectTemplate.BuildableObjectType.FrackingTower)
        {
            // Throughput multiplies the per-tower rate by the tower count, and power grows by the
            // template percentage per tower beyond the first; 3 towers at 20 percent give (100 +
            // 40) * 10000 / 100 = 14000.
            float frackingThroughput = bot.frackingTower_fluidThroughputPerTowerPerSecond;
            Color throughputColor = Color.white;
            long powerConsumption_fpm = bot.energyConsumptionKW_fpm;
            Color powerColor = Color.white;

            if (moduleCountArray != null && moduleCountArray.Length >= bot.modularBuildingLimits.Length)
            {
                int throughputModuleCount = _getModuleCount(bot, moduleCountArray, bot.frackingTower_towerModuleBOT_id);

                frackingThroughput = bot.frackingTower_fluidThroughputPerTowerPerSecond * throughputModuleCount;
                powerConsumption_fpm = FixedPointMath.fpm_mul(powerConsumption_fpm, (100L + (throughputModuleCount - 1) * (long)bot.frackingTower_powerConsumptionPercentagePerOptionalTowerModule) * 10000L / 100L);
                modifyColorOnCondition(throughputModuleCount > 1, ref throughputColor, Color.green);
                modifyColorOnCondition(throughputModuleCount > 1, ref powerColor, Color.red);
            }

            // The per-second throughput is multiplied by 60 before being shown per minute.
            strToReturn += PoMgr._po("MB_FRACKING_PROP_TXT_1", "Fracking throughput: <color={0}>{1}/min</color> ", ExtensionMethods.ColorToHex(throughputColor, true), ExtensionMethods.toLiter(frackingThroughput * 60, 2, 1, 0, true));
            strToReturn += "\n" + PoMgr._po("MB_FRACKING_PROP_TXT_2", "Max. Power Consumption: <color={0}>{1}</color>", ExtensionMethods.ColorToHex(powerColor, true), ExtensionMethods.toKiloWatt(powerConsumption_fpm, 0, 1, 2, true));

            strToReturn += "\n\n" + PoMgr._po("MB_FRACKING_PROP_TXT_3", "Throughput per Tower Module: +{0}/min", ExtensionMethods.toLiter(bot.frackingTower_fluidThroughputPerTowerPerSecond * 60f, 2, 1, 0, true));
            strToReturn += "\n" + PoMgr._po("MB_FRACKING_PROP_TXT_4", "Power Consumption per optional Module: +{0}%", bot.frackingTower_powerConsumptionPercentagePerOptionalTowerModule);

        } else if (bot.type == BuildableObjectTemplate.BuildableObjectType.ModularFluidTank)
        {
            // Without counts the text assumes the base plus one tower; with counts each tower
            // beyond the first adds its capacity, so base 1000, 500 per tower and 3 towers give
            // 1500 + 1000 = 2500.
            float storageCapacity = bot.modularFluidTank_baseFluidCapacity + bot.modularFluidTank_fluidCapacityPerTower;
            Color storageColor = Color.white;

            if (moduleCountArray != null && moduleCountArray.Length >= bot.modularBuildingLimits.Length)
            {
                int towerModuleCount = _getModuleCount(bot, moduleCountArray, bot.modularFluidTank_towerModuleBOT_id);
                storageCapacity += (bot.modularFluidTank_fluidCapacityPerTower * (towerModuleCount - 1));
                modifyColorOnCondition(towerModuleCount > 1, ref storageColor, Color.green);
            }

            strToReturn += PoMgr._po("MB_FLUID_TANK_PROP_TXT_1", "Storage capacity: <color={0}>{1}</color> ", ExtensionMethods.ColorToHex(storageColor, true), ExtensionMethods.toLiter(storageCapacity, 2, 1, 0, true));
            strToReturn += "\n\n" + PoMgr._po("MB_FLUID_TANK_PROP_TXT_2", "Base Capacity: {0}", ExtensionMethods.toLiter(bot.modularFluidTank_baseFluidCapacity, 2, 1, 0, true));
            strToReturn += "\n" + PoMgr._po("MB_FLUID_TANK_PROP_TXT_3", "Tower Module Capacity Increase: +{0}", ExtensionMethods.toLiter(bot.modularFluidTank_fluidCapacityPerTower, 2, 1, 0, true));
        }
        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.ResourceConverter)
        {
            // Speed starts at 10000 and each bonus module type adds its bonus for every module
            // beyond its ignored count; 3 modules, 1 ignored and a bonus of 2500 give 15000.
            long speedNumber_fpm = 10000;
            Color speedColor = Color.white;

            if (moduleCountArray != null && moduleCountArray.Length >= bot.modularBuildingLimits.Length)
            {
                bool color = false;
                foreach (BuildableObjectTemplate.ResourceConverterModuleSpeedBonus speedModuleSettings in bot.resourceConverter_speedBonusModules)
                {
                    int modCount = _getModuleCount(bot, moduleCountArray, speedModuleSettings.bot.id);
                    speedNumber_fpm += (modCount - speedModuleSettings.numberOfIgnoredModules) * speedModuleSettings.speedBonus_fpm;
                    if (modCount > speedModuleSettings.numberOfIgnoredModules)
                    {
                        color = true;
                    }
                }
                modifyColorOnCondition(color, ref speedColor, Color.green);
            }

            strToReturn += PoMgr._po("MB_RC_PROP_TXT_1", "Speed: <color={0}>{1}%</color> ", ExtensionMethods.ColorToHex(speedColor, true), ExtensionMethods.toFPM(speedNumber_fpm * 100, 2));
            strToReturn += "\n";
            foreach (BuildableObjectTemplate.ResourceConverterModuleSpeedBonus speedModuleSettings in bot.resourceConverter_speedBonusModules)
            {
                strToReturn += "\n" + PoMgr._po("MB_RC_PROP_TXT_2", "Speed increase per optional \"{0}\": +{1}%", speedModuleSettings.bot.modularBuildingModule_descriptionName, ExtensionMethods.toFPM(speedModuleSettings.speedBonus_fpm * 100, 2));
            }
        } else if (bot.type == BuildableObjectTemplate.BuildableObjectType.BlastFurnace)
        {
            // Speed starts at the template's blast furnace modifier and hot air at 10000; each
            // tower beyond the first adds its configured increase to both, and the higher hot air
            // use is shown in red.
            long speedNumber_fpm = bot.blastFurnace_speedModifier_fpm;
            Color speedColor = Color.white;
            long hotAirNumber_fpm = 10000;
            Color hotAirColor = Color.white;

            if (moduleCountArray != null && moduleCountArray.Length >= bot.modularBuildingLimits.Length)
            {
                int towerModuleCount = _getModuleCount(bot, moduleCountArray, bot.blastFurnace_towerModuleBotId);
                speedNumber_fpm += bot.blastFurnace_towerModule_speedIncrease_fpm * (towerModuleCount - 1);
                hotAirNumber_fpm += bot.blastFurnace_towerModule_hotAirConsumptionPercentIncrease_fpm * (towerModuleCount - 1);
                modifyColorOnCondition(towerModuleCount > 1, ref speedColor, Color.green);
                modifyColorOnCondition(towerModuleCount > 1, ref hotAirColor, Color.red);
            }

            strToReturn += PoMgr._po("MB_FLUID_BF_PROP_TXT_1", "Speed: <color={0}>{1}%</color> ", ExtensionMethods.ColorToHex(speedColor, true), ExtensionMethods.toFPM(speedNumber_fpm * 100, 2));
            strToReturn += "\n" + PoMgr._po("MB_FLUID_BF_PROP_TXT_2", "Hot Air Consumption: <color={0}>{1}%</color> ", ExtensionMethods.ColorToHex(hotAirColor, true), ExtensionMethods.toFPM(hotAirNumber_fpm * 100, 2));

            strToReturn += "\n\n" + PoMgr._po("MB_FLUID_BF_PROP_TXT_3", "Speed Bonus per optional Tower: +{0}%", ExtensionMethods.toFPM(bot.blastFurnace_towerModule_speedIncrease_fpm * 100, 2));
            strToReturn += "\n" + PoMgr._po("MB_FLUID_BF_PROP_TXT_4", "Tower Module Capacity Increase: +{0}", ExtensionMethods.toFPM(bot.blastFurnace_towerModule_hotAirConsumptionPercentIncrease_fpm * 100, 2));
        } else if(bot.type == BuildableObjectTemplate.BuildableObjectType.RadioTower)
        {
            // Radio towers and generic modular buildings show only a fixed description and ignore
            // the module counts.
            strToReturn += PoMgr._po("MB_RADIO_TOWER_PROP_TXT_1", "The radio tower allows establishing a communications link to the space station.");
        }
        else if(bot.type == BuildableObjectTemplate.BuildableObjectType.GenericModularBuilding)
        {
            strToReturn += PoMgr._po("MB_MONUMENT_PROP_TXT_1", "This is a decorative building and does not have any special properties.");
        }else
        {
            // Any other modular type only logs a warning, so its info text stays empty.
            Debug.LogWarning("MISSING IMPLEMENTATION!");
        }

        return strToReturn;
    }

}
