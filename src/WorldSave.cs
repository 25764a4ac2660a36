using System;

/// <summary>
/// The saves of a world as the load and save dialogs list them.
/// </summary>
public class WorldSave
{
    public class WorldSaveEntry
    {
        public string savegameName;
        public DateTime lastWriteTime;
        public bool isCloudSave;
    }
}
