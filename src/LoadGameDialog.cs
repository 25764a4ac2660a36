/*
 * Shows one confirmation dialog for a savegame row on the load screen, held in a static singleton
 * so at most one exists at a time. createFrame replaces any open dialog, stores the world, save
 * and row, and picks the message from initType: 1 asks to delete and 2 asks to load. onClick_yes
 * branches on the same initType. Delete removes the row, the resume file and the save file. Load
 * either hands the save to the mod-list comparison frame or loads it directly. The no button and
 * the frame-close hook only destroy the dialog.
 */
using System.Collections.Generic;
using System.IO;
using RENMETIX.ModKit;
using UnityEngine;

public class LoadGameDialog : UIFrame
{
    private static LoadGameDialog singleton;
    public UIText uiText_msg;
    
    private int initType;
    private string worldName;
    private WorldSave.WorldSaveEntry savegameDetails;
    private LoadGameEntry loadGameEntry;

    public static void createFrame(int initType, string worldName, WorldSave.WorldSaveEntry savegameDetails, LoadGameEntry loadGameEntry = null)
    {
        // Destroying the old instance first keeps the static reference on exactly one live dialog;
        // otherwise the earlier GameObject would stay on the canvas with nothing referencing it.
        if (singleton != null)
        {
            LoadGameDialog.hideFrame();
        }
        singleton = GameObject.Instantiate<GameObject>(ResourceDB.ui_loadGameDialog, GlobalStateManager.getDefaultUICanvasTransform(true), false).GetComponent<LoadGameDialog>();
        // Moving to the last sibling draws the dialog above the load frame that opened it.
        singleton.transform.SetAsLastSibling();
        singleton.initType = initType;
        singleton.worldName = worldName;
        singleton.savegameDetails = savegameDetails;
        singleton.loadGameEntry = loadGameEntry;

        
        // An initType other than 1 or 2 leaves the prefab's message text unchanged, and
        // onClick_yes does nothing for it.
        if (initType == 1)
        {
            singleton.uiText_msg.setText(PoMgr._po("SAVE_DELETE_CONFIRMATION", "Delete savegame <b>\"{0}\"</b>?\nPlease confirm.", savegameDetails.savegameName));
        }
        else if (initType == 2)
        {
            singleton.uiText_msg.setText(PoMgr._po("SAVE_LOAD_CONFIRMATION", "Load savegame <b>\"{0}\"</b>?\nAll unsaved progress will be lost.", savegameDetails.savegameName));
        }
    }
    public static void hideFrame() {
            
        if (singleton != null) {
            GameObject.Destroy(singleton.gameObject);
            singleton = null;
        }
    }

    public void onClick_yes()
    {
        switch (initType)
        {
            case 1:
                // Delete requires the LoadGameEntry row passed to createFrame, which
                // LoadGameEntry.onClick_delete supplies as itself; the row is removed before the
                // files.
                Destroy(loadGameEntry.gameObject);
                SaveManager.removeResumeFile(worldName, savegameDetails.savegameName);
                // The path is the save folder, then the world folder, a separator and the file
                // name; for world W and save S the file W/S under the save's folder is deleted.
                File.Delete(savegameDetails.getSaveFolder() + worldName + Path.DirectorySeparatorChar + savegameDetails.savegameName);
                LoadGameDialog.hideFrame();
                break;

            case 2:
                // When compareSaveGameToModList returns true, the comparison list must be shown:
                // both load-related frames close and the comparison frame receives the save path
                // and cloud flag. Otherwise the save is loaded at once.
                if (ModManager.compareSaveGameToModList(worldName + Path.DirectorySeparatorChar + savegameDetails.savegameName, savegameDetails.isCloudSave, true, out List<ModManager.ModCompareResult> listToDisplay))
                {
                    LoadGameFrame.hideFrame();
                    HostServerFrame.hideFrame();
                    ModListComparisonFrame.showFrame(listToDisplay, false, worldName + Path.DirectorySeparatorChar + savegameDetails.savegameName, savegameDetails.isCloudSave);
                }
                else
                {
                    GlobalStateManager.loadSaveGame(false, worldName + Path.DirectorySeparatorChar + savegameDetails.savegameName, savegameDetails.isCloudSave);
                }
                break;
            
            default:
                break;
        }
    }
    public void onClick_no()
    {
        LoadGameDialog.hideFrame();
    }

    public override void iec_triggerFrameClose()
    {
        LoadGameDialog.hideFrame();
    }
    
}
