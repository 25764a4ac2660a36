using RENMETIX;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using Beryl;
using Sirenix.OdinInspector;
using MessagePack;
using NGettext;
using UnityEngine.Rendering.PostProcessing;
using System.Linq;
using Steamworks;
using CubeFactory.DayNightCycle;

#if !UNITY_SWITCH
using System.Net.Http;
using MessagePack.Resolvers;
#endif
#if UNITY_GAMECORE || UNITY_XBOXSERIESONLY
using UnityEngine.GameCore;
#elif !UNITY_SWITCH
using UnityEngine.Profiling;
#endif

#if UNITY_SWITCH
#endif

unsafe public partial class GameRoot : MonoBehaviour //main game controller
{
    public static bool tryGetplayedTimeTotalSeconds(out ulong playedTimeTotalSeconds)
    {
        if (singleton != null)
        {
            playedTimeTotalSeconds = singleton.playedTime_totalSeconds;
            return true;
        }
        playedTimeTotalSeconds = 0;
        return false;
    }

    public static bool hasLockstepDataAvailable()
    {
        if (singleton == null)
        {
            return false;
        }
        return singleton._hasLockstepDataAvailable;
    }

    void lockstep_frameUpdate()
    {
        if (!IsHostMode && clientOnly_lockstepHasDesynced && !clientOnly_ignoreDesyncs)
        {
            return;
        }
        float dt             = Time.deltaTime * lockstepTimeScale;
        bool  playersJoining = AppCFG.slow_sim_while_players_join && isHostMode && berylServer.areAnyClientsCurrentlyJoining();
        if (playersJoining)
        {
            dt /= 10f;
        }
        lockstep_timePassed += dt;
        
        float lockstepTickRate = 0.016666666f;
        _lastUsedLockstepTickSpeed = 1f;
        if (GlobalStateManager.getTickContainerList().Count > LOCKSTEP_CLIENT_TICK_BUFFER_COUNT)
        {
            float ticksLeftToBuffer = (GlobalStateManager.getTickContainerList().Count - LOCKSTEP_CLIENT_TICK_BUFFER_COUNT) * LOCKSTEP_INTERVAL_MS_FLOAT;
            ticksLeftToBuffer = Mathf.Min(ticksLeftToBuffer, 600f);
            
            float lockstepTickSpeed = Mathf.Lerp(1f, 0.5f, (ticksLeftToBuffer / 300f) * 2f);
            _lastUsedLockstepTickSpeed = lockstepTickSpeed;
            lockstepTickRate *= lockstepTickSpeed;
        }
        while (lockstep_timePassed >= lockstepTickRate)
        {
            using (Markers.lockstepTickUpdate.Auto())
            {
                NativeEntities.isInsideLockstepUpdate = true;
                _hasLockstepDataAvailable = lockstep_tickUpdate();
                NativeEntities.isInsideLockstepUpdate = false;
            }
            
            if (!_hasLockstepDataAvailable)
            {
                timer_noLockstepData += Time.deltaTime;
                if (timer_noLockstepData > 5f && !serverConnectionLostFrame.activeSelf)
                {
                    serverConnectionLostFrame.SetActive(true);
                }
            }
            else
            {
                timer_noLockstepData = 0f;
            }

            lockstep_timePassed -= lockstepTickRate;
        }
            
        StreamingSystem.setStreamingCenter(World.Systems.Get<CameraFrustumSystem>().getCamera().transform.position);
        
        PollingSystem.renderUpdate();
        StreamingSystem.renderUpdate(false);
    }

    public static void addLockstepEvent(LockstepEvent e)
    {
        if (e == null)
        {
            Debug.LogError("Adding null lockstep event.");
        }
        
        if (singleton.isHostMode)
        {
            singleton.hostOnly_nextTickEventContainer.list_events.AddLast(e);
        }
        else
        {
            GlobalStateManager.singleton.berylClient.sendLockstepEvent(e);
        }
    }

    private void addProcessedLockstepEventToDebugHistory(LockstepEvent evt, ulong tick)
    {
        processedLockstepEventHistory.Enqueue(new LockstepDebugHistoryEntry
        {
            type = evt.GetType(),
            tick = tick,
        });
        if (processedLockstepEventHistory.Count > MAX_LOCKSTEP_EVENT_HISTORY)
        {
            processedLockstepEventHistory.Dequeue();
        }
    }
    
    public static DesyncDebugData getCurrentDesyncDebugData()
    {
        return singleton.currentDesyncDebugData;
    }

    bool lockstep_tickUpdate()
    {
        string stage = "A";

        try
        {

            stage = "B";

            bool isDesyncDebugging = isMultiplayerEnabled && UseDesyncDebugging;
            ulong processedTickId = 0L;

            DesyncDebugData debugData = null;
            if (isDesyncDebugging)
            {
                debugData = new DesyncDebugData();
                currentDesyncDebugData = debugData;
            }

            stage = "C";

            LockstepEventContainer lockstepEventContainer = null;
            if (isHostMode)
            {
                stage = "D";
                hostOnly_nextTickEventContainer.tickId = hostOnly_nextLockstepTickId;
                hostOnly_nextLockstepTickId++;

                processedTickId = hostOnly_nextTickEventContainer.tickId;

                using (Markers.processLockstepEvents.Auto())
                {
                    stage = "E";
                    foreach (var e in hostOnly_nextTickEventContainer.list_events)
                    {
                        if (isDesyncDebugging)
                        {
                            debugData.processedEventCount++;
                        }

                        addProcessedLockstepEventToDebugHistory(e, hostOnly_nextLockstepTickId);

                        e.processEvent();
                        if (isDesyncDebugging)
                        {
                            debugData.eventOrder = debugData.eventOrder + "|" + e.getDbgInfo();
                        }
                    }
                }
            }
            else
            {
                stage = "F";
                if (GlobalStateManager.getTickContainerList().Count == 0)
                {
                    return false;
                }

                lockstepEventContainer = GlobalStateManager.getTickContainerList().First.Value;
                GlobalStateManager.getTickContainerList().RemoveFirst();

                processedTickId = lockstepEventContainer.tickId;

                stage = "G";

                using (Markers.processLockstepEvents.Auto())
                {
                    if (lockstepEventContainer == null)
                    {
                        Debug.LogError("clientOnly_lockstepEventContainer is null");
                    }
                    foreach (var e in lockstepEventContainer.list_events)
                    {
                        if (isDesyncDebugging && debugData != null)
                        {
                            debugData.processedEventCount++;
                        }

                        if (e == null)
                        {
                            Debug.LogError($"Lockstep event is null");
                        }
                        else
                        {
                            try
                            {
                                addProcessedLockstepEventToDebugHistory(e, hostOnly_nextLockstepTickId);
                                e.processEvent();
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError($"Error processing lockstep event {e.GetType().Name}: {ex}");
                            }
                            
                            try
                            {
                                if (isDesyncDebugging && debugData != null)
                                {
                                    debugData.eventOrder = debugData.eventOrder + "|" + e.getDbgInfo();
                                }
                            }
                            catch (Exception ex)
                            {
                                Debug.LogError($"Error gathering debug info lockstep event {e.GetType().Name}: {ex}");
                            }
                        }
                    }
                }
            }

            if (isDesyncDebugging && debugData != null)
            {
                debugData.tickId = processedTickId;
                debugData.timeInTicks = timeInTicks;
            }

            _localDesyncHash = processedTickId;

            ResearchSystem.passCurrentResearchToNative();

            stage = "H";

            ulong localDesyncHash_tmp = 0L;

            using (Markers.eventLevelActions.Auto())
            {
                lockstepTickUpdate_eventLevelActions(processedTickId, ref localDesyncHash_tmp);
            }

            ExtensionMethods.addToHash(ref _localDesyncHash, localDesyncHash_tmp);

            if (isDesyncDebugging)
            {
                debugData.hashAfterPreSimulation = _localDesyncHash;
            }

            stage = "I";

            using (Markers.characterManagerLockstepTickUpdate.Auto())
            {
                CharacterManager.lockstepTickUpdate_simulation(ref _localDesyncHash, debugData);
            }

            if (isDesyncDebugging)
            {
                debugData.hashAfterCharacterManager_managed = _localDesyncHash;
            }
            stage = "I.2";
            NarrativeSystem.getQuestSystem().lockstep_tickUpdate(processedTickId);

            ulong localDesyncHash_tmp_2 = 0L;

            stage = "J";

            var list = isDesyncDebugging ? debugData.desyncHashEntries : null;
            
            desyncHasher.beginHashing(list, _localDesyncHash, UseVerboseDesyncChecks);
            
            World.Events.Trigger<OnLockstepPreTick>(new OnLockstepPreTick
                                              {
                                                  tick   = processedTickId,
                                                  hasher = desyncHasher
                                              },
                                              true);
            lockstep_tickUpdate(processedTickId, ref localDesyncHash_tmp_2);
            World.Events.Trigger<OnLockstepPstTick>(new OnLockstepPstTick
                                              {
                                                  tick   = processedTickId,
                                                  hasher = desyncHasher
                                              },
                                              true);
            
            World.Events.Trigger<OnGenerateDesyncHash>(new OnGenerateDesyncHash()
                                                       {
                                                           hasher = desyncHasher
                                                       },
                                                       false);

            _localDesyncHash = desyncHasher.endHashing();

            ResearchSystem.checkNativeForFinishedResearch();

            ExtensionMethods.addToHash(ref _localDesyncHash, localDesyncHash_tmp_2);

            if (isDesyncDebugging)
            {
                debugData.hashAfterNativeSimulation = _localDesyncHash;
                lockstepSimulation_populateCharacterHashData(debugData.nativeCharacterHashData);

                CharacterManager.getDesyncHashDataForCharactersFromNative(debugData);
                lockstepSimulation_populateHashData(debugData.nativeHashData);
                lockstepSimulation_populateLogisticsSystemHashData(debugData.nativeLogisticsSystemData);
                lockstepSimulation_populateSkyPlatformSystemHashData(debugData.nativeSkyPlatformSystemHashData);

                if (UseLowPerformanceDesyncDebugChecks)
                {
                    var len = (int)lockstepSimulation_generateDesyncDebugString();
                    var buf = new byte[len];
                    string tmpStr;
                    fixed (byte* p = buf)
                    {
                        lockstepSimulation_getDesyncDebugString(p, buf.Length);
                    }
                    tmpStr = System.Text.Encoding.ASCII.GetString(buf);
                    debugData.manualDbgStr += tmpStr;
                }
            }

            stage = "K";

            var timeInTicksRestartedEveryDay = timeInTicks % TIME_SYSTEM_TICKS_PER_DAY * 10000UL;
            ulong L_100PER = 108000;
            long pefectDayTimeRatio_fpm = 10000;
            L_100PER *= (ulong)pefectDayTimeRatio_fpm;
            var __dayPercentage_fpm = (long)(timeInTicksRestartedEveryDay * 10000UL) / (long)L_100PER;

            dayPercentage_fpm = __dayPercentage_fpm;

            stage = "L";

            if (isDesyncDebugging)
            {
                debugData.dayPercentageFPM = dayPercentage_fpm;
                debugData.sunAngle = sunAngle_fpm;
            }
            stage = "M";

            ExtensionMethods.addToHash(ref _localDesyncHash, dayPercentage_fpm);

            if (isDesyncDebugging)
            {
                debugData.hashAfterDayPercentage = _localDesyncHash;
            }

            ExtensionMethods.addToHash(ref _localDesyncHash, sunAngle_fpm);
            if (isDesyncDebugging)
            {
                debugData.hashAfterSunAngle = _localDesyncHash;
            }

            if (isDayNightCycleVisualsEnabled)
            {
                DayNightCycle.updateDayNightCycle(dayPercentage_fpm, true);
            }
            
            timeInTicks++;
            lastProcessedLockstepTickId = processedTickId;
            if (isDesyncDebugging)
            {
                debugData.finalHash = _localDesyncHash;
            }
            
            stage = "N";
            
            PollingSystem.tickUpdate(processedTickId);

            //host cleanup
            if (isHostMode)
            {
                stage = "O";
                hostOnly_nextTickEventContainer.desyncHash = _localDesyncHash;
                hostOnly_nextTickEventContainer.desyncDebugData = debugData;
                if (isMultiplayerEnabled)
                {
                    berylServer.distributeLockstepEventContainer(hostOnly_nextTickEventContainer);
                }

                hostOnly_nextTickEventContainer.reset();
            }
            else
            {
                stage = "P";
                if (_localDesyncHash != lockstepEventContainer.desyncHash && !clientOnly_lockstepHasDesynced && !clientOnly_ignoreDesyncs)
                {
                    CubeAnalyticsEvent.Custom("desync_detected", new Dictionary<string, object>());
                    
                    // display debug info
                    var serverDbg = lockstepEventContainer.desyncDebugData;
                    if (isDesyncDebugging)
                    {
                        var hashDbgTxt = "";
                        
                        if (serverDbg != null)
                        {
                            hashDbgTxt = debugData.getDeltaString(serverDbg, desyncHasher);
                        }
                        else
                        {
                            hashDbgTxt = debugData.getString(desyncHasher);
                        }
                        
                        Debug.Log("str: " + hashDbgTxt);
                        desyncFrame.tmp_inputField_local.text = debugData.getString(desyncHasher);
                    }
                    else
                    {
                        desyncFrame.tmp_inputField_local.text = PoMgr._po("GAME_ROOT_DESYNC_DEBUGGING_DISABLED", "DesyncDebugging is disabled, please enable at settings.");
                    }

                    if (serverDbg != null)
                    {
                        Debug.Log("SERVER DESYNC DEBUG DATA IS AVAILABLE!");
                        desyncFrame.tmp_inputField_server.text = serverDbg.getString(desyncHasher);
                    }
                    else
                    {
                        Debug.Log("NO SERVER DESYNC DEBUG DATA AVAILABLE.");
                        desyncFrame.tmp_inputField_server.text = PoMgr._po("GAME_ROOT_NO_DESYNC_DEBUG_DATA", "NO DESYNC DEBUG DATA AVAILABLE.");
                    }

                    var errorString = "Desync detected: ";

                    stage = "Q";

                    if (isDesyncDebugging && lockstepEventContainer != null && lockstepEventContainer.desyncDebugData != null)
                    {
                        errorString += $" desyncdbg={UseDesyncDebugging}, verbose={UseVerboseDesyncChecks}, lpdb={UseLowPerformanceDesyncDebugChecks}";
                        errorString += $"\n\n**Data:**\n" + lockstepEventContainer.desyncDebugData.getDeltaString(debugData, desyncHasher);
                    }
                    else
                    {
                        errorString += "\n\n**__Client Data:__**";
                        if (isDesyncDebugging)
                        {
                            errorString += $"\n{debugData}";
                        }
                        else
                        {
                            errorString += $"\nunavailable";
                        }

                        errorString += "\n\n**__Server Data:__**";
                        if (lockstepEventContainer != null && lockstepEventContainer.desyncDebugData != null)
                        {
                            errorString += "\n" + lockstepEventContainer.desyncDebugData.getString(desyncHasher);
                        }
                        else
                        {
                            errorString += $"\nunavailable";
                        }
                    }

                    ErrorReporter.ReportError(errorString, ReportUtility.ReportType.Desync);
                    
                    clientOnly_lockstepHasDesynced = true;
                    desyncFrame.showFrame();
                }
            }

            currentDesyncDebugData = null;
        }
        catch (Exception e)
        {
            throw new Exception($"Exception at stage:{stage}:\n {e}\n");
        }

        return true;
    }
    public static void tryContinueWithDesync()
    {
        singleton.desyncFrame.hideFrame();
        singleton.clientOnly_ignoreDesyncs = true;
    }

    public static void setSunAngleFPM(long sunAngle_fpm)
    {
        singleton.sunAngle_fpm = sunAngle_fpm;
        setSunAngleInNativeLib(sunAngle_fpm);
    }

    public static long getSunAngleFPM()
    {
        return singleton.sunAngle_fpm;
    }

    public static void server_clientConnectCB(uint clientId)
    {
        Debug.Log("server_clientConnectCB, cID: " + clientId);
    }

    public static void server_clientDisconnectCB(uint clientId)
    {
        Debug.Log("server_clientDisconnectCB, cID: " + clientId);
        server_processClientLeave(clientId, true);
    }

    public static void server_logError(string msg)
    {
        Debug.Log(msg);
    }
    
    public static void server_processClientJoin(string username, ulong platformId, ServerClient client, string pdxUserId)
    {
        addLockstepEvent(new CharacterWorldJoinEvent(username, client.id, platformId));

        FoundryParadoxWrapper.sendMultiplayerJoin(CharacterManager.getCharactersInWorldCount() + 1);
    }

    public static void server_processClientLeave(uint clientId, bool isDisconnectCallback)
    {
        if (!isDisconnectCallback)
        {
            singleton.berylServer.kickClientById(clientId);
        }

        Character c = CharacterManager.serverOnly_getByClientId(clientId);
        if (c == null)
        {
            return;
        }
        addLockstepEvent(new CharacterWorldLeaveEvent(c.usernameHash));
    }

    public static void initInputRelay(bool isKeyDown, int inputKeyType, Character relatedCharacter)
    {
        if (singleton.isMultiplayerEnabled == false)
        {
            return;
        }
        if (singleton.isHostMode == false)
        {
            GlobalStateManager.singleton.berylClient.initInputRelay(isKeyDown, inputKeyType);
        }
        else
        {
            byte dataByte = 0;
            if (isKeyDown == false)
            {
                dataByte = (byte)(dataByte | 1);
            }
            dataByte = (byte)(dataByte | (inputKeyType << 2));
            singleton.berylServer.distributeInputRelay(dataByte, relatedCharacter, 0);
        }
    }
    
    public static void initRotationRelay(float eulerX, float eulerY, Character relatedCharacter)
    {
        if (singleton.isMultiplayerEnabled == false)
        {
            return;
        }
        if (singleton.isHostMode == false)
        {
            GlobalStateManager.singleton.berylClient.initRotationRelay(eulerX, eulerY);
        }
        else
        {
            singleton.berylServer.distributeRotationRelay(eulerX, eulerY, relatedCharacter, 0);
        }
    }
    
    public static void initRotationDeltaRelay(float xrot, float yrot, Character relatedCharacter)
    {
        if (singleton.isMultiplayerEnabled == false)
        {
            return;
        }
        if (singleton.isHostMode == false)
        {
            GlobalStateManager.singleton.berylClient.initRotationDeltaRelay(xrot, yrot);
        }
        else
        {
            singleton.berylServer.distributeRotationDeltaRelay(xrot, yrot, relatedCharacter, 0);
        }
    }

    public static void initWorldPositionUpdate(Vector3 pos, float eulerY, Character relatedCharacter)
    {
        if (singleton.isMultiplayerEnabled == false)
        {
            return;
        }
        if (singleton.isHostMode == false)
        {
            GlobalStateManager.singleton.berylClient.initPositionUpdate(pos, eulerY);
        }
        else
        {
            singleton.berylServer.distributePositionUpdate(pos, eulerY, relatedCharacter, 0);
        }
    }
    
    public static void initBuildModePreviewUpdate(BuildingModeHelpers.BuildModePreviewSyncData data)
    {
        if (singleton.isMultiplayerEnabled == false)
        {
            return;
        }
        if (singleton.isHostMode == false)
        {
            GlobalStateManager.singleton.berylClient.initBuildModePreviewUpdate(data);
        }
        else
        {
            singleton.berylServer.distributeBuildModePreviewUpdate(data, 0);
        }
    }

    public static void server_processInputRelay(uint clientId, byte dataByte)
    {
        Character c = CharacterManager.serverOnly_getByClientId(clientId);
        if (c == null)
        {
            Debug.LogWarning("GameRoot.server_processInputRelay: character does not exist.");
            return;
        }
        c.applyInputRelay(dataByte);
        singleton.berylServer.distributeInputRelay(dataByte, c, clientId);
    }
    
    public static void server_processRotationRelay(uint clientId, float eulerX, float eulerY)
    {
        Character c = CharacterManager.serverOnly_getByClientId(clientId);
        if (c == null)
        {
            Debug.LogWarning("GameRoot.server_processRotationRelay: character does not exist.");
            return;
        }
        c.applyRotationRelay(eulerX, eulerY);
        singleton.berylServer.distributeRotationRelay(eulerX, eulerY, c, clientId);
    }
    
    public static void server_processRotationDeltaRelay(uint clientId, float xrot, float yrot)
    {
        Character c = CharacterManager.serverOnly_getByClientId(clientId);
        if (c == null)
        {
            Debug.LogWarning("GameRoot.server_processRotationDeltaRelay: character does not exist.");
            return;
        }
        c.applyRotationDeltaRelay(xrot, yrot);
        singleton.berylServer.distributeRotationDeltaRelay(xrot, yrot, c, clientId);
    }
    
    public static void server_processPositionRelay(uint clientId, Vector3 pos, float eulerY)
    {
        Character c = CharacterManager.serverOnly_getByClientId(clientId);
        if (c == null)
        {
            Debug.LogWarning("GameRoot.server_processPositionRelay: character does not exist.");
            return;
        }
        c.applyPositionUpdateRelay(pos, eulerY);
        singleton.berylServer.distributePositionUpdate(pos, eulerY, c, clientId);
    }
    
    public static void server_processBuildModePreviewUpdate(uint clientId, BuildingModeHelpers.BuildModePreviewSyncData data)
    {
        Character c = CharacterManager.serverOnly_getByClientId(clientId);
        if (c == null)
        {
            Debug.LogWarning("GameRoot.server_processBuildModePreviewUpdate: character does not exist.");
            return;
        }
        if (c.renderCharacter == null)
        {
            Debug.LogWarning("GameRoot.server_processBuildModePreviewUpdate: render character does not exist.");
            return;
        }
        if (GlobalStateManager.isDedicatedServer == false)
        {
            c.renderCharacter.processBuildModePreviewUpdate(data);
        }
        singleton.berylServer.distributeBuildModePreviewUpdate(data, clientId);
    }
    
    public static void client_processInputRelay(ulong usernameHash, byte dataByte)
    {
        if (GlobalStateManager.getCurrentGameState() != GlobalStateManager.GameState.Game || 
            singleton == null || 
            singleton._gameInitDone == false)
        {
            return;
        }
        Character c = CharacterManager.getByUsernameHash(usernameHash);
        if (c == null)
        {
            Debug.LogWarning("GameRoot.client_processInputRelay: character (hash: " + usernameHash + ") does not exist.");
            return;
        }
        c.applyInputRelay(dataByte);
    }
    
    public static void client_processRotationRelay(ulong usernameHash, float eulerX, float eulerY)
    {
        if (GlobalStateManager.getCurrentGameState() != GlobalStateManager.GameState.Game || 
            singleton == null || 
            singleton._gameInitDone == false)
        {
            return;
        }
        Character c = CharacterManager.getByUsernameHash(usernameHash);
        if (c == null)
        {
            Debug.LogWarning("GameRoot.client_processRotationRelay: character (hash: " + usernameHash + ") does not exist.");
            return;
        }
        c.applyRotationRelay(eulerX, eulerY);
    }
    
    public static void client_processRotationDeltaRelay(ulong usernameHash, float xrot, float yrot)
    {
        if (GlobalStateManager.getCurrentGameState() != GlobalStateManager.GameState.Game || 
            singleton == null || 
            singleton._gameInitDone == false)
        {
            return;
        }
        Character c = CharacterManager.getByUsernameHash(usernameHash);
        if (c == null)
        {
            Debug.LogWarning("GameRoot.client_processRotationDeltaRelay: character (hash: " + usernameHash + ") does not exist.");
            return;
        }
        c.applyRotationDeltaRelay(xrot, yrot);
    }
    
    public static void client_processPositionUpdateRelay(ulong usernameHash, Vector3 pos, float eulerY)
    {
        if (GlobalStateManager.getCurrentGameState() != GlobalStateManager.GameState.Game || 
            singleton == null || 
            singleton._gameInitDone == false)
        {
            return;
        }
        Character c = CharacterManager.getByUsernameHash(usernameHash);
        if (c == null)
        {
            Debug.LogWarning("GameRoot.client_processPositionUpdateRelay: character (hash: " + usernameHash + ") does not exist.");
            return;
        }
        c.applyPositionUpdateRelay(pos, eulerY);
    }
    
    public static void client_processSimulationPausedNotification(bool state)
    {
        if (singleton == null)
        {
            return;
        }

        singleton.serverSimulationPausedFrame.SetActive(state);
    }

    public static void client_processBuildModePreviewUpdate(BuildingModeHelpers.BuildModePreviewSyncData data)
    {
        if (GlobalStateManager.getCurrentGameState() != GlobalStateManager.GameState.Game || 
            singleton == null || 
            singleton._gameInitDone == false)
        {
            return;
        }
        Character c = CharacterManager.getByUsernameHash(data.characterHash);
        if (c == null)
        {
            Debug.LogWarning("GameRoot.client_processBuildModePreviewUpdate: character does not exist.");
            return;
        }
        if (c.renderCharacter == null)
        {
            Debug.LogWarning("GameRoot.client_processBuildModePreviewUpdate: render character does not exist.");
            return;
        }

        c.renderCharacter.processBuildModePreviewUpdate(data);
    }
    
    public static bool isDebugCommandsEnabled()
    {
        return singleton.debugCommandsEnabled;
    }

    public static void settingsChangedCallback()
    {
        if (singleton == null)
        {
            return;
        }

        if (singleton.clientRenderCharacter != null)
        {
            singleton.clientRenderCharacter.refreshMouseSensitivity();
        }

        if (singleton.clientCharacter != null)
        {
            HotkeyBar.validateSelectedBarAfterSettingsChange();
        }
        
        singleton.applyUIScale();
        
        World.Events.Trigger(new OnGameSettingsChanged());
    }

    public static void controlMapperClosedCallback()
    {
        singleton.disableActionsBasedOnUnboundKeys();
        refreshUIKeybindingTexts();
    }

    private void disableActionsBasedOnUnboundKeys()
    {
        if (!isActionBoundToHotkey("Toggle Sprint") && singleton.clientCharacter.clientData.toggleSprint)
        {
            Debug.Log("Toggle sprint is still active, but hotkey is not bound anymore, disabling again.");
            keyHandler_toggleSprint();
        }

        if (!isActionBoundToHotkey("Toggle Auto Climb") && singleton.clientCharacter.clientData.autoClimbMode == 0)
        {
            Debug.Log("Toggle auto climb is disabled, but hotkey is not bound, enabling auto climb again.");
            keyHandler_toggleAutoClimb();
        }

        HotkeyBar.validateSelectedBarAfterSettingsChange();
    }

    private void applyUIScale()
    {
        float uiScale = GlobalStateManager.getSettingsData().getIntValueForIdentifier("ui_scale") / 100.0f;
        foreach (CanvasScaler canvasScaler in list_canvasScalersAffectedByUiScale)
        {
            canvasScaler.scaleFactor = uiScale;
        }
    }

    private void handleQuantumConsoleCursorRequirement()
    {
        if (quantumConsole_rect.activeSelf)
        {
            if (!consoleHasCursorRequirement)
            {
                GlobalStateManager.addCursorRequirement();
                consoleHasCursorRequirement = true;
            }
        }
        else
        {
            if (consoleHasCursorRequirement)
            {
                GlobalStateManager.removeCursorRequirement();
                consoleHasCursorRequirement = false;
            }
        }
    }

    public static void blockRadialMenu()
    {
        singleton.radialMenuBlockCount++;
    }

    public static void unBlockRadialMenu()
    {
        singleton.radialMenuBlockCount--;
        if (singleton.radialMenuBlockCount < 0)
        {
            singleton.radialMenuBlockCount = 0;
            Debug.LogWarning("unBlockRadialMenu: count went negative.");
        }
    }

    public static void setCameraModeEnabledText(bool newState, string txt)
    {
        if (singleton == null)
        {
            return;
        }
        singleton.uiText_cameraToolEnabled.setText(txt);
        singleton.uiText_cameraToolEnabled.gameObject.SetActive(newState);
    }

    public static long getDayPercentageFPM()
    {
        return singleton.dayPercentage_fpm;
    }

    public static Vector3 getInitialCharacterSpawnPosForXZ(Vector3 xzPos)
    {
        // Get the chunk at the initial position to check terrain height
        int chunkX, chunkY;
        ChunkManager.getChunkCoordsFromWorldCoords((int)xzPos.x, (int)xzPos.z, out chunkX, out chunkY);
        
        int yPos = 256; // Default fallback height
        
        var chunk = ChunkManager.getChunkByIdx(ChunkManager.calculateChunkIdx(chunkX, chunkY));
        if (chunk == null)
        {
            Debug.LogWarning("getCharacterSpawnPosForXZ failed because chunk does not exist! Moved player to 0/0.");
            return new Vector3(0, 256, 0);
        }

        uint localX = (uint)((int)xzPos.x - chunkX * 30);
        uint localZ = (uint)((int)xzPos.z - chunkY * 30);
        
        bool foundLand = false;
        for (int y = 254; y >= 1; y--)
        {
            // Check if we have land below that has an empty block above it (ie spawn on floor)
            if (chunk.getTerrainArrayData(localX, (uint)(y - 1), localZ) != UInt16.MinValue && chunk.getTerrainArrayData(localX, (uint)(y), localZ) == UInt16.MinValue && chunk.getTerrainArrayData(localX, (uint)(y + 1), localZ) == UInt16.MinValue)
            {
                yPos = y;
                foundLand = true;
                break;
            }
        }
        if (!foundLand)
        {
            Debug.LogWarning("getTerrainHeight could not find suitable position");
        }
        
        return new Vector3(xzPos.x, yPos+0.25f, xzPos.z);
    }

    public static Vector3 getCharacterSpawnPosForXZ(Vector3 xzPos)
    {
        // Floor at float position
        int x = Mathf.FloorToInt(xzPos.x);
        int z = Mathf.FloorToInt(xzPos.z);

        int yPos = BuildingManager.buildingManager_getCharacterSpawnHeigthForXZ(x, z);

        // Spawn in center of tile at x+0.5 z+0.5 to ensure neither falls off the tile
        return new Vector3((float)x + 0.5f, (float)yPos + 0.1f, (float)z + 0.5f);
    }

    public static RenderCharacter createRenderCharacter(Character character, bool isClientControlled)
    {
        CharacterTemplate characterTemplate = AssetManager.getAsset<CharacterTemplate>("_base_droid");
        GameObject       go                 = Instantiate(characterTemplate.renderCharacterPrefab, character.position, 
                                                          Quaternion.Euler(new Vector3(0f, character.rotationY, 0f)));
        RenderCharacter rc = go.GetComponent<RenderCharacter>();
        if (isClientControlled)
        {
            singleton.clientRenderCharacter = rc;
            rc.init(character, characterTemplate, true, singleton.mainCamera);
            
            World.Events.Trigger(new OnClientRenderCharacterCreated{ renderCharacter = rc });
        }
        else
        {
            CubeAnalyticsEvent.Custom("played_mp", new Dictionary<string, object>());
            rc.init(character, characterTemplate, false, null);
        }
        return rc;
    }

    public static void setClientCharacter(Character c)
    {
        if (singleton.clientCharacter != null)
        {
            Debug.LogError("GameRoot.setClientCharacter: client character is not null!");
            return;
        }
        singleton.clientCharacter = c;
        c.sessionOnly_isClientCharacter = true;
        CharacterManager.characterManager_setClientCharacter(c.usernameHash);
        singleton.tmp_version.text += " - " + GameRoot.getMapSeed() + "\nCL:" + AppVersion.GetRevisionString() + " " + AppVersion.GetPlatform();

        HotkeyBar.Init(c);
        IconShortcutHelper.Refresh();

        toggleWaypointContainer(c.displayWaypointsAtHud);
        WaypointFrameManager.setDisplayWaypointsCheckbox(c.displayWaypointsAtHud);
        WaypointFrameManager.setDisplayPlayerWaypointsCheckbox(c.displayPlayerWaypointsAtHud);
        MapFrame.setDisplayWaypointsCheckbox(c.displayWaypointsAtMap);

        InventoryFrame.characterAssignedCallback(c);

        // Generate waypoint UI after character is known
        foreach (var kv in c.dict_waypoints)
        {
            kv.Value.generateUIElements();
        }

        singleton.handheldTabletBaseGO = singleton.prefab_handheldTablet.GetComponent<HandheldGameObject>().equip(c, null, singleton.mainCamera.transform, true);
        singleton.handheldTabletGO = singleton.handheldTabletBaseGO.GetComponent<HandheldTabletHH>();

        refreshUIKeybindingTexts();
        
        InfoDatabaseFrame.clientCharacterSetCB(c);
        
        CameraTool.assignClientCharacter(c);
    }

    public static Canvas getMapCanvas()
    {
        return singleton.uiCanvas_map;
    }

    public static Canvas getMbmfCanvas()
    {
        return singleton.uiCanvas_modularBuildingManagerFrame;
    }

    public static Canvas getPowerGridFrameCanvas()
    {
        return singleton.uiCanvas_powerGridFrame;
    }
}
