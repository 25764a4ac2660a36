/*
 * Builds the list of worlds on the load screen from the local and cloud savegame folders, where
 * each subfolder is a world and each file in it a save. init reads both folders, merges cloud
 * worlds into local worlds of the same name and orders worlds by their newest save. It creates one
 * LoadGameWorldEntry per world, then selects the first and fills the LoadGameContainer with it.
 * dict_worldEntries maps world folder names to rows so selectGameWorldContainer can highlight
 * exactly one. The open-folder buttons start the save folders through the operating system.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.InteropServices;

public class LoadGameWorldContainer : MonoBehaviour
{
    public GameObject uiContainer_scrollContent;

    public UIButton uiButton_openSaveLocation;
    public UIButton uiButton_openCloudSaveLocation;
    
    /// <summary>
    /// Keyed by world folder name; the merge step in init folds cloud worlds into local worlds with
    /// equal names, so local and cloud copies of a world share one key.
    /// </summary>
    private readonly Dictionary<string, LoadGameWorldEntry> dict_worldEntries = new();

    private void Awake() {
        // Both open-folder buttons are shown only on Windows, and are hidden again on a Steam Deck
        // when Steam is initialized.
        uiButton_openSaveLocation.gameObject.SetActive(RuntimeInformation.IsOSPlatform(OSPlatform.Windows));        
        uiButton_openCloudSaveLocation.gameObject.SetActive(RuntimeInformation.IsOSPlatform(OSPlatform.Windows));

        if (SteamManager.Initialized && AppVersion.IsSteamDeck()) {
            uiButton_openSaveLocation.gameObject.SetActive(false);
            uiButton_openCloudSaveLocation.gameObject.SetActive(false);
        }
    }
    
    public void init(int frameMode, LoadGameFrame relatedLoadGameFrame, LoadGameContainer loadGameContainer)
    {
        // Nothing is listed unless both the local and the cloud folder exist; with either one
        // missing the list stays empty and the LoadGameContainer is not initialized.
        if (Directory.Exists(SaveManager.getFolderPathSavegames()) && Directory.Exists(SaveManager.getFolderPathSavegamesCloud()))
        {
            var localWorlds = readWorldsFromDirectory(false);
            var cloudWorlds = readWorldsFromDirectory(true);

            foreach (WorldSave world in cloudWorlds)
            {
                WorldSave localWorld = localWorlds.FirstOrDefault(worldSave => worldSave.worldName == world.worldName);
                // Merged cloud saves are appended after the local ones, so a merged world's save
                // list is no longer sorted by time; LoadGameWorldEntry sorts again when picking
                // the latest.
                if (localWorld != null) {localWorld.saves.AddRange(world.saves);}
                else {localWorlds.Add(world);}
            }

            // Max would throw on an empty save list, but readWorldsFromDirectory only creates
            // worlds with at least one file. Example: world A's newest save at 10:00 and world B's
            // at 12:00 put B first.
            var orderedWorlds = localWorlds.OrderByDescending(worldSave => worldSave.saves.Max(save => save.lastWriteTime));
            WorldSave worldSave_worldToSelect = null;
            foreach (WorldSave worldSave in orderedWorlds)
            {
                // The first world in this order, the one with the most recent save, becomes the
                // preselected world.
                if (worldSave_worldToSelect == null) { worldSave_worldToSelect = worldSave; }

                LoadGameWorldEntry component = Object.Instantiate<GameObject>(ResourceDB.ui_loadGameWorldEntry).GetComponent<LoadGameWorldEntry>();
                component.transform.SetParent(this.uiContainer_scrollContent.transform, false);
                component.init(frameMode, worldSave, relatedLoadGameFrame, loadGameContainer, this);
                dict_worldEntries.Add(worldSave.worldName, component);
            }

            if (worldSave_worldToSelect != null)
            {
                selectGameWorldContainer(worldSave_worldToSelect.worldName);
                loadGameContainer.init(frameMode, worldSave_worldToSelect, relatedLoadGameFrame);
            }
        }
    }

    private static List<WorldSave> readWorldsFromDirectory(bool isCloudSaves) {
        List<WorldSave> worlds = new();
        foreach (string subDirectory in Directory.GetDirectories(isCloudSaves ? SaveManager.getFolderPathSavegamesCloud() : SaveManager.getFolderPathSavegames()))
        {
            // Removing the folder path's length leaves the subfolder name; e.g. folder "/saves/"
            // and subdirectory "/saves/World_1" give "World_1".
            int startIndex = isCloudSaves ? SaveManager.getFolderPathSavegamesCloud().Length : SaveManager.getFolderPathSavegames().Length;
            string text = subDirectory.Substring(startIndex, subDirectory.Length - startIndex);
            string[] files = Directory.GetFiles(subDirectory);
            // Empty world folders are skipped, so no WorldSave built here has an empty save list.
            if (files.Length != 0) {
                Dictionary<string, System.DateTime> worldSaves = new();
                foreach (string fullPath in files)
                {
                    System.DateTime lastWriteTime = File.GetLastWriteTime(fullPath);
                    // Skipping the subdirectory length plus one separator leaves the bare file
                    // name as the key; file names within one folder are distinct, so Add never
                    // meets a duplicate.
                    worldSaves.Add(fullPath.Substring(subDirectory.Length + 1, fullPath.Length - (subDirectory.Length + 1)), lastWriteTime);
                }
                // Saves within each world are ordered newest first by last write time and marked
                // with the folder's cloud flag.
                worlds.Add(new WorldSave {
                    worldName = text,
                    saves = worldSaves.OrderByDescending(kvp => kvp.Value).Select(entry => new WorldSave.WorldSaveEntry{savegameName = entry.Key, lastWriteTime = entry.Value, isCloudSave = isCloudSaves}).ToList()
                });
            }
        }
        return worlds;
    }
    
    private void deselectAllContainers()
    {
        foreach (LoadGameWorldEntry component in dict_worldEntries.Values)
        {
            component.setSelectedState(false);
        }
    }
    
    public void selectGameWorldContainer(string key)
    {
        // Every row is cleared first so only the matching row, if any, ends up selected; an
        // unknown key leaves nothing selected.
        deselectAllContainers();
        LoadGameWorldEntry component;
        if (dict_worldEntries.TryGetValue(key, out component))
        {
            component.setSelectedState(true);
        }
    }

    public void onClick_openSaveLocation()
    {
        if (Directory.Exists(SaveManager.getFolderPathSavegames()))
        {
            // Starting a process with the folder path opens that folder in the system file browser
            // on Windows, the only platform where these buttons are shown.
            System.Diagnostics.Process.Start(SaveManager.getFolderPathSavegames());
        }
    }
    public void onClick_openSaveCloudLocation()
    {
        if (Directory.Exists(SaveManager.getFolderPathSavegamesCloud()))
        {
            System.Diagnostics.Process.Start(SaveManager.getFolderPathSavegamesCloud());
        }
    }
}
