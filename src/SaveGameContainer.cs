/*
 * Fills the save screen's list with the current world's existing savegames so one can be picked
 * for overwriting or deletion. init resolves the world folder name from the running world and
 * gathers its files from both the local and the cloud save folder. It sorts all of them newest
 * first and creates one SavegameEntry per save, leaving autosaves out. applyStyle sizes the list
 * from the active UI preset and runs on Awake.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SaveGameContainer : MonoBehaviour
{
    public UnityEngine.UI.LayoutElement layoutElement;
    public GameObject uiContainer_scrollContent_custom;

    private void Awake()
    {
        this.applyStyle();
    }

    public void init(SavegameFrame saveGameFrame = null)
    {
        string text = SaveManager.getSaveWorldFolderName(GameRoot.getWorldName(), GameRoot.getWorldIdentifier());
        // Local and cloud saves are collected into one list so the sort below interleaves them by
        // time.
        List<WorldSave.WorldSaveEntry> list = SaveGameContainer.getSavegamesFromWorld(text,false);
        list.AddRange(SaveGameContainer.getSavegamesFromWorld(text, true));
        foreach (WorldSave.WorldSaveEntry worldSaveEntry in list.OrderByDescending(save => save.lastWriteTime))
        {
            // Autosaves are filtered by the same name substring the load screen uses to tint them.
            if (!worldSaveEntry.savegameName.Contains("_autosave_"))
            {
                SavegameEntry component = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_savegameEntry).GetComponent<SavegameEntry>();
                component.transform.SetParent(this.uiContainer_scrollContent_custom.transform, false);
                component.initData(worldSaveEntry, text, saveGameFrame);
            }
        }
    }
    
    private static List<WorldSave.WorldSaveEntry> getSavegamesFromWorld(string completeWorldName, bool isCloudSaves)
    {
        List<WorldSave.WorldSaveEntry> list = new List<WorldSave.WorldSaveEntry>();
        string folderPath = isCloudSaves ? SaveManager.getFolderPathSavegamesCloud() : SaveManager.getFolderPathSavegames();
        // A world without a folder in one location contributes no entries from it; e.g. a world
        // saved only locally yields an empty cloud list.
        if (Directory.Exists(folderPath + completeWorldName))
        {
            // The name is the full path minus the folder path, the world folder name and one
            // separator; e.g. folder "/saves/" and world "W_1" turn "/saves/W_1/mySave" into
            // "mySave".
            WorldSave.WorldSaveEntry[] array = Directory.GetFiles(folderPath + completeWorldName).Select((string save) => new
            {
                save = save,
                lastWriteTime = File.GetLastWriteTime(save)
            }).Select(a => 
                new WorldSave.WorldSaveEntry
                {
                    savegameName = a.save.Substring(folderPath.Length + completeWorldName.Length + 1, a.save.Length - (folderPath.Length + completeWorldName.Length + 1)),
                    lastWriteTime = a.lastWriteTime,
                    isCloudSave = isCloudSaves
                }).ToArray<WorldSave.WorldSaveEntry>();
            list.AddRange(array);
        }
        return list;
    }

    public void applyStyle()
    {
        UIPresetTemplate curUI = GlobalStateManager.getUIPreset();
        this.layoutElement.minHeight = (float)curUI.save_frame_height;
        this.layoutElement.preferredHeight = (float)curUI.save_frame_height;
    }
}
