/*
 * Confirmation step shown before loading a save when mods still have to be enabled or are missing.
 * Confirm loads the save with the settings copied at show time, then removes the frame; cancel
 * only removes it. Hiding destroys the instance and clears the singleton, so the next showFrame
 * builds a fresh frame.
 */
using RENMETIX.ModKit;
using UnityEngine;
using UnityEngine.UI;

public class ModListComparisonFrame_MissingMods : UIFrame 
{
    private static ModListComparisonFrame_MissingMods singleton = null;

    private bool isMultiplayer  = false;
    private string savegameName = null;
    private bool isCloudSave = false;
    
    public static void showFrame(bool isMultiplayer, string savegameName, bool isCloudSave) 
    {
        // If a frame is already open, the call is ignored and the first save name is kept.
        if (singleton != null)
        {
            return;
        }

        var frame = GameObject.Instantiate(ResourceDB.ui_modListComparisonFrame_missingMods, GlobalStateManager.getDefaultUICanvasTransform(true).transform, false);
        singleton = frame.GetComponent<ModListComparisonFrame_MissingMods>();
        singleton.transform.SetAsLastSibling();
        singleton.isMultiplayer = isMultiplayer;
        singleton.savegameName = savegameName;
        singleton.isCloudSave = isCloudSave;
    }
    
    public static void hideFrame()
    {
        if (singleton == null)
        {
            return;
        }
        GameObject.Destroy(singleton.gameObject);
        singleton = null;
    }
    
    public void onClick_confirm() 
    {
        // The save is loaded before the frame is destroyed, using the fields copied in showFrame.
        GlobalStateManager.loadSaveGame(isMultiplayer, savegameName, isCloudSave);
        hideFrame();
    }
    
    public void onClick_cancel() 
    {
        hideFrame();
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }

    public override bool IsModal() 
    {
        return true;
    }
}
