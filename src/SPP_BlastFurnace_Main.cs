/*
 * Drives the blast furnace's screen panel. Awake builds one mode button per mode template.
 * updatePanel polls the entity and redraws only the parts whose cached values changed. The click
 * handlers turn player input into lockstep events. updatePanel writes the cache fields that the
 * handlers read, so _cache_lastState and _cache_lastStateShutdown stay at byte.MaxValue, and the
 * toggle does nothing, until a poll has succeeded. While the furnace is disabled the panel shows
 * module counts and lets the player pick a mode; while it is enabled it shows running stats and
 * blocks mode selection. Turning it off takes two steps: the toggle opens a warning frame, and
 * only that frame's confirm button sends the event.
 */
using System.Collections.Generic;
using RENMETIX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SPP_BlastFurnace_Main: ScreenPanelProfile_Native
{
    public GameObject modeSelectFrame;
    public GameObject modeSelectFrame_grid;

    public GameObject container_enabled;
    public GameObject container_disabled;
    
    public GameObject subContainer_disabled_moduleOverview;
    public GameObject subContainer_disabled_statsOverview;
    public GameObject subContainer_disabled_buttonToggle;

    public GameObject subContainer_enabled_runningStats;

    public UIText uiText_moduleOverview;

    public UIText uiText_craftingModeButton;
    public Button uiButton_craftingMode;

    public UIText uiText_statsOverview_enabled;

    public GameObject shutdownWarningFrame;
    public UIText uiText_shutdownWarningFrameText;
    public Image uiImage_shuttingDownToggleOverlay;

    public UIText uiText_statsOverview_disabled;

    public UIText uiText_runningStats;

    /// <summary>
    /// Filled once in Awake with one button per mode template; onClick_showModeSelectFrame walks
    /// this list to refresh which buttons are visible.
    /// </summary>
    private List<SP_BlastFurnace_ModeButton> list_modeButtons = new List<SP_BlastFurnace_ModeButton>();

    /// <summary>
    /// The cache fields start at values a poll is not expected to report, so the first updatePanel
    /// call treats each section as changed and draws it.
    /// </summary>
    private ulong _cache_craftingModeTemplateId = ulong.MaxValue;
    /// <summary>
    /// Hash of the last module layout, passed back to the module-count query so it can report
    /// whether anything changed since then.
    /// </summary>
    private ulong _cache_lastHash = ulong.MaxValue;
    /// <summary>
    /// Sized on the first poll to relatedBOT.modularBuildingLimits, so relatedBOT must be set
    /// before updatePanel runs; the same array is reused for every later query.
    /// </summary>
    private int[] moduleCountArray;
    
    private byte _cache_enabledState = byte.MaxValue;
    /// <summary>
    /// Last enabled byte seen by updatePanel; the toggle, confirm and mode-frame handlers decide
    /// from it instead of querying the entity.
    /// </summary>
    private byte _cache_lastState = byte.MaxValue;
    private byte _cache_lastStateShutdown = byte.MaxValue;
    
    private long _cache_stats_hotAirConsumed = long.MinValue;
    private long _cache_stats_speedModifier = long.MinValue;
    private long _cache_stats_wasteGasBurned = long.MinValue;
    private long _cache_stats_wasteGasDrained = long.MinValue;
    /// <summary>
    /// Last polled temperature, written only while the furnace is enabled; the toggle reads it to
    /// estimate how long shutdown takes.
    /// </summary>
    private long _cache_stats_temp = -1;

    /// <summary>
    /// Bit 0 of these flags drives the unfiltered-pipe warning, so a change in them forces the
    /// stats text to be rebuilt.
    /// </summary>
    private short _cache_baseEntityFlags = (short)0x7FFF;

    [HideInInspector] public BlastFurnaceModeTemplate craftingModeTemplate;
    /// <summary>
    /// Hides the dropdown, the warning and the shutdown overlay, and opens the disabled view on its
    /// module tab. Then it instantiates one mode button per template under the grid. Buttons for
    /// unresearched modes start hidden and are checked again each time the dropdown opens.
    /// </summary>
    private void Awake()
    {
        this.modeSelectFrame.SetActive(false);
        
        this.shutdownWarningFrame.SetActive(false);
        this.uiImage_shuttingDownToggleOverlay.gameObject.SetActive(false);

        this.subContainer_disabled_moduleOverview.SetActive(true);
        this.subContainer_disabled_statsOverview.SetActive(false);
        
        foreach (BlastFurnaceModeTemplate mt in ItemTemplateManager.getAllBlastFurnaceModeTemplates().Values)
        {
            GameObject newButtonGo = GameObject.Instantiate(
                ResourceDB.ui_blastFurnaceModeSelectButton,
                this.modeSelectFrame_grid.transform,
                false);
            SP_BlastFurnace_ModeButton newSmb = newButtonGo.GetComponent<SP_BlastFurnace_ModeButton>();

            newSmb.setTemplate(this, mt);
            list_modeButtons.Add(newSmb);
            if (!mt.isResearched())
            {
                newSmb.gameObject.SetActive(false);
            }
        }
    }

    public override void updatePanel()
    {
        BlastFurnacePollingUpdateData queryData = new BlastFurnacePollingUpdateData();
        // A failed query leaves every cache and UI element untouched until the next call.
        if (BlastFurnaceBaseGO.blastFurnaceEntity_queryPollingData(relatedEntityId, ref queryData) == IOBool.iofalse)
            return;

        if (this.moduleCountArray == null)
        {
            this.moduleCountArray = new int[relatedBOT.modularBuildingLimits.Length];
        }

        //generic part
        refreshGenericScreenPanelData(queryData.genericData);

        //custom part
        bool forceTextUpdate = false;

        // forceTextUpdate gathers every reason to rebuild the stats overview, so that string work
        // runs at most once per call.
        if (this._cache_baseEntityFlags != queryData.baseEntityFlags)
        {
            forceTextUpdate = true;
            this._cache_baseEntityFlags = queryData.baseEntityFlags;
        }
        
        #region craftingModeTemplate

        if (this._cache_craftingModeTemplateId != queryData.modeTemplateId)
        {
            // Template id 0 means no mode is set. Any other id is looked up and kept in
            // craftingModeTemplate, which the stats text and the shutdown warning read.
            if (queryData.modeTemplateId == 0)
            {
                this.uiText_craftingModeButton.setText(PoMgr._po("SPP_BLAST_FURNACE_MODE_NOT_SET", "NOT SET"));
            }
            else
            {
                this.craftingModeTemplate = ItemTemplateManager.getBlastFurnaceModeTemplate(queryData.modeTemplateId);
                this.uiText_craftingModeButton.setText(this.craftingModeTemplate.name);
            }

            forceTextUpdate = true;
            this._cache_craftingModeTemplateId = queryData.modeTemplateId;

        }
        #endregion

        #region ENABLED STATE
        
        // Container visibility flips only when the enabled byte changes. Enabling also makes the
        // mode button non-interactable, so the mode cannot be changed while the furnace runs.
        if (this._cache_enabledState != queryData.genericData.isEnabled_b())
        {
            byte state = queryData.genericData.isEnabled_b();
            if (state == IOConstants.TRUE)
            {
                this.container_enabled.SetActive(true);
                this.container_disabled.SetActive(false);
                this.subContainer_disabled_buttonToggle.SetActive(false);
                this.subContainer_enabled_runningStats.SetActive(true);
                this.uiButton_craftingMode.interactable = false;
                forceTextUpdate = true;
            }
            else
            {
                this.container_enabled.SetActive(false);
                this.container_disabled.SetActive(true);
                this.subContainer_disabled_buttonToggle.SetActive(true);
                this.subContainer_enabled_runningStats.SetActive(false);
                this.uiButton_craftingMode.interactable = true;
            }
            

            this._cache_enabledState = queryData.genericData.isEnabled_b();
        }
        #endregion

        #region DisabledStateUI

        if (queryData.genericData.isEnabled_b() == IOConstants.FALSE)
        {

            // A warning frame that was opened while the furnace was enabled is closed once the
            // furnace reads as disabled.
            if (this.shutdownWarningFrame.activeSelf)
            {
                this.shutdownWarningFrame.SetActive(false);
            }

            ulong hash = 0;
            // The query receives the last hash. When it returns iotrue, the new hash is kept and
            // the module overview text is rebuilt; otherwise the old text stays.
            if (ModularEntityBaseManager.modularEntityBase_populateModuleCountArray(
                    relatedEntityId,
                    this.moduleCountArray,
                    this.moduleCountArray.Length,
                    this._cache_lastHash,
                    ref hash) == IOBool.iotrue)
            {
                this._cache_lastHash = hash;
                this.uiText_moduleOverview.setText(
                    ModularEntityBaseManager.generateModuleOverviewString(
                        relatedBOT,
                        this.moduleCountArray
                        )
                    );
                forceTextUpdate = true;
            }
        }
        #endregion

        #region EnabledStateUI
            
        if (queryData.genericData.isEnabled_b() != IOConstants.FALSE)
        {
            // close dropdown if enabled
            if (this.modeSelectFrame.activeSelf)
                this.modeSelectFrame.SetActive(false);
                
            // Once the shutdown procedure is running, an open confirmation frame serves no purpose
            // and is closed.
            if (queryData.shutdownProcedureActive == 1 && this.shutdownWarningFrame.activeSelf)
                this.shutdownWarningFrame.SetActive(false);

            #region RunningStatsUI
            // The text is rebuilt when any of four stats changes, although only hot air and speed
            // appear in it.
            if (this._cache_stats_hotAirConsumed != queryData.stats_hotAirConsumedLastTick
                || this._cache_stats_speedModifier != queryData.stats_speedModifier
                || this._cache_stats_wasteGasBurned != queryData.stats_wasteGasBurnedLastTick
                || this._cache_stats_wasteGasDrained != queryData.stats_wasteGasDrainedLastTick
                )
                {
                    // Hot air per tick times 60 * 60 gives the per-minute figure in the label, the
                    // same 60-per-tick step the per-second labels in this panel use. The speed
                    // modifier times 100 gives a percent.
                    this.uiText_runningStats.setText(
                        PoMgr._po("SPP_BLAST_FURNACE_CONSUMPTION", "{0} consumption per min.: {1}\nMax. Operating Speed: {2}%",
                            this.relatedBOT.blastFurnace_hotAirTemplate.name,
                            (queryData.stats_hotAirConsumedLastTick * 60 * 60).toLiter(),
                            (queryData.stats_speedModifier * 100).toFPM(0)
                        )
                        );

                    this._cache_stats_hotAirConsumed = queryData.stats_hotAirConsumedLastTick;
                    this._cache_stats_speedModifier = queryData.stats_speedModifier;
                    this._cache_stats_wasteGasBurned = queryData.stats_wasteGasBurnedLastTick;
                    this._cache_stats_wasteGasDrained = queryData.stats_wasteGasDrainedLastTick;
                }

            // Stored on every enabled poll, even when no text changes, so the shutdown estimate
            // uses the latest temperature.
            this._cache_stats_temp = queryData.temperature;
            #endregion
            
        }
        #endregion
        
        #region EnabledShuttingDownState

        if (this._cache_lastStateShutdown != queryData.shutdownProcedureActive)
        {
            // The overlay is visible only while shutdownProcedureActive is 1.
            this.uiImage_shuttingDownToggleOverlay.gameObject.SetActive(queryData.shutdownProcedureActive == 1);

            this._cache_lastStateShutdown = queryData.shutdownProcedureActive;
        }

        #endregion

        #region StatsOverview

        if (forceTextUpdate)
        {
            // One string feeds both the enabled and the disabled views, so switching views never
            // shows an older overview.
            string overviewString = this.generateStatsOverviewText(this.relatedBOT, queryData);

            this.uiText_statsOverview_disabled.setText(
                overviewString
                );
            this.uiText_statsOverview_enabled.setText(
                overviewString
                );
        }
        #endregion


        // Saved last, after all sections, for the click handlers to read.
        this._cache_lastState = queryData.genericData.isEnabled_b();
    }

    /// <summary>
    /// Builds the overview from the chosen mode, the template constants and the tower values in the
    /// poll. It covers throughput (or a prompt to set a mode), the hot air requirement, tower
    /// bonuses and the heating rule, and adds a filter warning when flag bit 0 is set.
    /// </summary>
    private string generateStatsOverviewText(BuildableObjectTemplate relatedBaseEntityBOT, BlastFurnacePollingUpdateData queryData)
    {
        
        string statsString = "";
        //overview
        if (this.craftingModeTemplate == null)
        {
            statsString = PoMgr._po("SPP_BLAST_FURNACE_THROUGHPUT", "<u>Throughput rates:</u>\nSet operating mode to display throughput rates.\n\n");
        }
        else
        {
            statsString += PoMgr._po("SPP_BLAST_FURNACE_MAX_INPUT","<u>Max. input per min.:</u>");

            foreach (KeyValuePair<ItemTemplate, uint> kvp in this.craftingModeTemplate.input)
            {
                // Each input amount is scaled by 10000, then multiplied by the template speed
                // modifier plus the tower speed bonus. With no tower bonus, only the template
                // modifier applies.
                statsString += "\n" + (kvp.Value * 10000L).fpm_mul_r(relatedBaseEntityBOT.blastFurnace_speedModifier_fpm + queryData.speedBonusFromTowers).toFPM(2) + " " + kvp.Key.name;
            }

            statsString += "\n\n"+PoMgr._po("SPP_BLAST_FURNACE_MAX_OUTPUT","<u>Max. Output per min.:</u>");

            foreach (KeyValuePair<ElementTemplate, long> kvp in this.craftingModeTemplate.output_elemental)
            {
                // Output amounts use the same speed multiplier but skip the 10000 scaling that
                // inputs get.
                statsString += "\n" + kvp.Value.fpm_mul_r(relatedBaseEntityBOT.blastFurnace_speedModifier_fpm + queryData.speedBonusFromTowers).toLiter() + " " + kvp.Key.name;
            }

            statsString += "\n\n";
        }

        // Base consumption per tick times 60 * 60 is multiplied by 10000 plus the tower increase.
        // With no tower increase, only the 10000 term applies.
        statsString += PoMgr._po("SPP_BLAST_FURNACE_HOT_AIR_CONSUMPTION","<u>Required {0} per min.:</u> {1}\n\n"
         ,this.relatedBOT.blastFurnace_hotAirTemplate.name
         ,(relatedBaseEntityBOT.blastFurnace_baseHotAirConsumptionPerTick_fpm * 60L * 60L).fpm_mul_r(10000L + queryData.hotAirConsumptionIncreaseFromTowers).toLiter()
         );

        // Tower bonuses and per-module increases are multiplied by 100 and shown as percentages
        // with two decimals.
        statsString += PoMgr._po("SPP_BLAST_FURNACE_TOWER_BONUSES","<u>Bonuses from towers:</u>\nSpeed: +{0}%\n{1} consumption: +{2}%\n(+{3}%/+{4}% per optional tower module)\n\n"
         ,(queryData.speedBonusFromTowers * 100L).toFPM(2)
         ,this.relatedBOT.blastFurnace_hotAirTemplate.name
         ,(queryData.hotAirConsumptionIncreaseFromTowers * 100L).toFPM(2)
         ,(relatedBaseEntityBOT.blastFurnace_towerModule_speedIncrease_fpm * 100L).toFPM(2)
         ,(relatedBaseEntityBOT.blastFurnace_towerModule_hotAirConsumptionPercentIncrease_fpm * 100L).toFPM(2)
         );


        // Heat gain and maximum heat loss per tick, times 60, give the per-second rates shown in
        // the text.
        statsString += PoMgr._po("SPP_BLAST_FURNACE_TEMP_GAIN","Blast furnace will heat up ({0}°C/s) or stay at maximum temperature if enough {1} is provided or cool down otherwise. Cool down speed scales with amount of {1} provided (-{2}°C/s without any {1}).",
                     (relatedBaseEntityBOT.blastFurnace_heatGainPerTick_fpm * 60L).toFPM(0),
                     this.relatedBOT.blastFurnace_hotAirTemplate.name,
                     (relatedBaseEntityBOT.blastFurnace_maxHeatLossPerTick_fpm * 60L).toFPM(0));

        //warning of not all filters being set
        if ((queryData.baseEntityFlags & (0x1) ) == 0x1)
        {
            // Shown only when bit 0 of baseEntityFlags is set.
            statsString += "\n\n<color=#ff8000>"+PoMgr._po("SPP_BLAST_FURNACE_FILTERS_NOT_SET","Warning: Not all pipe-connections have a set filter.")+"</color>";
        }

        return statsString;
    }

    

    /// <summary>
    /// Closes the dropdown and queues a set-mode event. The new mode appears through modeTemplateId
    /// on a later poll, not here.
    /// </summary>
    public void modeButtonClickCallback(BlastFurnaceModeTemplate modeTemplate)
    {
        this.onClick_closeModeSelectFrame();
        GameRoot.addLockstepEvent(new BlastFurnaceSetModeEvent(
            GameRoot.getClientCharacter().usernameHash,
            this.relatedEntityId,
            modeTemplate.id));
    }

    public void onClick_toggleBlastFurnace()
    {
        
        // Both caches must hold a real TRUE or FALSE, which only a successful poll provides.
        if (this._cache_lastState != IOConstants.FALSE && this._cache_lastState != IOConstants.TRUE)
            return;

        if (this._cache_lastStateShutdown != IOConstants.FALSE && this._cache_lastStateShutdown != IOConstants.TRUE)
            return;

        // Enabling needs no confirmation and is sent at once.
        if (this._cache_lastState == IOConstants.FALSE)
        {
            //enable blast furnace
            GameRoot.addLockstepEvent(new ModularBuildingSetStateEvent(
                GameRoot.getClientCharacter().usernameHash,
                this.relatedEntityId,
                true));
            return;
        }

        //disable blast furnace with cooldown
        if (this._cache_lastStateShutdown == IOConstants.TRUE)
        {
            // A shutdown that is already running is not started again.
            return; 
        }
        else
        {
            int cooldownSec = relatedBOT.blastFurnace_shutdownTimer_base_sec;
            // The temperature bonus scales with the current temperature over the optimal running
            // temperature. Example: a 60 s base, a 120 s temperature part and a ratio of 0.5 give
            // 60 + 60 = 120 s, shown as 2 minutes and 0 seconds.
            float tempCooldownPercent = (float)_cache_stats_temp / (float)relatedBOT.blastFurnace_optimalRunningTemp_fpm;
            int tempCooldownBonusSec = UnityEngine.Mathf.RoundToInt(relatedBOT.blastFurnace_shutdownTimer_temp_sec * tempCooldownPercent);

            int totalCooldownSec = cooldownSec + tempCooldownBonusSec;

            int minutes = totalCooldownSec / 60;
            int seconds = totalCooldownSec % 60;
            

            this.uiText_shutdownWarningFrameText.setText(
                PoMgr._po("SPP_BLAST_FURNACE_SHUTDOWN","Shutting down the blast furnace will take {0} and {1} (depends on current temperature).\n\nAll content will turn into {2} and has to be removed before the blast furnace can be restarted.", 
                    PoMgr._pop("SPP_BLAST_FURNACE_SHUTDOWN_MINUTES", "{0} minute", "{0} minutes", minutes, minutes),
                    PoMgr._pop("SPP_BLAST_FURNACE_SHUTDOWN_SECONDS", "{0} second", "{0} seconds", seconds, seconds),
                    this.craftingModeTemplate.slagTemplateForShutdown.name
                    )
                );
            // Only the warning is shown here; the disable event waits for
            // onClick_shutdownWarning_confirm.
            this.shutdownWarningFrame.SetActive(true);
        }
    }

    public void onClick_shutdownWarning_confirm()
    {

        // The state is checked again because polls may have changed it while the warning was open.
        // The frame closes either way.
        if (this._cache_lastState == IOConstants.TRUE && this._cache_lastStateShutdown == IOConstants.FALSE)
        {
            GameRoot.addLockstepEvent(new ModularBuildingSetStateEvent(
                GameRoot.getClientCharacter().usernameHash,
                this.relatedEntityId,
                false));
        }
        
        this.shutdownWarningFrame.SetActive(false);
    }

    public void onClick_shutdownWarning_cancel()
    {
        this.shutdownWarningFrame.SetActive(false);
    }

    /// <summary>
    /// Refused while the furnace is enabled, matching the locked mode button. Visibility is
    /// refreshed from research state because modes can be researched after Awake built the buttons.
    /// </summary>
    public void onClick_showModeSelectFrame()
    {
        //do not allow to show if enabled
        if (this._cache_lastState == IOConstants.TRUE)
        {
            return;
        }

        foreach (SP_BlastFurnace_ModeButton smb in list_modeButtons)
        {
            if (!smb.relatedModeTemplate.isResearched())
            {
                smb.gameObject.SetActive(false);
            }
            else
            {
                smb.gameObject.SetActive(true);
            }
        }

        this.modeSelectFrame.SetActive(true);
    }

    public void onClick_closeModeSelectFrame()
    {
        this.modeSelectFrame.SetActive(false);
    }

    /// <summary>
    /// This handler and the next switch the disabled view between its module tab and its stats tab.
    /// </summary>
    public void onClick_setDisabledSubContainer_moduleOverview()
    {
        this.subContainer_disabled_moduleOverview.SetActive(true);
        this.subContainer_disabled_statsOverview.SetActive(false);
    }

    public void onClick_setDisabledSubContainer_statsOverview()
    {
        this.subContainer_disabled_moduleOverview.SetActive(false);
        this.subContainer_disabled_statsOverview.SetActive(true);
    }
}
