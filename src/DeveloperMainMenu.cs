/*
 * Builds the editor save folder under the persistent data path and the legacy folder nested inside
 * it. It remembers the last loaded save in PlayerPrefs as folder/file, so .../save/World1/a.sav is
 * stored as World1/a.sav. The component deactivates its own GameObject whenever it is enabled.
 */
using System.IO;
using UnityEngine;

public class DeveloperMainMenu : SystemManagerBehaviour
{
	public Texture2D normalBackgroundTex;
    public Texture2D hoverBackgroundTex;
    private GUIStyle style;
    

    public static string getSaveFileFolder()
    {
        return Path.Combine(Application.persistentDataPath, "editor", "save");
    }
    
    public static string getLegacySaveFileFolder()
    {
        return Path.Combine(Application.persistentDataPath, "editor", "save", "LegacySaves_42");
    }
    
    private static readonly string LAST_LOADED_SAVE_FILE_NAME_ID = "developerMainMenuLastLoadedSaveFileName";
    public static void updateLastLoadedSaveFile(string saveFilePath)
    {
        string saveFilename = System.IO.Path.GetFileName(saveFilePath);
        string saveFolderName = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(saveFilePath));
        PlayerPrefs.SetString(LAST_LOADED_SAVE_FILE_NAME_ID, saveFolderName + "/" + saveFilename);
        PlayerPrefs.Save();
    }

    public Color textColor = Color.white;
    protected override void OnEnable()
    {
        base.gameObject.SetActive(false);
    }
}
