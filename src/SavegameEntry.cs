/*
 * Shows one existing savegame on the save screen with its name, last write time and a cloud
 * marker, plus a save button. The save button opens a SavegameDialog overwrite confirmation tied
 * to the owning SavegameFrame. Delete plays a click sound and opens a delete confirmation with a
 * null frame, which the delete branch does not use.
 */
using UnityEngine;
using TMPro;

public class SavegameEntry : MonoBehaviour
{   
    private WorldSave.WorldSaveEntry savegameDetails;
    private SavegameFrame relatedSaveGameFrame;
    private string worldName;
    
    public UIText uiText_details;
    public TextMeshProUGUI uiText_buttonAction;

    public void initData(WorldSave.WorldSaveEntry savegameDetails, string worldName, SavegameFrame relatedSaveGameFrame)
    {   
        this.savegameDetails = savegameDetails;
        this.relatedSaveGameFrame = relatedSaveGameFrame;
        this.worldName = worldName;

        // Get the default thread culture, falling back to the current culture
        System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture ?? System.Globalization.CultureInfo.CurrentCulture;
        
        // The same 12- or 24-hour choice as the load screen: a long time pattern containing "tt"
        // gives "hh:mm tt", otherwise "HH:mm".
        string timeString = currentCulture.DateTimeFormat.LongTimePattern.Contains("tt") ? "hh:mm tt" : "HH:mm";
        string pattern = currentCulture.DateTimeFormat.ShortDatePattern + " - " + timeString;
        
        // Cloud saves get a suffix after the time so they can be told apart from local saves with
        // the same name.
        string cloudSuffix = savegameDetails.isCloudSave ? " (Cloud)" : "";
        this.uiText_details.setText(savegameDetails.savegameName + "\n" + savegameDetails.lastWriteTime.ToString(pattern, currentCulture) 
            + cloudSuffix);
        
        this.uiText_buttonAction.text = PoMgr._po("SAVE_SAVE", "Save");
    }

    public void onClick_action() {
        // Overwrite needs the frame reference, because SavegameDialog saves through it after
        // closing itself.
        SavegameDialog.createFrame(0, this.relatedSaveGameFrame, worldName, savegameDetails, this);
    }
    public void onClick_delete() {
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIButtonClick);
        SavegameDialog.createFrame(1, null, worldName, savegameDetails, this);
    }
}
