/*
 * Implements the start-up, per-frame and shutdown parts of the GameRoot component. Loading
 * restores hashed strings and system state from a save, registers a handler with each native
 * callback slot, and fills the chunk material property block that every culled chunk then shares.
 * Each frame, the update runs only after initialization and before exit, and drives the managers
 * in a fixed order, with host-only work and timers in between. Drag building is a small state
 * machine: mouse-down arms it, start activates it, reset clears it. Shutdown runs through a
 * once-only exit callback guarded by the static singleton's exitToMainMenuCalled flag, and
 * OnDestroy clears the singleton afterwards.
 */
using UnityEngine;
using Rewired;
using TMPro;
using System.Collections;
using UIWidgets;
using System.Runtime.InteropServices;
using Dreamteck.Splines;
using E2C;
using Unity.Collections;
using UnityEngine.Rendering;
using Steamworks;
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;


public partial class GameRoot : MonoBehaviour
{
    /// <summary>
    /// Only logs an error when the condition is false; execution continues either way.
    /// </summary>
    static void _enforceCondition(bool condition, string errorMsg)
    {
        if(!condition)
        {
            UnityEngine.Debug.LogError(errorMsg);
        }
    }

    //========== INITIALIZATION ==========
    IEnumerator InitializeGameRoot()
    {
        // Yielding the nested enumerator makes Unity finish the whole init sequence before this
        // coroutine resumes.
        yield return initAfterEveryManagerOptions();
        yield break;
    }

    private void loadSystemManager(CubeSavegame saveGame)
    {
        // The hashed strings are restored before the load event and the system load, so both run
        // with the saved strings in place.
        if (saveGame.hashIdStrings != null)
        {
            RENMETIX.HashId.deserializeStrings(saveGame.hashIdStrings);
        }

        World.Events.Trigger(new OnLoadGame { save = saveGame }, true);

        // A save without system data skips the system load entirely; the load event has still
        // fired.
        if (saveGame.systemSaveData != null)
        {
            // The raw byte array is wrapped in a stream and read together with the save's
            // serialized section table.
            System.IO.Stream systemsData = new System.IO.MemoryStream(saveGame.systemSaveData);
            World.Systems.load(systemsData, saveGame.serializedSections);
        }
    }

    static void validateCompiler()
    {
        uint compilerVersion = getCompilerVersion();
        // Compares against one fixed expected value and only logs the result; a mismatch is a
        // warning and never stops start-up.
        if (compilerVersion == 0x0B89_1139)
        {
            Debug.Log($"Compiler Version: {compilerVersion}");
        }
        else
        {
            Debug.LogWarning(
                $"Compiler Version mismatch. Expected version: {0x0B89_1139}, Actual version:{compilerVersion}");
        }
    }

    private void refreshChunkPropertyBlock()
    {
        ChunkMaterialSettingsSystem materialSettings = World.Systems.Get<ChunkMaterialSettingsSystem>();
        // Building parts register only their default, side and bottom texture-array indices, with
        // tiling, noise, mask and blend settings all zero or false.
        foreach (var kv in ItemTemplateManager.getAllBuildingParts())
        {
            // The material id is the building part's key in the lookup table, found by reverse
            // lookup from its template id and narrowed to a byte.
            byte id = (byte)buildingPartIdxLookupTable.getKeyByValue(kv.Value.id);
            materialSettings.registerMaterialSettings(id,
                                        kv.Value.buildingPart_txArrayIdx_default,
                                        kv.Value.buildingPart_txArrayIdx_side,
                                        kv.Value.buildingPart_txArrayIdx_bottom,
                                        false, false,
                                        0, 0, 0, 0, 0,
                                        0);
        }

        // Terrain templates register the full set of settings, including tiling, noise, mask
        // textures and blend smoothness.
        foreach (var kv in ItemTemplateManager.getAllTerrainTemplates())
        {
            byte id = (byte)terrainIdxLookupTable.getKeyByValue(kv.Value.id);
            TerrainBlockType tbb = (TerrainBlockType)kv.Value;
            materialSettings.registerMaterialSettings(id,
                                        tbb.txArrayIdx_default, tbb.txArrayIdx_side, tbb.txArrayIdx_bottom,
                                        tbb.useTextureTiling, tbb.useLayerNoise,
                                        tbb.txArrayIdx_default_msh, tbb.txArrayIdx_side_msh,
                                        tbb.txArrayIdx_sideEdgeMask, tbb.txArrayIdx_sideEdgeMask_msh,
                                        tbb.txArrayIdx_bottom_msh,
                                        tbb.blendSmoothness);
        }

        // This is the one shared property block: the three texture arrays are set on it, then
        // finalized after every template above has been registered.
        MaterialPropertyBlock propURP = ResourceDB.chunkPropertyBlock;
        propURP.SetTexture("_txA_albedo", ResourceDB.getTxArrayAlbedo().getTextureArray());
        propURP.SetTexture("_txA_edgeMask", ResourceDB.getTxArrayEdgeMask().getTextureArray());
        propURP.SetTexture("_txA_msh", ResourceDB.getTxArrayMsh().getTextureArray());
        World.Systems.Get<ChunkMaterialSettingsSystem>().finalizeMaterialSettings(propURP);

        // Each chunk known to the culling system is given the updated block, so already-spawned
        // chunks pick up the new settings.
        foreach (var kv in World.Systems.Get<ChunkCullingSystem>().getChunks())
        {
            kv.Key.applyPropertyBlock(ResourceDB.chunkPropertyBlock);
        }
    }

    public void queueLoadingScreenDestruction()
    {
        float fadeTimeMultiplier = 1.0f;
        // Two fades are chained: the foreground fades first, and its completion callback starts
        // the fade of the whole screen. The multiplier scales both timing arguments of both fades.
        ScreenFader.StartFade(loadingScreen.foreground.gameObject, 0.15f * fadeTimeMultiplier, 0.5f * fadeTimeMultiplier,
            false, () =>
            {
                ScreenFader.StartFade(loadingScreen.gameObject, 0.05f * fadeTimeMultiplier, 0.5f * fadeTimeMultiplier, false, () =>
                {
                    // Runs only after the second fade finishes; clearing the field afterwards
                    // drops the reference to the destroyed screen.
                    loadingScreen.destroy();
                    loadingScreen = null;
                });
            });


    }

    //========== PLUGIN CALLBACK BINDING ==========
    private static unsafe void RegisterPluginCallbacks()
    {
        // Each line hands one static handler to the matching registration function, mostly from
        // the same class; the benchmark chunk-generation hook is registered with a method of
        // GameRoot itself.
        ErrorMessageSystem.registerNativeErrorMessageCallback(ErrorMessageSystem.nativeErrorMessageCallback);

        InfoMessageSystem.registerNativeInfoMessageItemPickupCharacterCallback(InfoMessageSystem.nativeItemPickupCharacterInfoMessage);
        ChunkManager.registerNativeCB_flagChunkVisualsAsDirty(ChunkManager.nativeHandler_flagChunkVisualsAsDirty);

        ChunkManager.registerNativeCB_chunkRegisteredWithSimulation(ChunkManager.nativeHandler_chunkRegisteredWithSimulation);

        ChunkManager.registerNativeCB_chunkRegisteredWithRendering(ChunkManager.nativeHandler_chunkRegisteredWithRendering);

        BuildingManager.registerNativeCB_createDemolitionPlaceholder(BuildingManager.nativeHandler_createDemolitionPlaceholder);

        PowerGridFrame.energySystem_pfgHelper_perIteratedTransformerGroup(PowerGridFrame.nativeHelper_perIteratedTransformerGroup);
        EnergySystemManager.energySystem_pfgHelper_checkForConnectedHvgCB(EnergySystemManager.nativeHelper_checkForConnectedHvgCB);

        BuildingManager.registerNativeCB_superBuildingConstructionFinished(BuildingManager.nativeHandler_superBuildingConstructionFinished);
        BuildingManager.registerNativeCB_spawnShatterCube(BuildingManager.nativeHandler_spawnShatterCube);

        ChunkManager.registerNativeCB_queueDelayedVisualObjectSpawn(ChunkManager.nativeHandler_queueDelayedVisualObjectSpawn);
        ChunkManager.registerNativeCB_queueChunkGeneration(ChunkManager.nativeHandler_queueChunkGeneration);

        registerNativeCB_dbgPushChunkGenerationForBenchmarkTests(pushChunkGenerationForBenchmarkTests);

        NarrativeSystem.registerNativeCB_registerUnlockNarrativeTriggerCallback(NarrativeSystem.nativeUnlockNarrativeTriggerCallback);

        SkyPlatformFrame.registerOnSkyPlatformUpgradeCompleteCBCallback(SkyPlatformFrame.nativeOnSkyPlatformUpgradeCompleteCallback);

        ChunkManager.registerNativeCB_finishChunkMeshing(ChunkManager.nativeHandler_finishChunkMeshing);
    }

    //========== NATIVE INTERFACES ==========
    static unsafe void createNativeVoxelTiler(byte byteIdx, VoxelTilerProcessor voxelTilerLoader)
    {
        // The texture mapping array is pinned only for the duration of the call, so the pointer is
        // valid only inside the fixed block.
        var textures = voxelTilerLoader.getNativeTextureMapping();
        fixed (int* texPtr = textures)
        {
            chunks_createVoxelTiler(byteIdx, texPtr, (uint)textures.Length);
        }
    }

    private static unsafe int createNativeVoxelMesher(VoxelMesherProcessor.VoxelMesherOutput voxelMesherOutput, byte priority)
    {
        // The mesher is created from the terrain-to-mesh index map, the number of unique combined
        // meshes, the LOD count and the priority, and it returns an id.
        var terrainToMesh = voxelMesherOutput.terrainToMeshIdx;

        var id = -1;

        fixed (int* terrainPtr = terrainToMesh)
        {
            id = chunks_createVoxelMesher(terrainPtr, terrainToMesh.Length, voxelMesherOutput.uniqueCombinesMeshes.Count, voxelMesherOutput.lodCount, priority);
        }

        var tmpIndex = 0;
        // Meshes are added LOD by LOD, and the index restarts at zero for each LOD, so a mesh
        // keeps the same index at every LOD. For example, with 2 LODs and 3 meshes the calls are
        // (index 0..2, LOD 0) and then (index 0..2, LOD 1).
        for (var lod = 0; lod < voxelMesherOutput.lodCount; lod++)
        {
            tmpIndex = 0;
            //add meshes LOD by LOD to keep index id in line
            foreach (VoxelMesher.CombinedMesh mesh in voxelMesherOutput.uniqueCombinesMeshes)
            {
                VoxelMeshData data = mesh.mesh.GetLOD(lod);
                // Vertex, normal and triangle arrays stay pinned only while their pointers are
                // passed with their lengths.
                fixed (Vector3* posPtr = data.vertices, normalPtr = data.normals)
                {
                    fixed (int* trianglesPtr = data.triangles)
                    {
                        chunks_addVoxelMeshToMesher(id, tmpIndex, lod, posPtr, normalPtr, trianglesPtr, data.vertices.Length, data.triangles.Length);
                        tmpIndex++;
                    }
                }
            }
        }

        return id;
    }

    //========== TEARDOWN ==========
    private void OnApplicationQuit()
    {
        // A quit sends the quit event first and then runs the same teardown as leaving to the main
        // menu.
        World.Events.Trigger(new OnApplicationQuit(), false);
        exitToMainMenuCallback();
    }

    private void OnDestroy()
    {
        // Clearing the error subscription and shutting down the World happen before the native
        // array is released and the singleton is cleared.
        GlobalStateManager.hasRunAutoStartOnce = true;

        ErrorReporter.onError -= this.onError;

        World.Shutdown();
        World = null;

        // The native array is disposed only if it was allocated, so a second teardown or a
        // never-created array is skipped.
        if (powerlineRenderPointQueryArray.IsCreated)
        {
            powerlineRenderPointQueryArray.Dispose();
        }

        // With the singleton cleared, ExitToMainMenuCalled reports true and exitToMainMenuCallback
        // returns immediately.
        singleton = null;
    }

    public static GameRoot getSingleton()
    {
        return singleton;
    }

    public static bool ExitToMainMenuCalled
    {
        get
        {
            // A missing singleton counts as already exited, so callers can use this both before
            // start-up and after destruction.
            return singleton == null || singleton.exitToMainMenuCalled;
        }
    }

    //========== INGAME FUNCTIONS ==========
    private static void exitToMainMenuCallback()
    {
        // Both guards make the teardown run at most once per GameRoot. The flag is set before any
        // manager is destroyed, so a re-entrant call during teardown returns here.
        if (singleton == null) { return; }
        if (singleton.exitToMainMenuCalled) { return; }

        singleton.exitToMainMenuCalled = true;

        // Only a multiplayer client starts leaving the server; a host cleans up its own server
        // further down.
        if (singleton.isMultiplayerEnabled && !singleton.isHostMode) {
            GlobalStateManager.singleton.berylClient.initServerLeave();
        }

        HotkeyBar.gameExitCallback();

        // Managers and systems are torn down first, and the native plugin cleanup runs last.
        ChunkManager.destroy();
        CharacterManager.destroy();
        BuildingManager.Destroy();

        Destroy(singleton.screenPanelRaycaster);

        PollingSystem.PollingManager.Destroy();

        StreamingSystem.Destroy();
        TrainRenderSystem.Destroy();
        NarrativeSystem.Destroy();

        if (singleton.berylServer != null)
        {
            singleton.berylServer.cleanUp();
        }

        cleanupNativePlugin();
    }

    void dragMode_mouseDown(
                    Vector3Int worldBuildPos,
                    BuildingManager.BuildOrientation buildOrientationY,
                    Vector3Int placeholderSizeAfterRotation,
                    Quaternion buildOrientationUnlocked)
    {

        // A repeated mouse-down only logs these warnings and then overwrites the pending drag
        // state anyway.
        if (dragModeActive)
        {
            Debug.LogWarning("dragMode_mouseDown: drag mode already active.");
        }

        if (dragModeWaitingForTimer)
        {
            Debug.LogWarning("dragMode_mouseDown: drag mode already waiting for time threshold.");
        }

        // Mouse-down only arms the timer and backs up the start position; drag mode stays inactive
        // until dragMode_start copies this backup into dragStartPos.
        dragModeWaitingForTimer = true;
        dragModeActiveTimer = 0.0f;

        dragMode_worldBuildPosBackup = worldBuildPos;
        dragModeWorkingData.syncData.dragStartOrientationY = buildOrientationY;
        dragModeWorkingData.syncData.dragStartOrientationUnlocked = buildOrientationUnlocked;
        dragModeWorkingData.syncData.dragPlaceholderSizeAfterRotation = placeholderSizeAfterRotation;
    }

    void dragMode_start(BuildableObjectTemplate selectedItem_buildableObjectTemplate, int clientDragMode)
    {
        if (dragModeActive)
        {
            Debug.LogWarning("dragMode_start: drag mode already active.");
        }

        // The template and start position are stored, and the drag is switched on, before the
        // per-type branches run; even an unhandled drag type ends up active.
        dragMode_lastBot = selectedItem_buildableObjectTemplate;

        dragModeWorkingData.syncData.dragStartPos = dragMode_worldBuildPosBackup;
        dragModeActive = true;
        dragModeWaitingForTimer = false;

        if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_Line)
        {
            //  dont need to do anything here
        }
        else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_WallAndFloor)
        {
            // Wall lock is 1 when the character's yaw lies strictly between 45 and 135 or between
            // 225 and 315 degrees, otherwise 0. For example, a yaw of 90 gives 1, and 180 or
            // exactly 45 gives 0.
            float yRot = clientCharacter.renderCharacter.transform.rotation.eulerAngles.y % 360;
            if ((yRot > 45 && yRot < 135) || (yRot > 225 && yRot < 315))
            {
                dragModeWorkingData.syncData.dragWallLock = 1;
            }
            else
            {
                dragModeWorkingData.syncData.dragWallLock = 0;
            }
        }
        else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XZ_Slope)
        {
            /*  default */
            int dragModeSlope_yOrientation = 0;
            // Without rotation the slope uses orientation 0. Orientations 0 and 2 give wall lock
            // 0, and 1 and 3 give wall lock 1.
            if (selectedItem_buildableObjectTemplate.rotationAllowed)
            {
                dragModeSlope_yOrientation = (int)dragModeWorkingData.syncData.dragStartOrientationY;
            }

            if (dragModeSlope_yOrientation == 0 || dragModeSlope_yOrientation == 2)
            {
                dragModeWorkingData.syncData.dragWallLock = 0;
            }
            else
            {
                dragModeWorkingData.syncData.dragWallLock = 1;
            }
        }
        else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.XYZ_Pipes)
        {
            // A pitch near 90 or 270 degrees counts as vertical (mode 1). Otherwise the rotated
            // forward vector picks the mode: a yaw of 90 gives forward (1,0,0), whose |x| of 1
            // selects mode 0, and a yaw of 0 gives (0,0,1), which selects mode 2.
            if (!Mathf.Approximately(dragModeWorkingData.syncData.dragStartOrientationUnlocked.eulerAngles.x, 90.0f) &&
                !Mathf.Approximately(dragModeWorkingData.syncData.dragStartOrientationUnlocked.eulerAngles.x, 270.0f))
            {
                Vector3 dragModeOrientation = dragModeWorkingData.syncData.dragStartOrientationUnlocked *
                                            Vector3.forward;

                if (Mathf.Abs(dragModeOrientation.x) > 0.5f)
                {
                    dragPipeMode = 0;                   //Hor
                }
                else
                {
                    dragPipeMode = 2;                   //Meta
                }
            }
            else
            {
                dragPipeMode = 1;                   //Vert
                // Only the vertical pipe case sets wall lock, using the same yaw bands as the
                // other drag types.
                float yRot = clientCharacter.renderCharacter.transform.rotation.eulerAngles.y % 360;
                if ((yRot > 45 && yRot < 135) || (yRot > 225 && yRot < 315))
                {
                    dragModeWorkingData.syncData.dragWallLock = 1;
                }
                else
                {
                    dragModeWorkingData.syncData.dragWallLock = 0;
                }
            }
        }
        else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.OrientationSlope)
        {
            dragSlopeAngle = selectedItem_buildableObjectTemplate.dragModeOrientationSlope_planeAngleQuaternion;

            int dragModeOrientationSlope_yOrientation = 0;
            Quaternion dragModeOrientationSlope_unlockedOrientation = Quaternion.identity;

            // Templates that can tilt around X keep the full unlocked rotation and leave the y
            // orientation at 0; the others keep only the y orientation.
            if (selectedItem_buildableObjectTemplate.rotationAllowed)
            {
                if (!selectedItem_buildableObjectTemplate.canBeRotatedAroundXAxis)
                {
                    dragModeOrientationSlope_yOrientation = (int)dragModeWorkingData.syncData.dragStartOrientationY;
                }
                else
                {
                    dragModeOrientationSlope_unlockedOrientation = dragModeWorkingData.syncData.dragStartOrientationUnlocked;
                }
            }

            // The template modifier is added and wrapped to four steps. For example, orientation 3
            // with modifier 2 gives 5 % 4 = 1.
            dragModeWorkingData.syncData.dragSlopeOrientationY =
                (dragModeOrientationSlope_yOrientation +
                selectedItem_buildableObjectTemplate.dragModeOrientationSlope_yOrientationModifier) % 4;

            dragModeWorkingData.syncData.dragSlopeOrientationUnlocked = dragModeOrientationSlope_unlockedOrientation;
        }
        else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.Y_Line)
        {
            float yRot = clientCharacter.renderCharacter.transform.rotation.eulerAngles.y % 360;
            if ((yRot > 45 && yRot < 135) || (yRot > 225 && yRot < 315))
            {
                dragModeWorkingData.syncData.dragWallLock = 1;
            }
            else
            {
                dragModeWorkingData.syncData.dragWallLock = 0;
            }
        }
        else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.Line)
        {
            float yRot = clientCharacter.renderCharacter.transform.rotation.eulerAngles.y % 360;
            if ((yRot > 45 && yRot < 135) || (yRot > 225 && yRot < 315))
            {
                dragModeWorkingData.syncData.dragWallLock = 1;
            }
            else
            {
                dragModeWorkingData.syncData.dragWallLock = 0;
            }
        }
        else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.Plane)
        {
            //  dont need to do anything here
        }
        else if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.DataCables)
        {
            float yRot = clientCharacter.renderCharacter.transform.rotation.eulerAngles.y % 360;
            if ((yRot > 45 && yRot < 135) || (yRot > 225 && yRot < 315))
            {
                dragModeWorkingData.syncData.dragWallLock = 1;
            }
            else
            {
                dragModeWorkingData.syncData.dragWallLock = 0;
            }
        }
        else
        {
            Debug.LogWarning("MISSING IMPLEMENTATION!");
        }

        bool moveToBuildPos = true;

        if (selectedItem_buildableObjectTemplate.dragBuildType == BuildableObjectTemplate.DragBuildType.OrientationSlope)
        {
            // For X-rotatable orientation slopes the helper sits at the centre of the start cell.
            // For example, start (10,5,20) becomes (10.5,5.5,20.5).
            if (selectedItem_buildableObjectTemplate.canBeRotatedAroundXAxis)
            {
                dragHelperGO.transform.position = (Vector3)dragMode_worldBuildPosBackup + new Vector3(0.5f, 0.5f, 0.5f);
                moveToBuildPos = false;
            }
        }

        if (moveToBuildPos)
        {
            // Otherwise the helper is centred on the rotated footprint in X and Z at the start
            // height. For example, start (10,5,20) with size (3,1,2) gives (11.5,5,21).
            dragHelperGO.transform.position = dragMode_worldBuildPosBackup + new Vector3(
                dragModeWorkingData.syncData.dragPlaceholderSizeAfterRotation.x / 2.0f,
                0f,
                dragModeWorkingData.syncData.dragPlaceholderSizeAfterRotation.z / 2.0f);
        }
        dragHelperGO.gameObject.SetActive(true);
    }

    void dragMode_reset()
    {
        // The waiting flag and stored template are always cleared; the helper is disabled and
        // hidden only if a drag was actually active.
        dragModeWaitingForTimer = false;
        dragMode_lastBot = null;
        if (dragModeActive)
        {
            dragModeActive = false;
            dragHelperGO.disableAllCollider();
            dragHelperGO.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // The profiler marker scope covers the whole frame update and closes when the method
        // returns.
        using var _ = Markers.gameRootUpdate.Auto();
        updateInternal();
    }

    private void updateInternal()
    {
        // Before initialization finishes, only the load-progress event fires each frame; the rest
        // of the update waits until init is done and no exit has been requested.
        if(!_gameInitDone)
        {
            World.Events.Trigger(new OnGameLoadUpdate(), false);
        }

        if (!_gameInitDone || exitToMainMenuCalled)
        {
            return;
        }

        World.Events.Trigger(new OnUpdate { dt = Time.deltaTime }, true);

        using (Markers.debugFrameRenderUpdate.Auto())
            DebugFrame.renderUpdate();

        // The flag latches once a render character exists; after that its position and rotation
        // are cached every frame.
        if (!hasClientRenderCharacter && clientRenderCharacter != null)
        {
            hasClientRenderCharacter = true;
        }

        if (hasClientRenderCharacter)
        {
            Transform rct = clientRenderCharacter.transform;
            clientRenderCharacterPosition = rct.position;
            clientRenderCharacterRotation = rct.rotation;
        }

        if (debugTextEnabled)
        {
            refreshDebugText();
        }

        if (isHostMode && berylServer != null)
        {
            using (Markers.berylServerRenderUpdate.Auto())
                berylServer.renderUpdate(Time.unscaledDeltaTime);
        }

        // During catch-up or savegame creation the frame stops here, after the update event, debug
        // frame and server render update, so play time, autosave and all manager updates pause.
        switch(subState)
        {
            case GameSubState.CatchUp:
            case GameSubState.CreateSavegame:
                return;
        }

        // Play time advances by at most one second per frame and keeps the remainder. For example,
        // an accumulator at 0.98 plus 0.05 becomes 1.03, which adds a second and leaves 0.03.
        timer_passedGameTime += Time.unscaledDeltaTime;
        if (timer_passedGameTime >= 1.0f)
        {
            playedTime_totalSeconds += 1;
            timer_passedGameTime -= 1.0f;
            // Integer division of the total seconds by the constant, so the count only rises each
            // time a full interval has passed.
            finished30MinBlocks = (int)(playedTime_totalSeconds / TIME_SYSTEM_24H_IN_REAL_SECONDS);
        }

        timer_telemetryRegularUpdate += Time.unscaledDeltaTime;
        // Every 900 unscaled seconds a stats snapshot is sent and the timer restarts at zero,
        // which drops any overshoot.
        if (timer_telemetryRegularUpdate >= 900)
        {
            long totalBuildingCount = 0, totalBuildingHealth = 0;
            int[] analyticsCountBuffer = new int[BuildableObjectTemplate.MAX_ANALYTICS_COUNTER_CATEGORIES];
            BuildingManager.buildingManager_populateBuildingStats(ref totalBuildingCount, ref totalBuildingHealth, analyticsCountBuffer, (uint)analyticsCountBuffer.Length);

            long totalChunkCount = ChunkManager.getAmountOfExistingChunks();

            // The reported frame rate is the rounded inverse of the smoothed frame time. For
            // example, an average of 0.02 seconds gives 50.
            long fps = Mathf.RoundToInt(1.0f / telemetry_fpsAvg_deltaTime);

            FoundryParadoxWrapper.sendRegularUpdate(totalBuildingCount, totalBuildingHealth, totalChunkCount, fps, analyticsCountBuffer);
            timer_telemetryRegularUpdate = 0;
        }
        // An exponential moving average with weight 0.05. For example, an average of 0.02 with a
        // frame of 0.04 becomes 0.021.
        telemetry_fpsAvg_deltaTime += (Time.unscaledDeltaTime - telemetry_fpsAvg_deltaTime) * 0.05f;

        // Host-only managers
        if (isHostMode)
        {
            using (Markers.chunkManagerHostOnlyCheckNewCreations.Auto())
                ChunkManager.hostOnly_checkNewChunkCreations();

            // Autosave timer
            if (GlobalStateManager.getAutosaveInterval() > 0)
            {
                if (timeSinceLastAutoSave > GlobalStateManager.getAutosaveInterval())
                {
                    if (AutosavePrompt.singleton != null)
                        AutosavePrompt.singleton.BeginCountdown();
                    else
                        QueueAutosave();

                    timeSinceLastAutoSave = 0.0f;
                }
            }

            timeSinceLastAutoSave += Time.deltaTime;

            if (isMultiplayerEnabled)
            {
                // Ping times go out once the timer reaches five seconds; the check comes before
                // the increment, so the first distribution is about five seconds after hosting
                // starts.
                if (pingDistributionTimer >= 5.0f)
                {
                    berylServer.distributePingTimes();
                    pingDistributionTimer = 0.0f;
                }

                pingDistributionTimer += Time.deltaTime;
            }
        }

        using (Markers.nativeRenderUpdate.Auto())
            nativeRenderUpdate();

        using (Markers.chunkManagerRenderUpdate.Auto())
        {
            WorldGenTestSystem wgt = World.Systems.Get<WorldGenTestSystem>();
            // The world-generation test camera takes precedence as the chunk streaming centre.
            // With neither it nor a render character, no recentring happens, but the chunk render
            // update still runs.
            if (wgt.getIsEnabled()
                && wgt.tryGetCameraPosition(out Vector3 pos))
            {
                ChunkManager.updateRenderChunksBasedOnPosition(pos);
            }
            else if(clientRenderCharacter != null)
            {
                ChunkManager.updateRenderChunksBasedOnPosition(clientRenderCharacter.transform.position);
            }

            ChunkManager.renderUpdate();
        }

        using (Markers.buildingManagerRenderUpdate.Auto())
            BuildingManager.renderUpdate();

        using (Markers.characterManagerRenderUpdate.Auto())
            CharacterManager.renderUpdate();

        using (Markers.clientActionSystemRenderUpdate.Auto())
            ClientActionSystem.renderUpdate();

        using (Markers.taskSystemRenderUpdate.Auto())
            TaskSystem.renderUpdate();

        // Lockstep runs after the manager render updates, and delayed visual spawns and
        // dirty-chunk refreshes follow it.
        using (Markers.lockStepFrameUpdate.Auto())
            lockstep_frameUpdate();

        using (Markers.spawnDelayedVisualObjects.Auto())
            ChunkManager.spawnDelayedVisualObjects();

        using (Markers.chunkManagerRefreshDirtyChunks.Auto())
            ChunkManager.refreshDirtyChunks();

        // Conveyor and other building rendering, and client updates, run only once a client
        // character exists.
        if (clientCharacter != null)
        {
            handleNativeRendering();
            handleClientUpdates();
        }
    }

    private void handleNativeRendering()
    {
        // Each building render pass has its own profiler marker, and the passes run in a fixed
        // order: conveyors, assembly lines, minecarts, freight containers, then managed objects.
        using (Markers.buildingManagerRenderConveyorItems.Auto())
            BuildingManager.renderConveyorItems();

        using (Markers.buildingManagerRenderAssemblyLineItems.Auto())
            BuildingManager.renderAssemblyLineItems();

        using (Markers.buildingManagerRenderMineCarts.Auto())
            BuildingManager.renderMinecarts();

        using (Markers.buildingManagerRenderFreightContainers.Auto())
            BuildingManager.renderFreightContainers();

        using (Markers.buildingManagerRenderManagedGameObjects.Auto())
            BuildingManager.handleManagedGameObjects();
    }
}
