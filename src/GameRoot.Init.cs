/*
 * Builds a game session from the scene-load data as one coroutine, stepping through the loading
 * screen and yielding a frame between steps so the screen can redraw. It first registers every
 * world system in a fixed order. It then rebuilds the index tables that map saved numeric indices
 * to content ids, so saved data keeps pointing at the same templates while templates added since
 * the save get free indices. Next it starts the native plugin and feeds it audio, strings,
 * meshers, terrain, ores, reservoirs and biomes, followed by the managers and UI frames. It waits
 * for chunks, queued events and streaming to settle, then starts the host server or replays
 * buffered client ticks, and finally notifies listeners. Later steps depend on earlier ones, such
 * as native registration reading the lookup tables and system lookups needing the registration
 * block.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Text;
using TMPro;
using MessagePack;
using System.Linq;
using System.IO;
using NGettext;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using RENMETIX;
using CubeFactory.DayNightCycle;
using Beryl;
using ComputeRendering;

using Debug = UnityEngine.Debug;

public partial class GameRoot : MonoBehaviour
{
    /// <summary>
    /// Runs as a Unity coroutine. Each `yield return null` resumes on the next frame, so the long
    /// loading work is split across frames rather than blocking one.
    /// </summary>
    private IEnumerator initAfterEveryManagerOptions()
    {
        // Chunk view distance used by the lightmap system and ChunkManager.Init. It is the default
        // distance plus the user's terrain render distance setting, so a default of 8 and a
        // setting of 4 gives 12.
        int extendedChunkDistance = GlobalStateManager.DefaultChunkViewDistance + GlobalStateManager.getSettingsData().terrainRenderDistance;

        // The scene-load data is fetched once here. Every later savegame, host or multiplayer
        // decision in this method reads this local copy.
        GlobalStateManager.GameSceneLoadData gameInitData = GlobalStateManager.getAndClearDataForNextGameSceneLoad();
        this.isDebugMode = gameInitData.savegame.isDebug; //required to be delegated especially for native library.
        this.isHostMode = gameInitData.isHost;
        this.isMultiplayerEnabled = gameInitData.isMultiplayer;

        // Cached once and used for the many client-only and server-only branches below. Some
        // branches read GlobalStateManager.isDedicatedServer directly instead of this local copy.
        bool isDedicatedServer = GlobalStateManager.isDedicatedServer;

        // The using scope keeps the profiling marker around system registration only, not around
        // the later loading steps.
        using (Markers.addSystemsToSystemManager.Auto()) {
            //init c3 world and initial sequence
            World = new RENMETIX.World();

            //C3 Systems // Order is important. 
            var systems = World.Systems;
            systems.Add<RPCDispatchSystem>(new RPCDispatchSystem()); // RPCDispatchSystem always needs to be first. This may contain other systems down the line.
            // The RPC system is told whether this instance hosts, using the field set just above,
            // so the host flags must be assigned before this point.
            systems.Add<RPCSystem>(new RPCSystem(isHostMode));
            systems.Add<JobSystem>(new JobSystem());
            systems.Add<BuildableEntityEventDispatchingSystem>(new BuildableEntityEventDispatchingSystem());

            // Ownership is split by role: only the host gets the server-side ownership and server
            // tools systems. Every instance, including the host, gets the client-side ownership
            // system added below.
            if (GameRoot.IsHostMode) {
                systems.Add<EntityOwnershipServerSystem>(new EntityOwnershipServerSystem());
                systems.Add<ServerToolsSystem>(new ServerToolsSystem());
            }

            // Client tools exist only when a local player can act, so a dedicated server skips
            // them.
            if (!GlobalStateManager.isDedicatedServer) {
                systems.Add<ClientToolsSystem>(new ClientToolsSystem());
            }

            systems.Add<EntityOwnershipClientSystem>(new EntityOwnershipClientSystem());

            systems.Add<LoadBalancingSystem>(new LoadBalancingSystem());

            // Occlusion culling is switched off by the app config flag or on a dedicated server.
            // The rendering system below receives only the config flag, without the
            // dedicated-server check.
            bool isOcclusionCullingEnabled = !AppCFG.disable_occlusion_culling && !GlobalStateManager.isDedicatedServer;
            systems.Add<OcclusionCullingSystem>(new OcclusionCullingSystem(isOcclusionCullingEnabled));
            systems.Add<CameraFrustumSystem>(new CameraFrustumSystem());
            systems.Add<ChunkCullingSystem>(new ChunkCullingSystem());
            systems.Add<LongChunkSystem>(new LongChunkSystem());

            systems.Add<GameObjectPoolSystem>(new GameObjectPoolSystem());

            systems.Add<ButtonAnimatorSystem>(new ButtonAnimatorSystem());
            systems.Add<ShatterCubeSystem>(new ShatterCubeSystem(ResourceDB.shatterCube));

            if (!GlobalStateManager.isDedicatedServer) {
                // The lightmap system gets the extended view distance computed at the start, so it
                // covers the same radius the chunk manager uses for viewing.
                systems.Add<ChunkLightmapSystem>(new ChunkLightmapSystem(extendedChunkDistance));
            }

            systems.Add<ChunkTrimSystem>(new ChunkTrimSystem());
            systems.Add<ChunkMaterialSettingsSystem>(new ChunkMaterialSettingsSystem());

            systems.Add<DebugKeySystem>(new DebugKeySystem());
            systems.Add<TotalPlaytimeTrackingSystem>(new TotalPlaytimeTrackingSystem());
            systems.Add<RenderingSystem>(new RenderingSystem(!AppCFG.disable_occlusion_culling, AppCFG.enable_compute_rendering_profiling));
            systems.Add<SetupRenderingSystem>(new SetupRenderingSystem());

            systems.Add<VisualSMInitializerSystem>(new VisualSMInitializerSystem());
            systems.Add<ParticleLodSystem>(new ParticleLodSystem());
            systems.Add<AudioCullingSystem>(new AudioCullingSystem());

            systems.Add<StreamingSystemEditor>(new StreamingSystemEditor());
            systems.Add<WorldSpacePanelUpdateSystem>(new WorldSpacePanelUpdateSystem());

            systems.Add<DecorRenderingSystem>(new DecorRenderingSystem());

            systems.Add<WorldGenTestSystem>(new WorldGenTestSystem());

            systems.Add<ResolutionChangeListenerSystem>(new ResolutionChangeListenerSystem());

            systems.Add<LiquidSystem>(new LiquidSystem());
            systems.Add<LiquidMapUpdatingSystem>(new LiquidMapUpdatingSystem());

            systems.Add<OrePatchAndReservoirScanMeshingSystem>(new OrePatchAndReservoirScanMeshingSystem());
            systems.Add<HighlighterBoxSystem>(new HighlighterBoxSystem());
            systems.Add<SkyPlatformProfilingSystem>(new SkyPlatformProfilingSystem());
            // Ghost serving runs only on the host, while playback and recording run on any
            // instance with a local player. A listen host therefore gets all three and a dedicated
            // server gets only the server system.
            if (isHostMode) {
                systems.Add<NetworkGhostServerSystem>(new NetworkGhostServerSystem(AppCFG.network_ghosts_enable_local_debugging));
            }
            if (!isDedicatedServer) {
                systems.Add<NetworkGhostPlaybackSystem>(new NetworkGhostPlaybackSystem());
                systems.Add<NetworkGhostRecordingSystem>(new NetworkGhostRecordingSystem());
            }

            if (!isDedicatedServer) {
                systems.Add<BackendTextureStreamingSystem>(new BackendTextureStreamingSystem());
                // Scan indicators and the handheld screen below are built from resource type lists
                // kept on ScannableRegistrationSystem, which is itself added only on non-dedicated
                // instances.
                systems.Add<ScanIndicatorSystem>(new ScanIndicatorSystem(ScannableRegistrationSystem.SCAN_INDICATOR_RESOURCE_TYPES));
            }

            systems.Add<LiquidMeshingSystem>(new LiquidMeshingSystem());

            systems.Add<MapLayerSystem>(new MapLayerSystem()); // needed for the map init

            systems.Add<ValidateLockstepEventsSystem>(new ValidateLockstepEventsSystem());

            if (!isDedicatedServer) {
                // Visibility batching and liquid rendering draw to the screen, so a dedicated
                // server leaves them out.
                systems.Add<VisibilityBatchSystem>(new VisibilityBatchSystem());
                systems.Add<LiquidRenderSystem>(new LiquidRenderSystem());
            }

            systems.Add<EnvironmentSystem>(new EnvironmentSystem());
            systems.Add<AssemblyLineObjectColliderSystem>(new AssemblyLineObjectColliderSystem());

            systems.Add<PatriksSystem>(new PatriksSystem());

            systems.Add<OreVeinStampingSystem>(new OreVeinStampingSystem());
            systems.Add<TerrainSimpleMeshingSystem>(new TerrainSimpleMeshingSystem());
            systems.Add<OreVeinSpawningSystem>(new OreVeinSpawningSystem());
            systems.Add<OreVeinScanMeshingSystem>(new OreVeinScanMeshingSystem());
            systems.Add<ScannedChunkTrackingSystem>(new ScannedChunkTrackingSystem());

            if (!isDedicatedServer) {
                systems.Add<AtmosTuningSystem>(new AtmosTuningSystem());
                systems.Add<ScanningEffectSystem>(new ScanningEffectSystem());
                systems.Add<ScanningHandheldScreenSystem>(new ScanningHandheldScreenSystem(ScannableRegistrationSystem.SCAN_HANDHELD_SCREEN_RESOURCE_TYPES));

                systems.Add<ScannableTrackingSystem>(new ScannableTrackingSystem(AppCFG.unlock_all_scannables));
                systems.Add<ScannableRegistrationSystem>(new ScannableRegistrationSystem());
            }

            systems.Add<RaycastHelperSystem>(new RaycastHelperSystem());

            systems.Add<DecorationSystem>(new DecorationSystem());
            // The decor generator receives the visual variations manager from ItemTemplateManager.
            // Ore types registered later also attach their surface decor to this same system
            // instance.
            systems.Add<WorldDecorGenerationSystem>(new WorldDecorGenerationSystem(ItemTemplateManager.visualVariationsManager));

            systems.Add<DearImGuiBindingSystem>(new DearImGuiBindingSystem());
            systems.Add<ProfilerDiagnosticsSystem>(new ProfilerDiagnosticsSystem());
            systems.Add<ScreenPanelManagerStreamingSystem>(new ScreenPanelManagerStreamingSystem());
            systems.Add<BuildableObjectsByIdentifierProfilingSystem>(new BuildableObjectsByIdentifierProfilingSystem());
            systems.Add<BuildableObjectsByTypeProfilingSystem>(new BuildableObjectsByTypeProfilingSystem());
            systems.Add<DataStructureProfilingSystem>(new DataStructureProfilingSystem());
            systems.Add<GameObjectPoolProfilingSystem>(new GameObjectPoolProfilingSystem());
            systems.Add<AssetManagerInspectorSystem>(new AssetManagerInspectorSystem());
            systems.Add<AssetProcessorManagerInspectorSystem>(new AssetProcessorManagerInspectorSystem());
            systems.Add<RENMETIX.ModKit.ModManagerInspectorSystem>(new RENMETIX.ModKit.ModManagerInspectorSystem());
            systems.Add<ChunkCellDebugSystem>(new ChunkCellDebugSystem());
            systems.Add<OreVeinDebuggingSystem>(new OreVeinDebuggingSystem());

            systems.Add<FactoryLiveEditingSystem>(new FactoryLiveEditingSystem());
            systems.Add<RENMETIX.ScriptedSequence.SequencePlaybackSystem>(new RENMETIX.ScriptedSequence.SequencePlaybackSystem());

            systems.Add<EnvironmentEffectSpawningSystem>(new EnvironmentEffectSpawningSystem());

            systems.Add<DesyncDebugSystem>(new DesyncDebugSystem());

            systems.Add<BerylProfilingSystem>(new BerylProfilingSystem());

            systems.Add<TintableObjectPatchingSystem>(new TintableObjectPatchingSystem());

            // Exactly one of the two branches runs. A dedicated server gets only the pausing
            // system, which is later handed the network server. Every other instance gets the
            // animation, post-processing and visual systems that need a screen.
            if (isDedicatedServer) {
                systems.Add<DedicatedServerPausingSystem>(new DedicatedServerPausingSystem());
            } else {
                systems.Add<FollowerSystem>(new FollowerSystem());

                systems.Add<GpuProfilingSystem>(new GpuProfilingSystem());
                systems.Add<DebugRaycastSelectSystem>(new DebugRaycastSelectSystem());
                systems.Add<LoaderAnimationSystem>(new LoaderAnimationSystem());
                systems.Add<AL_ProducerAnimationSystem>(new AL_ProducerAnimationSystem());
                systems.Add<AL_PainterAnimationSystem>(new AL_PainterAnimationSystem());
                systems.Add<WindowMergingSystem>(new WindowMergingSystem());
                systems.Add<VisibilityBatchJobQueuingSystem>(new VisibilityBatchJobQueuingSystem());
                systems.Add<StrainedPowerWidgetAnimationSystem>(new StrainedPowerWidgetAnimationSystem());
                systems.Add<TerrainTJunctionPostProcessingSystem>(new TerrainTJunctionPostProcessingSystem());
                systems.Add<RefractionPostProcessingSystem>(new RefractionPostProcessingSystem());
                systems.Add<TranslucencySystem>(new TranslucencySystem());
                systems.Add<DitheringSystem>(new DitheringSystem());
                systems.Add<PipeFlowVisualSystem>(new PipeFlowVisualSystem());

                systems.Add<PowerLineStreamingSystem>(new PowerLineStreamingSystem());
            }

            // Pool regeneration and deferred destruction come after all explicitly listed gameplay
            // and visual systems, so they are placed after the systems that request objects or
            // mark them for destruction.
            systems.Add<GameObjectPoolRegenerationSystem>(new GameObjectPoolRegenerationSystem());
            systems.Add<DeferredObjectDestructionSystem>(new DeferredObjectDestructionSystem());

            // Systems marked by attribute are appended after the explicit list. Simulation systems
            // come first, then client systems on any non-dedicated instance, which keeps them
            // ahead of the end-of-frame load balancer.
            systems.AddSystemsWithAttribute<AddSystemToGameSimulation>();
            if (!GlobalStateManager.isDedicatedServer) {
                systems.AddSystemsWithAttribute<AddSystemToGameClient>();
            }
            // The end-of-frame load balancer is added after the simulation and client systems, so
            // it sits after them in the registration order. Only the editor attribute systems
            // follow it.
            systems.Add<LoadBalancingEndOfFrameSystem>(new LoadBalancingEndOfFrameSystem());

            // Editor systems are appended last, after the end-of-frame balancer, and they are
            // added on every instance type.
            systems.AddSystemsWithAttribute<AddSystemToEditor>();
        }

        //Make sure all registered systems are treated correctly by C3
        World.Systems.PostProcess();

        // The highlighter system is fetched only after PostProcess, because the registry is
        // finalized there.
        highlighterBoxSystem = World.Systems.Get<HighlighterBoxSystem>();

        // One counter shared by the lookup table loops below, each of which resets it to zero.
        int i;

        // Object pools are registered before the raycast queue is cleared and before UI or chunk
        // setup, which use pooled objects later in the load.
        registerObjectPools();

        RaycastQueueManager.Clear();

        // Buffer for interactable-object raycast hits with a fixed capacity of 16 entries.
        this.hitResults_interactableObjects = new RaycastHit[16];
        GlobalStateManager.setDefaultUICanvas(this.uiCanvas_default, this.uiCanvas_alwaysOnTop);
        this.uiText_demolitionMode.gameObject.SetActive(false);
        this.uiText_freeMode.gameObject.SetActive(false);

        this.serverConnectionLostFrame.SetActive(false);

        // Desync settings are copied from the load data onto the singleton before the native
        // plugin is initialized. The plugin call later passes the UseDesyncDebugging,
        // UseVerboseDesyncChecks and UseLowPerformanceDesyncDebugChecks values.
        GameRoot.singleton.sessionDesyncSettings.useDesyncDebugging = gameInitData.useDesyncDebugging;
        GameRoot.singleton.sessionDesyncSettings.useLowPerformanceDesyncDebugChecks = gameInitData.useLowPerformanceDesyncChecks;
        GameRoot.singleton.sessionDesyncSettings.useVerboseDesyncChecks = gameInitData.useVerboseDesyncChecks;

        // The load-started event is triggered with triggerInstantly false. The load-completed
        // event at the end uses true.
        World.Events.Trigger(new OnGameLoadStarted() {
            isFirstGameStart = gameInitData.savegame.isFirstGameStart
        }, triggerInstantly: false);

        // Only loaded games log their save changelist next to the running build revision. A first
        // start has no earlier build to compare against.
        if (gameInitData.savegame.isFirstGameStart == false) {
            Debug.Log("Loading savegame (CL: " + gameInitData.savegame.gameVersion_cl + "), on version " + BuildInfo.kRevision + ".");
        }

        // Each loading step follows the same pattern: advanceStep shows the localized step text,
        // then one frame is yielded so the screen can redraw before the heavy work.
        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_INIT_LOOKUP_TABLES", "Initialize lookup tables..."), "Initialize lookup tables...");
        yield return null;

        /********************
         * init lookup tables
         *************************/
        /// terrain table
        for (i = 0; i < gameInitData.savegame.terrainIdxLookupTable.Length; ++i) {
            if (ItemTemplateManager.getTerrainBlockTemplate((ulong)gameInitData.savegame.terrainIdxLookupTable[i]) != null) {                
                terrainIdxLookupTable.addFixed(i, (ulong) gameInitData.savegame.terrainIdxLookupTable[i]);
            } else {
                if (gameInitData.savegame.terrainIdxLookupTable[i] != 0) {
                    Debug.LogWarning("TerrainLookupTable: Missing TBT (" + (ulong)gameInitData.savegame.terrainIdxLookupTable[i] + ")");
                } 
            }
        }

        // Every current terrain template not yet pinned is then added, so templates newer than the
        // save also get an index. This runs after the pinning loop so new entries cannot take a
        // saved index.
        foreach (KeyValuePair<ulong, TerrainBlockType> kvp in ItemTemplateManager.getAllTerrainTemplates()) {
            terrainIdxLookupTable.addIfMissing(kvp.Value.id);
        }
        /// liquid table
        for (i = 0; i < gameInitData.savegame.liquidIdxLookupTable.Length; ++i) {
            if (AssetManager.tryGetAsset((ulong)gameInitData.savegame.liquidIdxLookupTable[i], out LiquidTemplate liquid)) {                
                liquidIdxLookupTable.addFixed(i, (ulong)gameInitData.savegame.liquidIdxLookupTable[i]);
            } else {
                if (gameInitData.savegame.liquidIdxLookupTable[i] != 0) {
                    Debug.LogWarning("LiquidLookupTable: Missing TBT (" + (ulong)gameInitData.savegame.liquidIdxLookupTable[i] + ")");
                }
            }
        }

        foreach (KeyValuePair<ulong, LiquidTemplate> kvp in AssetManager.getAllAssetsOfType<LiquidTemplate>()) {
            liquidIdxLookupTable.addIfMissing(kvp.Value.id);
        }

        /// building part table
        for (i = 0; i < gameInitData.savegame.buildingPartIdxLookupTable.Length; ++i) {
            if (ItemTemplateManager.getBuildingPartTemplate((ulong)gameInitData.savegame.buildingPartIdxLookupTable[i]) != null) {
                buildingPartIdxLookupTable.addFixed(i, (ulong)gameInitData.savegame.buildingPartIdxLookupTable[i]);
            } else {
                if (gameInitData.savegame.buildingPartIdxLookupTable[i] != 0) {
                    Debug.LogWarning("BuildingPartLookupTable: Missing BOT (" + (ulong)gameInitData.savegame.buildingPartIdxLookupTable[i] + ")");
                }
            }
        }

        foreach (KeyValuePair<ulong, BuildableObjectTemplate> kvp in ItemTemplateManager.getAllBuildingParts()) {
            buildingPartIdxLookupTable.addIfMissing(kvp.Value.id);
        }

        /// running idx tables
        foreach (ElementTemplate element in ItemTemplateManager.getAllElementTemplates().Values) {
            element.resetRunningIdxValues();
        }

        // Saved element indices are restored only for templates that still exist, and each one is
        // written both to the template and to the table at the same index.
        foreach (KeyValuePair<ulong, int> kvp in gameInitData.savegame.runningIdxTableData.dict_runningIdxTable_elementTemplates_all) {
            ElementTemplate element = ItemTemplateManager.getElementTemplate(kvp.Key);
            if (element == null) {
                continue;
            }
            element._runningTypeIdx_all = kvp.Value;
            RunningIdxTable_elementTemplates_all.addFixed(kvp.Value, element);
        }

        // Any element still at -1 gets the next free index. If addIfMissing reports failure, the
        // error is logged and loading carries on.
        foreach (ElementTemplate element in ItemTemplateManager.getAllElementTemplates().Values) {
            if (element._runningTypeIdx_all == -1 && !RunningIdxTable_elementTemplates_all.addIfMissing(element, out element._runningTypeIdx_all)) {
                Debug.LogError("init.running_idx_table error (" + RunningIdxTable_elementTemplates_all.tableName + ").");
            }
        }

        foreach (ItemTemplate item in ItemTemplateManager.getAllItemTemplates().Values) {
            item.resetRunningIdxValues();
        }

        foreach (KeyValuePair<ulong, int> kvp in gameInitData.savegame.runningIdxTableData.dict_runningIdxTable_itemTemplates_all) {
            ItemTemplate item = ItemTemplateManager.getItemTemplate(kvp.Key);
            if (item == null) {
                continue;
            }
            item._runningTypeIdx_all = kvp.Value;
            RunningIdxTable_itemTemplates_all.addFixed(kvp.Value, item);
        }

        foreach (ItemTemplate item in ItemTemplateManager.getAllItemTemplates().Values) {
            // Unlike elements, items flagged skipForRunningIdxGeneration get no new index. They
            // can still keep one restored from the savegame above.
            if (!item.skipForRunningIdxGeneration && item._runningTypeIdx_all == -1 && !RunningIdxTable_itemTemplates_all.addIfMissing(item, out item._runningTypeIdx_all)) {
                Debug.LogError("init.running_idx_table error (" + RunningIdxTable_itemTemplates_all.tableName + ").");
            }
        }

        // Buildable objects have three index spaces: all objects, power sources and transformers.
        // All three are restored from their own savegame dictionaries before any new index is
        // given out.
        foreach (BuildableObjectTemplate buildableObject in ItemTemplateManager.getAllBuildableObjectTemplates().Values) {
            buildableObject.resetRunningIdxValues();
        }
        
        foreach (KeyValuePair<ulong, int> kvp in gameInitData.savegame.runningIdxTableData.dict_runningIdxTable_buildableObjects_all) {
            BuildableObjectTemplate buildableObject = ItemTemplateManager.getBuildableObjectTemplate(kvp.Key);
            if (buildableObject == null) {
                continue;
            }
            buildableObject._runningTypeIdx_all = kvp.Value;
            RunningIdxTable_buildableObjects_all.addFixed(kvp.Value, buildableObject);
        }

        foreach (KeyValuePair<ulong, int> kvp in gameInitData.savegame.runningIdxTableData.dict_runningIdxTable_buildableObjects_energyProducer) {
            BuildableObjectTemplate buildableObject = ItemTemplateManager.getBuildableObjectTemplate(kvp.Key);
            if (buildableObject == null) {
                continue;
            }
            buildableObject._runningTypeIdx_energyProducer = kvp.Value;
            RunningIdxTable_buildableObjects_energyProducer.addFixed(kvp.Value, buildableObject);
        }

        foreach (KeyValuePair<ulong, int> kvp in gameInitData.savegame.runningIdxTableData.dict_runningIdxTable_buildableObjects_transformer) {
            BuildableObjectTemplate buildableObject = ItemTemplateManager.getBuildableObjectTemplate(kvp.Key);
            if (buildableObject == null) {
                continue;
            }
            buildableObject._runningTypeIdx_transformer = kvp.Value;
            RunningIdxTable_buildableObjects_transformer.addFixed(kvp.Value, buildableObject);
        }

        // New indices are given only to objects not flagged to skip. The power-source table takes
        // only POWER_SOURCE sub types and the transformer table only TRANSFORMER sub types, so an
        // object can hold an index in the general table and in at most one power table.
        foreach (BuildableObjectTemplate buildableObject in ItemTemplateManager.getAllBuildableObjectTemplates().Values) {
            if (buildableObject.skipForRunningIdxGeneration == false) {
                if (buildableObject._runningTypeIdx_all == -1 && !RunningIdxTable_buildableObjects_all.addIfMissing(buildableObject, out buildableObject._runningTypeIdx_all)) {
                    Debug.LogError("init.running_idx_table error (" + RunningIdxTable_buildableObjects_all.tableName + ").");
                }

                if (buildableObject.powerSubType == BuildableObjectTemplate.BuildableObjectPowerSubType.POWER_SOURCE && buildableObject._runningTypeIdx_energyProducer == -1 && !RunningIdxTable_buildableObjects_energyProducer.addIfMissing(buildableObject, out buildableObject._runningTypeIdx_energyProducer)) {
                    Debug.LogError("init.running_idx_table error (" + RunningIdxTable_buildableObjects_energyProducer.tableName + ").");
                }

                if (buildableObject.powerSubType == BuildableObjectTemplate.BuildableObjectPowerSubType.TRANSFORMER && buildableObject._runningTypeIdx_transformer == -1 && !RunningIdxTable_buildableObjects_transformer.addIfMissing(buildableObject, out buildableObject._runningTypeIdx_transformer)) {
                    Debug.LogError("init.running_idx_table error (" + RunningIdxTable_buildableObjects_transformer.tableName + ").");
                }
            }
        }

        // Crafting recipes and, below, crafting tags follow the same reset, restore from savegame,
        // then fill-missing order as elements.
        foreach (CraftingRecipe recipe in ItemTemplateManager.getAllCraftingRecipes().Values) {
            recipe.resetRunningIdxValues();
        }

        foreach (KeyValuePair<ulong, int> kvp in gameInitData.savegame.runningIdxTableData.dict_runningIdxTable_craftingRecipes_all) {
            CraftingRecipe craftingRecipe = ItemTemplateManager.getCraftingRecipeById(kvp.Key);
            if (craftingRecipe == null) {
                continue;
            }
            craftingRecipe._runningTypeIdx_all = kvp.Value;
            RunningIdxTable_craftingRecipes_all.addFixed(kvp.Value, craftingRecipe);
        }

        foreach (CraftingRecipe recipe in ItemTemplateManager.getAllCraftingRecipes().Values) {
            if (recipe._runningTypeIdx_all == -1 && !RunningIdxTable_craftingRecipes_all.addIfMissing(recipe, out recipe._runningTypeIdx_all)) {
                Debug.LogError("init.running_idx_table error (" + RunningIdxTable_craftingRecipes_all.tableName + ").");
            }
        }

        foreach (CraftingTag tag in ItemTemplateManager.getAllCraftingTags().Values) {
            tag.resetRunningIdxValues();
        }

        foreach (KeyValuePair<ulong, int> kvp in gameInitData.savegame.runningIdxTableData.dict_runningIdxTable_craftingTags_all) {
            CraftingTag craftingTag = ItemTemplateManager.getCraftingTag(kvp.Key);
            if (craftingTag == null) {
                continue;
            }
            craftingTag._runningTypeIdx_all = kvp.Value;
            RunningIdxTable_craftingTags_all.addFixed(kvp.Value, craftingTag);
        }

        foreach (CraftingTag tag in ItemTemplateManager.getAllCraftingTags().Values) {
            if (tag._runningTypeIdx_all == -1 && !RunningIdxTable_craftingTags_all.addIfMissing(tag, out tag._runningTypeIdx_all)) {
                Debug.LogError("init.running_idx_table error (" + RunningIdxTable_craftingTags_all.tableName + ").");
            }
        }

        // assign the data signal ids
        foreach (DataSignalTemplate template in ItemTemplateManager.getAllDataSignalTemplates().Values) {
            template.resetRunningIdxValues();
        }
        // A saved data signal key is checked against three template kinds, with data signal
        // templates taking precedence over items and items over elements. If a key matches none,
        // it is dropped and its saved index stays unused.
        foreach (KeyValuePair<ulong, int> kvp in gameInitData.savegame.runningIdxTableData.dict_runningIdxTable_dataSignals_all) 
        {
            DataSignalTemplate dataSignalTemplate = ItemTemplateManager.getDataSignalTemplate(kvp.Key);
            ElementTemplate elementTemplate = ItemTemplateManager.getElementTemplate(kvp.Key);
            ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(kvp.Key);
            if (dataSignalTemplate != null)
            {
                dataSignalTemplate._dataSignalIdx_all = kvp.Value;
                RunningIdxTable_dataSignals_all.addFixed(kvp.Value, dataSignalTemplate);
            }
            else if (itemTemplate != null)
            {
                itemTemplate._dataSignalIdx_all = kvp.Value;
                RunningIdxTable_dataSignals_all.addFixed(kvp.Value, itemTemplate);
            }
            else if (elementTemplate != null)
            {
                elementTemplate._dataSignalIdx_all = kvp.Value;
                RunningIdxTable_dataSignals_all.addFixed(kvp.Value, elementTemplate);
            }
        }

        // Missing data signal indices are filled in the order data signal templates, then items,
        // then elements, so new indices follow that order. Only data signal templates can opt out
        // here, through skipDataSignalForRunningIdxGeneration.
        foreach (DataSignalTemplate template in ItemTemplateManager.getAllDataSignalTemplates().Values) 
        {
            if (!template.skipDataSignalForRunningIdxGeneration() && template._dataSignalIdx_all == -1 && !RunningIdxTable_dataSignals_all.addIfMissing(template, out template._dataSignalIdx_all))
            {
                Debug.LogError("init.running_idx_table error (" + RunningIdxTable_dataSignals_all.tableName + ").");
            }
        }
        foreach (ItemTemplate itemTemplate in ItemTemplateManager.getAllItemTemplates().Values)
        {
            if (itemTemplate._dataSignalIdx_all == -1 && !RunningIdxTable_dataSignals_all.addIfMissing(itemTemplate, out itemTemplate._dataSignalIdx_all))
            {
                Debug.LogError("init.running_idx_table error (" + RunningIdxTable_dataSignals_all.tableName + ").");
            }
        }
        foreach (ElementTemplate elementTemplate in ItemTemplateManager.getAllElementTemplates().Values)
        {
            if (elementTemplate._dataSignalIdx_all == -1 && !RunningIdxTable_dataSignals_all.addIfMissing(elementTemplate, out elementTemplate._dataSignalIdx_all))
            {
                Debug.LogError("init.running_idx_table error (" + RunningIdxTable_dataSignals_all.tableName + ").");
            }
        }

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_INIT_NATIVE_PLUGIN", "Initialize native plugin..."), "Initialize native plugin...");
        yield return null;

        /************************ 
         * init native plugin
         *****************************/
        /////// add stuff we need to be aware of for native support
        // ARGUMENT ORDER OF THESE CALLS ARE IMPORTANT! PLEASE BE SURE TO KEEP IN SYNC WITH OPID ENUM!
        _enforceCondition(registerAudioClipForNativeAccess(ResourceDB.resourceLinker.audioClip_transformerShutdown) == 0, "AUDIOCLIP IDX MISMATCH");
        // Each registration returns the native index it was given, and the index must equal the
        // matching IOAudioClip value. The transformer shutdown clip is checked against 0 because
        // it is registered first, so reordering these calls breaks the check.
        _enforceCondition(registerAudioClipForNativeAccess(ResourceDB.resourceLinker.audioClip_demolishObjects) == (uint)IOAudioClip.DemolishObjects, "AUDIOCLIP IDX MISMATCH");
        _enforceCondition(registerAudioClipForNativeAccess(ResourceDB.resourceLinker.audioClip_blockDestroy) == (uint)IOAudioClip.BlockDestroy, "AUDIOCLIP IDX MISMATCH");
        _enforceCondition(registerAudioClipForNativeAccess(ResourceDB.resourceLinker.audioClip_placingObjects_long) == (uint)IOAudioClip.PlacingObjectsLong, "AUDIOCLIP IDX MISMATCH");

        //ARGUMENT ORDER OF THESE CALLS ARE IMPORTANT! PLEASE BE SURE TO KEEP IN SYNC WITH DEFINITION ENUM!
        string elevatorStationDefaultName = PoMgr._po("ELEVATOR_STATION_DEFAULT_NAME", "NEW");
        // The native side receives a UTF-8 byte length, not a character count. "NEW" is 3 bytes,
        // but a translation with non-ASCII letters is longer in bytes than in characters.
        uint elevatorStationDefaultNameLength = (uint) Encoding.UTF8.GetByteCount(elevatorStationDefaultName);

        // The localized default name is cached natively and must land on the index of
        // element_elevator_default_name. That holds only while the registration order matches the
        // InteropString enum.
        _enforceCondition(registerInteropString(Encoding.UTF8.GetBytes(elevatorStationDefaultName), elevatorStationDefaultNameLength) == (uint) InteropString.element_elevator_default_name, "string cache error for \"new\"!");

        string droneTransportDefaultName = PoMgr._po("DRONE_TRANSPORT_STATION_DEFAULT_NAME", "Unnamed Station");
        uint droneTransportDefaultNameLength = (uint) Encoding.UTF8.GetByteCount(droneTransportDefaultName);
        _enforceCondition(registerInteropString(Encoding.UTF8.GetBytes(droneTransportDefaultName), droneTransportDefaultNameLength) == (uint) InteropString.buildable_object_drone_transport_name, "string cache error for \"Unnamed Station\"!");

        // we use the number of threads - 3 as the amount of jobs, but at least 2.
        int numJobs = Math.Max(2, SystemInfo.processorCount - 3);
        // The native exception handler is registered before initializeNativePlugin, so it is
        // already in place when the plugin starts.
        ErrorReporter.registerNativeExceptionHandler();

        bool isInPublicReleaseBuildMode = false;

        // Any real build revision counts as public release mode. Only the editor revision of -1
        // leaves the flag false.
        if (BuildInfo.kRevision != -1) { // revision -1 = editor mode
            isInPublicReleaseBuildMode = true;
        }

        bool isLoadingModAssetsViaReflection = false;

        // Every bool is converted to the plugin's IOBool type. The savegame's mapSpeed field is
        // passed first and also becomes mapSeed further down.
        initializeNativePlugin((ulong) gameInitData.savegame.mapSpeed, 
            (gameInitData.isMultiplayer ? IOBool.iotrue : IOBool.iofalse), 
            (gameInitData.isHost ? IOBool.iotrue : IOBool.iofalse), 
            (UseDesyncDebugging ? IOBool.iotrue : IOBool.iofalse),
            (UseVerboseDesyncChecks ? IOBool.iotrue : IOBool.iofalse),
            (UseLowPerformanceDesyncDebugChecks ? IOBool.iotrue : IOBool.iofalse),
            (UseVisualInventory ? IOBool.iotrue : IOBool.iofalse),
            (isDebugMode ? IOBool.iotrue : IOBool.iofalse),
            ResourceDB.resourceLinker.version_major,
            ResourceDB.resourceLinker.version_minor,
            ResourceDB.resourceLinker.version_revision,
            (uint) AppVersion.GetRevision(),
            numJobs,
            isInPublicReleaseBuildMode ? IOBool.iotrue : IOBool.iofalse,
            isLoadingModAssetsViaReflection ? IOBool.iotrue : IOBool.iofalse,
            (GlobalStateManager.isDedicatedServer ? IOBool.iotrue : IOBool.iofalse),
            (BuildInfo.isDemo ? IOBool.iotrue : IOBool.iofalse)
        );

        // The plugin reports its own build type, which can differ from the managed side's debug
        // flag.
        if (isNativePluginBuiltInRelease() == IOBool.iotrue) {
            Debug.Log("Native plugin is running in RELEASE MODE.");
        }
        else {
            Debug.Log("Native plugin is running in DEBUG MODE.");
        }

        validateCompiler();

        // Callbacks, lightmap debugging, session settings and native library data are all set up
        // right after the plugin starts, before the event that announces the plugin is ready.
        RegisterPluginCallbacks();
        ChunkManager.chunkManager_setLightmapDebuggingEnabled(RenderChunk.ENABLE_CHUNK_LIGHTMAP_DEBUGGING ? IOBool.iotrue : IOBool.iofalse);

        SessionSettingsManager.Init(gameInitData.savegame);
        NativeWrapper.registerNativeLibData();

        World.Events.Trigger(new OnNativePluginInitialized(), triggerInstantly: false);

        // load in map color priorities
        foreach (var kvp in ItemTemplateManager.getAllMapColorPriorities()) {
            // Each priority is passed with its four colour bytes in the order they are stored in
            // argb, index 0 to 3.
            chunks_registerMapColorPriority(kvp.Value.priority, kvp.Value.argb[0], kvp.Value.argb[1], kvp.Value.argb[2], kvp.Value.argb[3]);
        }

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_LOAD_FOR_NATIVE_PLUGIN", "Load saved data for native plugin..."), "Load saved data for native plugin...");
        yield return null;

        // Only a loaded game hands chunk data and global raw data to the plugin. A failed chunk
        // read is logged but loading continues. Global data is skipped when it is null, and its
        // compression flag and save version are passed along.
        if (gameInitData.savegame.isFirstGameStart == false) {
            if (ChunkManager.chunks_fromSavegame_readLibData(gameInitData.savegame.libData.chunkData, (uint) gameInitData.savegame.libData.chunkData.Length) == IOBool.iofalse) {
                Debug.LogError("chunks_fromSavegame_readLibData failed!");
            }

            if (gameInitData.savegame.libData.globalRawData != null) {
                savegameManager_loadData(gameInitData.savegame.libData.globalRawData, (uint) gameInitData.savegame.libData.globalRawData.Length,
                    (uint) gameInitData.savegame.gameVersion_major,
                    (uint)gameInitData.savegame.gameVersion_minor,
                    (uint)gameInitData.savegame.gameVersion_revision,
                    gameInitData.savegame.gameVersion_cl,
                    (gameInitData.savegame.libData.isGlobalRawDataCompressed ? IOBool.iotrue : IOBool.iofalse)
                );
            }
        }

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_PREPPING_VOXEL_MESHES", "Prepping voxel meshes..."), "Prepping voxel meshes...");
        yield return null;

        /************************************
         * prep voxel mesher
         ************************************/
        Dictionary<int, VoxelMesherProcessor.VoxelMesherOutput> processedVoxelMeshers = AssetProcessorManager.GetAssetProcessor<VoxelMesherProcessor>().getVoxelMesherOutput();
        
        // Maps each corner mesher GameObject instance id to a mesher kind, where 1 means terrain
        // and 2 means building parts, as the comment below says.
        Dictionary<int, byte> cornerMesherTypes = new Dictionary<int, byte>();
        byte meshType; 

        // types:
        // 1: terrain
        // 2: building parts

        meshType = 2;
        // Building parts are entered first and existing keys are never overwritten. A mesher
        // object used by both a building part and a terrain type therefore stays at kind 2.
        foreach (var kvp in ItemTemplateManager.getAllBuildingParts()) {
            GameObject mesherGameObject = kvp.Value.voxelMeshCorner;
            if (!(mesherGameObject == null) && !cornerMesherTypes.ContainsKey(mesherGameObject.GetInstanceID())) {
                cornerMesherTypes[mesherGameObject.GetInstanceID()] = meshType;
            }
        }

        meshType = 1;
        foreach (var kvp in ItemTemplateManager.getAllTerrainTemplates()) {
            GameObject mesherGameObject = kvp.Value.voxelMeshCorner;
            if (!(mesherGameObject == null) && !cornerMesherTypes.ContainsKey(mesherGameObject.GetInstanceID())) {
                cornerMesherTypes[mesherGameObject.GetInstanceID()] = meshType;
            }
        }

        // at this point, cornerMesherTypes has information on what kind of terrain mesher is at which corner

        // now we create native voxel meshers for each of the processed output voxel meshers, these VoxelMesherOutput objects hold all sorts of data read
        // from the custom-crafted binary voxel mesher files
        Dictionary<VoxelMesherProcessor.VoxelMesherOutput, int> loadedNativeVoxelMesherDict = new Dictionary<VoxelMesherProcessor.VoxelMesherOutput, int>();
        foreach (var kvp in processedVoxelMeshers) {
            VoxelMesherProcessor.VoxelMesherOutput voxelMeshOutput = kvp.Value;
            // Every processed mesher id must be referenced by some building part or terrain
            // template, because the dictionary indexer throws for a key it does not contain.
            byte cornerMeshType = cornerMesherTypes[kvp.Key];
            int loadedVoxelTypeId = createNativeVoxelMesher(voxelMeshOutput, cornerMeshType);
            // Records each processed output's native id, so templates can later reach it through
            // their mesher instance id.
            loadedNativeVoxelMesherDict[voxelMeshOutput] = loadedVoxelTypeId;
        }

        validateVoxelMeshers();

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_FEED_WORLD_GENERATOR", "Feed world generator..."), "Feed world generator...");
        yield return null;

        byte chunkLiquidOffSetValue;
        /// register building part meshes
        VoxelTilerProcessor voxelTilerProcessor = AssetProcessorManager.GetAssetProcessor<VoxelTilerProcessor>();
        /// building part table        
        foreach (var kvp in ItemTemplateManager.getAllBuildingParts()) {
            // The template's index in the building part lookup table is truncated to a byte. An
            // index of 300 would become 44, so these tables are expected to stay below 256 entries
            // for this cast.
            chunkLiquidOffSetValue = (byte) buildingPartIdxLookupTable.getKeyByValue(kvp.Value.id);
            chunks_registerBuildingPartType(kvp.Value.id, chunkLiquidOffSetValue, kvp.Value.buildingPart_txArrayIdx_default, kvp.Value.buildingPart_txArrayIdx_side, kvp.Value.buildingPart_txArrayIdx_bottom);
            if (kvp.Value.voxelMeshCorner != null) {
                // The mesher is found in two hops: instance id to processed output, then output to
                // the native id created above.
                int loadedVoxelMesherID = loadedNativeVoxelMesherDict[processedVoxelMeshers[kvp.Value.voxelMeshCorner.GetInstanceID()]];
                chunks_setTerrainTypeVoxelMesher(chunkLiquidOffSetValue, loadedVoxelMesherID);
            }
            // Every building part gets a native tiler at its table index, whether or not it has a
            // corner mesher.
            createNativeVoxelTiler(chunkLiquidOffSetValue, voxelTilerProcessor);
        }

        /// terrain table
        foreach (var kvp in ItemTemplateManager.getAllTerrainTemplates()) {
            // The mask flag depends only on whether texture_side_mask is set.
            IOBool hasMaskTexture = (kvp.Value.texture_side_mask != null) ? IOBool.iotrue : IOBool.iofalse;
            IOBool hasTrim = (kvp.Value.hasTrim ? IOBool.iotrue : IOBool.iofalse);

            chunkLiquidOffSetValue = (byte) this.terrainIdxLookupTable.getKeyByValue(kvp.Value.id);
            // Map colour channels run from 0 to 1 and are scaled to bytes, so a red of 0.2 becomes
            // RoundToInt(51.0) = 51.
            chunks_registerTerrainType(chunkLiquidOffSetValue, 
                kvp.Value.txArrayIdx_default, 
                kvp.Value.txArrayIdx_side, 
                kvp.Value.txArrayIdx_bottom,
                (byte) Mathf.RoundToInt((kvp.Value.mapColor.r * 255f)), 
                (byte) Mathf.RoundToInt((kvp.Value.mapColor.g * 255f)),
                (byte) Mathf.RoundToInt((kvp.Value.mapColor.b * 255f)), 
                (uint) kvp.Value.flags,
                (uint) kvp.Value.decorFlags,
                hasMaskTexture,
                hasTrim);
            
            if (kvp.Value.voxelMeshCorner != null) {
                int loadedVoxelMesherID = loadedNativeVoxelMesherDict[processedVoxelMeshers[kvp.Value.voxelMeshCorner.GetInstanceID()]];
                chunks_setTerrainTypeVoxelMesher(chunkLiquidOffSetValue, loadedVoxelMesherID);
            }
        }

        // Three fixed underground rock layers at levels -15, -52 and -93. Each has its own block
        // type identifier, noise frequency and seed offset.
        this.worldLayers = new[] {
            new WorldLayer(level:-15, noiseHeight: 10, blockType: "_base_rock_2", freq: .01f, perturb: 0, seedAdd: 13596722),
            new WorldLayer(level:-52, noiseHeight: 10, blockType: "_base_rock_3", freq: 0.07f, perturb: 0, seedAdd: 9371809),
            new WorldLayer(level:-93, noiseHeight: 10, blockType: "_base_rock_4", freq: 0.07f, perturb: 0, seedAdd: 3377861)
        };
        // The ore vein spawner gets the same layer array that is then registered natively, so both
        // sides use the same layers.
        GameRoot.World.Systems.Get<OreVeinSpawningSystem>().SetWorldLayers(this.worldLayers);

        foreach (var layer in this.worldLayers) {
            // A layer's block type is resolved by hashing its identifier and looking up the
            // terrain table index, so the identifier must name a template present in that table.
            ChunkManager.chunks_registerWorldLayer(layer.level, layer.noiseHeight,
                (byte) this.terrainIdxLookupTable.getKeyByValue(TerrainBlockType.generateStringHash(layer.blockType)),
                layer.freq, layer.perturb, layer.seedAdd
            );
        }

        WorldDecorGenerationSystem worldDecorGenerationSystem = World.Systems.Get<WorldDecorGenerationSystem>();

        foreach (var kvp in ItemTemplateManager.getAllTerrainTemplates()) {
            TerrainBlockType tbt = kvp.Value;

            // Only terrain types flagged as ore are registered as ores, and they alone attach
            // surface decor to the decor generator.
            if (tbt.flags.HasFlagNonAlloc(TerrainBlockType.TerrainTypeFlags.Ore)) {
                chunks_registerOreType(tbt.id,
                    (byte) this.terrainIdxLookupTable.getKeyByValue(tbt.id),
                    (uint) tbt.minHeight, (uint) tbt.maxHeight,
                    (int) tbt.oreSpawnFlags,
                    (uint) tbt.minSize.x, (uint) tbt.minSize.y, (uint) tbt.minSize.z,
                    (uint) tbt.maxSize.x, (uint) tbt.maxSize.y, (uint) tbt.maxSize.z,
                    (uint) tbt.sizeRng,
                    (uint) tbt.averageYield_withModifier,
                    tbt.yieldVarietyPercent_fpm,
                    (uint) tbt.depthIncreasePerTile_withModifier,
                    tbt.oreSpawn_chancePerChunk_ground_withModifier,
                    tbt.oreSpawn_chancePerChunk_surface_withModifier
                );

                foreach (WorldDecorSpawnInfo worldDecorSpawnInfo in tbt.surfaceOre_worldDecor) {
                    worldDecorGenerationSystem.registerDecorWithTerrainBlockType(tbt.id, worldDecorSpawnInfo);
                }

                // Fixed ore patches are registered only when the StartLocation spawn flag is set
                // and the patch array is non-null and non-empty.
                if (tbt.oreSpawnFlags.HasFlagNonAlloc(TerrainBlockType.OreSpawnFlags.StartLocation) && (tbt.fixedOrePatchDataArray != null) && (tbt.fixedOrePatchDataArray.Length != 0)) {
                    foreach (TerrainBlockType.FixedOrePatchData fixedOrePatchData in tbt.fixedOrePatchDataArray) {
                        chunks_registerFixedOrePatchData(tbt.id,
                            fixedOrePatchData.ore_startChunkX, fixedOrePatchData.ore_startChunkZ,
                            fixedOrePatchData.ore_endChunkX, fixedOrePatchData.ore_endChunkZ,
                            fixedOrePatchData.ore_startLocationYModifier,
                            fixedOrePatchData.ore_miningHardnessSpawnLayer
                        );
                    }
                }
            }
        }

        /// reservoir table
        foreach (var kvp in ItemTemplateManager.getAllReservoirTemplates()) {
            ReservoirTemplate reservoir = kvp.Value;
            // Reservoirs pass the element template id and the terrain table index of their block
            // type, along with their content, size, spawn chance and start chunk settings.
            chunks_registerReservoirType(reservoir.id,
                                         reservoir.elementTemplate.id,
                                         reservoir.maxContentL_withModifier_fpm,
                                         (byte) this.terrainIdxLookupTable.getKeyByValue(reservoir.terrainBlockType.id),
                                         reservoir.minContentL_withModifier_fpm,
                                         reservoir.minHeight, reservoir.maxHeight,
                                         (uint) reservoir.minSize.x, (uint) reservoir.minSize.y, (uint) reservoir.minSize.z,
                                         (uint) reservoir.maxSize.x, (uint) reservoir.maxSize.y, (uint) reservoir.maxSize.z,
                                         reservoir.contentIncreasePerTile_withModifier_fpm,
                                         (uint)reservoir.oreSpawnFlags,
                                         reservoir.chancePerChunk_ground_withModifier,
                                         reservoir.chancePerChunk_surface_withModifier,
                                         reservoir.ore_startChunkX, reservoir.ore_startChunkZ
            );
        }

        // The biome grid file is taken from StreamingAssets and passed as a path relative to the
        // working directory.
        ChunkManager.chunks_loadBiomeGridFromPath(Path.GetRelativePath(Directory.GetCurrentDirectory(), Path.Combine(Application.streamingAssetsPath, "BiomeGrid.bin")));
        
        foreach (var kvp in AssetManager.getAllAssetsOfType<BiomeTemplate>()) {
            BiomeTemplate biome = kvp.Value;
            
            // Surface and ground block identifiers are hashed and turned into terrain table
            // indices, the same way as the world layers.
            ChunkManager.chunks_registerBiome(biome.id,
                (byte) this.terrainIdxLookupTable.getKeyByValue(TerrainBlockType.generateStringHash(biome.surfaceBlock_identifier)),
                (byte) this.terrainIdxLookupTable.getKeyByValue(TerrainBlockType.generateStringHash(biome.groundBlock_identifier)),
                biome.critterSpawnChance
            );

            // A biome is linked to its layer only when the layer exists and is included in game.
            // Otherwise an error is logged, but the biome stays registered.
            if (biome.biomeLayer != null) {
                if (biome.biomeLayer.includeInGame) {
                    NativeWrapper.templateManager_registerBiomeLayerWithBiomeWrapper(biome.biomeLayer.id, biome.id);
                } else {
                    Debug.LogError("The selected Biome Layer Template (" + biome.name + ") is not included in game! Biome: " + biome.name);
                }
            } else {
                Debug.LogError("No Biome Layer Template set! Biome: " + biome.name);
            }

        }
        // The bedrock index is registered last, after all world layers and biomes.
        ChunkManager.chunks_registerBedrockIdx((byte) this.terrainIdxLookupTable.getKeyByValue(TerrainBlockType.generateStringHash("_base_bedrock")));

        /// done
        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_INIT_MORE_BASIC_COMPONENTS", "Initialize more basic components..."), "Initialize more basic components...");
        yield return null;

        // The native plugin already got this value during initialization. Here it is also stored
        // on the managed side.
        mapSeed = (ulong)gameInitData.savegame.mapSpeed;
        // A save without a world name falls back to a fixed name and a fixed identifier, both
        // written back into the loaded savegame object.
        if ((gameInitData.savegame.worldName == null) || (gameInitData.savegame.worldName.Length == 0)) {
            gameInitData.savegame.worldName = "LegacySaves";
            gameInitData.savegame.worldIdentifier = 42;
        }
        this.worldName = gameInitData.savegame.worldName;
        this.worldIdentifier = gameInitData.savegame.worldIdentifier;
        this.skipTutorial = gameInitData.savegame.skipTutorial;
        this.nextAutosaveId = gameInitData.savegame.nextAutosaveId;
        // A missing playthrough id is created once and stored on the savegame object as well as on
        // this instance.
        if ((gameInitData.savegame.playthroughId == null) || (gameInitData.savegame.playthroughId.Length == 0)) {
            gameInitData.savegame.playthroughId = Guid.NewGuid().ToString();
        }
        this.playthroughId = gameInitData.savegame.playthroughId;
        this.timeInTicks = (ulong)gameInitData.savegame.timeInTicks;
        this.dayPercentage_fpm = gameInitData.savegame.dayPercentage_fpm;
        this.sunAngle_fpm = gameInitData.savegame.sunAngle_fpm;
        // The saved sun angle is pushed into the native library right after it is restored.
        GameRoot.setSunAngleInNativeLib(this.sunAngle_fpm);
        this.clientUsername = gameInitData.characterNameToControl;
        this.playedTime_totalSeconds = gameInitData.savegame.playedTime_totalSeconds;

        // load analytics data
        if (gameInitData.savegame.cubeAnalythicsData != null) {
            this.analyticsData.copyFrom(gameInitData.savegame.cubeAnalythicsData);
        }

        this.finished30MinBlocks = gameInitData.savegame.finished30MinBlocks;

        this.usedDebugToolsFlags = gameInitData.savegame.usedDebugToolsFlags;

        Debug.Log("Map Seed for next game startup: " + mapSeed);

        if (this.isHostMode) {
            // The host continues numbering from the saved tick, so a last processed id of 500
            // makes the next host tick 501.
            hostOnly_nextLockstepTickId = gameInitData.savegame.lastProcessedTickId + 1;
        }
        lastProcessedLockstepTickId = gameInitData.savegame.lastProcessedTickId;
        // In single player, the name from the load data is replaced by the saved character whose
        // username hash matches the savegame owner. If several match, the last one wins.
        if (!this.isMultiplayerEnabled) {
            foreach (CubeSavegame.CharacterData characterData in gameInitData.savegame.list_characters) {
                if ((ulong)characterData.usernameHash == gameInitData.savegame.savegameOwnerHash) {
                    this.clientUsername = characterData.username;
                }
            }
        }

        PollingSystem.PollingManager.Init();

        StreamingSystem.Init();

        TrainRenderSystem.Init();

        ItemTemplateManager.createObjectPoolsOnSceneStartup();

        // The entity manager is set up from the savegame before research, characters, energy,
        // chunks and buildings, which all initialize later.
        EntityManager.Init(gameInitData.savegame);

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_INIT_INVENTORY_MANAGER", "Initialize inventory manager..."), "Initialize inventory manager...");
        yield return null;

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_INIT_RESEARCH_MANAGER", "Initialize research manager..."), "Initialize research manager...");
        yield return null;
        /*************** 
         * init research manager
         *********************************/
        ResearchSystem.Init(gameInitData.savegame);

        // Native post-processing runs after ResearchSystem.Init, once research state has been
        // loaded.
        NativeWrapper.registerNativeLibDataPostProcess();

        // Globally unlocked info db pages
        foreach (ulong pageId in gameInitData.savegame.infoDatabaseData.list_globallyUnlockedMessages) {
            InfoDatabaseTemplate template = ItemTemplateManager.getInfoDbTemplate(pageId);
            if (template == null) {
                Debug.LogWarning("Invalid info db template id loaded from list_globallyUnlockedMessages! " + pageId);
            } else if (template.infoPageType != InfoDatabaseTemplate.InfoPageType.Global) {
                Debug.LogWarning("Non-Global info db template id loaded from list_globallyUnlockedMessages! " + pageId);
            } else {
                this.hs_globallyUnlockedInfoDbPages.Add(pageId);
            }
        }
        // Default unlocked always unlocked
        foreach (InfoDatabaseTemplate template in ItemTemplateManager.getAllInfoDbTemplates().Values) {
            if (template.isUnlockedByDefault && (this.hs_globallyUnlockedInfoDbPages.Contains(template.id) == false)) {
                this.hs_globallyUnlockedInfoDbPages.Add(template.id);
            }
        }
        // Unlocked via already unlocked research unlocks the info db pages
        foreach (ResearchTemplate researchTemplate in ItemTemplateManager.getResearchTemplateDictionary().Values) {
            // Pages unlocked by research are added again here, which covers saves where the
            // research finished but the page was never recorded. Non-Global pages are logged and
            // not added.
            if (researchTemplate.isResearched(1)) {
                foreach (InfoDatabaseTemplate dbTemplate in researchTemplate.list_infoDbUnlocks) {
                    if (dbTemplate.infoPageType != InfoDatabaseTemplate.InfoPageType.Global) {
                        Debug.LogError("missing support");
                    } else if (!this.hs_globallyUnlockedInfoDbPages.Contains(dbTemplate.id)) {
                        this.hs_globallyUnlockedInfoDbPages.Add(dbTemplate.id);
                        Debug.Log("unlocking info db page " + dbTemplate.identifier + " retroactively from research.");
                    }
                }
            }
        }

        // Debug mode unlocks all infodb templates
        if (IsDebugMode) {
            foreach (InfoDatabaseTemplate template in ItemTemplateManager.getAllInfoDbTemplates().Values) {
                if ((template.infoPageType == InfoDatabaseTemplate.InfoPageType.Global) && (template.isUnlockedByDefault == false) && (this.hs_globallyUnlockedInfoDbPages.Contains(template.id) == false)) {
                    this.hs_globallyUnlockedInfoDbPages.Add(template.id);
                }
            }
        }

        // A page is added once for each EquipmentMode trigger it has, so a page with two such
        // triggers appears twice in the list.
        foreach (InfoDatabaseTemplate template in ItemTemplateManager.getAllInfoDbTemplates().Values) {
            foreach (InfoDatabaseTemplate.InfoDbUnlockCondition condition in template.unlockTriggers) {
                if (condition.unlockType == InfoDatabaseTemplate.InfoPageUnlockType.EquipmentMode) {
                    this.list_infoDbPagesUnlockedByEquipmentModeChange.Add(template);
                }
            }
        }

        /*********************
         * init map manager
         *********************************/
        World.Systems.Get<MapLayerSystem>().initMap();

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_INIT_CHARACTER_MANAGER", "Initialize character manager..."), "Initialize character manager...");
        yield return null;
        /*****************
         * characters
         *****************/
        CharacterManager.Init(gameInitData.savegame, !gameInitData.isHost);

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_INIT_ENERGY_SYSTEM_MANAGER", "Initialize energy system manager..."), "Initialize energy system manager...");
        yield return null;
        EnergySystemManager.Init(gameInitData.savegame);

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_INIT_CHUNK_MANAGER", "Initialize chunk manager..."), "Initialize chunk manager...");
        yield return null;
        /*********************
         * init chunk manager
         ******************************/
        {
            // Load distance uses the largest possible render distance, while the view distance
            // uses the current setting. A default of 10 and a maximum of 16 would give 26 whatever
            // the user has chosen.
            int chunkLoadDistance = GlobalStateManager.DefaultChunkLoadDistance + SettingsSaveData.getMaxTerrainRenderDistance();
            // The chunk property block is refreshed before ChunkManager.Init.
            this.refreshChunkPropertyBlock();
            ChunkManager.Init(gameInitData.savegame, extendedChunkDistance, chunkLoadDistance);
        }

        Debug.Log("isMP: " + isMultiplayerEnabled + ", isHost: " + isHostMode);

        /******************
         * building mgr
         *********************/
        
        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_INIT_BUILDING_MANAGER", "Initialize building manager..."), "Initialize building manager...");
        yield return null;
        BuildingManager.Init(gameInitData.savegame);

        // The system manager is loaded from the savegame after the building manager, and the task
        // system follows.
        loadSystemManager(gameInitData.savegame);

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_INIT_TASK_SYSTEM", "Initialize task system..."), "Initialize task system...");
        yield return null;

        TaskSystem.Init(gameInitData.savegame);

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_INIT_UI_COMPONENTS", "Initialize UI components..."), "Initialize UI components...");
        yield return null;
        /*****************************
         * manage UI instances
         *************************/


        InventoryFrame.Init();
        ConfigureAssemblerFrame.Init();
        ConfigureAssemblyLineProducerFrame.Init();
        ConfigureAssemblyLinePainterFrame.Init();
        ResearchFrameManager.Init();
        ResearchPanelFrame.Init();
        // The research panel is shown only when the research system is unlocked.
        this.researchPanelFrame.gameObject.SetActive(ResearchSystem.isResearchSystemUnlocked());
        ItemFilterFrame.Init();
        RadialMenu.Init();
        TaskFrame.Init();
        ModularBuildingManagerFrame.Init();
        ConstructionWarehouseInventoryFrame.Init();
        SalesWarehouseConfigFrame.Init();
        ColorToolFrame.Init();
        SkinSelectionFrame.Init();
        CritterInteractionFrame.Init();
        ClientActionSystem.Init();
        NarrativeSystem.Init(gameInitData.savegame.narrativeData);
        DebugFrame.Init();
        // DebugFrame is initialized before its state is read from the savegame. A fresh debug save
        // also switches on debug mode 8.
        DebugFrame.initFromSavegame(gameInitData.savegame.mixedGeneralData);
        if (gameInitData.savegame.isFirstGameStart && gameInitData.savegame.isDebug) {
            DebugFrame.manuallySetDebugMode(8, true);
        }
        PowerGridFrame.Init();
        SuperBuildingManageInventoryFrame.Init();
        ElevatorEditFrame.Init();
        BlueprintToolFrame.Init();
        RotationDisplay.Init();
        SignSetTextFrame.Init();
        InfoDatabaseFrame.Init();
        SettingsFrame.Init();
        RecipeCopyToolManager.Init();
        SkyPlatformFrame.Init();
        DataSystemFrame.Init();
        DataSignalSelectionFrame.Init();
        DataSignalSourceSelectionFrame.Init();

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_GENERATE_CHUNKS", "Generate chunks..."), "Generate chunks...");
        yield return null;
        /***********************************
         * generate initial chunks
         *************************************/
        Vector3 cameraStartPosition = Vector3.zero;
        // The host places the camera at its own character, found by username hash, or at the
        // origin if none exists. A joining client uses the login position from the load data.
        if (isHostMode) {
            Character hostCharacter = CharacterManager.getByUsernameHash(generateStringHash64(clientUsername));
            if (hostCharacter == null) {
                cameraStartPosition = new Vector3(0, 0, 0);
            } else {
                cameraStartPosition = hostCharacter.position;
            }
        } else {
            cameraStartPosition = gameInitData.assumedLoginPos;
        }

        Camera camera = World.Systems.Get<CameraFrustumSystem>().getCamera();
        camera.transform.position = cameraStartPosition;

        //try to generate chunks if not loaded in.
        if (gameInitData.savegame.isFirstGameStart) {
            // Only a first start generates chunks around the camera here. A loaded game already
            // has its chunks from the native save data.
            ChunkManager.generateNewChunksForGameStart(cameraStartPosition);
        }

        // The native side is polled once per frame with the current chunk count until it reports
        // that no more chunks are expected.
        while (waitUntilAllChunksForInitialStartup(ChunkManager.getAmountOfExistingChunks()) == IOBool.iofalse) { // wait until no new chunks are expected
            yield return null;
        }

        if (gameInitData.savegame.isFirstGameStart) {
            // Initial buildings are spawned only after all startup chunks exist.
            BuildingManager.buildingManager_spawnInitialBuildings();
        }

        // Missing ore patches are repaired and the compression queue is flushed before render
        // chunks are chosen around the start position.
        ChunkManager.fixMissingOrePatches(gameInitData.savegame);

        ChunkManager.chunkManager_flushCompressionQueue();

        ChunkManager.updateRenderChunksBasedOnPosition(cameraStartPosition, isGameLoad: true);

        /***********************************
         * process queued events
         *************************************/
        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_PROCESSING_EVENTS", "Processing events..."), "Processing events...");
        // Each frame runs up to 2500 chunk updates, each followed by up to 10 polling updates, for
        // a cap of 25000 polling passes per frame. The first empty event queue ends both loops and
        // the while loop.
        bool eventQueueCompleted = false;
        while (!eventQueueCompleted) {
            yield return null;
            for (int j = 0; j < 2500; ++j) {
                ChunkManager.renderUpdate();
                for (int k = 0; k < 10; ++k) {
                    PollingSystem.renderUpdate();
                    PollingSystem.PollingManager.getEventStats(out int size);
                    if (size == 0) {
                        eventQueueCompleted = true;
                        break;
                    }
                }
                if (eventQueueCompleted) break;
            }
        }

        // Streaming is centred on Camera.main, and each frame runs 100 streaming updates until
        // every streaming event has been processed.
        StreamingSystem.setStreamingCenter(Camera.main.transform.position);
        while (!StreamingSystem.hasProcessedAllEvents()) {
            yield return null;
            for (int l = 0; l < 100; ++l) {
                StreamingSystem.renderUpdate(true);
            }
        }

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_GENERATE_RENDERCHUNKS", "Generate renderchunks..."), "Generate renderchunks...");
        // Only one chunk render update runs per frame here, until ChunkManager reports the startup
        // render chunks are done.
        while (!ChunkManager.isDoneLoadingChunksOnGameStartup()) {
            ChunkManager.renderUpdate();
            yield return null;
        }

        using (Markers.refreshAllLightInterfaces.Auto()) {
            // All light interfaces are refreshed once, after the startup render chunks are
            // complete, and one frame is yielded before load completion is announced.
            ChunkManager.chunks_refreshAllLightInterfaces();
        }
        yield return null;

        // Unlike the load-started event, this one uses triggerInstantly true.
        World.Events.Trigger(new OnGameLoadCompleted() {
            isFirstGameStart = gameInitData.savegame.isFirstGameStart
        }, triggerInstantly: true);

        loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_FINALIZING", "Finalizing..."), "Finalizing...");

        CameraTool.Init();
        CameraToolSaveLoadFrame.Init();

        isDayNightCycleVisualsEnabled = gameInitData.savegame.mixedGeneralData.isDayNightCycleActive;
        this.dayPercentageWhenDayNightCycleDisabled = gameInitData.savegame.mixedGeneralData.dayPercentageWhenDayNightCycleDisabled;
        // With the cycle turned off, the saved fixed day percentage is applied once, with
        // setSunAngle set to false.
        if (!this.isDayNightCycleVisualsEnabled) {
            DayNightCycle.updateDayNightCycle(gameInitData.savegame.mixedGeneralData.dayPercentageWhenDayNightCycleDisabled, setSunAngle: false);
        }

        /**********
         * misc
         *************/
        this.dragHelperGO = (GameObject.Instantiate(ResourceDB.resourceLinker.gameObject_dragHelperXZ)).GetComponent<DragHelperGO>();
        // Two drag helpers are made from the same prefab, one for normal dragging and one for bulk
        // demolition, and both start inactive.
        this.dragHelperGO.gameObject.SetActive(false);
        this.dragHelperGO_bulkDemolish = (GameObject.Instantiate(ResourceDB.resourceLinker.gameObject_dragHelperXZ)).GetComponent<DragHelperGO>();
        this.dragHelperGO_bulkDemolish.gameObject.SetActive(false);

        if (this.isHostMode) {
            // The host's tick container is created before the host's join event is added to it
            // just below.
            this.hostOnly_nextTickEventContainer = new LockstepEventContainer();

            // add the host to the list of joined characters
            if (!GlobalStateManager.isDedicatedServer) {
                // A non-dedicated host joins its own world as a character, using the local
                // platform user id.
                ulong hostSteamId = 0;
                hostSteamId = DistributionPlatform.Instance.LocalUser.ToInt64();
                GameRoot.addLockstepEvent(new CharacterWorldJoinEvent(clientUsername, 0, hostSteamId));
            }

            if (this.isMultiplayerEnabled) {
                this.berylServer = new BerylGameServer();
                int serverPort = GlobalStateManager.getSettingsData().host_port;

                // A configured server port overrides the port from the settings.
                if (AppCFG.server_port != null) {
                    serverPort = (int) AppCFG.server_port;
                }

                // Timeout after 10s (10000ms)
                if (
                        !this.berylServer.initialize(
                            port: serverPort,
                            clientConnectCB: GameRoot.server_clientConnectCB,
                            clientRemoveCB: GameRoot.server_clientDisconnectCB,
                            debugOutputCB: GameRoot.server_logError,
                            ping_pingIntervalSec: 10f,
                            ping_opcode: 0U,
                            timeout_disconnectCheckInterval: 5f,
                            timeout_disconnectTimeoutSec: 30f
                        )
                    ) {
                    MessageBox.showBox(PoMgr._po("GAME_ROOT_SERVER_HOSTING_ERROR", "Server Hosting Error"), PoMgr._po("GAME_ROOT_FAILED_TO_START_SERVER", "Failed to start a multiplayer server on the chosen port ({0}). Please check your firewall settings or try a different port in case it is occupied by another program.", GlobalStateManager.getSettingsData().host_port));
                }

                if (GlobalStateManager.isDedicatedServer) {
                    // The pausing system exists only on a dedicated server, because it was
                    // registered in the dedicated branch of system setup.
                    GameRoot.World.Systems.Get<DedicatedServerPausingSystem>().setServer(this.berylServer);
                }
            }
        }

        // Task and research post-processing run after every manager and the server are set up.
        TaskSystem.InitPostProcess(gameInitData.savegame);
        ResearchSystem.InitPostProcess(gameInitData.savegame);

        // Catch-up on loaded lockstep ticks after a heavy server freeze
        if (!GameRoot.singleton.isHostMode)
        {
            LinkedList<LockstepEventContainer> container = GlobalStateManager.getTickContainerList();
            if (container.Count > 0) {
                // The first buffered tick must come right after the last tick in the join save.
                // For example, with a last completed tick of 100, a first tick of 101 is fine but
                // 103 means ticks 101 and 102 are missing, which is logged.
                if (container.First.Value.tickId > gameInitData.savegame.serverJoinData.lastCompletedTickId + 1) {
                    Debug.LogError("Missing TickData after server join. first available tick id: " + container.First.Value.tickId + ", last simulated tick:" + gameInitData.savegame.serverJoinData.lastCompletedTickId);
                }
            } else {
                Debug.Log("No available tick data after server join. Heavy lag?");
            }

            Stopwatch globalClientUpdateStopwatch = Stopwatch.StartNew();
            int batchedTicks = 0;
            // Buffered ticks are replayed while at least LOCKSTEP_CLIENT_TICK_BUFFER_COUNT are
            // queued. Ticks already in the save are dropped first, the rest run through
            // lockstep_tickUpdate with the native lockstep flag set, and a desync stops the
            // replay.
            while (container.Count >= GameRoot.LOCKSTEP_CLIENT_TICK_BUFFER_COUNT) {
                if (container.First.Value.tickId <= gameInitData.savegame.serverJoinData.lastCompletedTickId) {
                    Debug.Log("Catch-up: removed tick " + container.First.Value.tickId + ", lastInSave: " + gameInitData.savegame.serverJoinData.lastCompletedTickId);
                    container.RemoveFirst();
                }
                else {
                    NativeEntities.isInsideLockstepUpdate = true;
                    this.lockstep_tickUpdate();
                    NativeEntities.isInsideLockstepUpdate = false;

                    ++batchedTicks;

                    // During a long replay, the network client gets a renderUpdate whenever more
                    // than 100 ms have passed since the last one.
                    if (globalClientUpdateStopwatch.ElapsedMilliseconds > 100) {
                        GlobalStateManager.singleton.berylClient.renderUpdate();
                        globalClientUpdateStopwatch.Restart();
                    }

                    if (this.clientOnly_lockstepHasDesynced == true) {
                        break;
                    }
                }
            }
        }

        CritterManager.Init();

        AudioManager.registerBackgroundMusicAudioSource(this.audioSource_backgroundMusic);
        AudioManager.prepareAudioManagerForStateEntry();

        // The game state machine reads this flag, and it is set only after catch-up and audio
        // setup are done.
        _gameInitDone = true; // this is used in the GameStateMachine

        if (GlobalStateManager.isDedicatedServer) {
            loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_DEDICATED_SERVER_DONE", "Done! Dedicated server is now running!"), "Done! Dedicated server is now running!");
            Debug.Log($"Dedicated Server Changelist: {BuildInfo.kRevision}");
            Debug.Log("Dedicated server World Path: " + GlobalStateManager.getDedicatedServerWorldPath());
        } else {
            loadingScreen.advanceStep(PoMgr._po("GAME_ROOT_DONE", "Done!"), "Done!");
        }

        // Listeners are told about the finished initialization before the tutorial and play
        // session start.
        foreach (IGameStateListener listener in GlobalStateManager.singleton.onGameStateChangedCallbackListeners) {
            listener.OnGameInitializationDone();
        }

        // Trigger tutorial
        if (gameInitData.savegame.isFirstGameStart && !isDedicatedServer) { //Don't force tutorial on dedicated
            // The tutorial starts only on a first start with a local player, and it receives the
            // saved skipTutorial choice.
            NarrativeManager.singleton.playGameStartAction(gameInitData.savegame.skipTutorial);
        }

        FoundryParadoxWrapper.sendPlaysessionStart(isLoad: !gameInitData.savegame.isFirstGameStart);

        // A joining client reports join completion last, after tick catch-up and all other setup.
        if (isMultiplayerEnabled && !GameRoot.IsHostMode) {
            GlobalStateManager.singleton.berylClient.sendJoinComplete();
        }
    }
}
