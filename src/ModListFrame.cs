/*
 * Shows a modal frame that lists every available mod so the player can enable, disable and reorder
 * mods, then writes the result to the mod manager. Init creates a single hidden instance.
 * showFrame rebuilds the entries from ModManager each time it opens, while reshowFrame reactivates
 * the frame and keeps the current entries. Entry toggle and move events drive checkForChanges,
 * which enables the apply button, and state-change events drive refreshEntries. Applying stores
 * the list in sibling order, closes the frame and offers a restart.
 */
using RENMETIX.ModKit;
using Steamworks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class ModListFrame : UIFrame
{
    /// <summary>
    /// Set once by Init; the static show and hide methods dereference it, so Init must run first.
    /// </summary>
    private static ModListFrame singleton;

    [Header("Mod List Frame")]
    public GameObject uiContainer_scrollContent;
    public ModListEntry entryPrefab;
    public UIButton uiButton_apply;
    public UIButton uiButton_browse;
    public ModListAutoScroller autoScroller;

    private List<ModListEntry> entries = new List<ModListEntry>();
    /// <summary>
    /// True when any entry's enabled flag or position differs from the loaded state; apply returns
    /// early while it is false.
    /// </summary>
    private bool hasChanged;
    /// <summary>
    /// Kept across openings, so showFrame can apply the last compact choice to the newly built
    /// entries.
    /// </summary>
    private bool isCompacted;

    public static void Init()
    {
        if (singleton != null)
        {
            Debug.LogError("ModListFrame already initialized!");
            return;
        }

        singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_modListFrame, GlobalStateManager.getDefaultUICanvasTransform().transform, false).GetComponent<ModListFrame>();
        singleton.gameObject.SetActive(false);
    }

    public static void showFrame()
    {
        // Already open: return without rebuilding, so the edits in progress are kept.
        if (singleton.gameObject.activeSelf)
        {
            return;
        }

        singleton.gameObject.SetActive(true);
        singleton.transform.SetAsLastSibling();

        // Entries are rebuilt before compacting, because setCompacted only reaches entries that
        // already exist.
        singleton.buildEntries();

        // Reset compact filter
        singleton.setCompacted(singleton.isCompacted);

        singleton.uiButton_apply.button.interactable = false;
    }

    public static void reshowFrame()
    {
        if (singleton.gameObject.activeSelf)
        {
            return;
        }

        singleton.gameObject.SetActive(true);
        singleton.transform.SetAsLastSibling();
    }

    public static void hideFrame()
    {
        if (!singleton.gameObject.activeSelf)
        {
            return;
        }

        singleton.gameObject.SetActive(false);
    }

    private void buildEntries()
    {
        // Skips entries that compare as null, such as objects that Unity has already destroyed.
        IEnumerable<ModListEntry> filtered = entries.Where(entry => entry != null);
        foreach (ModListEntry entry in filtered)
        {
            Destroy(entry.gameObject);
        }
        entries.Clear();

        // Prepare mod dependency lookup
        Dictionary<string, ModListEntry> dict = new Dictionary<string, ModListEntry>();

        foreach (Mod mod in ModManager.eachAvailableMod())
        {
            ModListEntry entry = Instantiate(entryPrefab, uiContainer_scrollContent.transform);
            entry.initData(autoScroller, mod, mod.isEnabled);

            entry.onToggle.AddListener(checkForChanges);
            entry.onMoved.AddListener(checkForChanges);

            entries.Add(entry);
            // Keyed by mod identifier; if two mods share an identifier, the later entry replaces
            // the earlier one.
            dict[mod.modInfo.identifier] = entry;
        }

        // Build dependency cache
        foreach (ModListEntry entry in entries)
        {
            Dictionary<string, ModListEntry> dependencies = new Dictionary<string, ModListEntry>();

            foreach (string identifier in entry.mod.modInfo.dependsOn)
            {
                // A dependency on a mod that is not available is still recorded, with a null
                // entry.
                dependencies[identifier] = dict.TryGetValue(identifier, out ModListEntry dependency) ? dependency : null;
            }

            entry.setDependencies(dependencies);
        }

        // Listeners are attached only after this first refresh, so state changes raised during it
        // don't call refreshEntries again.
        refreshEntries();

        foreach (ModListEntry entry in entries)
        {
            entry.onStateChanged.AddListener(refreshEntries);
        }
    }

    private void refreshEntries()
    {
        // Every state is updated before any dependency text, so the text reads dependencies that
        // have already been updated.
        foreach (ModListEntry entry in entries)
        {
            entry.updateState();
        }

        foreach (ModListEntry entry in entries)
        {
            entry.updateDependencyText();
        }
    }

    private void checkForChanges()
    {
        hasChanged = false;

        int currentIndex = 0;

        // Search for changed state or sibling index
        foreach (ModListEntry entry in entries)
        {
            // If nothing has moved, entry k in the list has sibling index k. Example: after the
            // third mod is dragged to the top, its siblingIndex is 0 while it sits at list
            // position 2, so a change is detected.
            if (entry.siblingIndex != currentIndex++ || entry.mod.isEnabled != entry.isModEnabled)
            {
                hasChanged = true;
                break;
            }
        }

        uiButton_apply.button.interactable = hasChanged;
    }

    public void setCompacted(bool isCompacted)
    {
        this.isCompacted = isCompacted;

        foreach (ModListEntry entry in entries)
        {
            entry.setCompacted(isCompacted);
        }
    }

    public void onClick_apply()
    {
        if (!hasChanged)
        {
            return;
        }

        hasChanged = false;
        uiButton_apply.button.interactable = false;

        // Indexed by siblingIndex, so this expects sibling indices 0 to Count-1 with no gaps among
        // the entries.
        ModList.Entry[] entryArray = new ModList.Entry[entries.Count];

        // Store entries in their sibling order
        foreach (ModListEntry entry in entries)
        {
            entryArray[entry.siblingIndex] = new ModList.Entry
            {
                identifier = entry.mod.modInfo.identifier,
                workshopFileId = entry.mod.workshopFileId,
                enabled = entry.isModEnabled
            };
        }

        ModManager.setModListEntries(entryArray);

        hideFrame();
        // Answering OK restarts the game with splash screens skipped; declining closes the box
        // without restarting.
        MessageBox.showBox(PoMgr._po("MODLIST_RESTART_REQUIRED", "Restart required!"), PoMgr._po("MODLIST_RESTART_GAME", "In order to make the changes active you need to restart the game."),
            (bool ok) =>
            {
                if (ok)
                {
                    Restarter.restart(new string[] { "-skip_splash_screens" });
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

    public void onClick_browse()
    {
        // Opens the game's workshop page in the Steam overlay.
        SteamFriends.ActivateGameOverlayToWebPage("https://steamcommunity.com/app/983870/workshop/");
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
