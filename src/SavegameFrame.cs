/*
 * Runs the modal save screen as a static singleton. showFrame replaces any open instance, resets
 * the form, fills the list of existing saves and, during a game, adds a cursor requirement that
 * hideFrame removes. A save starts from the typed name, which is stripped of illegal characters
 * and turned into a file name. If that file already exists in the chosen folder, a SavegameDialog
 * asks to overwrite; otherwise the save is queued at once. triggerSaveFromUI queues the save and
 * closes the frame, and is used both here and by the overwrite dialog.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SavegameFrame : UIFrame
{
    private static SavegameFrame singleton;

    public SaveGameContainer saveGameContainer;
    public UIInputField uiInput_savegameName;
    public GameObject container_bottomControls;
    public UIToggle uiToggle_saveToCloud;

    private void initialize()
    {
        uiHeaderBar.setText(PoMgr._po("SAVEGAME_SAVE", "Save Game"));
        this.container_bottomControls.gameObject.SetActive(true);
        // The cloud toggle is reset without firing its change callback, so each opening starts as
        // a local save.
        this.uiToggle_saveToCloud.toggle.SetIsOnWithoutNotify(false);
        // This reads the static singleton, which showFrame assigns before calling initialize, so
        // initialize must not run before that assignment.
        singleton.uiInput_savegameName.tmp_inputField.ActivateInputField();
        this.saveGameContainer.init(this);
    }
    public static void showFrame() {
        if (SavegameFrame.singleton != null) { SavegameFrame.hideFrame(); }
        SavegameFrame.singleton = GameObject.Instantiate<GameObject>(ResourceDB.ui_savegameFrame, GlobalStateManager.getDefaultUICanvasTransform(true)).GetComponent<SavegameFrame>();
        SavegameFrame.singleton.transform.SetAsLastSibling();
        singleton.initialize();
        if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game)
        {
            GlobalStateManager.addCursorRequirement();
        }
    }

    public static void hideFrame() {
        if (!SavegameFrame.singleton) { return; }
        // Any open overwrite or delete dialog is closed with the frame so it cannot call back into
        // a destroyed frame.
        SavegameDialog.hideFrame();
        GameObject.Destroy(SavegameFrame.singleton.gameObject);
        SavegameFrame.singleton = null;

        if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game)
        {
            GlobalStateManager.removeCursorRequirement();
        }
    }

    public void triggerSaveFromUI(string savegameName, bool isCloudsave)
    {
        // The save is queued through GameRoot rather than written here, and the frame closes right
        // after queueing.
        GameRoot.queryCreateSavegame(savegameName, GameRoot.QueuedSavegameCreation.SavegameType.Default, 0U, true, false,isCloudsave);
        DeveloperMainMenu.updateLastLoadedSaveFile(savegameName);
        this.onClick_close();
    }

    public void onClick_close()
    {
        SavegameFrame.hideFrame();
    }

    public void onClick_save()
    {
        this.triggerSave(uiToggle_saveToCloud.toggle.isOn);
    }

    private void triggerSave(bool isCloudSave)
    {
        // An empty field, or one left empty after removing illegal characters, ends here without
        // feedback; e.g. a name made only of illegal characters saves nothing.
        if (this.uiInput_savegameName.tmp_inputField.text.Length == 0)
        {
            return;
        }
        string str = SaveManager.removeIllegalCharactersForSaveAndWorldNames(this.uiInput_savegameName.tmp_inputField.text);
        if (str.Length == 0)
        {
            return;
        }
        string text = SaveManager.getSaveFileName(GameRoot.getWorldName(), GameRoot.getWorldIdentifier(), str);
        string path = isCloudSave ? SaveManager.getFolderPathSavegamesCloud() : SaveManager.getFolderPathSavegames();
        // Existence is checked only in the folder chosen by the toggle, so the same name can exist
        // in the other location without a prompt.
        if (File.Exists(path + text))
        {
            // The dialog gets the cleaned name rather than the file name, and yesOnClick rebuilds
            // the file name from it with getSaveFileName.
            SavegameDialog.createFrame(0, this, SaveManager.getSaveWorldFolderName(GameRoot.getWorldName(), GameRoot.getWorldIdentifier()), new WorldSave.WorldSaveEntry
            {
                savegameName = str, 
                isCloudSave = isCloudSave
            });
            return;
        }
        this.triggerSaveFromUI(text, isCloudSave);
    }

    public void onReturnCB()
    {
        // Forwards to onClick_save, so this callback goes through the same name checks and reads
        // the cloud toggle.
        this.onClick_save();
    }

    public override void iec_triggerFrameClose() {
        SavegameFrame.hideFrame();
    }

    public override void applyStyle(bool isManualRefresh = false) {
        base.applyStyle(isManualRefresh);
        UIPresetTemplate curUI = GlobalStateManager.getUIPreset();
        RectTransform component = base.GetComponent<RectTransform>();
        // Only the width comes from the UI preset; the height keeps its current value.
        component.sizeDelta = new Vector2((float)curUI.save_frame_width, component.sizeDelta.y);
    }

    public override bool IsModal() {
        return true;
    }
}
