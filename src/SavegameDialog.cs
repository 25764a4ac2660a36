/*
 * Shows one confirmation dialog for the save screen, held as a static singleton so opening a new
 * one destroys the old. createFrame stores the frame, world folder, save entry and row, and sets
 * the message from initType: 0 overwrite, 1 delete, 2 load. On yes, type 0 saves through the
 * stored SavegameFrame and type 1 removes the row, the resume file and the save file. Type 2 only
 * sets its message text. The no button and the frame-close hook just close the dialog.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SavegameDialog : UIFrame
{
    private static SavegameDialog singleton;
    public UIText uiText_msg;
    
    private int initType;
    private WorldSave.WorldSaveEntry savegameDetails;
    private SavegameFrame relatedSaveGameFrame;
    private SavegameEntry saveGameEntry;
    private string worldName;

    public static void createFrame(int initType, SavegameFrame saveGameFrame, string worldName, WorldSave.WorldSaveEntry savegameDetails, SavegameEntry saveGameEntry = null)
    {
        if (SavegameDialog.singleton != null)
        {
            SavegameDialog.hideFrame();
        }
        SavegameDialog.singleton = GameObject.Instantiate<GameObject>(ResourceDB.ui_savegameDialog, GlobalStateManager.getDefaultUICanvasTransform(true), false).GetComponent<SavegameDialog>();
        SavegameDialog.singleton.transform.SetAsLastSibling();
        SavegameDialog.singleton.initType = initType;
        SavegameDialog.singleton.relatedSaveGameFrame = saveGameFrame;
        SavegameDialog.singleton.savegameDetails = savegameDetails;
        SavegameDialog.singleton.saveGameEntry = saveGameEntry;
        SavegameDialog.singleton.worldName = worldName;
        
        // An initType outside 0 to 2 keeps the prefab's message text.
        switch (initType)
        {
            case 0:
                SavegameDialog.singleton.uiText_msg.setText(PoMgr._po("SAVE_OVERWRITE_CONFIRMATION", "Overwrite existing savegame <b>\"{0}\"</b>?\nPlease confirm.", savegameDetails.savegameName));
                break;
            case 1:
                SavegameDialog.singleton.uiText_msg.setText(PoMgr._po("SAVE_DELETE_CONFIRMATION", "Delete savegame <b>\"{0}\"</b>?\nPlease confirm.", savegameDetails.savegameName));
                break;
            case 2:
                SavegameDialog.singleton.uiText_msg.setText(PoMgr._po("SAVE_LOAD_CONFIRMATION", "Load savegame <b>\"{0}\"</b>?\nAll unsaved progress will be lost.", savegameDetails.savegameName));
                break;
        }
    }
    public static void hideFrame() {
            
        if (SavegameDialog.singleton != null) {
            GameObject.Destroy(SavegameDialog.singleton.gameObject);
            SavegameDialog.singleton = null;
        }
    }

    public void yesOnClick()
    {
        // The file name is built from the running world and the stored save name for every
        // initType, though only case 0 uses it.
        string text = SaveManager.getSaveFileName(GameRoot.getWorldName(), GameRoot.getWorldIdentifier(), savegameDetails.savegameName);
        switch (initType)
        {
            case 0:
            {
                // The frame reference is copied first because hideFrame destroys this dialog and
                // clears the singleton; the frame survives and closes itself after queueing the
                // save.
                SavegameFrame temp = relatedSaveGameFrame;
                SavegameDialog.hideFrame();
                // The stored cloud flag picks the target folder, so overwriting a cloud save
                // writes to the cloud folder.
                temp.triggerSaveFromUI(text, savegameDetails.isCloudSave);
                break;
            }
            case 1:
            {
                // Delete requires the row passed to createFrame; SavegameEntry.onClick_delete
                // passes itself together with a null frame, which this branch never reads.
                Destroy(saveGameEntry.gameObject);
                SaveManager.removeResumeFile(worldName, savegameDetails.savegameName);
                // The path is the save's folder, the world folder, a separator and the file name,
                // matching how SaveGameContainer read it.
                File.Delete(savegameDetails.getSaveFolder() + worldName + Path.DirectorySeparatorChar + savegameDetails.savegameName);
                SavegameDialog.hideFrame();
                break;
            }
        }
    }
    public void noOnClick()
    {
        SavegameDialog.hideFrame();
    }

    public override void iec_triggerFrameClose()
    {
        SavegameDialog.hideFrame();
    }
    
}
