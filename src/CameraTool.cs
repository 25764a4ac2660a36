/*
 * Drives a camera-tools panel that switches the view between the normal game camera (index 0) and
 * four spawned ghost cameras (indices 1 to 4), and edits per-camera and global view settings. Init
 * creates the single panel instance, and assignClientCharacter must run after it to bind the
 * client character whose clientData.cameraToolData holds both the global toggles and the per-index
 * settings objects. onClick_selectCamera tears down the current ghost camera, backs up the
 * waypoint display, local camera pose and culling mask, then spawns the camera for the new index.
 * Each setting edit changes the settings object of the selected index in place, pushes it to the
 * live camera through applyCamDataToActiveCameras, refreshes the controls and queues a lockstep
 * save-sync event. Static entry points let other code ask about the mode, toggle no-clip, restore
 * saved positions and read the shadow override.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using static Character;
using static CubeSavegame;

/// <summary>
/// This is the user interface of the camera tools.
/// </summary>
public class CameraTool : UIFrame
{

    /// <summary>
    /// Wrapping the array in a [Serializable] class gives Unity a serializable list of arrays,
    /// which it does not do for a bare jagged array.
    /// </summary>
    [Serializable]
    public class PerCameraControlGameObjects
    {
        /// <summary>
        /// Objects shown only while the camera index that owns this entry is selected.
        /// </summary>
        public GameObject[] gameObject = new GameObject[0];
    }
    /// <summary>
    /// Indexed by camera index. refreshPerCameraGameObjectVisibility reads the entry at
    /// currentlySelectedCameraIdx, which is clamped against cameraToolToggles and not against this
    /// array, so it needs an entry for every index those toggles allow.
    /// </summary>
    public PerCameraControlGameObjects[] gameObjectPerCameraMode = new PerCameraControlGameObjects[0];
    /// <summary>
    /// deleteCameraPos searches this list by GameObject name, removes the first match and uses the
    /// same name as the key into dict_savedCameraPosUIEntries.
    /// </summary>
    private List<GhostCameraBase> list_savedCameraPositions = new List<GhostCameraBase>();
    private Dictionary<string, SavedCamPosEntry> dict_savedCameraPosUIEntries = new Dictionary<string, SavedCamPosEntry>();
    /// <summary>
    /// Local pose of the game camera, saved whenever a special index is entered.
    /// onClick_removeGhostCam writes it back only when leaving index 3 or 4.
    /// </summary>
    private Vector3 camBackUp_localPos = Vector3.zero;
    private Quaternion camBackUp_localRot = Quaternion.identity;
    /// <summary>
    /// Stored as the int movementType in each settings object. onClick_toggleCameraRelativeMovement
    /// cycles it with modulo 2, so the cycle covers exactly these two members.
    /// </summary>
    public enum eCameraMovementType
    {
        RELATIVE = 0,
        FIXED_PLANE,
    }

    #region EDITOR_SERIALIZED_VARIABLES
    // camera settings
    public UIInputField uiInput_camSpeed = null;
    public UIInputField uiInput_camPanTiltSpeed = null;
    public UIInputField uiInput_camAdjustValue = null;
    public UIInputField uiInput_newCamPosSave = null;
    public UIInputField uiInput_newCamSpeedAdjustInterval = null;
    public UIInputField uiInput_fogDistance = null;
    public UIInputField uiInput_shadowDistance = null;
    public GameObject uiContainer_savedCamPos = null;
    public UIText uiText_camData = null;

    // button states
    public CameraToolButton uiButton_showUI = null;
    public CameraToolButton uiButton_toggleDayNight = null;
    public CameraToolButton uiButton_toggleWatermark = null;
    public CameraToolButton uiButton_toggleMpCharacters = null;
    public CameraToolButton uiButton_togglePerCameraCharacters = null;
    public CameraToolButton uiButton_moveCharactersWithCamera = null;
    public CameraToolButton uiButton_showPOI = null;

    // auto-movement settings
    public CameraToolButton uiButton_autoMove_up = null;
    public CameraToolButton uiButton_autoMove_down = null;
    public CameraToolButton uiButton_autoMove_left = null;
    public CameraToolButton uiButton_autoMove_right = null;
    public CameraToolButton uiButton_autoMove_fwd = null;
    public CameraToolButton uiButton_autoMove_bwd = null;

    // per camera mode buttons
    public UIButton uiButton_toggleCameraRelativeMovement = null;

    /// <summary>
    /// One toggle per camera index. Its length is the upper bound used to clamp the selected index,
    /// and refreshSelectedCameraVisuals indexes it directly.
    /// </summary>
    public CameraToolToggle[] cameraToolToggles = new CameraToolToggle[0];
    public UIText uiText_camTypeInfo = null;
    #endregion

    public const int CAM_COUNT = 5;
    /// <summary>
    /// Set by assignClientCharacter. Most instance methods dereference it without a null check, so
    /// they depend on that call having happened first.
    /// </summary>
    private Character relatedClientCharacter = null;
    /// <summary>
    /// 0 means no ghost camera. onClick_selectCamera maps 1 to pgc, 2 to fgc, 3 to fgcc and 4 to
    /// fgcp.
    /// </summary>
    private int currentlySelectedCameraIdx = 0;
    /// <summary>
    /// Set by Init and cleared in OnDestroy. Most public static entry points return early while it
    /// is null.
    /// </summary>
    private static CameraTool singleton = null;
    /// <summary>
    /// Each creator returns at once when isAnyCamActive is true, so at most one of these four
    /// references is non-null at a time.
    /// </summary>
    private FoundryGhostCam fgc = null;
    private PCT_GhostCam pgc = null;
    private PCT_GhostCamCircle fgcc = null;
    private PCT_GhostCamPOI fgcp = null;
    /// <summary>
    /// Waypoint HUD state read from the character before a special index hides the waypoints.
    /// onClick_removeGhostCam restores it.
    /// </summary>
    private bool waypointStateBackUp = true;
    /// <summary>
    /// Main camera culling mask saved before the client-character layer is removed from it.
    /// </summary>
    private int camBackUp_cullingMask = 0;

    #region STATIC_INTERFACE
    /// <summary>
    /// Spawns the panel prefab under the default UI canvas and leaves it inactive until toggleFrame
    /// opens it. assignClientCharacter depends on this having run.
    /// </summary>
    public static void Init()
    {
        singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_cameraTool, GlobalStateManager.getDefaultUICanvasTransform()).GetComponent<CameraTool>();
        singleton.gameObject.SetActive(false);
    }

    /// <summary>
    /// assigns the client character to the tools and mirrors it. That way the single camera controller can access the assigned character
    /// </summary>
    public static void assignClientCharacter(Character c)
    {
        // Without the instance there is no field to cache the character in, so the call is logged
        // and dropped.
        if(singleton == null)
        {
            Debug.LogError("CameraTools.assignClientCharacter: invalid call order!");
            return;
        }
        // cache the created character
        singleton.relatedClientCharacter = c;

        // adjust visuals on the settings of the client
        singleton.uiInput_fogDistance.tmp_inputField.SetTextWithoutNotify((c.clientData.cameraToolData.lastSetFogDistance).ToString());
        singleton.uiInput_shadowDistance.tmp_inputField.SetTextWithoutNotify((c.clientData.cameraToolData.lastSetShadowDistance).ToString());

        // Only false values are pushed to GameRoot. A true value leaves the current UI, character
        // and watermark state as it is and does not force it on.
        if (!singleton.relatedClientCharacter.clientData.cameraToolData.showUI)
        {
            GameRoot.toggleUI(singleton.relatedClientCharacter.clientData.cameraToolData.showUI);
        }
        if (!singleton.relatedClientCharacter.clientData.cameraToolData.showCharacters)
        {
            GameRoot.toggleCharacterVisibility(singleton.relatedClientCharacter.clientData.cameraToolData.showCharacters);
        }
        if (!singleton.relatedClientCharacter.clientData.cameraToolData.showWaterMark)
        {
            GameRoot.getSingleton().watermarkTopLeft.setVisibility(singleton.relatedClientCharacter.clientData.cameraToolData.showWaterMark);
        }
        // A negative stored distance, such as -1, means no override, and QualitySettings is left
        // untouched.
        if (singleton.relatedClientCharacter.clientData.cameraToolData.lastSetShadowDistance >= 0.0f)
        {
            QualitySettings.shadowDistance = singleton.relatedClientCharacter.clientData.cameraToolData.lastSetShadowDistance;
            GlobalStateManager.onShadowDistanceUpdate();
        }
        // The callback checks again against -1 before it overrides the fog.
        if (singleton.relatedClientCharacter.clientData.cameraToolData.lastSetFogDistance >= 0.0f)
        {
            renderSettingsAppliedCallback();
        }

        // Syncs the toggles, object groups and texts with the selected index, which is 0 on first
        // assignment.
        singleton.refreshSelectedCameraVisuals();

        // assigning character to save/load frame
        CameraToolSaveLoadFrame.assignClientCharacter(c);
    }

    /// <summary>
    /// Does no bounds check, so idx must be valid for cameraSettingsData. Callers assign fields on
    /// the returned object, which only compiles for a reference type, so the edits change the
    /// stored settings directly.
    /// </summary>
    private static Character.ClientData.CameraToolData.CameraSettingsData getCameraSettings(int idx)
    {
        return singleton.relatedClientCharacter.clientData.cameraToolData.cameraSettingsData[idx];
    }

    /// <summary>
    /// Queues a lockstep event that carries the owner's username hash, the settings object of
    /// camIdx and the index itself.
    /// </summary>
    private static void sendPerCamSettingsSaveSyncEvent(int camIdx)
    {
        GameRoot.addLockstepEvent(new Character.SaveSync_CameraToolPerCameraData(singleton.relatedClientCharacter.usernameHash, getCameraSettings(camIdx), camIdx));
    }

    /// <summary>
    /// Copies the selected index and its settings into data. With includePos set, the live ghost
    /// camera also writes its pose. At most one of the four is non-null, so only one
    /// populateSaveData call runs.
    /// </summary>
    public static void populateSaveDataForCamEntry(Character.ClientData.CameraToolData.SavedCameraPos data, bool includePos)
    {
        data.camType = singleton.currentlySelectedCameraIdx;
        data.settings.copyFrom(getCameraSettings(singleton.currentlySelectedCameraIdx));
        if (includePos)
        {
            if(singleton.fgc != null)
            {
                singleton.fgc.populateSaveData(data);
            }
            if(singleton.pgc != null)
            {
                singleton.pgc.populateSaveData(data);
            }
            if(singleton.fgcc != null)
            {
                singleton.fgcc.populateSaveData(data);
            }
            if(singleton.fgcp != null)
            {
                singleton.fgcp.populateSaveData(data);
            }
        }
    }

    /// <summary>
    /// Reapplies the stored fog override unless it equals the -1 sentinel, which means the default
    /// fog is kept. It does nothing before a panel and a character exist.
    /// </summary>
    public static void renderSettingsAppliedCallback()
    {
        if (singleton == null || singleton.relatedClientCharacter == null)
        {
            return;
        }

        if (!Mathf.Approximately(singleton.relatedClientCharacter.clientData.cameraToolData.lastSetFogDistance, -1.0f))
        {
            singleton.setFogDistance(singleton.relatedClientCharacter.clientData.cameraToolData.lastSetFogDistance);
            Debug.Log("Fog distance overridden on load from cam tools: " + singleton.relatedClientCharacter.clientData.cameraToolData.lastSetFogDistance);
        }
    }

    /// <summary>
    /// Example: index 1 or 2 always returns true. Index 3 returns true only if its
    /// moveCharacterWithCamera flag is set. Index 0 returns false.
    /// </summary>
    public static bool isCharacterControlDisabled()
    {
        if(singleton == null)
        {
            return false;
        }
        if(singleton.currentlySelectedCameraIdx == 1 || 
            singleton.currentlySelectedCameraIdx == 2)
        {
            return true;
        }
        if(singleton.currentlySelectedCameraIdx > 0 && 
            getCameraSettings(singleton.currentlySelectedCameraIdx).moveCharacterWithCamera)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region USER_INTERFACE
    /// <summary>
    /// Runs only while the panel GameObject is active, and refreshes the header roughly ten times a
    /// second instead of every frame.
    /// </summary>
    private void Update()
    {
        if(timer > 0.1f)
        {
            refreshCamSettingsHeader();
            timer = 0.0f;
        }
        timer += Time.deltaTime;
    }
    /// <summary>
    /// Time accumulated since the last header refresh. It is compared before deltaTime is added.
    /// </summary>
    private float timer = 0.0f;

    /// <summary>
    /// For index 0 there are no per-camera settings to show, so a dash is written.
    /// </summary>
    private void refreshCamSettingsHeader()
    {
        if (currentlySelectedCameraIdx == 0)
        {
            uiText_camData.setText("-");
            return;
        }
        string text_camData = "CAMERA SETTINGS [Speed: " + getCameraSettings(currentlySelectedCameraIdx).camSpeed.ToString() + " | +/-: " + getCameraSettings(currentlySelectedCameraIdx).adjustInterval.ToString() + "]";
        uiText_camData.setText(text_camData);
    }

    /// <summary>
    /// Reads the toggle states from the character's cameraToolData and the day/night state from
    /// GameRoot. It does not change any of them.
    /// </summary>
    private void refreshGlobalButtonTexts()
    {
        uiButton_showUI.setVisualState(relatedClientCharacter.clientData.cameraToolData.showUI);
        uiButton_toggleDayNight.setVisualState(GameRoot.IsDayNightCycleEnabled);
        uiButton_toggleWatermark.setVisualState(relatedClientCharacter.clientData.cameraToolData.showWaterMark);
        uiButton_toggleMpCharacters.setVisualState(relatedClientCharacter.clientData.cameraToolData.showCharacters);
    }

    /// <summary>
    /// Pushes the selected index's settings to whichever ghost camera exists. It does nothing while
    /// none is active.
    /// </summary>
    private void applyCamDataToActiveCameras()
    {
        if (fgc != null)
        {
            fgc.applyCamData(getCameraSettings(currentlySelectedCameraIdx));
        }
        if (pgc != null)
        {
            pgc.applyCamData(getCameraSettings(currentlySelectedCameraIdx));
        }
        if (fgcc != null)
        {
            fgcc.applyCamData(getCameraSettings(currentlySelectedCameraIdx));
        }
        if(fgcp != null)
        {
            fgcp.applyCamData(getCameraSettings(currentlySelectedCameraIdx));
        }
    }

    /// <summary>
    /// Clearing the static reference makes the guarded static entry points return early after the
    /// panel is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        singleton = null;
    }

    /// <summary>
    /// Has no null check on singleton. The cursor requirement is added on open and removed on
    /// close, so the two calls stay paired. Closing also hides the save/load frame.
    /// </summary>
    public static void toggleFrame()
    {
        if (!singleton.gameObject.activeSelf)
        {
            singleton.gameObject.SetActive(true);
            singleton.refreshGlobalButtonTexts();
            singleton.refreshCamSettingsHeader();
            GlobalStateManager.addCursorRequirement();
        }
        else
        {
            CameraToolSaveLoadFrame.hideFrame();
            singleton.gameObject.SetActive(false);
            GlobalStateManager.removeCursorRequirement();
        }
    }

    /// <summary>
    /// Returns false before Init or after the panel is destroyed.
    /// </summary>
    public static bool isFrameOpen()
    {
        if(singleton == null)
        {
            return false;
        }
        return singleton.gameObject.activeSelf;
    }

    /// <summary>
    /// True while any of the four ghost camera references is set.
    /// </summary>
    private bool isAnyCamActive()
    {
        if (fgc != null || fgcc != null || fgcp != null || pgc != null)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// True for any index above 0, whether or not a ghost camera was actually created.
    /// </summary>
    public static bool isAnySpecialCameraModeActive()
    {
        if(singleton == null)
        {
            return false;
        }
        return singleton.currentlySelectedCameraIdx > 0;
    }

    /// <summary>
    /// Re-selecting the current index does nothing. The old camera is removed before the index
    /// changes because onClick_removeGhostCam reads the old index to decide whether to restore the
    /// camera pose and mask. Out-of-range input is clamped: with five toggles, 7 becomes 4 and -2
    /// becomes 0.
    /// </summary>
    public void onClick_selectCamera(int idx)
    {
        if(idx == currentlySelectedCameraIdx)
        {
            return;
        }

        if(currentlySelectedCameraIdx != 0)
        {
            onClick_removeGhostCam();
        }

        currentlySelectedCameraIdx = Mathf.Clamp(idx, 0, cameraToolToggles.Length - 1);

        if (currentlySelectedCameraIdx > 0)
        {
            // Backups are taken on every entry into a special index, including a switch from 3 to
            // 4, after the removal above has already restored the old state.
            waypointStateBackUp = relatedClientCharacter.displayWaypointsAtHud;
            GameRoot.toggleWaypointContainer(false);

            relatedClientCharacter.renderCharacter.LocalGameCamera.getLocalPosAndRot(out camBackUp_localPos, out camBackUp_localRot);
            camBackUp_cullingMask = GameRoot.getMainCamera().cullingMask;
            // Clears the client-character layer bits with a bitwise AND against their complement,
            // so the local character is not rendered while a ghost camera is in use.
            GameRoot.getMainCamera().cullingMask &= ~GlobalStaticCache.s_LayerMask_ClientCharacter;

            if (currentlySelectedCameraIdx == 1)
            {
                onClick_createPCTGhostCam();
            }
            else if(currentlySelectedCameraIdx == 2)
            {
                onClick_createGhostCam();
            }
            else if (currentlySelectedCameraIdx == 3)
            {
                onClick_createGhostCamCircle();
            }
            else if(currentlySelectedCameraIdx == 4)
            {
                onClick_createGhostCamPOI();
            }

            // Builds the on-screen notice from the localized string and the current hotkey for the
            // "Camera Tools" action.
            GameRoot.setCameraModeEnabledText(true, PoMgr._po("CAM_TOOLS_WARNING", "Camera tools enabled! Press {0} to toggle.", GameRoot.getHotkeyStringFromAction("Camera Tools")));
        }
        refreshSelectedCameraVisuals();
    }

    /// <summary>
    /// Deselects every toggle and then selects the current one, so exactly one appears selected.
    /// </summary>
    private void refreshSelectedCameraVisuals()
    {
        foreach (CameraToolToggle _toggle in cameraToolToggles)
        {
            _toggle.setSelectedState(false);
        }
        cameraToolToggles[currentlySelectedCameraIdx].setSelectedState(true);

        refreshPerCameraGameObjectVisibility();

        // Index-specific description. Indices without a case leave the previous text in place.
        switch (currentlySelectedCameraIdx)
        {
            case 0:
            {
                uiText_camTypeInfo.setText("<font-weight=600>Default:</font-weight> No camera mode is enabled.");
                break;
            }
            case 1:
            {
                uiText_camTypeInfo.setText("<font-weight=600>Fly Cam:</font-weight> Keyboard or Gamepad controlled no-clip fly cam.");
                break;
            }
            case 2:
            {
                uiText_camTypeInfo.setText("<font-weight=600>Fly Cam Controller:</font-weight> No-clip gamepad-controlled fly cam that moves the character with it.");
                break;
            }
            case 3:
            {
                uiText_camTypeInfo.setText("<font-weight=600>Spherical:</font-weight> This camera focuses on a point of interest and let's you move the camera in spherical directions around it.");
                break;
            }
            case 4:
            {
                uiText_camTypeInfo.setText("<font-weight=600>Point of Interest:</font-weight> This camera focuses on a point of interest and let's you move the camera on fixed planes while staying focused on the target point.");
                break;
            }
        }
        refreshCamSettingsHeader();
    }

    /// <summary>
    /// Hides every per-mode object and then shows only the selected index's group, before the
    /// values are written into the controls.
    /// </summary>
    private void refreshPerCameraGameObjectVisibility()
    {
        for(int i = 0; i < gameObjectPerCameraMode.Length; i ++)
        {
            for(int j = 0; j < gameObjectPerCameraMode[i].gameObject.Length; j ++)
            {
                gameObjectPerCameraMode[i].gameObject[j].SetActive(false);
            }
        }
        for (int j = 0; j < gameObjectPerCameraMode[currentlySelectedCameraIdx].gameObject.Length; j++)
        {
            gameObjectPerCameraMode[currentlySelectedCameraIdx].gameObject[j].SetActive(true);
        }

        refreshPerCameraSettings();
    }

    /// <summary>
    /// Writes the stored settings into the controls without notifying them. Cases differ: 1 and 2
    /// fill the pan/tilt speed and the movement-type label, 1, 3 and 4 fill move-with-camera, and 3
    /// and 4 fill the POI toggle. The character button shows the inverse of hideCharacters.
    /// </summary>
    private void refreshPerCameraSettings()
    {
        switch (currentlySelectedCameraIdx)
        {
            case 1:
            {
                // speed
                uiInput_camSpeed.tmp_inputField.SetTextWithoutNotify((getCameraSettings(currentlySelectedCameraIdx).camSpeed).ToString());
                // acceleration
                uiInput_camAdjustValue.tmp_inputField.SetTextWithoutNotify((getCameraSettings(currentlySelectedCameraIdx).adjustInterval).ToString());

                // toggle characters
                uiButton_togglePerCameraCharacters.setVisualState(!getCameraSettings(currentlySelectedCameraIdx).hideCharacters);

                // pan/tilt speed
                uiInput_camPanTiltSpeed.tmp_inputField.SetTextWithoutNotify((getCameraSettings(currentlySelectedCameraIdx).tiltSpeed).ToString());
                // toggle movement type
                uiButton_toggleCameraRelativeMovement.tmp_text.text = getNameForCameraMovementType((eCameraMovementType)getCameraSettings(currentlySelectedCameraIdx).movementType);

                //move character with cam
                uiButton_moveCharactersWithCamera.setVisualState(getCameraSettings(currentlySelectedCameraIdx).moveCharacterWithCamera);
                break;
            }
            case 2:
            {
                // speed
                uiInput_camSpeed.tmp_inputField.SetTextWithoutNotify((getCameraSettings(currentlySelectedCameraIdx).camSpeed).ToString());
                // acceleration
                uiInput_camAdjustValue.tmp_inputField.SetTextWithoutNotify((getCameraSettings(currentlySelectedCameraIdx).adjustInterval).ToString());

                // toggle characters
                uiButton_togglePerCameraCharacters.setVisualState(!getCameraSettings(currentlySelectedCameraIdx).hideCharacters);

                // pan/tilt speed
                uiInput_camPanTiltSpeed.tmp_inputField.SetTextWithoutNotify((getCameraSettings(currentlySelectedCameraIdx).tiltSpeed).ToString());
                // toggle movement type
                uiButton_toggleCameraRelativeMovement.tmp_text.text = getNameForCameraMovementType((eCameraMovementType)getCameraSettings(currentlySelectedCameraIdx).movementType);
                break;
            }
            case 3:
            {
                // speed
                uiInput_camSpeed.tmp_inputField.SetTextWithoutNotify((getCameraSettings(currentlySelectedCameraIdx).camSpeed).ToString());
                // acceleration
                uiInput_camAdjustValue.tmp_inputField.SetTextWithoutNotify((getCameraSettings(currentlySelectedCameraIdx).adjustInterval).ToString());

                // toggle characters
                uiButton_togglePerCameraCharacters.setVisualState(!getCameraSettings(currentlySelectedCameraIdx).hideCharacters);

                //move character with cam
                uiButton_moveCharactersWithCamera.setVisualState(getCameraSettings(currentlySelectedCameraIdx).moveCharacterWithCamera);

                // show poi
                uiButton_showPOI.setVisualState(getCameraSettings(currentlySelectedCameraIdx).showPOI);
                break;
            }
            case 4:
            {
                // speed
                uiInput_camSpeed.tmp_inputField.SetTextWithoutNotify((getCameraSettings(currentlySelectedCameraIdx).camSpeed).ToString());
                // acceleration
                uiInput_camAdjustValue.tmp_inputField.SetTextWithoutNotify((getCameraSettings(currentlySelectedCameraIdx).adjustInterval).ToString());

                // toggle characters
                uiButton_togglePerCameraCharacters.setVisualState(!getCameraSettings(currentlySelectedCameraIdx).hideCharacters);

                //move character with cam
                uiButton_moveCharactersWithCamera.setVisualState(getCameraSettings(currentlySelectedCameraIdx).moveCharacterWithCamera);

                // show poi
                uiButton_showPOI.setVisualState(getCameraSettings(currentlySelectedCameraIdx).showPOI);
                break;
            }
            default:
            {
                break;
            }
        }

        // global settings
        if (currentlySelectedCameraIdx > 0)
        {
            uiButton_autoMove_up.setVisualState(getCameraSettings(currentlySelectedCameraIdx).autoSpeedUp);
            uiButton_autoMove_down.setVisualState(getCameraSettings(currentlySelectedCameraIdx).autoSpeedDown);
            uiButton_autoMove_left.setVisualState(getCameraSettings(currentlySelectedCameraIdx).autoSpeedLeft);
            uiButton_autoMove_right.setVisualState(getCameraSettings(currentlySelectedCameraIdx).autoSpeedRight);
            uiButton_autoMove_fwd.setVisualState(getCameraSettings(currentlySelectedCameraIdx).autoSpeedFwd);
            uiButton_autoMove_bwd.setVisualState(getCameraSettings(currentlySelectedCameraIdx).autoSpeedBwd);
        }
    }

    /// <summary>
    /// This callback is for updating the visuals of the camera tools UI to be in sync with eventual changes made in the camera itself
    /// </summary>
    public static void cb_adjustCamSpeedFromCamera(float modifier)
    {
        if(singleton == null)
        {
            return;
        }
        getCameraSettings(singleton.currentlySelectedCameraIdx).camSpeed += modifier;

        singleton.applyCamDataToActiveCameras();
        singleton.refreshPerCameraSettings();
        singleton.refreshCamSettingsHeader();
        sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
    }

    /// <summary>
    /// Does nothing on a dedicated server, where no client UI state applies.
    /// </summary>
    public static void cb_globalSettingChanged()
    {
        if(singleton == null || GlobalStateManager.isDedicatedServer)
        {
            return;
        }
        singleton.refreshGlobalButtonTexts();
    }
    #endregion
    #region UserInput_Button
    /// <summary>
    /// Only closes the panel. Calling it while the panel is hidden does nothing, so it never opens
    /// it.
    /// </summary>
    public override void iec_triggerFrameClose()
    {
        if(singleton.gameObject.activeSelf)
        {
            toggleFrame();
        }
    }

    public void onClick_close()
    {
        toggleFrame();
    }

    /// <summary>
    /// Flips the stored flag, applies it through GameRoot, then syncs the whole global
    /// cameraToolData object and not just this field.
    /// </summary>
    public void onClick_toggleUI()
    {
        relatedClientCharacter.clientData.cameraToolData.showUI = !relatedClientCharacter.clientData.cameraToolData.showUI;
        GameRoot.toggleUI(relatedClientCharacter.clientData.cameraToolData.showUI);
        GameRoot.addLockstepEvent(new SaveSync_GlobalCameraToolData(relatedClientCharacter.usernameHash, relatedClientCharacter.clientData.cameraToolData));

        refreshGlobalButtonTexts();
    }

    public void onClick_toggleCharacters()
    {
        relatedClientCharacter.clientData.cameraToolData.showCharacters = !relatedClientCharacter.clientData.cameraToolData.showCharacters;
        GameRoot.toggleCharacterVisibility(relatedClientCharacter.clientData.cameraToolData.showCharacters);
        GameRoot.addLockstepEvent(new SaveSync_GlobalCameraToolData(relatedClientCharacter.usernameHash, relatedClientCharacter.clientData.cameraToolData));

        refreshGlobalButtonTexts();
    }

    public void onClick_toggleWaterMark()
    {
        relatedClientCharacter.clientData.cameraToolData.showWaterMark = !relatedClientCharacter.clientData.cameraToolData.showWaterMark;
        GameRoot.getSingleton().watermarkTopLeft.setVisibility(relatedClientCharacter.clientData.cameraToolData.showWaterMark);
        GameRoot.addLockstepEvent(new SaveSync_GlobalCameraToolData(relatedClientCharacter.usernameHash, relatedClientCharacter.clientData.cameraToolData));

        refreshGlobalButtonTexts();
    }

    /// <summary>
    /// The local state is not flipped here. The lockstep event carries the negated current value,
    /// and the button reads GameRoot.IsDayNightCycleEnabled, which cb_globalSettingChanged can
    /// refresh again later.
    /// </summary>
    public void onClick_toggleDayNightCycle()
    {
        GameRoot.addLockstepEvent(new GameRoot.DayNightCycleToogleEvent(!GameRoot.IsDayNightCycleEnabled));
        refreshGlobalButtonTexts();
    }

    /// <summary>
    /// Does nothing while another ghost camera exists. The new camera takes the current settings
    /// and the main camera's world position and rotation, so the view starts where it was.
    /// </summary>
    public void onClick_createGhostCam()
    {
        if(isAnyCamActive())
        {
            return;
        }

        fgc = UnityEngine.Object.Instantiate(ResourceDB.foundryGhostCam).GetComponent<FoundryGhostCam>();

        fgc.applyCamData(getCameraSettings(currentlySelectedCameraIdx));

        Camera realCam = GameRoot.getMainCamera();
        fgc.transform.position = realCam.transform.position;
        fgc.transform.rotation = realCam.transform.rotation;
    }

    public void onClick_createPCTGhostCam()
    {
        if(isAnyCamActive())
        {
            return;
        }

        // Yaw goes on the root and pitch on cameraSubContainer, and roll is dropped. Example: main
        // camera Euler angles (20, 135, 5) give root yaw 135 and sub-container pitch 20.
        pgc = UnityEngine.Object.Instantiate(ResourceDB.resourceLinker.pct_ghostCam).GetComponent<PCT_GhostCam>();

        pgc.applyCamData(getCameraSettings(currentlySelectedCameraIdx));

        Camera realCam = GameRoot.getMainCamera();
        pgc.transform.position = realCam.transform.position;
        pgc.transform.rotation = Quaternion.Euler(0.0f, realCam.transform.rotation.eulerAngles.y, 0.0f);
        pgc.cameraSubContainer.transform.localRotation = Quaternion.Euler(realCam.transform.rotation.eulerAngles.x, 0.0f, 0.0f);

        // Seeds the target rotations with the pose just set, so the targets start equal to the
        // current rotation.
        pgc.targetRotUpDown = pgc.cameraSubContainer.transform.localRotation;
        pgc.targetRot = pgc.transform.rotation;
    }

    public void onClick_createGhostCamCircle()
    {
        if (isAnyCamActive())
        {
            return;
        }

        fgcc = UnityEngine.Object.Instantiate(ResourceDB.resourceLinker.pct_ghostCamCircle).GetComponent<PCT_GhostCamCircle>();
        
        fgcc.applyCamData(getCameraSettings(currentlySelectedCameraIdx));

        // Placed 3 units above the render character of GameRoot.getClientCharacter.
        fgcc.transform.position = GameRoot.getClientCharacter().renderCharacter.transform.position + new Vector3(0.0f, 3.0f, 0.0f);
    }

    public void onClick_createGhostCamPOI()
    {
        if (isAnyCamActive())
        {
            return;
        }

        fgcp = UnityEngine.Object.Instantiate(ResourceDB.resourceLinker.pct_ghostCamPOI).GetComponent<PCT_GhostCamPOI>();

        fgcp.applyCamData(getCameraSettings(currentlySelectedCameraIdx));

        fgcp.transform.position = GameRoot.getClientCharacter().renderCharacter.transform.position + new Vector3(0.0f, 3.0f, 0.0f);
    }

    /// <summary>
    /// Does nothing if no ghost camera exists, so the waypoint state is not restored in that case
    /// either. Pose and culling-mask restore happen only for indices 3 and 4 and depend on
    /// currentlySelectedCameraIdx still holding the old index. Three of the camera types get
    /// customOnDestroy before their GameObject is destroyed.
    /// </summary>
    public void onClick_removeGhostCam()
    {
        if(!isAnyCamActive())
        {
            return;
        }
        GameRoot.toggleWaypointContainer(waypointStateBackUp);

        if (currentlySelectedCameraIdx == 3 || currentlySelectedCameraIdx == 4)
        {
            relatedClientCharacter.renderCharacter.LocalGameCamera.applyLocalPosAndRot(camBackUp_localPos, camBackUp_localRot);
            relatedClientCharacter.renderCharacter.LocalGameCamera.GetComponent<Camera>().cullingMask = camBackUp_cullingMask;
        }

        if (fgc != null)
        {
            UnityEngine.Object.Destroy(fgc.gameObject);
            fgc = null;
        }
        if(pgc != null)
        {
            pgc.customOnDestroy();
            UnityEngine.Object.Destroy(pgc.gameObject);
            pgc = null;
        }
        if (fgcc != null)
        {
            fgcc.customOnDestroy();
            UnityEngine.Object.Destroy(fgcc.gameObject);
            fgcc = null;
        }
        if (fgcp != null)
        {
            fgcp.customOnDestroy();
            UnityEngine.Object.Destroy(fgcp.gameObject);
            fgcp = null;
        }
        GameRoot.setCameraModeEnabledText(false, "");
    }

    public void onClick_perCamToggleCharacters()
    {
        // Flips the per-index flag. The live camera receives it through
        // applyCamDataToActiveCameras.
        getCameraSettings(currentlySelectedCameraIdx).hideCharacters = !getCameraSettings(currentlySelectedCameraIdx).hideCharacters;

        applyCamDataToActiveCameras();
        refreshPerCameraSettings();
        sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
    }

    /// <summary>
    /// Parses with en-US rules whatever the system locale, so "1.5" reads as 1.5. Text that fails
    /// to parse leaves the stored speed unchanged and queues no sync.
    /// </summary>
    public void onClick_setCamSpeed()
    {
        CultureInfo ci = new CultureInfo("en-US");
        if (float.TryParse(uiInput_camSpeed.tmp_inputField.text, NumberStyles.Any, ci, out float result))
        {
            getCameraSettings(currentlySelectedCameraIdx).camSpeed = result;
            applyCamDataToActiveCameras();
            sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
        }
    }

    /// <summary>
    /// Same parse and apply path as the speed setter, but for the tilt speed.
    /// </summary>
    public void onClick_setCamPanTiltSpeed()
    {
        CultureInfo ci = new CultureInfo("en-US");
        if (float.TryParse(uiInput_camPanTiltSpeed.tmp_inputField.text, NumberStyles.Any, ci, out float result))
        {
            getCameraSettings(currentlySelectedCameraIdx).tiltSpeed = result;
            applyCamDataToActiveCameras();
            sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
        }
    }

    /// <summary>
    /// Same parse and apply path, for adjustInterval, the step shown as "+/-" in the header.
    /// </summary>
    public void onClick_setCamSpeedAdjustInterval()
    {
        CultureInfo ci = new CultureInfo("en-US");
        if (float.TryParse(uiInput_camAdjustValue.tmp_inputField.text, NumberStyles.Any, ci, out float result))
        {
            getCameraSettings(currentlySelectedCameraIdx).adjustInterval = result;
            applyCamDataToActiveCameras();
            sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
        }
    }

    /// <summary>
    /// Flips showPOI for the selected index, then applies, refreshes and syncs it like the other
    /// per-camera toggles.
    /// </summary>
    public void onClick_togglePOI()
    {
        getCameraSettings(currentlySelectedCameraIdx).showPOI = !getCameraSettings(currentlySelectedCameraIdx).showPOI;
        applyCamDataToActiveCameras();
        refreshPerCameraSettings();
        sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
    }

    /// <summary>
    /// Both POI-capable cameras take the same PCT_GhostCamCircle direction values. At most one of
    /// them exists, so at most one moves.
    /// </summary>
    public void onClick_movePOI_xPos()
    {
        if(fgcc != null)
        {
            fgcc.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.POSITIVE_X);
        }
        if(fgcp != null)
        {
            fgcp.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.POSITIVE_X);
        }
    }

    public void onClick_movePOI_xNeg()
    {
        if (fgcc != null)
        {
            fgcc.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.NEGATIVE_X);
        }
        if (fgcp != null)
        {
            fgcp.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.NEGATIVE_X);
        }
    }

    public void onClick_movePOI_yPos()
    {
        if (fgcc != null)
        {
            fgcc.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.POSITIVE_Y);
        }
        if (fgcp != null)
        {
            fgcp.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.POSITIVE_Y);
        }
    }

    public void onClick_movePOI_yNeg()
    {
        if (fgcc != null)
        {
            fgcc.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.NEGATIVE_Y);
        }
        if (fgcp != null)
        {
            fgcp.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.NEGATIVE_Y);
        }
    }

    public void onClick_movePOI_zPos()
    {
        if (fgcc != null)
        {
            fgcc.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.POSITIVE_Z);
        }
        if (fgcp != null)
        {
            fgcp.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.POSITIVE_Z);
        }
    }

    public void onClick_movePOI_zNeg()
    {
        if (fgcc != null)
        {
            fgcc.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.NEGATIVE_Z);
        }
        if (fgcp != null)
        {
            fgcp.movePOI((int)PCT_GhostCamCircle.ePOIMoveDir.NEGATIVE_Z);
        }
    }
    #endregion

    #region UserInput_Global_Buttons
    /// <summary>
    /// Each auto-move handler flips one direction flag of the selected index, refreshes the
    /// buttons, applies the settings to the live camera and syncs them.
    /// </summary>
    public void onClick_setAutoSpeed_up()
    {
        getCameraSettings(currentlySelectedCameraIdx).autoSpeedUp = !getCameraSettings(currentlySelectedCameraIdx).autoSpeedUp;
        refreshPerCameraSettings();
        applyCamDataToActiveCameras();
        sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
    }

    public void onClick_setAutoSpeed_down()
    {
        getCameraSettings(currentlySelectedCameraIdx).autoSpeedDown = !getCameraSettings(currentlySelectedCameraIdx).autoSpeedDown;
        refreshPerCameraSettings();
        applyCamDataToActiveCameras();
        sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
    }

    public void onClick_setAutoSpeed_left()
    {
        getCameraSettings(currentlySelectedCameraIdx).autoSpeedLeft = !getCameraSettings(currentlySelectedCameraIdx).autoSpeedLeft;
        refreshPerCameraSettings();
        applyCamDataToActiveCameras();
        sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
    }

    public void onClick_setAutoSpeed_right()
    {
        getCameraSettings(currentlySelectedCameraIdx).autoSpeedRight = !getCameraSettings(currentlySelectedCameraIdx).autoSpeedRight;
        refreshPerCameraSettings();
        applyCamDataToActiveCameras();
        sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
    }

    public void onClick_setAutoSpeed_fwd()
    {
        getCameraSettings(currentlySelectedCameraIdx).autoSpeedFwd = !getCameraSettings(currentlySelectedCameraIdx).autoSpeedFwd;
        refreshPerCameraSettings();
        applyCamDataToActiveCameras();
        sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
    }

    public void onClick_setAutoSpeed_bwd()
    {
        getCameraSettings(currentlySelectedCameraIdx).autoSpeedBwd = !getCameraSettings(currentlySelectedCameraIdx).autoSpeedBwd;
        refreshPerCameraSettings();
        applyCamDataToActiveCameras();
        sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
    }

    /// <summary>
    /// Convert.ToSingle throws on empty or malformed text, and the catch makes that a no-op. A
    /// value of -1 restores the default fog and is stored as -1, which
    /// renderSettingsAppliedCallback then skips.
    /// </summary>
    public void onClick_setFogDistance()
    {
        float fogValue = 0.0f;
        try
        {
            CultureInfo ci = new CultureInfo("en-US");
            fogValue = Convert.ToSingle(uiInput_fogDistance.tmp_inputField.text, ci);
        }
        catch (Exception)
        {
            return;
        }
        setFogDistance(fogValue);
        singleton.relatedClientCharacter.clientData.cameraToolData.lastSetFogDistance = fogValue;
        GameRoot.addLockstepEvent(new SaveSync_GlobalCameraToolData(relatedClientCharacter.usernameHash, relatedClientCharacter.clientData.cameraToolData));
    }

    /// <summary>
    /// The value -1 selects the shadow distance from the settings data and is stored as -1. Any
    /// negative stored value later makes getCameraToolShadowDistanceOverride return false and makes
    /// assignClientCharacter skip applying it.
    /// </summary>
    public void onClick_setShadowDistance()
    {
        float shadowDistanceValue = 0.0f;
        try
        {
            CultureInfo ci = new CultureInfo("en-US");
            shadowDistanceValue = Convert.ToSingle(uiInput_shadowDistance.tmp_inputField.text, ci);
        }
        catch (Exception)
        {
            return;
        }

        if (Mathf.Approximately(shadowDistanceValue, -1.0f))
        {
            // use default value
            QualitySettings.shadowDistance = GlobalStateManager.getSettingsData().shadowDistance;
        }
        else
        {
            QualitySettings.shadowDistance = shadowDistanceValue;
        }
        // Called after QualitySettings changes so dependent code sees the new distance.
        GlobalStateManager.onShadowDistanceUpdate();

        singleton.relatedClientCharacter.clientData.cameraToolData.lastSetShadowDistance = shadowDistanceValue;
        GameRoot.addLockstepEvent(new SaveSync_GlobalCameraToolData(relatedClientCharacter.usernameHash, relatedClientCharacter.clientData.cameraToolData));
    }

    public void onClick_toggleCameraRelativeMovement()
    {
        // Cycles 0 to 1 and 1 to 0. The label is refreshed from the new value before the settings
        // are applied.
        getCameraSettings(currentlySelectedCameraIdx).movementType++;
        getCameraSettings(currentlySelectedCameraIdx).movementType %= 2; // we have 2 movement types to choose from
        refreshPerCameraSettings();
        applyCamDataToActiveCameras();
        sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
    }

    /// <summary>
    /// Also affects isCharacterControlDisabled for indices above 0.
    /// </summary>
    public void onClick_toggleMoveCharacterWithCam()
    {
        getCameraSettings(currentlySelectedCameraIdx).moveCharacterWithCamera = !getCameraSettings(currentlySelectedCameraIdx).moveCharacterWithCamera;
        refreshPerCameraSettings();
        applyCamDataToActiveCameras();
        sendPerCamSettingsSaveSyncEvent(singleton.currentlySelectedCameraIdx);
    }
    #endregion

    #region SAVE_LOAD_CUSTOM_CAMS
    /// <summary>
    /// Acts as a show/hide toggle, based on the save/load frame's current visibility.
    /// </summary>
    public void onClick_openSaveLoadFrame()
    {
        if (CameraToolSaveLoadFrame.isCurrentlyVisible())
        {
            CameraToolSaveLoadFrame.hideFrame();
        }
        else
        {
            CameraToolSaveLoadFrame.showFrame();
        }
    }
    #endregion

    #region STATIC_AND_UTILITY
    /// <summary>
    /// Values outside the two enum members, such as a stored 2, show as "unknown".
    /// </summary>
    private string getNameForCameraMovementType(eCameraMovementType eCameraMovementType)
    {
        switch (eCameraMovementType)
        {
            case eCameraMovementType.RELATIVE:
            {
                return "Camera Relative Movement";
            }
            case eCameraMovementType.FIXED_PLANE:
            {
                return "Fixed Plane Movement";
            }
            default:
            {
                return "unknown";
            }
        }
    }

    /// <summary>
    /// The value -1 resets fog through the client render character's game camera, if one exists.
    /// Otherwise the end distance is the value and the start lies 1 to 50 units before it. Example:
    /// 128 gives t = 0.5, a gap of 25.5 and a start of 102.5. Any value of 256 or more uses a gap
    /// of 50.
    /// </summary>
    private void setFogDistance(float value)
    {
        if (Mathf.Approximately(value, -1.0f))
        {
            RenderCharacter c = GameRoot.getClientRenderCharacter();
            if (c != null)
            {
                c.LocalGameCamera.resetFogSettings();
            }
        }
        else
        {
            RenderSettings.fogEndDistance = value;
            RenderSettings.fogStartDistance = RenderSettings.fogEndDistance - Mathf.Lerp(1, 50, Mathf.Clamp01((value / 256.0f)));
            Debug.Log("Overriding fog distance from cam tools: " + value);
        }
    }

    /// <summary>
    /// Unknown hashes are ignored. Dropping to index 0 first matters because onClick_selectCamera
    /// returns early for the current index, so this forces a fresh camera even when the saved type
    /// matches. The saved settings are copied into that type's slot before selection, so the
    /// creator's applyCamData uses them, and then the new camera reads its pose through
    /// initFromSavegame.
    /// </summary>
    public static void loadCameraPos(ulong nameHash)
    {
        if(singleton == null)
        {
            return;
        }
        if (!singleton.relatedClientCharacter.clientData.cameraToolData.dict_savedCameraPositions.TryGetValue(nameHash, out Character.ClientData.CameraToolData.SavedCameraPos entry))
        {
            return;
        }

        if (isAnySpecialCameraModeActive())
        {
            singleton.onClick_selectCamera(0);
        }

        singleton.relatedClientCharacter.clientData.cameraToolData.cameraSettingsData[entry.camType].copyFrom(entry.settings);
        singleton.refreshPerCameraSettings();

        singleton.onClick_selectCamera(entry.camType);
        switch (entry.camType)
        {
            case 1:
            {
                singleton.pgc.initFromSavegame(entry);
                break;
            }
            case 2:
            {
                singleton.fgc.initFromSavegame(entry);
                break;
            }
            case 3:
            {
                singleton.fgcc.initFromSavegame(entry);
                break;
            }
            case 4:
            {
                singleton.fgcp.initFromSavegame(entry);
                break;
            }
            default:
            {
                // A saved type of 0 reaches this branch after selecting index 0, which spawns
                // nothing.
                Debug.LogError("MISSING IMPLEMENTATION!");
                break;
            }
        }    
    }

    /// <summary>
    /// Removes the first list entry whose GameObject name matches. The UI row with the same key is
    /// removed and destroyed only if a list entry was found.
    /// </summary>
    public static void deleteCameraPos(string name)
    {
        if(singleton == null)
        {
            return;
        }

        GhostCameraBase item = null;

        foreach (GhostCameraBase b in singleton.list_savedCameraPositions)
        {
            if (b.name == name)
            {
                item = b;
                break;
            }
        }
        if (item != null)
        {
            singleton.list_savedCameraPositions.Remove(item);
        }

        if (item != null && singleton.dict_savedCameraPosUIEntries.TryGetValue(item.name, out SavedCamPosEntry savedCamEntry))
        {
            singleton.dict_savedCameraPosUIEntries.Remove(item.name);
            UnityEngine.Object.Destroy(savedCamEntry.gameObject);
        }
    }

    /// <summary>
    /// Flips between index 1 and the default view. From index 3, for example, it switches to 1.
    /// </summary>
    public static void toggleNoClipModeCB()
    {
        if (singleton == null)
        {
            return;
        }

        if(singleton.currentlySelectedCameraIdx != 1)
        {
            singleton.onClick_selectCamera(1);
        }
        else if (singleton.currentlySelectedCameraIdx == 1)
        {
            singleton.onClick_selectCamera(0);
        }
    }
    /// <summary>
    /// Selects index 1 when desiredState is true and leaves it for 0 when false. It does nothing if
    /// the mode already matches, so a false request while index 3 is active leaves index 3
    /// selected.
    /// </summary>
    public static void toggleNoClipModeCB(bool desiredState)
    {
        if (singleton == null)
        {
            return;
        }

        if (desiredState && singleton.currentlySelectedCameraIdx != 1)
        {
            singleton.onClick_selectCamera(1);
        }
        else if (!desiredState && singleton.currentlySelectedCameraIdx == 1)
        {
            singleton.onClick_selectCamera(0);
        }
    }

    /// <summary>
    /// Writes the stored distance into shadowDistance and returns true only when it is 0 or more.
    /// Otherwise the ref argument is left unchanged.
    /// </summary>
    public static bool getCameraToolShadowDistanceOverride(ref float shadowDistance)
    {
        if(singleton == null)
        {
            return false;
        }
        if(singleton.relatedClientCharacter == null)
        {
            return false;
        }
        if (singleton.relatedClientCharacter.clientData.cameraToolData.lastSetShadowDistance < 0.0f)
        {
            return false;
        }

        shadowDistance = singleton.relatedClientCharacter.clientData.cameraToolData.lastSetShadowDistance;
        return true;
    }
    #endregion



}
