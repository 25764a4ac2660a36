/*
 * Drives the panel for saving, listing, loading and deleting named camera positions that are
 * stored on one assigned client character. Init creates the single hidden instance;
 * assignClientCharacter links the character and builds the rows. Saving and deleting first change
 * the character's dictionary, then call refreshSavegameEntries to bring the UI rows in line, then
 * queue a lockstep event so other peers apply the same change. The character's dictionary is the
 * source of truth, and the row dictionary only mirrors it by name hash. Loading goes straight to
 * CameraTool.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CameraToolSaveLoadFrame : UIFrame
{
    /// <summary>
    /// Set only by Init; showFrame, hideFrame and the static callbacks use it without a null check,
    /// so Init must run first.
    /// </summary>
    private static CameraToolSaveLoadFrame singleton;

    public UIToggle uiToggle_save_includePosition;
    public UIInputField uiInputField_save_name;
    public UIButton uiButton_save;
    public GameObject uiContainer_savedCamPos;

    /// <summary>
    /// UI rows keyed by the same name hash as the character's saved positions, so refreshes can add
    /// and remove rows without rebuilding the rest.
    /// </summary>
    private Dictionary<ulong, SavedCamPosEntry> dict_savedCamPosEntries = new Dictionary<ulong, SavedCamPosEntry>();
    private Character relatedClientCharacter;

    public static void Init()
    {
        CameraToolSaveLoadFrame.singleton = GameObject.Instantiate(ResourceDB.ui_cameraToolSaveLoadFrame, GlobalStateManager.getDefaultUICanvasTransform(false)).GetComponent <CameraToolSaveLoadFrame>();
        CameraToolSaveLoadFrame.singleton.gameObject.SetActive(false);
    }

    public static void showFrame()
    {
        if (CameraToolSaveLoadFrame.singleton.gameObject.activeSelf)
            return;
        
        CameraToolSaveLoadFrame.singleton.gameObject.SetActive(true);
        // Every successful show adds one cursor requirement, and hideFrame removes exactly one;
        // the activeSelf guards keep the two counts paired.
        GlobalStateManager.addCursorRequirement();

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
    }

    public static bool isCurrentlyVisible()
    {
        if (CameraToolSaveLoadFrame.singleton == null)
            return false;

        return CameraToolSaveLoadFrame.singleton.gameObject.activeSelf;
    }

    public static void hideFrame()
    {
        if (!CameraToolSaveLoadFrame.singleton.gameObject.activeSelf)
            return;

        CameraToolSaveLoadFrame.singleton.gameObject.SetActive(false);
        GlobalStateManager.removeCursorRequirement();

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
    }

    /// <summary>
    /// Silently ignored before Init. Saving and deleting dereference relatedClientCharacter, so
    /// this must be called before the panel is used.
    /// </summary>
    public static void assignClientCharacter(Character c)
    {
        if (CameraToolSaveLoadFrame.singleton == null)
            return;

        CameraToolSaveLoadFrame.singleton.relatedClientCharacter = c;
        CameraToolSaveLoadFrame.singleton.refreshSavegameEntries();
    }

    private void Update()
    {
        this.refreshSaveButtons();
    }

    private void refreshSaveButtons()
    {
        // Re-evaluated every frame while visible, so saving is only possible while a special
        // camera mode is active.
        this.uiButton_save.button.interactable = CameraTool.isAnySpecialCameraModeActive();
    }

    /// <summary>
    /// Two-way sync: first adds a row for each stored position that has none, then destroys rows
    /// whose hash is no longer stored.
    /// </summary>
    private void refreshSavegameEntries()
    {
        foreach (KeyValuePair<ulong, Character.ClientData.CameraToolData.SavedCameraPos> entry in relatedClientCharacter.clientData.cameraToolData.dict_savedCameraPositions)
        {
            if (!this.dict_savedCamPosEntries.ContainsKey(entry.Value.nameHash))
            {
                SavedCamPosEntry savedCamPosEntry = GameObject.Instantiate(ResourceDB.ui_savedCamPosEntry, this.uiContainer_savedCamPos.transform).GetComponent<SavedCamPosEntry>();
                savedCamPosEntry.init(entry.Value.nameHash, entry.Value.name);

                this.dict_savedCamPosEntries.Add(entry.Value.nameHash, savedCamPosEntry);
            }
        }

        // Dead keys are collected and removed afterwards because removing from a Dictionary while
        // enumerating it throws InvalidOperationException.
        List<ulong> list_deadKeys = new List<ulong>();
        foreach(KeyValuePair<ulong, SavedCamPosEntry> entry in this.dict_savedCamPosEntries)
        {
            if(!relatedClientCharacter.clientData.cameraToolData.dict_savedCameraPositions.ContainsKey(entry.Key))
            {
                list_deadKeys.Add(entry.Key);
                GameObject.Destroy(entry.Value.gameObject);
            }
        }

        foreach(ulong l in list_deadKeys)
        {
            this.dict_savedCamPosEntries.Remove(l);
        }
    }

    /// <summary>
    /// An empty name does nothing and also leaves the input field untouched.
    /// </summary>
    public void onClick_saveCamera()
    {
        string saveName = this.uiInputField_save_name.tmp_inputField.text;
        if (string.IsNullOrEmpty(saveName))
            return;

        bool saveWithMovement = this.uiToggle_save_includePosition.toggle.isOn;
        // Cleared without notify so the field's change callbacks do not fire during the save.
        this.uiInputField_save_name.tmp_inputField.SetTextWithoutNotify("");

        Character.ClientData.CameraToolData.SavedCameraPos camEntry = new Character.ClientData.CameraToolData.SavedCameraPos();
        camEntry.includePosData = saveWithMovement;
        // CameraTool fills the camera type and pose data into the new entry; camType decides the
        // name prefix below.
        CameraTool.populateSaveDataForCamEntry(camEntry, saveWithMovement);

        // The prefix becomes part of the stored name and hash, so the same typed name under two
        // camera types gives two separate entries; any camType other than 1 to 4 gets no prefix.
        switch (camEntry.camType)
        {
            case 1:
                saveName = "[Fly-KB] " + saveName;
                break;

            case 2:
                saveName = "[Fly-GP] " + saveName;
                break;

            case 3:
                saveName = "[Sphere] " + saveName;
                break;

            case 4:
                saveName = "[POI] " + saveName;
                break;
        }

        camEntry.name = saveName;
        camEntry.nameHash = GameRoot.generateStringHash64(saveName);

        // A name that already exists (same prefixed text, so same hash) replaces the old entry
        // instead of adding a duplicate; its existing UI row is kept.
        if (!relatedClientCharacter.clientData.cameraToolData.dict_savedCameraPositions.ContainsKey(camEntry.nameHash))
        {
            relatedClientCharacter.clientData.cameraToolData.dict_savedCameraPositions.Add(camEntry.nameHash, camEntry);
        }
        else
        {
            relatedClientCharacter.clientData.cameraToolData.dict_savedCameraPositions[camEntry.nameHash] = camEntry;
        }

        this.refreshSavegameEntries();

        // send event to let other characters know we saved a camera pos
        GameRoot.addLockstepEvent(new Character.SaveSync_SavedCameraPos(relatedClientCharacter.usernameHash, camEntry));
    }

    public void onClick_close()
    {
        hideFrame();
    }

    /// <summary>
    /// Escape-close path; the activeSelf check avoids a close sound and cursor-count change when
    /// the panel is already hidden.
    /// </summary>
    public override void iec_triggerFrameClose()
    {
        if(CameraToolSaveLoadFrame.singleton.gameObject.activeSelf)
            hideFrame();
    }

    /// <summary>
    /// Called by a row with its own hash. The local removal comes first so the refresh destroys
    /// that row before the event is queued.
    /// </summary>
    public static void deleteEntryCB(ulong nameHash)
    {
        // remove camera position from client character
        CameraToolSaveLoadFrame.singleton.relatedClientCharacter.clientData.cameraToolData.dict_savedCameraPositions.Remove(nameHash);

        CameraToolSaveLoadFrame.singleton.refreshSavegameEntries();

        // send delete event
        GameRoot.addLockstepEvent(new Character.SaveSync_DeleteSavedCameraPos(CameraToolSaveLoadFrame.singleton.relatedClientCharacter.usernameHash, nameHash));
    }

    /// <summary>
    /// Loading is delegated entirely to CameraTool by hash; the panel stays open.
    /// </summary>
    public static void loadEntryCB(ulong nameHash)
    {
        CameraTool.loadCameraPos(nameHash);
    }

}
