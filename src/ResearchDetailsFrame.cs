/*
 * Shows the details panel for one selected research template and keeps it current while it is
 * open. setTemplate rebuilds everything: header, description, requirement rows and the unlock
 * lists, each spawned from ResourceDB prefabs into its own container and tracked so the next call
 * can destroy them. refreshContent only chooses between the start, pause and already-researched
 * buttons and sets the start button's label and whether it can be clicked. Update calls
 * refreshContent about every 0.033 seconds of scaled time, and calls setTemplate again once the
 * template's completion state moves past what was recorded at init. Button clicks do not change
 * research directly but hand lockstep events to GameRoot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using RENMETIX;

public class ResearchDetailsFrame : MonoBehaviour
{
    #region inspector variables
    public UIText uiText_detailsHeader;
    public UIText uiText_detailsDescription;
    public UIText uiText_requirements;
    public UIText uiText_header_dependencies;

    public UIText uiText_header_craftingRecipeUnlocks;
    public UIButton uiButton_startResearch;
    public UIButton uiButton_pauseResearch;
    public UIButton uiButton_alreadyResearched;
    /// <summary>
    /// Label of the start button; refreshContent writes the start, continue or demo-locked text
    /// into it.
    /// </summary>
    public TextMeshProUGUI uiText_button;


    public GameObject container_researchProgressEntries;
    public GameObject container_researchRecipeUnlockEntries;
    public GameObject container_researchDependencyEntries;

    public UIText uiText_header_blastFurnaceModeUnlocks;
    public GameObject container_blastFurnaceModeUnlockEntries;

    public UIText uiText_header_alotUnlocks;
    public GameObject container_alotUnlockEntries;

    public UIText uiText_header_genericUnlocks;
    public GameObject container_genericUnlockEntries;

    public GameObject container_researchContent;
    public GameObject container_researchContentUnavailable;

    #endregion

    #region private variables
    /// <summary>
    /// Rows spawned for the current template; setTemplate destroys and clears them before building
    /// new ones.
    /// </summary>
    private List<ResearchProgressEntry> list_researchProgressEntries = new List<ResearchProgressEntry>();
    /// <summary>
    /// Holds entries from four containers (crafting recipes, blast furnace modes, assembly line
    /// objects and generic unlocks), so one list covers all unlock sections.
    /// </summary>
    private List<ResearchRecipeUnlockEntry> list_researchRecipeUnlockEntries = new List<ResearchRecipeUnlockEntry>();
    private List<ResearchDependencyEntry> list_researchDependencyEntries = new List<ResearchDependencyEntry>();

    /// <summary>
    /// Null means no template is shown, and Update then does nothing.
    /// </summary>
    private ResearchTemplate currentResearchTemplate = null;
    /// <summary>
    /// Completion state recorded by setTemplate; Update compares the live state against it to
    /// decide when to rebuild. It is always false for endless research.
    /// </summary>
    private bool currentResearchTemplateFinishedAtInit = false;
    /// <summary>
    /// Endless level recorded by setTemplate and passed to isResearched in Update; setTemplate only
    /// changes it for endless templates.
    /// </summary>
    private int currentEndlessStepAtInit = -1;

    #endregion

    #region unity lifecycle
    public void Awake()
    {
        // Starts the frame in the empty "None" state until setTemplate is called.
        unsetResearchTemplate();
    }
    #endregion

    #region public interface

    /// <summary>
    /// Rebuilds the whole panel for rt and then runs refreshContent for the buttons. Update calls
    /// it again with the same template to reload the view after a research step completes. rt must
    /// not be null, since its fields are read right away.
    /// </summary>
    public void setTemplate(ResearchTemplate rt)
    {
        currentResearchTemplate = rt;

        uiText_detailsDescription.setText(rt.description);

        container_researchContent.SetActive(true);
        container_researchContentUnavailable.SetActive(false);

        if (rt._isEndlessResearch())
        {
            // Endless research remembers its current level so Update can tell when that level gets
            // researched; the finished flag stays false so this check is never blocked.
            currentEndlessStepAtInit = ResearchSystem.getEndlessResearchLevel(rt.id);
            currentResearchTemplateFinishedAtInit = false;
        }
        else
        {
            // Non-endless templates record whether they were already finished, so a later
            // completion triggers exactly one rebuild.
            currentResearchTemplateFinishedAtInit = rt.isResearched(-1);
        }

        string headerText = "";
        if (!rt._isEndlessResearch())
        {
            headerText = rt.name;
        }
        else
        {
            // Shows the larger of level + 1 and manual count + 1. For example, level 2 with 0
            // manual researches gives "(3)", and level 0 with 3 manual researches gives "(4)".
            headerText = rt.name + " (" + Mathf.Max(ResearchSystem.getEndlessResearchLevel(rt.id) + 1, rt.endlessResearch_amountOfManualEndlessResearches + 1) + ")";
        }

        uiText_detailsHeader.setText(headerText);

        // cleanup previous content
        foreach (ResearchProgressEntry e in list_researchProgressEntries)
        {
            e.destroy();
        }
        list_researchProgressEntries.Clear();

        // This one pass clears crafting, blast furnace, assembly line and generic entries alike,
        // because they all share this list.
        foreach (ResearchRecipeUnlockEntry e in list_researchRecipeUnlockEntries)
        {
            e.destroy();
        }
        list_researchRecipeUnlockEntries.Clear();

        foreach (ResearchDependencyEntry e in list_researchDependencyEntries)
        {
            e.destroy();
        }
        list_researchDependencyEntries.Clear();

        // Requirements are shown while the template is unfinished, and always for endless
        // research.
        if (rt._isEndlessResearch() || !rt.isResearched(-1))
        {
            // Regular templates list one row per science pack input plus a time row. Internal
            // templates get a text explaining how they complete instead.
            if (!rt.isInternal)
            {
                foreach (KeyValuePair<ulong, int> kv in rt.input)
                {
                    ResearchProgressEntry entry = Instantiate(ResourceDB.researchProgressEntryPrefab, container_researchProgressEntries.transform).GetComponent<ResearchProgressEntry>();
                    // The count comes from ResearchSystem for the current endless level, not from
                    // kv.Value, so an endless template shows the amount for its current level.
                    entry.initItemTemplate(ItemTemplateManager.getItemTemplate(kv.Key),
                        ResearchSystem.getRequiredSciencePackInputCount(rt, ResearchSystem.getEndlessResearchLevel(rt.id), kv.Key));

                    list_researchProgressEntries.Add(entry);
                }

                // The time row is added after all pack rows, so it appears last in the container.
                ResearchProgressEntry timeEntry = Instantiate(ResourceDB.researchRequirementTimeEntryPrefab, container_researchProgressEntries.transform).GetComponent<ResearchProgressEntry>();
                timeEntry.initTime((int)rt.secondsPerScienceItem);
                list_researchProgressEntries.Add(timeEntry);
                uiText_requirements.setText(PoMgr._po("RESEARCH_DETAILS_REQUIREMENTS", "<b>Requirements:</b>") + "\n");
                uiText_requirements.gameObject.SetActive(true);
            }
            else
            {
                // Internal research tied to a building shows the build instruction; otherwise its
                // own unlock description is shown.
                if(rt.buildingToUnlockTemplate != null)
                {
                    uiText_requirements.setText(PoMgr._po("RESEARCH_DETAILS_REQUIREMENTS_BUILD", "<b>Requirements:</b>\n<color=#f80>Build \"{0}\" to finish this research.</color>", 
                        rt.buildingToUnlockTemplate.name));
                }
                else
                {
                    uiText_requirements.setText(PoMgr._po("RESEARCH_DETAILS_REQUIREMENTS_CUSTOM_UNLOCK", "<b>Requirements:</b>\n<color=#f80>{0}</color>",
                        rt.internalResearchUnlockDescription));
                }

                uiText_requirements.gameObject.SetActive(true);
            }
        }
        else
        {
            // Finished non-endless research hides the requirements text entirely.
            uiText_requirements.gameObject.SetActive(false);
        }

        bool hasDepCount = false;
        uiText_header_dependencies.gameObject.SetActive(hasDepCount);

        bool hasCraftingUnlocks = false;
        // Each unlock section sets a flag when it spawns at least one entry. The flag later
        // toggles both the section header and its container, so empty sections stay hidden.
        foreach (CraftingRecipe cr in rt.list_craftingUnlocks)
        {
            ResearchRecipeUnlockEntry entry = Instantiate(ResourceDB.researchRecipeUnlockEntryPrefab, container_researchRecipeUnlockEntries.transform).GetComponent<ResearchRecipeUnlockEntry>();
            entry.init(cr);

            list_researchRecipeUnlockEntries.Add(entry);

            hasCraftingUnlocks = true;
        }

        uiText_header_craftingRecipeUnlocks.gameObject.SetActive(hasCraftingUnlocks);
        container_researchRecipeUnlockEntries.SetActive(hasCraftingUnlocks);

        bool hasBfmUnlocks = false;
        foreach (BlastFurnaceModeTemplate bfm in rt.list_blastFurnaceModeUnlocks)
        {
            ResearchRecipeUnlockEntry entry = Instantiate(ResourceDB.researchRecipeUnlockEntryPrefab, container_blastFurnaceModeUnlockEntries.transform).GetComponent<ResearchRecipeUnlockEntry>();
            entry.init(bfm);

            list_researchRecipeUnlockEntries.Add(entry);

            hasBfmUnlocks = true;
        }

        bool hasAlotUnlocks = false;
        foreach (AssemblyLineObjectTemplate alo in rt.list_alotUnlocks)
        {
            ResearchRecipeUnlockEntry entry = Instantiate(ResourceDB.researchRecipeUnlockEntryPrefab, container_alotUnlockEntries.transform).GetComponent<ResearchRecipeUnlockEntry>();
            entry.init(alo);

            list_researchRecipeUnlockEntries.Add(entry);

            hasAlotUnlocks = true;
        }

        // The flag checks below must match hasAnyGenericUnlocks. An unlock that the helper does
        // not report is never shown, and one it reports without a matching branch leaves an empty
        // section visible.
        bool hasGenericUnlocks = hasAnyGenericUnlocks(rt);
        if (hasGenericUnlocks)
        {
            if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.MINING_HARDNESS))
            {
                ResearchRecipeUnlockEntry entry = Instantiate(ResourceDB.researchRecipeUnlockEntryPrefab, container_genericUnlockEntries.transform).GetComponent<ResearchRecipeUnlockEntry>();
                // Mining force uses its own icon from the resource linker; the other generic
                // entries use the template's icon.
                entry.initGeneric(PoMgr._po("RESEARCH_DETAILS_MINING_FORCE_LEVEL", "Mining Force Level {0}", rt.miningHardness_unlockedLevel), ResourceDB.resourceLinker.icon_miningForceUnlock,
                    PoMgr._po("RESEARCH_DETAILS_MINING_FORCE_LEVEL_EXPLANATION", "Mining Force determines the strength of your drill, auto-drilling machines (f.i. the elevator) and explosives. The unlocked level decides which blocks can be destroyed."));

                list_researchRecipeUnlockEntries.Add(entry);
            }

            if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.INVENTORY_SIZE))
            {
                ResearchRecipeUnlockEntry entry = Instantiate(ResourceDB.researchRecipeUnlockEntryPrefab, container_genericUnlockEntries.transform).GetComponent<ResearchRecipeUnlockEntry>();
                entry.initGeneric(PoMgr._po("RESEARCH_DETAILS_INVENTORY_SIZE", "Inventory Slots: +{0}", rt.inventorySize_additionalInventorySlots), rt.icon,
                    PoMgr._po("RESEARCH_DETAILS_INVENTORY_SIZE_EXPLANATION", "Unlocks additional inventory slots for the player character."));

                list_researchRecipeUnlockEntries.Add(entry);
            }

            if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.CHARACTER_CRAFTING_SPEED))
            {
                ResearchRecipeUnlockEntry entry = Instantiate(ResourceDB.researchRecipeUnlockEntryPrefab, container_genericUnlockEntries.transform).GetComponent<ResearchRecipeUnlockEntry>();
                entry.initGeneric(PoMgr._po("RESEARCH_DETAILS_CRAFTING_SPEED", "Crafting Speed: +{0}%", rt.characterCraftingSpeed_additionalDecrementPercentage_fpm.toFPM(2)), rt.icon,
                    PoMgr._po("RESEARCH_DETAILS_CRAFTING_SPEED_EXPLANATION", "Increases player crafting speed."));

                list_researchRecipeUnlockEntries.Add(entry);
            }

            if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.MINING_DRILL_SPEED))
            {
                ResearchRecipeUnlockEntry entry = Instantiate(ResourceDB.researchRecipeUnlockEntryPrefab, container_genericUnlockEntries.transform).GetComponent<ResearchRecipeUnlockEntry>();
                // This multiplier is scaled by 100L before formatting, so the label reads as a
                // percentage of the starting mining time.
                entry.initGeneric(PoMgr._po("RESEARCH_DETAILS_MINING_SPEED", "Character Mining Time: {0}%", (rt.miningDrillSpeed_miningTimeMultiplier_fpm * 100L).toFPM(2)), rt.icon,
                    PoMgr._po("RESEARCH_DETAILS_MINING_SPEED_EXPLANATION", "Increases player mining speed, affects all mining tools.\n\nPercentage value indicates new mining time required compared to the start of the game."));

                list_researchRecipeUnlockEntries.Add(entry);
            }

            if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.UNLOCKS_JETPACK))
            {
                ResearchRecipeUnlockEntry entry = Instantiate(ResourceDB.researchRecipeUnlockEntryPrefab, container_genericUnlockEntries.transform).GetComponent<ResearchRecipeUnlockEntry>();
                entry.initGeneric(PoMgr._po("RESEARCH_DETAILS_UNLOCKS_JETPACK", "Unlocks Jetpack"), rt.icon,
                    PoMgr._po("RESEARCH_DETAILS_JETPACK_EXPLANATION", "Unlocks a jetpack for player characters."));

                list_researchRecipeUnlockEntries.Add(entry);
            }

            if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.JETPACK_SPEED))
            {
                ResearchRecipeUnlockEntry entry = Instantiate(ResourceDB.researchRecipeUnlockEntryPrefab, container_genericUnlockEntries.transform).GetComponent<ResearchRecipeUnlockEntry>();
                entry.initGeneric(PoMgr._po("RESEARCH_DETAILS_JETPACK_SPEED", "Jetpack Max Speed: +{0}%", rt.jetpackSpeed_speedIncreasmentPercent_fpm.toFPM(0)), rt.icon,
                    PoMgr._po("RESEARCH_DETAILS_JETPACK_SPEED_EXPLANATION", "Increases maximum (while holding down sprint hotkey) jetpack speed."));

                list_researchRecipeUnlockEntries.Add(entry);
            }

            // Adds one generic entry for each terrain block type that the ore scanner gains.
            if (rt.list_oreScannerTbtUnlocks.Count > 0)
            {
                foreach (TerrainBlockType tbt in rt.list_oreScannerTbtUnlocks)
                {
                    ResearchRecipeUnlockEntry entry = Instantiate(ResourceDB.researchRecipeUnlockEntryPrefab, container_genericUnlockEntries.transform).GetComponent<ResearchRecipeUnlockEntry>();
                    entry.initGeneric(PoMgr._po("RESEARCH_DETAILS_UNLOCKS_ORE_SCANNER", "Unlocks Ore Scanning: {0}", tbt.name), rt.icon,
                        PoMgr._po("RESEARCH_DETAILS_ORE_SCANNER_EXPLANATION", "Unlocks a new ore the ore scanner is able to locate."));

                    list_researchRecipeUnlockEntries.Add(entry);
                }
            }
        }

        // Visibility for these three sections is applied after all the loops because the generic
        // block may be skipped entirely.
        uiText_header_blastFurnaceModeUnlocks.gameObject.SetActive(hasBfmUnlocks);
        container_blastFurnaceModeUnlockEntries.SetActive(hasBfmUnlocks);

        uiText_header_alotUnlocks.gameObject.SetActive(hasAlotUnlocks);
        container_alotUnlockEntries.SetActive(hasAlotUnlocks);

        uiText_header_genericUnlocks.gameObject.SetActive(hasGenericUnlocks);
        container_genericUnlockEntries.SetActive(hasGenericUnlocks);

        // Sets the buttons and resets refreshTimer, so the next periodic refresh comes about 0.033
        // seconds later.
        refreshContent(rt);
    }

    /// <summary>
    /// Seconds of scaled time since the last refreshContent call, which resets it to 0.
    /// </summary>
    private float refreshTimer = 0;
    private void Update()
    {
        // Uses the template's bool conversion as a presence check; after unsetResearchTemplate it
        // is false and nothing refreshes.
        if (currentResearchTemplate)
        {
            if (refreshTimer > 0.033f) // we do not need to refresh the details each frame, 30 times a second is enough
            {
                // For endless research this fires once the level recorded in
                // currentEndlessStepAtInit is researched. For other research it fires once a
                // template that was unfinished at init reports finished. The rebuild records both
                // values again, so each completion causes one rebuild.
                if (currentResearchTemplate.isResearched(currentEndlessStepAtInit) && !currentResearchTemplateFinishedAtInit)
                {
                    setTemplate(currentResearchTemplate); // we have to reload the algorithm too, so the new endless research is also considered
                }
                else
                {
                    refreshContent(currentResearchTemplate);
                }
            }

            // Time.deltaTime follows Time.timeScale, so at a time scale of zero the timer stops
            // and the panel stops refreshing.
            refreshTimer += Time.deltaTime; // do not used unscaled
        }
    }

    /// <summary>
    /// Picks one of three button states in priority order: pause if this template is the active
    /// research, already-researched if it is internal or finished, otherwise start with a suitable
    /// label and interactivity.
    /// </summary>
    private void refreshContent(ResearchTemplate rt)
    {
        refreshTimer = 0; // reset refresh timer;
        if (ResearchSystem.isAnyResearchActive() && ResearchSystem.getActiveResearch() == rt)
        {
            uiButton_pauseResearch.tmp_text.SetText(PoMgr._po("RESEARCH_DETAILS_PAUSE_RESEARCH", "Pause Research ({0})", ResearchSystem.getActiveResearch().name));

            uiButton_startResearch.gameObject.SetActive(false);
            uiButton_pauseResearch.gameObject.SetActive(true);
            uiButton_alreadyResearched.gameObject.SetActive(false);
        }
        else if(rt.isInternal || ResearchSystem.getFinishedResearchTemplateDictionary().ContainsKey(rt.id))
        {
            uiButton_startResearch.gameObject.SetActive(false);
            uiButton_pauseResearch.gameObject.SetActive(false);
            uiButton_alreadyResearched.gameObject.SetActive(true);
        }
        else
        {
            bool demoLocked = false;
            // The demo lock takes precedence over the start or continue label and also disables
            // the button below.
            if (BuildInfo.isDemo && !rt.shouldIncludeInDemo())
            {
                uiText_button.SetText(PoMgr._po("RESEARCH_DETAILS_LOCKED_IN_DEMO", "Locked in Demo"));
                demoLocked = true;
            }
            else if (!ResearchSystem.checkIfResearchHasAnySciencePacksConsumed(rt))
            {   // if we are starting this research for the first time
                uiText_button.SetText(PoMgr._po("RESEARCH_DETAILS_START_RESEARCH", "Start Research"));
            }
            else
            {
                // already working on this research
                int progress = Mathf.Clamp(Mathf.RoundToInt(ResearchSystem.getProgressForUI(rt) * 100), 0, 99);
                // Clamped to 0..99 so research in progress never shows 100%: 0.996 becomes 99.6,
                // rounds to 100 and is clamped to 99.
                uiText_button.SetText(PoMgr._po("RESEARCH_DETAILS_CONTINUE_RESEARCH", "Continue Research ({0}%)", progress));
            }

            // The button can be clicked only when the template is not demo-locked and sits in the
            // available dictionary.
            if (!demoLocked && ResearchSystem.getAvailableResearchTemplateDictionary().ContainsKey(rt.id))
            {
                // We can only start current selection if it is also available
                uiButton_startResearch.button.interactable = true;
            }
            else
            {
                uiButton_startResearch.button.interactable = false;
            }
            uiButton_startResearch.gameObject.SetActive(true);
            uiButton_pauseResearch.gameObject.SetActive(false);
            uiButton_alreadyResearched.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// True when setTemplate will build at least one generic unlock entry; each check here has a
    /// matching branch there.
    /// </summary>
    private bool hasAnyGenericUnlocks(ResearchTemplate rt)
    {
        if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.MINING_HARDNESS)) return true;
        if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.CHARACTER_CRAFTING_SPEED)) return true;
        if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.MINING_DRILL_SPEED)) return true;
        if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.UNLOCKS_JETPACK)) return true;
        if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.INVENTORY_SIZE)) return true;
        if (rt.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.JETPACK_SPEED)) return true;
        if (rt.list_oreScannerTbtUnlocks.Count > 0) return true;

        return false;
    }

    /// <summary>
    /// Repeats the demo check from refreshContent and also rejects templates locked by a missing
    /// entitlement, which the button state does not check.
    /// </summary>
    public void onClick_startResearch()
    {
        if (BuildInfo.isDemo && !currentResearchTemplate.shouldIncludeInDemo())
        {
            return; // should never happen as the button should be disabled, just to be sure
        }

        if (currentResearchTemplate.isLockedByMissingEntitlement()) return;

        // The start is sent to GameRoot as a lockstep event instead of changing ResearchSystem
        // here; the buttons switch when a later refreshContent sees this template as the active
        // research.
        GameRoot.addLockstepEvent(new StartResearchEvent(currentResearchTemplate.id, false));
    }

    /// <summary>
    /// Returns the panel to its empty state: start button visible but disabled, other buttons
    /// hidden, and content hidden and set to zero height. Spawned entries are not destroyed here;
    /// they stay in the lists until the next setTemplate.
    /// </summary>
    public void unsetResearchTemplate()
    {
        currentResearchTemplate = null;

        uiButton_startResearch.gameObject.SetActive(true);
        uiButton_startResearch.button.interactable = false;
        uiButton_pauseResearch.gameObject.SetActive(false);
        uiButton_alreadyResearched.gameObject.SetActive(false);

        container_researchContent.SetActive(false);

        uiText_detailsHeader.setText(PoMgr._po("RESEARCH_DETAIL_FRAME_NONE_RESEARCH_HEADER", "None"));

        container_researchContentUnavailable.SetActive(true);

        container_researchContent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
    }

    public void onClick_pauseResearch()
    {
        // The pause event is built without a template id.
        GameRoot.addLockstepEvent(new PauseResearchEvent());
    }

    #endregion
}
