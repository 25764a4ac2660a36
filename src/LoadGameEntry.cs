/*
 * Renders one savegame row on the load screen and turns its buttons into load or delete actions.
 * init stores the frame mode, world folder and save entry, tints autosaves, and formats the name
 * and last write time with the culture's short date plus a 12- or 24-hour clock. Loading from
 * inside a running game goes through a LoadGameDialog confirmation, while loading from the menu
 * checks the mod list first. Deleting always asks through LoadGameDialog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using RENMETIX.ModKit;
using UnityEngine;
using UnityEngine.UI;

public class LoadGameEntry : MonoBehaviour
{
    private int frameMode;
    private string worldName;

    public UIText uiText_saveDetails;
    public UnityEngine.UI.Image uiImage_background;
    
    private WorldSave.WorldSaveEntry savegameDetails;

    public void init(int frameMode, string worldName, WorldSave.WorldSaveEntry savegameDetails, LoadGameFrame relatedLoadGameFrame)
    {   
        this.frameMode = frameMode;
        this.worldName = worldName;
        this.savegameDetails = savegameDetails;
        
        // Autosaves are detected only by this substring in the file name, so a manually named save
        // containing it is tinted as well.
        if (savegameDetails.savegameName.Contains("_autosave_"))
        {
            uiImage_background.color = new Color(0.15686275f, 0.25490198f, 0.4745098f);  ;
        }

        // Get the default thread culture, falling back to the current culture
        CultureInfo currentCulture = CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.CurrentCulture;
        
        // A long time pattern containing the AM/PM designator selects a 12-hour clock, so an en-US
        // culture gives "M/d/yyyy - hh:mm tt"; otherwise the 24-hour "HH:mm" is used.
        string timeString = currentCulture.DateTimeFormat.LongTimePattern.Contains("tt") ? "hh:mm tt" : "HH:mm";
        string pattern = currentCulture.DateTimeFormat.ShortDatePattern + " - " + timeString;
        
        string cloudSuffix = savegameDetails.isCloudSave ? " (Cloud)" : "";
        this.uiText_saveDetails.setText("<font-weight=600>" + savegameDetails.savegameName + "</font-weight>\n" + savegameDetails.lastWriteTime.ToString(pattern, currentCulture) 
            + cloudSuffix);
    }
    public void onClick_loadGame()
    {
        if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game)//Currently in game, show warning
        {
            // Inside a game the row passes itself to the dialog, which then handles the
            // confirmation and the mod-list check on yes.
            LoadGameDialog.createFrame(2, worldName, savegameDetails, this);
        }
        else //not in game, loading from main menu, no additional confirmation needed
        {
            if (ModManager.compareSaveGameToModList(this.worldName + Path.DirectorySeparatorChar + savegameDetails.savegameName, savegameDetails.isCloudSave, true, out List<ModManager.ModCompareResult> listToDisplay))
            {
                LoadGameFrame.hideFrame();
                HostServerFrame.hideFrame();
                // frameMode == 0 is passed as the first flag here and to loadSaveGame below,
                // whereas LoadGameDialog passes false for it.
                ModListComparisonFrame.showFrame(listToDisplay, frameMode == 0, worldName + Path.DirectorySeparatorChar + savegameDetails.savegameName, savegameDetails.isCloudSave);
            }
            else
            {
                GlobalStateManager.loadSaveGame(frameMode == 0, this.worldName + Path.DirectorySeparatorChar + savegameDetails.savegameName, savegameDetails.isCloudSave);
            }
        }
    }

    public void onClick_delete() {
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIButtonClick);
        LoadGameDialog.createFrame(1, this.worldName, savegameDetails, this);
    }
    
}
