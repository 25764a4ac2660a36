/*
 * Static accessors and per-frame glue for the single GameRoot instance: most static methods read
 * or write a field of `singleton`, and only some of them return early when it is null. Two
 * rotate-and-add string hashes give case-insensitive ids, and the 64-bit one hashes the client
 * username. Info database unlocks split by page type: global pages are unlocked through a lockstep
 * event, while per-character pages are unlocked locally at once and recorded with a save-sync
 * event. LateUpdate runs a small sub-state machine (savegame creation, lockstep catch-up, exit
 * cleanup) through setSubState, which allows one sub-state at a time and freezes Time.timeScale
 * while one is active. FixedUpdate and LateUpdate forward engine ticks as world events once init
 * is done.
 */
using RENMETIX.Profiling;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public partial class GameRoot : MonoBehaviour
{
    #region dbg_desyncDebug
    /// <summary>
    /// Maps both null and "" to 0 before hashing, so callers with optional strings get a fixed
    /// value instead of reaching the str.Length loop with a null reference.
    /// </summary>
    public static uint generateStringHash32_allowEmptyString(string str)
    {
        // fastest way to tell if str is null or empty
        if (string.IsNullOrEmpty(str))
        {
            return 0;
        }
        return generateStringHash32(str);
    }

    /// <summary>
    /// Two 32-bit accumulators each take every character, then rotate left by 3 and by 7 bits.
    /// Their XOR is the result, so any change to one character changes both running states.
    /// </summary>
    public static uint generateStringHash32(string str)
    {
        uint num = 2409034033;
        uint num2 = 3483910132;

        for (int i = 0; i < str.Length; i++)
        {
            int v = str[i];
            if (v >= 65 && v <= 90)
            {
                // Subtracting -32 adds 32 and maps ASCII 'A'..'Z' (65..90) onto 'a'..'z'
                // (97..122). For example 'A' (65) becomes 97, so "Abc" and "abc" hash the same.
                // Only ASCII letters are folded, so other uppercase characters keep their case.
                v -= -32; // ignore different casing
            }
            num += (uint)v;
            num2 += (uint)v;
            // This is a 32-bit left rotation by 3: bits shifted out at the top come back in at the
            // bottom through the `>> 29`.
            num = (num << 3) | (num >> 29);
            num2 = (num2 << 7) | (num2 >> 25);
        }
        return num ^ num2;
    }

    /// <summary>
    /// Works the same way as generateStringHash32 with 64-bit accumulators, so rotations use 61 and
    /// 57 as the right-shift partners. Null is not mapped to 0 here, unlike the allowEmptyString
    /// wrapper.
    /// </summary>
    public static ulong generateStringHash64(string str)
    {
        ulong num = 2526055270775151;
        ulong num2 = 3653144551261183;

        for (int i = 0; i < str.Length; i++)
        {
            int v = str[i];
            if (v >= 65 && v <= 90)
            {
                v -= -32; // ignore different casing
            }
            num += (ulong)v;
            num2 += (ulong)v;
            num = (num << 3) | (num >> 61);
            num2 = (num2 << 7) | (num2 >> 57);
        }
        return num ^ num2;
    }
    #endregion

    #region misc_static_methods
    public static HandheldGameObject getCurrentHandheldGO()
    {
        // `is null` checks the plain reference and skips Unity's overloaded equality. A destroyed
        // but still referenced handheld object is therefore returned, not turned into null.
        if (singleton.currentHandheld_gameObject is null)
        {
            return null;
        }
        return singleton.currentHandheld_gameObject;
    }

    public static HandheldTabletHH getTabletHH()
    {
        return singleton.handheldTabletGO;
    }

    public static void setRotationDisplayTexture(Texture tex)
    {
        singleton.rawImg_rotationDisplay.texture = tex;
    }

    public static RawImage getRotationDisplayRawImage()
    {
        return singleton.rawImg_rotationDisplay;
    }

    public static GameObject getRotationDisplayCanvasGO()
    {
        return singleton.canvasGO_rotationDisplay;
    }

    public static void setInfoText(string text)
    {
        // This setter and the high-visibility one below return quietly while the singleton is
        // missing. Most other accessors here dereference it directly.
        if (singleton == null)
        {
            return;
        }

        // The text is only reassigned when it actually differs, which avoids a text update on
        // frames that repeat the same message.
        if (singleton.uiText_infoText.tmp.text != text)
        {
            singleton.uiText_infoText.setText(text);
        }
        // The counter is reset to 5 on every call, even when the text is unchanged.
        singleton.uiInfoTextFrameCounter = 5;
    }

    public static void setHighVisibilityInfoText(string text)
    {
        if (singleton == null)
        {
            return;
        }

        // Calls made before the next render are joined with newlines. For example
        // setHighVisibilityInfoText("A") then ("B") gives "A\nB".
        if (singleton.highVisibilityInfoText_isFirst == false)
        {
            singleton.highVisibilityInfoText += "\n";
        }
        singleton.highVisibilityInfoText += text;
        singleton.highVisibilityInfoText_isFirst = false;
    }

    public void renderHighVisibilityInfoText()
    {
        // Pushes the text collected since the last render to the label, then resets the buffer and
        // the first-line flag so the next batch starts empty. An empty buffer therefore clears the
        // label.
        if (singleton.uiText_highVisibilityInfoText.tmp.text != highVisibilityInfoText)
        {
            singleton.uiText_highVisibilityInfoText.setText(highVisibilityInfoText);
        }
        highVisibilityInfoText = "";
        highVisibilityInfoText_isFirst = true;
    }

    public static void server_kickClientId(uint clientId)
    {
        // Kicking only happens when this instance holds a berylServer. Otherwise the call does
        // nothing.
        if (singleton.berylServer != null)
        {
            singleton.berylServer.kickClientById(clientId);
        }
    }
    #endregion

    #region on_gizmos_draw
    private void OnDrawGizmos()
    {
        // Gizmo visualisation of buildings and chunks runs only in play mode, because those
        // managers hold runtime data.
        if (!Application.isPlaying)
        {
            return;
        }

        /// <see cref="BuildingManager.visualize"/>
        BuildingManager.visualize();
        ChunkManager.visualize();
    }
    #endregion


    public static void pushPerFrameHighlighterBox(Vector3 center, Vector3 size, int color = 0, HighlighterBoxSystem.EdgeWeight edgeWeight = HighlighterBoxSystem.EdgeWeight.Default)
    {
        if (singleton != null)
        {
            singleton.highlighterBoxSystem.pushPerFrameHighlighterBox(center, size, color, edgeWeight);
        }
    }

    #region debug_text_stuff
    /// <summary>
    /// Acts as a toggle. Mode 0 is ignored, selecting the active mode again turns the overlay off,
    /// and any other mode switches to it and shows the text object.
    /// </summary>
    private void setDebugTextMode(int mode)
    {
        if (mode == 0)
        {
            return;
        }

        if (debugTextMode == mode)
        {
            debugTextMode = 0;
            debugTextEnabled = false;
            tmp_debugText.gameObject.SetActive(false);
        }
        else
        {
            debugTextMode = mode;
            debugTextEnabled = true;
            tmp_debugText.gameObject.SetActive(true);
        }
    }

    private void refreshDebugText()
    {
        if (!debugTextEnabled)
        {
            return;
        }

        string dbg_text = "";
        // Only mode 1 has content. Any other enabled mode logs a warning and writes an empty
        // string to the label.
        if (debugTextMode == 1)
        {
            dbg_text += "[GENERAL]";
            dbg_text += "\ntimeInTicks: " + timeInTicks;
            // dayPercentage_fpm is read on a 0..10000 scale and mapped to hours 0..24. For example
            // 5000 gives 0.5 and so 12.
            dbg_text += "\ndayPercentage_fpm: " + dayPercentage_fpm + ", time: " + Mathf.Lerp(0, 24, (dayPercentage_fpm / 10000f));
            dbg_text += "\nsunAngle_fpm: " + sunAngle_fpm;

            dbg_text += "\n";
            dbg_text += "\nhostOnly_nextLockstepTickId: " + hostOnly_nextLockstepTickId;
            dbg_text += "\ntickContainerListCount: " + GlobalStateManager.getTickContainerList().Count;
            dbg_text += "\nlastUsedLockstepTickSpeed: " + _lastUsedLockstepTickSpeed;
            dbg_text += "\nlocalDesyncHash: " + _localDesyncHash;
            dbg_text += "\ntimer_noLockstepData: " + timer_noLockstepData;
            dbg_text += "\nhasLockstepDataAvailable: " + _hasLockstepDataAvailable;
            dbg_text += "\nlockstep_timePassed: " + lockstep_timePassed;
            dbg_text += "\nfinished30MinBlocks: " + finished30MinBlocks + ", played secs: " + playedTime_totalSeconds;
            dbg_text += "\ndesyncDbg: " + UseDesyncDebugging + ", verbose: " + UseVerboseDesyncChecks + ", lpdbg: " + UseLowPerformanceDesyncDebugChecks;
        }
        else
        {
            Debug.LogWarning("Invalid debug mode enabled: " + debugTextMode);
        }
        tmp_debugText.SetText(dbg_text);
    }
    #endregion


    #region getters

    public static ulong getMapSeed()
    {
        return singleton.mapSeed;
    }

    public static string getWorldName()
    {
        return singleton.worldName;
    }

    public static int getWorldIdentifier()
    {
        return singleton.worldIdentifier;
    }

    public static bool getSkipTutorial()
    {
        return singleton.skipTutorial;
    }

    public static string getPlaythroughId()
    {
        if (singleton == null)
        {
            return "";
        }
        return singleton.playthroughId;
    }

    /// <summary>
    /// Can return NULL or state where client character hasn't even been initialized properly yet.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Character getClientCharacter()
    {
        // Returns null until game init has finished, even if the singleton exists, so callers
        // cannot reach a half-built character through this path.
        if (singleton == null || singleton._gameInitDone == false)
        {
            return null;
        }

        return singleton.clientCharacter;
    }

    /// <summary>
    /// Can return NULL or state where client character hasn't even been initialized properly yet.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static RenderCharacter getClientRenderCharacter()
    {
        if (singleton == null || singleton._gameInitDone == false)
        {
            return null;
        }

        return singleton.clientRenderCharacter;
    }
    #endregion

    #region client_username
    public static string getClientUsername()
    {
        return singleton.clientUsername;
    }

    /// <summary>
    /// Returns hash64 of the username of current client
    /// </summary>
    public static ulong getClientUsernameHash()
    {
        // Uses the case-folding 64-bit hash, so usernames that differ only in ASCII letter case
        // give the same value.
        return generateStringHash64(singleton.clientUsername);
    }
    #endregion


    #region camera_related

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Camera getMainCamera()
    {
        if (singleton == null)
        {
            return null;
        }
        return singleton.mainCamera;
    }

    public static SkyboxManager getSkyboxManager()
    {
        if (singleton == null)
        {
            return null;
        }
        return singleton.skyboxManager;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Camera getActiveCamera()
    {
        if (singleton == null)
        {
            return null;
        }
        return singleton.activeCamera;
    }

    public static void trySetActiveCamera(Camera camera)
    {
        // The camera changes only when it differs from the current one and Unity's bool conversion
        // finds it alive and enabled. A null, destroyed or disabled camera leaves the previous
        // camera in place.
        if (singleton != null && singleton.activeCamera != camera)
        {
            if (camera && camera.enabled)
            {
                singleton.activeCamera = camera;
                // The frustum system is given the same camera, so culling follows whichever camera
                // is active.
                World.Systems.Get<CameraFrustumSystem>().SetCamera(camera);
            }
        }
    }

    #endregion
    #region getters_canvases
    public static GameObject getDefaultCanvas()
    {
        return singleton.uiCanvas_default;
    }

    public static GameObject getWaypointCanvas()
    {
        return singleton.uiCanvas_waypoints;
    }

    public static GameObject getScanIndicatorCanvas()
    {
        return singleton.uiCanvas_scanIndicators;
    }

    public static GameObject getPlayerWaypointCointainer()
    {
        return singleton.playerWaypointsContainer;
    }

    public static GameObject getWorldWaypointCointainer()
    {
        return singleton.worldWaypointsContainer;
    }

    public static GameObject getSkyPlatformCanvas()
    {
        // These three getters go through a component reference, so they need the singleton and
        // that component to exist.
        return singleton.uiCanvas_skyPlatformFrame.gameObject;
    }

    public static GameObject getCritterInteractionCanvas()
    {
        return singleton.uiCanvas_critterInteraction.gameObject;
    }

    public static GameObject getEscapeMenuCanvas()
    {
        return singleton.uiCanvas_escapeMenu.gameObject;
    }

    #endregion
    #region getters_object_pools
    public static GameObjectPool getAudioSourceObjectPool()
    {
        return singleton.audioSourceObjectPool;
    }

    public static void enableResearchSystemPanel()
    {
        singleton.researchPanelFrame.gameObject.SetActive(true);
    }

    public static GameObjectPool getAssemblyLineColliderGoObjectPool()
    {
        return singleton.assemblyLineColliderGoObjectPool;
    }

    public static GameObjectPool getSppItemSlotDoubleTextObjectPool()
    {
        return singleton.goObjectPool_sppItemSlot_doubleText;
    }

    public static GameObjectPool getSppItemSlotSingleTextObjectPool()
    {
        return singleton.goObjectPool_sppItemSlot_singleText;
    }

    public static GameObjectPool getSppItemSlotNoTextObjectPool()
    {
        return singleton.goObjectPool_sppItemSlot_noText;
    }

    public static GameObjectPool getSppItemSlotSingleTextWithProgressBarObjectPool()
    {
        return singleton.goObjectPool_sppItemSlot_singleTextWithProgressBar;
    }

    public static GameObjectPool getSppItemElementalSlotDoubleTextObjectPool()
    {
        return singleton.goObjectPool_sppItemElementalSlot_doubleText;
    }

    public static GameObjectPool getStoragePanelEntryObjectPool()
    {
        return singleton.goObjectPool_storagePanelEntry;
    }

    /// <summary>
    /// Call this AFTER GlobalStateManager init! (uses ecs registry)
    /// </summary>
    private void registerObjectPools()
    {
        // Each registerPool call returns the object the next call is made on, which chains all
        // eight pools into one statement.
        World.Systems.Get<GameObjectPoolSystem>()
            .registerPool(audioSourceObjectPool)
            .registerPool(singleton.assemblyLineColliderGoObjectPool)
            .registerPool(singleton.goObjectPool_sppItemSlot_doubleText)
            .registerPool(singleton.goObjectPool_sppItemSlot_singleText)
            .registerPool(singleton.goObjectPool_sppItemSlot_noText)
            .registerPool(singleton.goObjectPool_sppItemSlot_singleTextWithProgressBar)
            .registerPool(singleton.goObjectPool_sppItemElementalSlot_doubleText)
            .registerPool(singleton.goObjectPool_storagePanelEntry);
    }
    #endregion

    public static ulong _dbg_hostOnly_getNextLockstepTickId()
    {
        return singleton.hostOnly_nextLockstepTickId;
    }

    public static GameObject getBlockScratchRendererContainer()
    {
        return singleton.blockScratchRendererContainer;
    }

    #region game_time_stuff
    public static ulong getPlayedTimeInSeconds()
    {
        if (singleton == null)
        {
            return 0;
        }
        return singleton.playedTime_totalSeconds;
    }
    #endregion


    public static bool checkClientCharacterDistance(Vector3 pos, float maxDistance)
    {
        // Returns false when there is no render character, so callers treat "no character" the
        // same as "too far".
        if (singleton == null || singleton.clientRenderCharacter == null)
        {
            return false;
        }

        float distance = Vector3.Distance(pos, singleton.clientRenderCharacter.transform.position);
        // The bound is inclusive: a distance exactly equal to maxDistance counts as in range.
        return distance <= maxDistance;
    }

    #region render_character_camera_ikcontroller

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool hasRenderCharacter()
    {
        // These three read cached fields rather than the render character's transform, and they do
        // not check the singleton for null.
        return singleton.hasClientRenderCharacter;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Vector3 getRenderCharacterPosition()
    {
        return singleton.clientRenderCharacterPosition;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Quaternion getRenderCharacterRotation()
    {
        return singleton.clientRenderCharacterRotation;
    }
    #endregion
    #region click_related
    /// <summary>
    /// Returns true if there is equipped item/tool computer/demolition mode
    /// </summary>
    public static bool tryConsumeEscapeForGameMechanics()
    {
        // Escape is not consumed while exiting to the main menu, while any sub-state runs, or
        // before the client character exists.
        if (singleton == null || singleton.exitToMainMenuCalled)
        {
            return false;
        }
        if (singleton.subState != GameSubState.None)
        {
            return false;
        }
        if (singleton.clientCharacter == null)
        {
            return false;
        }
        // The checks run in priority order. An equipped item is deselected first, and only without
        // one are demolition (2), bulk demolition (3) and tablet (1) modes turned off. One Escape
        // press clears a single layer.
        if (singleton.clientCharacter.clientData.getEquippedItemTemplate() != null)
        {
            keyHandler_deselect();
            return true;
        }
        if (singleton.clientCharacter.clientData.getEquipmentMode() == 2) // demolish mode
        {
            singleton.keyHandler_toggleDemolitionMode();
            return true;
        }
        if (singleton.clientCharacter.clientData.getEquipmentMode() == 3) // bulk demolish mode
        {
            singleton.keyHandler_toggleBulkDemolitionMode();
            return true;
        }
        if (singleton.clientCharacter.clientData.getEquipmentMode() == 1) // handheld tablet mode
        {
            singleton.keyHandler_toggleTablet();
            return true;
        }
        return false;
    }
    #endregion

    private void UpdatePlacementHelper(BuildableObjectGO boGo, Vector3 point, Vector3 normal, ulong upgrade_conversion_id)
    {
        // The collision is forwarded only when a placeholder building object is present and no
        // upgrade conversion is in progress (id 0). Its placement helper grid receives the hit
        // point and normal.
        if (singleton.placeholder_buildableObject.boGO && upgrade_conversion_id == 0)
        {
            PlacementHelperGrid placementHelperGrid = singleton.placeholder_buildableObject.boGO.getPlacementHelperGridIfExists();
            if (placementHelperGrid)
            {
                placementHelperGrid.OnBuildableObjectCollision(boGo, point, normal);
            }
        }
    }


    #region td_steam_data_logging
    public static CubeAnalyticsData getCubeAnalyticsData()
    {
        return singleton.analyticsData;
    }
    #endregion


    #region info_DB_related
    public static void setUnreadInfoDbMessageCounter(int unreadMessages)
    {
        // Zero or a negative count hides the badge and clears its text.
        if (unreadMessages <= 0)
        {
            singleton.gameObject_infoDbUnreadBG.SetActive(false);
            singleton.uiText_unreadInfoDbCount.setText("");
        }
        else
        {
            singleton.uiText_unreadInfoDbCount.setText(unreadMessages.ToString());
            // Turning the badge off before on makes Unity run OnDisable and then OnEnable, so its
            // components reset on each new count even while it was already visible.
            singleton.gameObject_infoDbUnreadBG.SetActive(false);
            singleton.gameObject_infoDbUnreadBG.SetActive(true);
        }
    }

    public static void characterEquipmentModeChangeUnlockCallback(int equippedMode)
    {
        // Every trigger of every listed page is checked. A page with several matching triggers
        // calls triggerInfoDbUnlock again, and the already-unlocked checks along the unlock path
        // absorb the repeats.
        foreach (var unreadPageTemplate in singleton.list_infoDbPagesUnlockedByEquipmentModeChange)
        {
            foreach (var unlockTrigger in unreadPageTemplate.unlockTriggers)
            {
                if (unlockTrigger.unlockType == InfoDatabaseTemplate.InfoPageUnlockType.EquipmentMode && unlockTrigger.unlockData_int01 == equippedMode)
                {
                    triggerInfoDbUnlock(unreadPageTemplate, getClientCharacter());
                }
            }
        }
    }

    public static void triggerInfoDbUnlock(InfoDatabaseTemplate pageTemplate, Character relatedCharacter)
    {
        // Global pages are not unlocked here. A lockstep event is queued, and the unlock takes
        // effect when that event reaches _unlockGlobalInfoDbMessageFromSimulation.
        if (pageTemplate.infoPageType == InfoDatabaseTemplate.InfoPageType.Global)
        {
            // this is global template.

            // check if already unlocked.
            if (getGloballyUnlockedInfoDbPageHashSet().Contains(pageTemplate.id) == true)
            {
                return;
            }

            addLockstepEvent(new UnlockGlobalInfoDatabasePageEvent(pageTemplate.id));
        }
        else if (pageTemplate.infoPageType == InfoDatabaseTemplate.InfoPageType.PerCharacter)
        {
            // Per-character unlocks are allowed only for the local client character, because the
            // unlocked set lives in its clientData.
            if (relatedCharacter == null)
            {
                Debug.LogError("GameRoot.World.Events.TriggerInfoDbUnlock called for per-character page but character is null!");
                return;
            }

            if (relatedCharacter.sessionOnly_isClientCharacter == false)
            {
                Debug.LogError("GameRoot.World.Events.TriggerInfoDbUnlock called but character is not client character!");
                return;
            }

            // per-character
            // check if already unlocked
            if (relatedCharacter.clientData.hs_unlockedInfoDatabaseMessages.Contains(pageTemplate.id) == true)
            {
                return;
            }

            // The local set is updated before the save-sync event is queued, so a second trigger
            // in the same frame returns at the check above. The event is keyed by usernameHash.
            relatedCharacter.clientData.hs_unlockedInfoDatabaseMessages.Add(pageTemplate.id);
            addLockstepEvent(new Character.SaveSync_UnlockedPerCharacterInfoDbPage(relatedCharacter.usernameHash, pageTemplate.id));
            InfoDatabaseFrame.setMessageUnlocked(pageTemplate);

            // notification.
            if (pageTemplate.showNotificationOnUnlock == true)
            {
                NotificationManager.queueNotification(pageTemplate.notificationHeader, pageTemplate.notificationContent, pageTemplate.notificationIcon, pageTemplate,
                        pageTemplate.notificationTimeSec, pageTemplate.notificationDelaySec);
            }
        }
    }

    // called from lockstep event for global info database pages.
    public static void _unlockGlobalInfoDbMessageFromSimulation(InfoDatabaseTemplate infoDbTemplateToUnlock)
    {
        // Non-global templates are rejected here because per-character pages take the direct path
        // in triggerInfoDbUnlock.
        if (infoDbTemplateToUnlock.infoPageType != InfoDatabaseTemplate.InfoPageType.Global)
        {
            Debug.LogError("UnlockGlobalInfoDatabasePageEvent.processEvent: template is not global, " + infoDbTemplateToUnlock.identifier);
            return;
        }

        // check if already unlocked.
        if (singleton.hs_globallyUnlockedInfoDbPages.Contains(infoDbTemplateToUnlock.id) == true)
        {
            return;
        }

        singleton.hs_globallyUnlockedInfoDbPages.Add(infoDbTemplateToUnlock.id);
        InfoDatabaseFrame.setMessageUnlocked(infoDbTemplateToUnlock);

        // notification.
        if (infoDbTemplateToUnlock.showNotificationOnUnlock == true)
        {
            NotificationManager.queueNotification(infoDbTemplateToUnlock.notificationHeader, infoDbTemplateToUnlock.notificationContent, infoDbTemplateToUnlock.notificationIcon,
                    infoDbTemplateToUnlock, infoDbTemplateToUnlock.notificationTimeSec, infoDbTemplateToUnlock.notificationDelaySec);
        }
    }
    #endregion


    #region toggle_UI_and_character_visibility

    private void _toggleUI(bool newState)
    {
        // Only these six canvases are toggled. The default, waypoint-container and escape-menu
        // canvases returned by the getters above are not touched.
        uiCanvas_hotkeyBar.enabled = newState;
        uiCanvas_compass.enabled = newState;
        uiCanvas_misc.enabled = newState;
        uiCanvas_waypoint.enabled = newState;
        uiCanvas_chat.enabled = newState;
        uiCanvas_topRight.enabled = newState;

        InfoMessageSystem.getInfoMessageGameObject().SetActive(newState);
        ErrorMessageSystem.getErrorMessagesGameObject().SetActive(newState);
        CharacterManager.toggleCharacterNamePlates(newState);
    }

    public static void toggleUI(bool newState)
    {
        singleton._toggleUI(newState);
    }

    private void _toggleCharacterVisibility(bool newState)
    {
        if (newState == false)
        {
            // Clearing the character layer bit hides characters from the main camera only, and the
            // OR below restores it. Other cameras keep their own masks.
            mainCamera.cullingMask &= ~GlobalStaticCache.s_LayerMask_Character;
        }
        else
        {
            mainCamera.cullingMask |= GlobalStaticCache.s_LayerMask_Character;
        }
    }

    public static void toggleCharacterVisibility(bool newState)
    {
        singleton._toggleCharacterVisibility(newState);
    }
    #endregion

    private void FixedUpdate()
    {
        // No OnFixedUpdate events are raised before game init has finished.
        if (_gameInitDone == false)
        {
            return;
        }

        World.Events.Trigger(new OnFixedUpdate());
    }

    /// <summary>
    /// LateUpdate is the last Update loop before next content render, the lateUpdate should call operation after Update.
    /// </summary>
    private void LateUpdate()
    {
        using ProfilerMarkerAutoScope t = Markers.gameRootLateUpdate.Auto();

        // Profiling wraps the whole call, and the real work is in internalLateUpdate.
        internalLateUpdate();
    }

    private void internalLateUpdate()
    {
        if (_gameInitDone == false)
        {
            return;
        }

        if (subState == GameSubState.None && exitToMainMenuCalled == false)
        {
            // do highlight request after render is finished
            if (pendingInteractableObjectHighlight)
            {
                pendingInteractableObjectHighlight.showHighlighter(true);
                pendingInteractableObjectHighlight = null;
            }
        }

        if (subState == GameSubState.None)
        {
            // With no sub-state active, queued savegames take priority over catch-up and exit
            // cleanup. Only one of these three can start in a frame.
            if (list_queuedSavegameCreations.Count > 0)
            {
                // make sure nothing is running

                if (setSubState(GameSubState.CreateSavegame))
                {
                    // The queue is processed first-in, first-out: queryCreateSavegame appends and
                    // this takes from the front, one savegame per frame at most.
                    QueuedSavegameCreation nextToProcess = list_queuedSavegameCreations.First.Value;
                    list_queuedSavegameCreations.RemoveFirst();

                    if (nextToProcess.shouldRunAsCoroutine)
                    {
                        Action<string, float> updateProgressBarCall = (stage, fillAmount) =>
                        {
                            SaveProgressFrame.updateProgressBar(stage, fillAmount);
                        };
                        StartCoroutine(CreateSaveGame(nextToProcess, updateProgressBarCall));
                    }
                    else
                    {
                        using ProfilerMarkerAutoScope t = Markers.createSaveGame.Auto();
                        Action<string, float> updateProgressBarCall = (stage, fillAmount) =>
                        {
                        };

                        IEnumerator load = CreateSaveGame(nextToProcess, updateProgressBarCall);
                        // The non-coroutine path drains the enumerator within this frame. The
                        // whole save runs before LateUpdate returns, and progress updates go to an
                        // empty callback.
                        while (load.MoveNext())
                        {
                            // loop till all is loaded
                        }
                        // hide
                        if (AutosavePrompt.singleton != null)
                        {
                            AutosavePrompt.singleton.FadeOut();
                        }
                    }
                }
            }
            else
            {
                // Catch-up starts when more than 54 tick containers are queued: 55 starts it, 54
                // does not. It is skipped while the client has desynced, unless desyncs are set to
                // be ignored.
                if (GlobalStateManager.getTickContainerList().Count > 54 && !(clientOnly_lockstepHasDesynced && !clientOnly_ignoreDesyncs))
                {
                    if (setSubState(GameSubState.CatchUp))
                    {
                        StartCoroutine(CatchUpLockStepSimulation());
                    }
                }
                else if (exitGameQueued && setSubState(GameSubState.ExitGameCleanup))
                {
                    exitGameQueued = false;
                    StartCoroutine(GameExitCleanup());
                }
            }
        }
        // exit savegame creation state
        else if (exitSavegameCreationStateAtNextFrame)
        {
            if (setSubState(GameSubState.None))
            {
                exitSavegameCreationStateAtNextFrame = false;
            }
        }
        // exit catch up state
        else if (exitCatchupAtNextFrame)
        {
            if (setSubState(GameSubState.None))
            {
                exitCatchupAtNextFrame = false;
            }
        }
        // game exit cleanup
        else if (exitGameCleanupNextFrame)
        {
            if (setSubState(GameSubState.None))
            {
                exitGameCleanupNextFrame = false;
                // The destination is acted on only after the sub-state is back to None, so the
                // next state starts with time running.
                if (exitGameDestination == GameExitDestination.Desktop)
                {
                    Application.Quit();
                }
                else if (exitGameDestination == GameExitDestination.MainMenu)
                {
                    GlobalStateManager.setState(GlobalStateManager.GameState.MainMenu);
                }
                else if (exitGameDestination == GameExitDestination.LoadGame)
                {
                    GlobalStateManager.setState(GlobalStateManager.GameState.Game);
                }
            }
        }
        // OnLateUpdate is raised every frame once init is done, including during sub-states,
        // unless an exit to the main menu is under way.
        if (ExitToMainMenuCalled == false)
        {
            OnLateUpdate onLateUpdate = new()
            {
                dt = Time.deltaTime
            };
            World.Events.Trigger(onLateUpdate, true);
        }
    }

    private static bool setSubState(GameSubState newSubState)
    {
        if (singleton == null)
        {
            Debug.LogError("GameRoot.setSubState called but singleton is null.");
            return false;
        }
        // Switching directly from one active sub-state to another is refused. Callers must pass
        // through None first. Setting None is always accepted while the singleton exists.
        if (singleton.subState != GameSubState.None && newSubState != GameSubState.None)
        {
            return false;
        }

        // Any active sub-state freezes game time. For example CatchUp sets timeScale to 0, and a
        // later setSubState(None) sets it back to 1.
        if (newSubState != GameSubState.None)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }

        singleton.subState = newSubState;
        return true;
    }

    public static void queryCreateSavegame(string savegameName, QueuedSavegameCreation.SavegameType savegameType, uint clientId, bool shouldRunAsCoroutine, bool isAutoSave,
           bool isCloudSave)
    {
        // Only queues the request. The save itself starts in a later LateUpdate once no sub-state
        // is active.
        QueuedSavegameCreation newTask = new(savegameName, savegameType, clientId, shouldRunAsCoroutine, isAutoSave, isCloudSave);
        singleton.list_queuedSavegameCreations.AddLast(newTask);
    }

    public int getNextAutoSaveNumber()
    {
        // Autosave ids cycle through 0..4, so after id 4 the next is 0 and the oldest of five
        // slots is reused. The field is advanced before it is returned.
        nextAutosaveId = (nextAutosaveId + 1) % 5;
        return nextAutosaveId;
    }
    #region start_server_utils
    public static string getDedicatedServerWorldFolderName()
    {
        // remove all invalid characters from the string
        // in case the user changed the option manually w/o using UI
        string str = AppCFG.server_world_name ?? "";
        str = SaveManager.removeIllegalCharactersForSaveAndWorldNames(str);

        // string is empty, which means saving will not be possible due to illegal chars or just empty string.
        if (string.IsNullOrEmpty(str))
        {
            // create default name
            str = PoMgr._po("DEDICATED_SERVER_DEFAULT_WORLD_NAME", "MyDedicatedFactory");
        }

        return str;
    }
    #endregion
}
