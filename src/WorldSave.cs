/*
 * Groups the savegames of one world by name; each entry records its last write time and whether it
 * lives in the cloud or the local save folder.
 */
using System;
using System.Collections.Generic;

public record WorldSave
{
    public record WorldSaveEntry
    {
        public string savegameName;
        public DateTime lastWriteTime;
        public bool isCloudSave;

        public string getSaveFolder()
        {
            // Returns the folder root only; the entry's name must be appended to it.
            return isCloudSave ? SaveManager.getFolderPathSavegamesCloud() : SaveManager.getFolderPathSavegames();
        }
    }
    public string worldName;
    public List<WorldSaveEntry> saves;
}
