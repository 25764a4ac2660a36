/*
 * Serializes the whole game state into a CubeSavegame, then writes it to disk, hands it to the
 * feedback frame, or compresses it for a joining client; it also runs lockstep catch-up and the
 * staged game exit. CreateSaveGame gathers global values, lookup and running-index tables,
 * native-library bytes and each manager's state in a fixed order. It reports progress as a
 * fraction of 14 steps and yields a frame between steps only when the queued entry asks to run as
 * a coroutine. A non-coroutine disk save runs serialization, compression and the file write on a
 * background thread, and the next save joins that thread before it starts. Saving, catch-up and
 * exit cleanup each signal completion by setting a flag for the next frame rather than by
 * returning a value.
 */
using PDX.SDK;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Result = PDX.SDK.Contracts.Result;

public partial class GameRoot : MonoBehaviour
{
    /// <summary>
    /// Value type that bundles six layer parameters; because it is a struct, assigning it copies
    /// all six fields.
    /// </summary>
    public struct WorldLayer
    {
        public int level;
        public uint noiseHeight;
        public string blockType;
        public float freq;
        public float perturb;
        public uint seedAdd;

        public WorldLayer(int level, uint noiseHeight, string blockType, float freq, float perturb, uint seedAdd)
        {
            this.level = level;
            this.noiseHeight = noiseHeight;
            this.blockType = blockType;
            this.freq = freq;
            this.perturb = perturb;
            this.seedAdd = seedAdd;
        }
    }

    /// <summary>
    /// Builds one savegame as an iterator. updateProgressBarCb gets a localized label and
    /// currentStep/totalSteps; after the Chunks step, for example, that is 4/14, about 0.29, and
    /// the default and feedback paths end at 14/14 = 1.0. When shouldRunAsCoroutine is false there
    /// is no yield, so a single MoveNext runs the whole body at once.
    /// </summary>
    private IEnumerator CreateSaveGame(QueuedSavegameCreation entry, Action<string, float> updateProgressBarCb)
    {
        // A background write from an earlier non-coroutine save may still be running; joining
        // blocks here until it ends, so two writes never overlap and the thread field can be
        // reused.
        if( autosaveThread != null)
        {
            autosaveThread.Join();
            autosaveThread = null;
        }
        //Pause simulation on all other players to avoid desynced autosaves
        if (IsHostMode && IsMultiplayerEnabled && entry.shouldRunAsCoroutine)
        {
            // Only coroutine saves pause peers, and the resume at the end checks the same
            // condition, so each pause is matched by a resume.
            singleton.berylServer.distributeSimulationPausedNotification(true);
        }

        CubeSavegame savegame = new CubeSavegame();

        //Wait one frame to first render the shown progress frame values
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }
        if (entry.shouldRunAsCoroutine)
        {
            // Moving the blocking panel to the last sibling draws it above the other UI so it
            // takes the clicks while saving; it is disabled again at the end.
            blockUIRaycastPanel.SetActive(true);
            blockUIRaycastPanel.transform.SetAsLastSibling();
            SaveProgressFrame.showFrame(entry.savegameName);
        }

        //Wait one frame to first render the shown progress frame values
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }

        var currentStep = 0;
        // Fourteen steps: eleven shared by every save type, then three more on the disk and
        // feedback paths.
        var totalSteps = 14;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_PREPARING", "Preparing..."), ((float)currentStep / (float)totalSteps));

        //Wait one frame to first render the shown progress frame values
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }

        savegame.isDebug = IsDebugMode;

        //globalData
        savegame.gameVersion_major = ResourceDB.resourceLinker.version_major;
        savegame.gameVersion_minor = ResourceDB.resourceLinker.version_minor;
        savegame.gameVersion_revision = ResourceDB.resourceLinker.version_revision;
        savegame.gameVersion_cl = AppVersion.GetRevision();
        savegame.lastProcessedTickId = lastProcessedLockstepTickId;
        savegame.mapSpeed = (long)mapSeed;
        savegame.worldName = worldName;
        savegame.worldIdentifier = worldIdentifier;
        savegame.skipTutorial = skipTutorial;
        savegame.nextAutosaveId = nextAutosaveId;
        savegame.playthroughId = playthroughId;
        savegame.timeInTicks = (long)timeInTicks;

        //Lookup Tables
        for (var i = terrainIdxLookupTable.highestReservedKey + 1; i < terrainIdxLookupTable.table.Length; ++i)
        {
            // Only keys above highestReservedKey are saved, each under its own index; with
            // highestReservedKey 3 and a table length of 8, indices 4 to 7 are copied and cast to
            // long.
            savegame.terrainIdxLookupTable[i] = (long)terrainIdxLookupTable.table[i];
        }
        for (var i = buildingPartIdxLookupTable.highestReservedKey + 1; i < buildingPartIdxLookupTable.table.Length; ++i)
        {
            // Same rule as the terrain table: entries at or below highestReservedKey are not
            // saved.
            savegame.buildingPartIdxLookupTable[i] = (long)buildingPartIdxLookupTable.table[i];
        }

        savegame.dayPercentage_fpm = dayPercentage_fpm;
        savegame.sunAngle_fpm = sunAngle_fpm;
        savegame.playedTime_totalSeconds = playedTime_totalSeconds;
        savegame.cubeAnalythicsData.copyFrom(analyticsData);
        savegame.finished30MinBlocks = finished30MinBlocks;
        savegame.usedDebugToolsFlags = usedDebugToolsFlags;

        // Session settings are copied key by key into the savegame's own collection.
        foreach (var kvp in SessionSettingsManager.getSessionSettings())
        {
            savegame.sessionSettings.Add(kvp.Key, kvp.Value);
        }

        //InformationDatabaseDataV1
        foreach (var hash in singleton.hs_globallyUnlockedInfoDbPages)
        {
            // The source is a hash set, so each unlocked page hash appears once in the list.
            savegame.infoDatabaseData.list_globallyUnlockedMessages.Add(hash);
        }

        //RunningIdxTablesData
        for (var i = 0; i <= runningIdxTable_itemTemplates_all.highestUsedKey; ++i)
        {
            // Each loop runs inclusively up to highestUsedKey, skips empty slots, and records
            // every entry's id together with the slot index it occupies.
            if (runningIdxTable_itemTemplates_all.table_data[i] == null) continue;
            savegame.runningIdxTableData.dict_runningIdxTable_itemTemplates_all.Add(runningIdxTable_itemTemplates_all.table_data[i].id, i);
        }
        for (var i = 0; i <= runningIdxTable_buildableObjects_all.highestUsedKey; ++i)
        {
            if (runningIdxTable_buildableObjects_all.table_data[i] == null) continue;
            savegame.runningIdxTableData.dict_runningIdxTable_buildableObjects_all.Add(runningIdxTable_buildableObjects_all.table_data[i].id, i);
        }
        for (var i = 0; i <= runningIdxTable_buildableObjects_energyProducer.highestUsedKey; ++i)
        {
            if (runningIdxTable_buildableObjects_energyProducer.table_data[i] == null) continue;
            savegame.runningIdxTableData.dict_runningIdxTable_buildableObjects_energyProducer.Add(runningIdxTable_buildableObjects_energyProducer.table_data[i].id, i);
        }
        for (var i = 0; i <= runningIdxTable_buildableObjects_transformer.highestUsedKey; ++i)
        {
            if (runningIdxTable_buildableObjects_transformer.table_data[i] == null) continue;
            savegame.runningIdxTableData.dict_runningIdxTable_buildableObjects_transformer.Add(runningIdxTable_buildableObjects_transformer.table_data[i].id, i);
        }
        for (var i = 0; i <= runningIdxTable_elementTemplates_all.highestUsedKey; ++i)
        {
            if (runningIdxTable_elementTemplates_all.table_data[i] == null) continue;
            savegame.runningIdxTableData.dict_runningIdxTable_elementTemplates_all.Add(runningIdxTable_elementTemplates_all.table_data[i].id, i);
        }
        for (var i = 0; i <= runningIdxTable_craftingRecipes_all.highestUsedKey; ++i)
        {
            if (runningIdxTable_craftingRecipes_all.table_data[i] == null) continue;
            savegame.runningIdxTableData.dict_runningIdxTable_craftingRecipes_all.Add(runningIdxTable_craftingRecipes_all.table_data[i].id, i);
        }
        for (var i = 0; i <= runningIdxTable_craftingTags_all.highestUsedKey; ++i)
        {
            if (runningIdxTable_craftingTags_all.table_data[i] == null) continue;
            savegame.runningIdxTableData.dict_runningIdxTable_craftingTags_all.Add(runningIdxTable_craftingTags_all.table_data[i].id, i);
        }
        for (var i = 0; i <= runningIdxTable_dataSignals_all.highestUsedKey; ++i)
        {
            if (runningIdxTable_dataSignals_all.table_data[i] == null) continue;
            // Data signals are keyed by getDataSignalId() rather than by an id field.
            savegame.runningIdxTableData.dict_runningIdxTable_dataSignals_all.Add(runningIdxTable_dataSignals_all.table_data[i].getDataSignalId(), i);
        }

        // The owner hash falls back to 0 when there is no local client character.
        if (clientCharacter != null)
        {
            savegame.savegameOwnerHash = clientCharacter.usernameHash;
        }
        else
        {
            savegame.savegameOwnerHash = 0;
        }

        // DebugFrame writes into mixedGeneralData first; day/night fields are added to the same
        // object later.
        DebugFrame.toSavegame(savegame.mixedGeneralData);
        currentStep += 1;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_INTERNAL_DATA_CHUNKS", "Internal Data / Chunks..."), ((float)currentStep / (float)totalSteps));
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }

        //chunkData
        savegame.libData.chunkData = new byte[ChunkManager.chunks_toSavegame_getRequiredByteSizeForLibData()];
        // The native side reports the required size, then fills the buffer. A False result is only
        // logged, and saving carries on with whatever the buffer holds.
        if (ChunkManager.chunks_toSavegame_writeLibData(savegame.libData.chunkData, (uint) savegame.libData.chunkData.Length) == LibCube3.Constants.False)
        {
            Debug.LogError("chunks_toSavegame_writeLibData failed!");
        }

        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_INTERNAL_DATA_NATIVE_LIB", "Internal Data / NativeLib..."), ((float)currentStep / (float)totalSteps));

        // Native assembly has three phases: prepare once, call populate until it stops returning
        // False, then finalize. In coroutine mode a frame is yielded between populate calls, which
        // spreads a long population over frames. Finalize returns the byte size needed for the raw
        // data.
        savegameManager_prepareSavegame();
        while (savegameManager_populateSavegame() == LibCube3.Constants.False)
        {
            if (entry.shouldRunAsCoroutine)
            {
                yield return null;
            }
        }
        var nativeRawDataSize = savegameManager_finalizeSavegame();

        // The managed buffer gets exactly the finalized size and is filled by the native side; the
        // flag records that these bytes are compressed.
        savegame.libData.globalRawData = new byte[nativeRawDataSize];
        savegameManager_populateByteData(savegame.libData.globalRawData,(uint)savegame.libData.globalRawData.Length);
        savegame.libData.isGlobalRawDataCompressed = true;

        currentStep += 1;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_ENTITY_MANAGER", "Entity Manager..."), ((float)currentStep / (float)totalSteps));
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }
        // Each manager below fills its part of the same savegame in turn. Passing by ref hands
        // over the variable itself, so a callee could also replace the instance.
        EntityManager.populateSavegame(ref savegame);

        currentStep += 1;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_INVENTORIES", "Inventories..."), ((float)currentStep / (float)totalSteps));
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }

        currentStep += 1;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_CHUNKS", "Chunks..."), ((float)currentStep / (float)totalSteps));
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }
        ChunkManager.populateSavegame(ref savegame);

        currentStep += 1;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_CHARACTERS", "Characters..."), ((float)currentStep / (float)totalSteps));
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }
        // The boolean tells CharacterManager whether this save is being built for a joining
        // client.
        CharacterManager.populateSavegame(ref savegame,entry.savegameType== QueuedSavegameCreation.SavegameType.ServerJoin);

        currentStep += 1;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_BUILDINGS", "Buildings..."), ((float)currentStep / (float)totalSteps));
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }
        BuildingManager.populateSavegame(ref savegame);

        currentStep += 1;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_ENERGY_SYSTEM", "Energy System..."), ((float)currentStep / (float)totalSteps));
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }
        EnergySystemManager.populateSavegame(ref savegame);

        currentStep += 1;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_RESEARCH_SYSTEM", "Research System..."), ((float)currentStep / (float)totalSteps));
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }
        ResearchSystem.populateSavegame(ref savegame);

        currentStep += 1;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_TASK_SYSTEM", "Task System..."), ((float)currentStep / (float)totalSteps));
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }
        TaskSystem.populateSavegame(ref savegame);

        currentStep += 1;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_INFORMATION_DATA", "Information Data..."), ((float)currentStep / (float)totalSteps));
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }
        // Day/night state is stored next to the data DebugFrame already wrote into
        // mixedGeneralData.
        savegame.mixedGeneralData.isDayNightCycleActive = isDayNightCycleVisualsEnabled;
        savegame.mixedGeneralData.dayPercentageWhenDayNightCycleDisabled = dayPercentageWhenDayNightCycleDisabled;
        NarrativeSystem.populateSavegame(savegame.narrativeData);
        // System data and hash-id strings are captured after every manager has filled its part.
        saveSystemManager(savegame);

        currentStep += 1;
        updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_SERIALIZING", "Serializing..."), ((float)currentStep / (float)totalSteps));
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }

        //Saves -----------------------------------------------------------------
        if (entry.savegameType != QueuedSavegameCreation.SavegameType.ServerJoin)
        { 
            //Read modData
            var modData=RENMETIX.ModKit.ModDataSerialization.serialize(false, true);

            //Compress save -----------------------------------------------------------------
            currentStep += 1;
            updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_COMPRESSING", "Compressing..."), ((float)currentStep / (float)totalSteps));
            if (entry.shouldRunAsCoroutine)
            {
                yield return null;
            }

            // Default writes a file on disk and Feedback builds the same file layout in memory;
            // both embed the modData serialized above, together with its length.
            if (entry.savegameType == QueuedSavegameCreation.SavegameType.Default)
            {
                //Save to disk -----------------------------------------------------------------
                currentStep += 1;
                updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_WRITING_TO_DISK", "Writing to disk..."), ((float)currentStep / (float)totalSteps));
                if (entry.shouldRunAsCoroutine)
                {
                    yield return null;
                }

                // A dedicated server uses its own world folder name; other modes derive it from
                // the world name and identifier. The folder is created under the savegames root
                // when it is missing.
                var isDedicatedServerMode = GlobalStateManager.isDedicatedServer;
                var dirName = isDedicatedServerMode ? getDedicatedServerWorldFolderName() : SaveManager.getSaveWorldFolderName(savegame.worldName, savegame.worldIdentifier);
                if (!Directory.Exists(SaveManager.getFolderPathSavegames() + dirName))
                {
                    Directory.CreateDirectory(SaveManager.getFolderPathSavegames() + dirName);
                }

                // The cloud flag is ignored on a dedicated server, which always writes to the
                // regular savegames folder.
                var saveToCloudDir = entry.isCloudSave && !isDedicatedServerMode;
                var saveFilePath = (saveToCloudDir ? SaveManager.getFolderPathSavegamesCloud() : SaveManager.getFolderPathSavegames()) + entry.savegameName;
                // The error reporter learns the target path before any bytes are written.
                ErrorReporter.setLastKnownSaveFilePath(saveFilePath);

                // Resume info is stored before the file exists, so it already names the new save
                // while a background write may still be running.
                PlayerPrefs.SetString("resumeSaveFile", entry.savegameName);
                PlayerPrefs.SetInt("resumeCloudSave", saveToCloudDir ? 1 : 0);

                if(!GlobalStateManager.isDedicatedServer)
                    SaveManager.writeResumeFile(entry.savegameName, savegame.worldName, DateTime.Now);

                //To allow garbage collection in the thread action we remove the reference to the save game here
                //  once the action is finished savegame will be null
                var savegameReference = new CubeSavegame[] {savegame};

                // Serializes, compresses and writes the file. It runs inline for coroutine saves
                // and on autosaveThread otherwise, so anything added here may run off the main
                // thread.
                var finishSavegameCreation = new Action(() =>
                {
                    // Reading the slot into a local and clearing it means the captured array no
                    // longer holds the savegame once this action has finished.
                    var savegameObj = savegameReference[0];
                    savegameReference[0] = null;
                    var byteData = SaveManager.serializeSavegame(savegameObj);
                    // The in-place compression returns the buffer plus compressedDataSize, the
                    // count of its bytes that hold compressed data; the writer receives both.
                    var compressedData = SaveManager.compressByteArrayInPlace(byteData, out var compressedDataSize);

                    var stream = SaveManager.getSaveFileWriteStream(saveFilePath);

                    SaveManager.writeSaveFile(new BinaryWriter(stream), compressedData,
                        compressedDataSize, entry.isAutoSave, savegameObj.playedTime_totalSeconds, savegameObj.mapSpeed, modData, (ulong)modData.Length);

                    // Disposing the stream closes the file; the BinaryWriter around it is not
                    // disposed separately.
                    stream.Dispose();

                    //we can't skip the garbage collection because of simulation server live analytics data
                    if (GlobalStateManager.isDedicatedServer)
                    {
                        GC.Collect();
                    }
                });

                // Coroutine saves write inline on the main thread. Other saves start
                // autosaveThread, which the next CreateSaveGame joins before it begins.
                if (entry.shouldRunAsCoroutine)
                {
                    finishSavegameCreation.Invoke();
                }
                else
                {
                    //Execute slow save file writing and compressing in a separate thread
                    autosaveThread = new System.Threading.Thread(FinishAutosaveAsync);
                    autosaveThread.Start(finishSavegameCreation);
                }
            }
            else if (entry.savegameType == QueuedSavegameCreation.SavegameType.Feedback)
            {
                // Feedback runs the same serialize, compress and write steps into a MemoryStream;
                // ToArray then hands a copy of the written bytes to the feedback frame.
                var byteData = SaveManager.serializeSavegame(savegame);
                var compressedData = SaveManager.compressByteArrayInPlace(byteData, out var compressedDataSize);
                var saveFileStream=new MemoryStream();
                SaveManager.writeSaveFile(new BinaryWriter(saveFileStream), compressedData,
                     compressedDataSize, entry.isAutoSave, savegame.playedTime_totalSeconds, savegame.mapSpeed, modData, (ulong)modData.Length);
             
                currentStep += 1;
                updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_FINALIZING_SAVEGAME", "Finalizing savegame..."), ((float)currentStep / (float)totalSteps));
                if (entry.shouldRunAsCoroutine)
                {
                    yield return null;
                }
                FeedbackFrame.registerSavegameByteArray(saveFileStream.ToArray(), compressedData.Length);
            }

            currentStep += 1;
            updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_DONE", "Done!"), ((float)currentStep / (float)totalSteps));
            if (entry.shouldRunAsCoroutine)
            {
                yield return null;
            }
        }
        else
        {
            //Network send savegame -----------------------------------------------------------------
            savegame.serverJoinData.lastCompletedTickId = lastProcessedLockstepTickId;
            // For a joining client, the last completed tick goes into serverJoinData. The save is
            // serialized and compressed but never written to disk; the result goes to berylServer
            // together with the requesting clientId.
            var byteData = SaveManager.serializeSavegame(savegame);

            currentStep += 1;
            updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_COMPRESSING", "Compressing..."), ((float)currentStep / (float)totalSteps));
            if (entry.shouldRunAsCoroutine)
            {
                yield return null;
            }

            var compressedData = SaveManager.compressByteArrayInPlace(byteData, out var compressedDataSize);

            currentStep += 1;
            updateProgressBarCb.Invoke(PoMgr._po("GAME_ROOT_FINALIZING", "Finalizing..."), ((float)currentStep / (float)totalSteps));
            if (entry.shouldRunAsCoroutine)
            {
                yield return null;
            }

            berylServer.cb_savegameCreated(entry.clientId, compressedData, compressedDataSize);
        }

        //Resume simulation on all other players after the savegame
        if (IsHostMode && IsMultiplayerEnabled && entry.shouldRunAsCoroutine)
        {
            singleton.berylServer.distributeSimulationPausedNotification(false);
        }

        // The timestamp is set for every save type, including background saves whose write may not
        // have finished yet.
        singleton.lastTimeSavegameCompleted = DateTime.UtcNow;

        if (entry.shouldRunAsCoroutine)
        {
            SaveProgressFrame.hideFrame();
            blockUIRaycastPanel.SetActive(false);
        }
            
        if (entry.shouldRunAsCoroutine)
        {
            yield return null;
        }
            
        // The caller learns of completion through this flag on the next frame, not from the
        // iterator ending.
        exitSavegameCreationStateAtNextFrame = true;
    }

    /// <summary>
    /// Reused across saves; saveSystemManager rewinds and truncates it before each use.
    /// </summary>
    public MemoryStream systemManagerSaveStream=new MemoryStream();
    /// <summary>
    /// Static entry point used by triggerGameExit and advanceTickTime; advanceTickTime ignores
    /// calls while it is null.
    /// </summary>
    private static GameRoot singleton = null;
    private string worldName = "";
    private string playthroughId = "";

    private Vector3 clientRenderCharacterPosition = new Vector3(0, 0, 0);
    private Quaternion clientRenderCharacterRotation = Quaternion.identity;

    private Queue<LockstepDebugHistoryEntry> processedLockstepEventHistory = new Queue<LockstepDebugHistoryEntry>();
    /// <summary>
    /// Thread entry point: the thread passes the Action as object, and it is cast back and invoked.
    /// </summary>
    private static void FinishAutosaveAsync(object data)
    {
        ((Action) data).Invoke();
    }

    /// <summary>
    /// Fires OnSaveGame with the savegame attached, then serializes all systems into the shared
    /// stream and stores a copy of its bytes.
    /// </summary>
    private void saveSystemManager(CubeSavegame savegame)
    {
        World.Events.Trigger(new OnSaveGame { save = savegame },true);
        // Rewinding and truncating drops the previous save's bytes; without SetLength(0), a
        // shorter serialization would leave stale bytes at the end.
        systemManagerSaveStream.Position = 0;
        systemManagerSaveStream.SetLength(0);
        World.Systems.Serialize(systemManagerSaveStream);
        savegame.systemSaveData = systemManagerSaveStream.ToArray();
        savegame.hashIdStrings = RENMETIX.HashId.serializeStrings();
    }

    /// <summary>
    /// Runs buffered lockstep ticks until only LOCKSTEP_CLIENT_TICK_BUFFER_COUNT containers remain,
    /// behind the input-blocking panel and a progress frame. With 105 containers and a buffer count
    /// of 5, the frame starts at 100 ticks left. When hosting multiplayer, peers are paused for the
    /// whole catch-up.
    /// </summary>
    private IEnumerator CatchUpLockStepSimulation()
    {
        if (IsHostMode && IsMultiplayerEnabled)
        {
            singleton.berylServer.distributeSimulationPausedNotification(true);
        }
            
        blockUIRaycastPanel.SetActive(true);
        blockUIRaycastPanel.transform.SetAsLastSibling();
        CatchUpProgressFrame.showFrame(GlobalStateManager.getTickContainerList().Count - LOCKSTEP_CLIENT_TICK_BUFFER_COUNT);
        yield return null;

        var currentTickCount = 0;
        while (GlobalStateManager.getTickContainerList().Count > LOCKSTEP_CLIENT_TICK_BUFFER_COUNT)
        {
            // The flag is true only for the duration of the tick call, which lets native entity
            // code tell it is inside a lockstep update.
            NativeEntities.isInsideLockstepUpdate = true;
            lockstep_tickUpdate();
            NativeEntities.isInsideLockstepUpdate = false;

            // After a batch of ticks, the remaining count is refreshed and a frame is yielded so
            // the UI can render; the counter then starts over.
            currentTickCount += 1;
            if (currentTickCount >= MINING_EFFICIENCY_UPGRADE_PER_RESEARCH_LEVEL_PERCENT)
            {
                CatchUpProgressFrame.updateTicksLeft(GlobalStateManager.getTickContainerList().Count - LOCKSTEP_CLIENT_TICK_BUFFER_COUNT);
                yield return null;
                currentTickCount = 0;
            }
            
        }

        if (IsHostMode && IsMultiplayerEnabled)
        {
            singleton.berylServer.distributeSimulationPausedNotification(false);
        }
            
        CatchUpProgressFrame.hideFrame();
        blockUIRaycastPanel.SetActive(false);
        yield return null;
        // Completion is signalled by this flag on the next frame.
        exitCatchupAtNextFrame = true;
    }
    /// <summary>
    /// Only records the destination and sets a flag; the cleanup runs later. A second call before
    /// then overwrites the destination. The singleton must already be set, or this throws.
    /// </summary>
    public static void triggerGameExit(GameExitDestination destination)
    {
        Debug.Log($"Triggered game exit to: {destination}");
        singleton.exitGameDestination = destination;
        singleton.exitGameQueued = true;
    }

    /// <summary>
    /// Staged exit: black out the screen, detach the camera to the scene root, run the exit
    /// callback, silence stray audio, and for main-menu exits wait for the result of sendExitGame.
    /// The yields between stages spread the work over several frames.
    /// </summary>
    private IEnumerator GameExitCleanup()
    {
        singleton.uiFullScreenBlackOut.SetActive(true);
        yield return null;

        singleton.mainCamera.transform.SetParent(null);

        exitToMainMenuCallback();

        yield return null;

        //Silence all "flying" audio sources that are not managed by the AudioManager
        //Audio manager handles them on it's own
        foreach (var source in FindObjectsOfType<AudioSource>())
        {
            if(AudioManager.isAudioSourceUsedByAudioManager(source))
                continue;
            source.volume = 0;
            source.Stop();
        }

        AudioManager.prepareAudioManagerForStateExit();

        yield return null;

        if (singleton.exitGameDestination == GameExitDestination.MainMenu)
        {
            // Polls in 0.1 s realtime steps, which ignore Time.timeScale. It gives up once more
            // than 3 s have added up, so the wait lasts at most about 3.1 s, and the exit goes on
            // whether or not the event completed.
            var shutdownEventResult = FoundryParadoxWrapper.sendExitGame();
            var timeWaitedForEventResult = 0f;
            while (!shutdownEventResult.IsCompleted)
            {
                if (timeWaitedForEventResult > 3.0f)
                    break;
                    
                yield return new WaitForSecondsRealtime(0.1f);
                timeWaitedForEventResult += 0.1f;
            }
        }
            
        // Signals on the next frame that exit cleanup is done.
        exitGameCleanupNextFrame = true;
    }

    /// <summary>
    /// Groups three desync-debugging flags; one instance lives in sessionDesyncSettings.
    /// </summary>
    private class SessionDesyncSettings
    {
        public bool useDesyncDebugging;
        public bool useVerboseDesyncChecks;
        public bool useLowPerformanceDesyncDebugChecks;
    }

    /// <summary>
    /// Adds to timeInTicks and does nothing when there is no singleton. The ulong addition wraps on
    /// overflow in C#'s default unchecked context.
    /// </summary>
    public static void advanceTickTime(ulong tickCount)
    {
        if(singleton == null)
            return;

        singleton.timeInTicks += tickCount;
    }

    /// <summary>
    /// Serializable container for one tick's events. The integer keys fix the wire order (0 tickId,
    /// 1 desyncHash, 2 events, 3 debug data), whatever order the fields are declared in.
    /// </summary>
    [MessagePack.MessagePackObject]
    public class LockstepEventContainer : RENMETIX.ISupportsObjectPool
    {
        [MessagePack.Key(0)]
        public ulong tickId;

        [MessagePack.Key(2)]
        public LinkedList<LockstepEvent> list_events = new LinkedList<LockstepEvent>();

        [MessagePack.Key(1)]
        public ulong desyncHash;

        [MessagePack.Key(3)]
        public DesyncDebugData desyncDebugData;

        //constructor for messagepack deserialization
        [MessagePack.SerializationConstructor]
        public LockstepEventContainer(ulong tickId, ulong desyncHash, LinkedList<LockstepEvent> list_events)
        {
            // Field initializers run before this body, so the list built by the initializer is
            // replaced by the deserialized instance.
            this.tickId = tickId;
            this.desyncHash = desyncHash;
            this.list_events = list_events;
        }

        //pooled constructor
        public LockstepEventContainer()
        {
        }

        /// <summary>
        /// Returns the container to its pooled state: the event list is cleared in place and keeps
        /// the same LinkedList instance, and the debug data reference is dropped.
        /// </summary>
        public void reset()
        {
            tickId = 0;
            desyncHash = 0;
            list_events.Clear();
            desyncDebugData = null;
        }
    }
    private bool isHostMode = true;

    /// <summary>
    /// The false argument makes MessagePack use the integer Key attributes instead of member names.
    /// </summary>
    [MessagePack.MessagePackObject(false)]
    public class UnlockGlobalInfoDatabasePageEvent : LockstepEvent
    {
        [MessagePack.Key(0)]
        public ulong templateId;

        public UnlockGlobalInfoDatabasePageEvent(ulong templateId)
        {
            this.templateId = templateId;
        }

        /// <summary>
        /// A missing template is logged and nothing is unlocked; otherwise the page is unlocked
        /// through _unlockGlobalInfoDbMessageFromSimulation.
        /// </summary>
        public override void processEvent()
        {
            var infoDbTemplate = ItemTemplateManager.getInfoDbTemplate(templateId);
            if (infoDbTemplate == null)
            {
                Debug.LogError($"UnlockGlobalInfoDatabasePageEvent.processEvent: template null, {templateId}");
                return;
            }
            _unlockGlobalInfoDbMessageFromSimulation(infoDbTemplate);
        }
    }

    private SessionDesyncSettings sessionDesyncSettings = new SessionDesyncSettings();
    private DesyncHasher desyncHasher = new DesyncHasher();

    private List<CanvasScaler> list_canvasScalersAffectedByUiScale = new List<CanvasScaler>();
    /// <summary>
    /// Starts at object creation time and is set again at the end of every CreateSaveGame.
    /// </summary>
    private DateTime lastTimeSavegameCompleted = DateTime.UtcNow;
    private DateTime dateTime_lastCannotBeMinedErrorMessage = DateTime.UtcNow;
    private string clientUsername = "";
    private bool isDayNightCycleVisualsEnabled = true;
    private CubeAnalyticsData analyticsData = new CubeAnalyticsData();

    /// <summary>
    /// Hashes of globally unlocked info pages; CreateSaveGame copies them into the savegame's list.
    /// </summary>
    private HashSet<ulong> hs_globallyUnlockedInfoDbPages = new HashSet<ulong>();
    private List<InfoDatabaseTemplate> list_infoDbPagesUnlockedByEquipmentModeChange = new List<InfoDatabaseTemplate>();

    /// <summary>
    /// CreateSaveGame saves the terrain and building-part tables from just above their
    /// highestReservedKey.
    /// </summary>
    private LookupTable terrainIdxLookupTable = new LookupTable(127, "TerrainLookup", 1);
    private LookupTable liquidIdxLookupTable = new LookupTable(256, "LiquidLookup", 1);
    private LookupTable buildingPartIdxLookupTable = new LookupTable(256, "BuildingPartLookup", 127);

    /// <summary>
    /// Saved as id-to-slot maps, one per table, skipping empty slots.
    /// </summary>
    private RunningIdxTable<ItemTemplate> runningIdxTable_itemTemplates_all = new RunningIdxTable<ItemTemplate>(512, "itemTemplates_all");
    private RunningIdxTable<BuildableObjectTemplate> runningIdxTable_buildableObjects_all = new RunningIdxTable<BuildableObjectTemplate>(512, "buildableObjects_all");
    private RunningIdxTable<BuildableObjectTemplate> runningIdxTable_buildableObjects_energyProducer = new RunningIdxTable<BuildableObjectTemplate>(32,"buildableObjects_energyProducer");
    private RunningIdxTable<BuildableObjectTemplate> runningIdxTable_buildableObjects_transformer = new RunningIdxTable<BuildableObjectTemplate>(16,"buildableObjects_transformer");
    private RunningIdxTable<ElementTemplate> runningIdxTable_elementTemplates_all = new RunningIdxTable<ElementTemplate>(512, "elementTemplates_all");
    private RunningIdxTable<CraftingRecipe> runningIdxTable_craftingRecipes_all = new RunningIdxTable<CraftingRecipe>(1024, "craftingRecipes_all");
    private RunningIdxTable<CraftingTag> runningIdxTable_craftingTags_all = new RunningIdxTable<CraftingTag>(512, "craftingTags_all");
    private RunningIdxTable<IDataSignal> runningIdxTable_dataSignals_all = new RunningIdxTable<IDataSignal>(512,"dataSignals_all");

    private AudioClip[] audioClipArray = new AudioClip[2048];

    private BuildingModeHelpers.DragModeWorkingData dragModeWorkingData = new BuildingModeHelpers.DragModeWorkingData();
    private BuildingModeHelpers.BuildingPlaceholderInstance placeholder_buildableObject = new BuildingModeHelpers.BuildingPlaceholderInstance();

    private Vector3Int dragMode_worldBuildPosBackup = Vector3Int.zero;
    private Quaternion dragSlopeAngle=Quaternion.Euler(45,0,0);

    private WorldHighlighterSystem worldHighlighterSystem = new WorldHighlighterSystem();

    private Vector3Int bulkDemolitionStartPoint = Vector3Int.zero;
    private Vector3Int bulkDemolitionEndPoint = Vector3Int.zero;
    private RaycastHit[] hitinfo_bulkDemolish = new RaycastHit[64];
    private RaycastHit[] hitInfoArray_csm=new RaycastHit[64];
    private RaycastHit[] hitinfo_dragMode = new RaycastHit[128];

    private Vector3 bulkDemolish_stepTwoRenderCubeCenter = Vector3.zero;
    private Vector3 bulkDemolish_stepTwoRenderCubeScale = Vector3.zero;

    /// <summary>
    /// Pairs a desired and a current value for the critter template, the position and the
    /// validation status.
    /// </summary>
    public class CritterPlaceholderSystem
    {
        public Vector3Int desiredPosition = Vector3Int.zero;
        public CritterTemplate critterPlaceholderTemplate_desired = null;
        public CritterTemplate critterPlaceholderTemplate_current = null;
        public GameObject placeholderPrefab = null;
        public PlacementHelperGrid helperGrid = null;
        public byte validationStatus_current = 0xFF;
        public byte validationStatus_desired = 0xFF;
        public Vector3Int currentPosition = Vector3Int.zero;

    }
    private CritterPlaceholderSystem critterPlaceholderSystem = new CritterPlaceholderSystem();

    public class RailTrackBuildData
    {
        public bool dragModeIsActive = false;
        public int orientationY = 0;
        public bool invertVehicleRotation = false;
    }
    private RailTrackBuildData railTrackBuildData = new RailTrackBuildData();

    private float _lastUsedLockstepTickSpeed = 1.0f;

    /// <summary>
    /// One pending save request; savegameType chooses between the disk, server-join and feedback
    /// paths in CreateSaveGame.
    /// </summary>
    public class QueuedSavegameCreation
    {
        public enum SavegameType
        {
            Default,
            ServerJoin,
            Feedback
        }

        public string savegameName;
        public SavegameType savegameType;
        /// <summary>
        /// Read only on the ServerJoin path, where it names the client that receives the data.
        /// </summary>
        public uint clientId;
        /// <summary>
        /// True means yields between steps, the progress UI and paused peers; false means no
        /// yields, and disk saves are written on a background thread.
        /// </summary>
        public bool shouldRunAsCoroutine;
        public bool isAutoSave;
        /// <summary>
        /// Ignored on a dedicated server.
        /// </summary>
        public bool isCloudSave;

        public QueuedSavegameCreation(string savegameName, SavegameType savegameType, uint clientId, bool shouldRunAsCoroutine, bool isAutoSave, bool isCloudSave)
        {
            this.savegameName = savegameName;
            this.savegameType = savegameType;
            this.clientId = clientId;
            this.shouldRunAsCoroutine = shouldRunAsCoroutine;
            this.isAutoSave = isAutoSave;
            this.isCloudSave = isCloudSave;
        }
    }

    public static float lockstepTimeScale = 1;

    /// <summary>
    /// Holds pending save requests, each describing one CreateSaveGame run.
    /// </summary>
    private LinkedList<QueuedSavegameCreation> list_queuedSavegameCreations = new LinkedList<QueuedSavegameCreation>();



    private string highVisibilityInfoText = "";
    private bool highVisibilityInfoText_isFirst = true;
    
}
