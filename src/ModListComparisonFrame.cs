/*
 * Shows a modal list, built from mod compare results, in three sections: mods to enable, mods to
 * disable and missing mods. When savegameName is null, every disable row can be toggled and hiding
 * also closes ConnectToServerFrame. With a save name, disable rows are plain text under an
 * added-mods title and a skip button appears. Apply writes the checked choices into ModManager's
 * list and offers a restart with matching command-line arguments. Skip either loads the save
 * directly or hands over to ModListComparisonFrame_MissingMods. Missing rows can be subscribed
 * through Steam, which turns them into rows to enable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using RENMETIX.ModKit;

public class ModListComparisonFrame : UIFrame 
{
    /// <summary>
    /// Only one frame is tracked. hideFrame reads it without a null check, so it must only be
    /// called after showFrame has run.
    /// </summary>
    private static ModListComparisonFrame singleton = null;
    
    [Header("Mod List Comparison Frame")]
    public UIButton         uiButton_apply              = null;
    public UIButton         uiButton_skip               = null;
    public UIText           uiText_modsToDisableTitle   = null;
    public GameObject       uiContainer_enable          = null;
    public GameObject       uiContainer_disable         = null;
    public GameObject       uiContainer_missing         = null;
    public GameObject       uiContainer_scrollContent_enable = null;
    public GameObject       uiContainer_scrollContent_disable = null;
    public GameObject       uiContainer_scrollContent_missing = null;
    public ModListComparisonEntry entryPrefab           = null;
    public ModListComparisonEntry missingEntryPrefab    = null;
    public ModListComparisonEntry textEntryPrefab       = null;
    
    private List<ModListComparisonEntry> entries        = new List<ModListComparisonEntry>();
    private List<ModListComparisonEntry> entriesToEnable= new List<ModListComparisonEntry>();
    private List<ModListComparisonEntry> entriesToDisable= new List<ModListComparisonEntry>();
    private List<ModListComparisonEntry> entriesMissing = new List<ModListComparisonEntry>();
    /// <summary>
    /// Counts checked rows and keeps the apply button disabled while it is zero. It starts from the
    /// rows built checked and then follows onToggle_entry.
    /// </summary>
    private int enabledEntryCount                       = 0;
    private bool isMultiplayer                          = false;
    private string savegameName                       = null;
    private bool isCloudSave                            = false;

    /// <summary>
    /// Replaces any frame already shown: hideFrame only deactivates the old one, and a new instance
    /// is created.
    /// </summary>
    public static void showFrame(List<ModManager.ModCompareResult> compareResults, bool isMultiplayer, string savegameName, bool isCloudSave) 
    {
        if (singleton != null)
        {
            hideFrame();
        }

        var frame = GameObject.Instantiate(ResourceDB.ui_modListComparisonFrame, GlobalStateManager.getDefaultUICanvasTransform(true).transform, false);
        singleton = frame.GetComponent<ModListComparisonFrame>();
        singleton.isMultiplayer = isMultiplayer;
        singleton.savegameName = savegameName;
        singleton.isCloudSave = isCloudSave;
        singleton.gameObject.SetActive(true);
        singleton.transform.SetAsLastSibling();

        // Entries must be built after savegameName is set, since that value selects the disable
        // prefab and decides whether those rows are toggleable.
        singleton.buildEntries(compareResults);

        singleton.uiButton_skip.gameObject.SetActive(savegameName != null);
        if (savegameName != null) {
            // With a save name, the disable section is retitled and holds text rows only.
            singleton.uiText_modsToDisableTitle.setText(PoMgr._po("MLCF_ADDED_MODS_TITLE", "Added Mods:"));
        }
    }
    
    public static void hideFrame()
    {
        if (!singleton.gameObject.activeSelf) {
            return;
        }

        // Without a save name, ConnectToServerFrame is hidden as well; with one, it is left alone.
        if (singleton.savegameName == null) {
            ConnectToServerFrame.hideFrame();
        }

        singleton.gameObject.SetActive(false);
    }
    
    private void buildEntries(List<ModManager.ModCompareResult> compareResults)
    {
        // The null test skips rows whose objects were already destroyed, since Unity objects
        // compare equal to null once destroyed.
        foreach(var entry in entries.Where(entry => entry != null))
        {
            GameObject.Destroy(entry.gameObject);
        }

        entries.Clear();
        enabledEntryCount = 0;
        uiContainer_enable.SetActive(false);
        uiContainer_disable.SetActive(false);
        uiContainer_missing.SetActive(false);
        // Toggleable rows are used only without a save; otherwise text rows are used.
        ModListComparisonEntry prefab = savegameName == null ? entryPrefab : textEntryPrefab;

        foreach(var compareResult in compareResults)
        {
            switch(compareResult.state) {
                case ModManager.ModCompareResult.State.Enable:
                    var newEntryEnable = Instantiate(entryPrefab, uiContainer_scrollContent_enable.transform);
                    newEntryEnable.initData(compareResult.displayName, compareResult.identifier, compareResult.workshopFileId, true);
                    newEntryEnable.onToggle.AddListener(onToggle_entry);
                    entries.Add(newEntryEnable);
                    entriesToEnable.Add(newEntryEnable);
                    uiContainer_enable.SetActive(true);
                    enabledEntryCount ++;
                    break;
                case ModManager.ModCompareResult.State.Disable:
                    var newEntryDisable = Instantiate(prefab, uiContainer_scrollContent_disable.transform);
                    newEntryDisable.initData(compareResult.displayName, compareResult.identifier, compareResult.workshopFileId, true);
                    // In save mode, disable rows are display only: they get no listener and are
                    // not tracked, so apply never touches them. They still raise
                    // enabledEntryCount, so apply is enabled whenever any disable row exists.
                    if (savegameName == null) {
                        newEntryDisable.onToggle.AddListener(onToggle_entry);
                        entries.Add(newEntryDisable);
                        entriesToDisable.Add(newEntryDisable);
                    }
                    uiContainer_disable.SetActive(true);
                    enabledEntryCount ++;
                    break;
                case ModManager.ModCompareResult.State.Missing:
                    var newEntryMissing = Instantiate(missingEntryPrefab, uiContainer_scrollContent_missing.transform);
                    // Missing rows are initialized with false and offer subscribe instead of a
                    // toggle.
                    newEntryMissing.initData(compareResult.displayName, compareResult.identifier, compareResult.workshopFileId, false);
                    newEntryMissing.onSubscribeClicked.AddListener(onClick_subscribe);
                    entries.Add(newEntryMissing);
                    entriesMissing.Add(newEntryMissing);
                    uiContainer_missing.SetActive(true);
                    break;
            }
        }

        // For example, two enable rows and one missing row give a count of 2 and an active apply
        // button.
        uiButton_apply.button.interactable = enabledEntryCount > 0;
    }
    
    public void onClick_skip() 
    {
        // Skip only acts with a save name; showFrame hides its button otherwise.
        if (savegameName == null) {
            return;
        }

        hideFrame();
        // The save loads straight away only when nothing has to be enabled or subscribed;
        // otherwise the follow-up frame must be confirmed first.
        if (entriesToEnable.Count == 0 && entriesMissing.Count == 0) {
            GlobalStateManager.loadSaveGame(isMultiplayer, savegameName, isCloudSave);
        } else {
            ModListComparisonFrame_MissingMods.showFrame(isMultiplayer, savegameName, isCloudSave);
        }
    }
    
    public void onClick_apply() 
    {
        // Works on the array from ModManager and hands it back whole through setModListEntries.
        var modListEntries = ModManager.getModListEntries();

        foreach(var entry in entriesToEnable)
        {
            // Unchecked rows leave their mod's setting as it is.
            if (!entry.isEnabled) {
                continue;
            }

            // Matches by identifier and changes only the first match. The entry is written back
            // into its array slot, so the change holds even if ModList.Entry is a value type.
            for (int i = 0; i < modListEntries.Length; i++)
            {
                ModList.Entry modEntry = modListEntries[i];
                if (modEntry.identifier != entry.modIdentifier) {
                    continue;
                }

                modEntry.enabled = true;
                modListEntries[i] = modEntry;
                break;
            }
        }

        foreach(var entry in entriesToDisable)
        {
            // A checked row in the disable section turns that mod off.
            if (!entry.isEnabled) {
                continue;
            }

            for (int i = 0; i < modListEntries.Length; i++)
            {
                ModList.Entry modEntry = modListEntries[i];
                if (modEntry.identifier != entry.modIdentifier) {
                    continue;
                }

                modEntry.enabled = false;
                modListEntries[i] = modEntry;
                break;
            }
        }

        // The list is saved before leaving to the main menu. It only takes effect after a restart,
        // which the message box offers; declining keeps the saved list without restarting.
        ModManager.setModListEntries(modListEntries);

        MainMenuManager.backToMainMenu();
        hideFrame();

        MessageBox.showBox(PoMgr._po("MODLIST_RESTART_REQUIRED", "Restart required!"), PoMgr._po("MODLIST_RESTART_GAME", "In order to make the changes active you need to restart the game."), (bool ok) => {
            if (ok) {
                // The restart arguments name the save file. Multiplayer adds -is_lan_host or
                // -is_host according to GlobalStateManager.isLANServer.
                if(savegameName != null) {
                    if (!isMultiplayer) {
                        Restarter.restart("-savefile=" + savegameName, "-skip_splash_screens");
                    }
                    else {
                        if (GlobalStateManager.isLANServer) {
                            Restarter.restart("-savefile=" + savegameName, "-is_lan_host", "-skip_splash_screens");
                        }
                        else {
                            Restarter.restart("-savefile=" + savegameName, "-is_host", "-skip_splash_screens");
                        }
                    }
                }
                else {
                    List<string> launchParams = new List<string>();

                    launchParams.Add("-skip_splash_screens");

                    // Without a save name, berylClient may append connection arguments when it
                    // exists; otherwise only the splash-skip flag is passed.
                    if (GlobalStateManager.singleton.berylClient != null)
                    {
                        GlobalStateManager.singleton.berylClient.tryAppendConnectionCommandLineArguments(launchParams);
                    }

                    Restarter.restart(launchParams.ToArray());
                }
            }
        });
    }
    
    public void onClick_cancel() 
    {
        hideFrame();
    }
    
    public void onClick_close() 
    {
        hideFrame();
    }
    
    /// <summary>
    /// Missing rows are left out because they have no toggle.
    /// </summary>
    public void onClick_selectAll()
    {
        foreach(var entry in entriesToEnable)
        {
            entry.setEnabled(true);
        }

        foreach(var entry in entriesToDisable)
        {
            entry.setEnabled(true);
        }
    }
    
    public void onClick_deselectAll()
    {
        foreach(var entry in entriesToEnable)
        {
            entry.setEnabled(false);
        }

        foreach(var entry in entriesToDisable)
        {
            entry.setEnabled(false);
        }
    }
    
    public void onClick_subscribe(string label, ulong workshopFileId) 
    {
        // A zero id cannot be subscribed, so the call does nothing.
        if (workshopFileId > 0) 
        {
            Steamworks.SteamUGC.SubscribeItem(new Steamworks.PublishedFileId_t(workshopFileId));

            // Finds the first row with this workshop id in entries, which holds rows from every
            // section.
            int entryIndex = entries.FindIndex(entry => entry.workshopFileId == workshopFileId);
            if (entryIndex >= 0) 
            {
                var currentEntry = entries[entryIndex];
                
                var identifier = currentEntry.modIdentifier;
                var displayName = currentEntry.label;
                
                entries.RemoveAt(entryIndex);
                // Destroy takes effect at the end of the frame, so the row being removed is still
                // counted here. A count of 1 means it was the last missing row.
                if (uiContainer_scrollContent_missing.transform.childCount == 1) {
                    uiContainer_missing.SetActive(false);
                }
                Destroy(currentEntry.gameObject);

                // The subscribed mod reappears as a checked row under the enable section, so apply
                // can turn it on.
                currentEntry = Instantiate(entryPrefab, uiContainer_scrollContent_enable.transform);
                currentEntry.initData(displayName, identifier, workshopFileId, true);
                currentEntry.onToggle.AddListener(onToggle_entry);
                entries.Add(currentEntry);
                entriesToEnable.Add(currentEntry);

                entriesMissing.Remove(currentEntry);

                uiContainer_enable.SetActive(true);
                enabledEntryCount ++;

                uiButton_apply.button.interactable = true;
            }
        }
    }

    /// <summary>
    /// Listener for each toggleable row; it keeps enabledEntryCount in step with checked rows.
    /// </summary>
    public void onToggle_entry(bool state)   
    {
        if (state) {
            enabledEntryCount ++;
        } else {
            enabledEntryCount --;
        }

        uiButton_apply.button.interactable = enabledEntryCount > 0;
    }

    /// <summary>
    /// Closing through the frame's own close trigger behaves like cancel.
    /// </summary>
    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }

    public override bool IsModal() 
    {
        return true;
    }
}
