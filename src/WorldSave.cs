using System;
using System.Collections.Generic;

/// <summary>
/// A world and its saves as the load and save dialogs list them.
/// </summary>
public class WorldSave
{
    public class WorldSaveEntry
    {
        public string savegameName;
        public DateTime lastWriteTime;
        public bool isCloudSave;

        /// <summary>
        /// The folder that holds the save's world folder: the cloud or the local savegame folder.
        /// </summary>
        public string getSaveFolder()
        {
            return isCloudSave ? SaveManager.getFolderPathSavegamesCloud() : SaveManager.getFolderPathSavegames();
        }
    }

    public string worldName;
    public List<WorldSaveEntry> saves = new List<WorldSaveEntry>();
}
