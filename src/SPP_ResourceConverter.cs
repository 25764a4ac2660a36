/*
 * Drives the in-world screen panel of a modular resource converter. Each updatePanel call polls
 * native state for the base entity, compares each polled value with a cached copy, and rewrites
 * only the UI parts whose inputs changed. Speed, on/off and entity-flag changes all set one local
 * flag, so the operating-stats text is rebuilt at most once, at the end of the poll. The
 * power-control module id selects the template that decides whether the solid fuel sub-panel is
 * shown and which configuration data is written. The toggle and power-grid click handlers act on
 * ids and state cached by the last successful poll, so they do nothing before one.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class SPP_ResourceConverter : ScreenPanelProfile_Native
{
    public GameObject container_enabled;
    public GameObject container_disabled;
    public UIText uiText_speedModifiers;
    public UIText uiText_adjacencyBonusExplanation;
    public UIText uiText_moduleOverview;
    public UIText uiText_operatingOverview;
    public UIText uiText_conversionRate;

    public Image uiImage_conversionRate;
    public Button uiButton_adjacencyBonusHelp;
    public GameObject container_adjacencyBonus;
    public UIText uiText_adjacencyBonusHelperFrame;

    public SP_FuelMgrSolid fuelMgrSolid;
    public UIText uiText_fuelMgrHeader;

    /// <summary>
    /// Starts at byte.MaxValue, which is neither 0 nor 1, so onClick_toggleResourceConverter
    /// ignores clicks until updatePanel has stored a real on/off state.
    /// </summary>
    private byte _cache_lastState = byte.MaxValue;
    /// <summary>
    /// These caches start at their type's maximum so the first successful poll differs from them
    /// and fills each UI part once.
    /// </summary>
    private long _cache_speedBonus_modules = long.MaxValue;
    private long _cache_powerReductionBonus_adjacency = long.MaxValue;
    private byte _cache_enabledState = byte.MaxValue;
    /// <summary>
    /// Hash handed to the native module-count call; the overview text is rebuilt only when that
    /// call returns true, and the returned hash is stored here then.
    /// </summary>
    private ulong _cache_lastHash = ulong.MaxValue;
    /// <summary>
    /// Created on the first successful poll with one slot per entry of the base template's
    /// modularBuildingLimits, then refilled in place by the native call.
    /// </summary>
    private int[] moduleCountArray;
    private long _cache_conversionRate = long.MaxValue;

    private short _cache_baseEntityFlags = short.MaxValue;

    /// <summary>
    /// Copies of ids from the last poll, read by the click handlers; a value of 0 makes the
    /// matching handler return without doing anything.
    /// </summary>
    private ulong _cache_relatedBaseEntityId;
    private ulong _cache_pcmModuleId;
    /// <summary>
    /// Template of the power-control module, or null when there is no module or its lookup failed;
    /// it decides each poll whether the solid fuel sub-panel is refreshed.
    /// </summary>
    private BuildableObjectTemplate _cache_pcmModuleBOT;

    /// <summary>
    /// Runs the base setup first, then initialises the solid fuel sub-panel without data if one is
    /// assigned, and hides the adjacency help frame.
    /// </summary>
    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);

        if (fuelMgrSolid != null)
        {
            fuelMgrSolid.init(null);
        }

        container_adjacencyBonus.SetActive(false); //Make sure it's hidden at the start.
    }

    /// <summary>
    /// Called repeatedly; each block compares polled data with its cache, touches the UI only on a
    /// change, and then stores the new value.
    /// </summary>
    public override void updatePanel()
    {
        ////////////////////////
        ////GET POLLING DATA///
        //////////////////////
        ResourceConverterPollingUpdateData t_data = new ResourceConverterPollingUpdateData();
        // If the native query reports failure the whole poll is skipped, leaving every cache and
        // UI element as it was.
        if (ResourceConverterBaseGO.resourceConverterEntity_queryPollingData(relatedBaseEntityId, ref t_data) == IOBool.iofalse) return;

        ////////////////////////////
        ////INIT CACHE IF NULL///
        //////////////////////////
        if (moduleCountArray == null) moduleCountArray = new int[relatedBaseBOT.modularBuildingLimits.Length];

        ////////////////////////////////////////////////////////////
        ////PANEL BUTTONS: REFRESH DATA WITH GENERIC SCREEN PANEL///
        //////////////////////////////////////////////////////////
        refreshGenericScreenPanelData(t_data.genericData);

        ////////////////////////////////
        ////CACHE RELATED BASE DATA///
        //////////////////////////////
        _cache_relatedBaseEntityId = relatedBaseEntityId;

        /////////////////////////////
        ////CHECK: PGM MODULE ID///
        ///////////////////////////
        if (_cache_pcmModuleId != t_data.pgmModuleId)
        {
            // A module id of 0 means no power-control module is attached, so the cached template
            // is cleared.
            if (t_data.pgmModuleId == 0) _cache_pcmModuleBOT = null;
            else
            {
                // The template is resolved in two steps: the native general data gives the
                // template id, which the template manager maps to a template.
                BuildableEntity.BuildableEntityGeneralData _cache = new BuildableEntity.BuildableEntityGeneralData();
                // Cleared first so a failed lookup never leaves the previous module's template in
                // place.
                _cache_pcmModuleBOT = null;
                if (BuildingManager.buildingManager_getBuildableEntityGeneralData(t_data.pgmModuleId, ref _cache) == IOBool.iotrue)
                {
                    _cache_pcmModuleBOT = ItemTemplateManager.getBuildableObjectTemplate(_cache.buildableObjectTemplateId);
                }
                // After this log the code carries on, and a null template is treated as having no
                // fuel manager.
                if (_cache_pcmModuleBOT == null) Debug.LogError("SPP_ResourceConverter.updatePanel: could not get PCM module BOT!");

                //IF the PCM has a fuel manager solid:
                if (_cache_pcmModuleBOT != null && _cache_pcmModuleBOT.hasFuelManagerSolid)
                {
                    //UI: Make sure the fuel manager is visible
                    uiText_fuelMgrHeader.gameObject.SetActive(true);
                    // Header and sub-panel are shown together so the fuel data refreshed near the
                    // end of updatePanel is visible.
                    fuelMgrSolid.gameObject.SetActive(true);

                    //shortly write override data to base bot so the player connot toggle, see power, or remove dependency to grid.
                    setConfigurationData(relatedBaseBOT.spp_showToggleButton, false, true, true);
                }
                else
                {
                    //UI: Make sure the fuel manager is not visible
                    uiText_fuelMgrHeader.gameObject.SetActive(false);
                    fuelMgrSolid.gameObject.SetActive(false);

                    //Set it back to BOT-data generated state
                    setConfigurationData(relatedBaseBOT.spp_showToggleButton, relatedBaseBOT.spp_showPowerButton, relatedBaseBOT.spp_disablePowerCheck, relatedBaseBOT.spp_disableGridCheck);
                }
            }
            // Stored only after the work above, so the lookup, the visibility switch and the
            // configuration write run once per change of module id, not on every poll.
            _cache_pcmModuleId = t_data.pgmModuleId; //cache, to avoid for-looping
        }

        // Collects every reason to rebuild the operating-stats text so it is built at most once
        // per poll.
        bool _cache_anythingChanged = false;

        /////////////////////////////
        ////CHECK: BASE ENTITY FLAGS///
        ///////////////////////////
        if (_cache_baseEntityFlags != t_data.baseEntityFlags)
        {
            _cache_anythingChanged = true; //UI: refresh op stats
            _cache_baseEntityFlags = t_data.baseEntityFlags;
        }

        /////////////////////
        ////CHECK: SPEED///
        ///////////////////
        if (_cache_speedBonus_modules != t_data.speedBonus_modules
            || _cache_powerReductionBonus_adjacency != t_data.powerReductionBonus_adjacency)
        {
            //UI: Update speed modifiers text
            string _speedModifiers = PoMgr._po("SPP_RESOURCE_CONVERTER_SPEED", "Speed: {0}%", ((10000 + t_data.speedBonus_modules) * 100).toFPM(0));

            //add power reduction if existing
            if (relatedBaseBOT.resourceConverter_hasAdjacencyBonus)
            {
                // Like the speed line above, the value is multiplied by 100 before toFPM(0), with
                // 10000 meaning 100% in this file: a speed bonus of 2500 shows as Speed: 125% and
                // a reduction of 1500 as -15%.
                _speedModifiers += "\n" + PoMgr._po("SPP_RESOURCE_CONVERTER_REDUCED_POWER_CONSUMPTION", "Reduced power consumption: -{0}%", (t_data.powerReductionBonus_adjacency * 100).toFPM(0));
                // The explanation and helper texts depend only on template data but are written
                // inside this change check, so they are set on the first poll and whenever a bonus
                // changes.
                uiText_adjacencyBonusExplanation.setText(PoMgr._po("SPP_RESOURCE_CONVERTER_ADJACENCY_BONUS_EXPLANATION", "Each fully adjacent and enabled building of the same type and orientation reduces power consumption by {0}%.", (relatedBaseBOT.resourceConverter_powerDecreasePerAdjacentResourceConverter_fpm * 100).toFPM(0)));
                uiText_adjacencyBonusHelperFrame.setText(PoMgr._po("SPP_RESOURCE_CONVERTER_ADJACENCY_BONUS_HELPER", "For the adjacency bonus to work, all buildings need the same orientation, they need to be placed in parallel (there must not be any offset) and they need to touch each other. Bonus works on both sides that do not have other modules attached. In the image you can see a bird's eye perspective of three Hot Air Stoves with working adjacency bonuses."));
                // The help button that opens container_adjacencyBonus is offered only for
                // templates that have an adjacency bonus.
                uiButton_adjacencyBonusHelp.gameObject.SetActive(true);
            }
            else
            {
                // Without an adjacency bonus the explanation is blanked and the help button
                // hidden; the helper frame text is left as it was.
                uiText_adjacencyBonusExplanation.setText("");
                uiButton_adjacencyBonusHelp.gameObject.SetActive(false);
            }

            uiText_speedModifiers.setText(_speedModifiers);

            // A speed change forces a stats rebuild only while the converter is on; while it is
            // off the rebuild waits for the switch-on below, which always sets the flag.
            if (t_data.genericData.isEnabled_b() == 1) _cache_anythingChanged = true; //UI: refresh op stats

            _cache_speedBonus_modules = t_data.speedBonus_modules; //cache data
            _cache_powerReductionBonus_adjacency = t_data.powerReductionBonus_adjacency; //cache data
        }

        /////////////////////////////
        ////CHECK: ON / OFF STATE///
        ///////////////////////////
        if (_cache_enabledState != t_data.genericData.isEnabled_b())
        {
            // Switching on forces the stats rebuild, which covers any speed change skipped while
            // off; switching off only swaps the two containers.
            if (t_data.genericData.isEnabled_b() == 1)
            {
                _cache_anythingChanged = true; //UI: refresh op stats

                container_enabled.SetActive(true);
                container_disabled.SetActive(false);
            }
            else
            {
                container_enabled.SetActive(false);
                container_disabled.SetActive(true);
            }

            _cache_enabledState = t_data.genericData.isEnabled_b(); //cache data
        }

        // While off the panel shows the module overview and while on the live conversion rate;
        // only the one being shown is updated.
        if (t_data.genericData.isEnabled_b() == 0)
        {
            //UI: update module overview
            ulong t_hash = 0;
            // The last known hash is passed in, and the overview string is regenerated only when
            // the call returns true, so it isn't rebuilt on every poll.
            if (ModularEntityBaseManager.modularEntityBase_populateModuleCountArray(relatedBaseEntityId, moduleCountArray, moduleCountArray.Length, _cache_lastHash, ref t_hash) == IOBool.iotrue)
            {
                _cache_lastHash = t_hash; //cache
                uiText_moduleOverview.setText(ModularEntityBaseManager.generateModuleOverviewString(relatedBaseBOT, moduleCountArray));
            }
        }
        else
        {
            //UI: update process percentage
            if(t_data.conversionRate != _cache_conversionRate)
            {
                // The conversion rate uses 10000 as full, so a rate of 7500 fills the image to
                // 0.75 and is shown as 75%.
                uiImage_conversionRate.fillAmount = t_data.conversionRate / 10000f;
                uiText_conversionRate.setText((t_data.conversionRate * 100).toFPM(0) + "%");
                _cache_conversionRate = t_data.conversionRate;
            }
        }

        ////////////////////////////////////
        ////UPDATE FUEL MGR SOLID PANEL//////
        //////////////////////////////////
        if (_cache_pcmModuleBOT != null && _cache_pcmModuleBOT.hasFuelManagerSolid)
        {
            // Refreshed on every poll, with no change check, as long as the cached module template
            // has a solid fuel manager.
            fuelMgrSolid.resfreshPanel(t_data.fuelMgrSolidData, null);
        }

        if (_cache_anythingChanged)
        {
            // Total speed is the base 10000 plus the module bonus; a bonus of 2500 gives 12500,
            // which scales the rates and the power below by 1.25.
            long t_totalSpeed = 10000 + t_data.speedBonus_modules;
            uiText_operatingOverview.setText(generateOperatingStatsText(relatedBaseBOT, t_totalSpeed, t_data.powerReductionBonus_adjacency, t_data.baseEntityFlags));
        }

        // Written on every successful poll so the toggle button always inverts the state last
        // seen.
        _cache_lastState = t_data.genericData.isEnabled_b();
    }

    /// <summary>
    /// Builds the stats text from template data: a max input section and a max output section when
    /// their template lists are non-empty, then max power usage, then a warning when flag bit 0 is
    /// set.
    /// </summary>
    private static string generateOperatingStatsText(BuildableObjectTemplate relatedBaseEntityBOT, long totalSpeed, long totalPowerReduction, byte baseEntityFlags)
    {
        //flush
        string t_str = "";

        //input rates:
        if (relatedBaseEntityBOT.resourceConverter_input_elemental_templates.Length > 0)
        {
            t_str += PoMgr._po("SPP_RESOURCE_CONVERTER_MAX_INPUT_RATES", "Max Input Rates") + "\n";

            foreach (var t_kvp in relatedBaseEntityBOT.resourceConverter_input_elemental_templates)
            {
                // Each template rate is scaled by the total speed and then multiplied by 60 to
                // give the per-minute figure in the text.
                t_str += PoMgr._po("SPP_RESOURCE_CONVERTER_MAX_INPUT_RATES_VALUES", "{0}: {1}/min", t_kvp.Key.name, (t_kvp.Value.fpm_mul_r(totalSpeed) * 60).toLiter()) + "\n";
            }
        }
        //output rates:
        if (relatedBaseEntityBOT.resourceConverter_output_elemental_templates.Length > 0)
        {
            t_str += "\n" + PoMgr._po("SPP_RESOURCE_CONVERTER_MAX_OUTPUT_RATES", "Max Output Rates") + "\n";

            foreach (var t_kvp in relatedBaseEntityBOT.resourceConverter_output_elemental_templates)
            {
                t_str += PoMgr._po("SPP_RESOURCE_CONVERTER_MAX_OUTPUT_RATES_VALUES", "{0}: {1}/min", t_kvp.Key.name, (t_kvp.Value.fpm_mul_r(totalSpeed) * 60).toLiter()) + "\n";
            }
        }

        //power usage:
        t_str += "\n" + PoMgr._po("SPP_RESOURCE_CONVERTER_MAX_POWER_USAGE", "Max Power Usage") + "\n";
        // Power is scaled twice, by total speed and by 10000 minus the adjacency reduction: speed
        // 12500 with reduction 2000 gives the base power times 1.25 times 0.8, which is 1.0.
        t_str += (relatedBaseEntityBOT.resourceConverter_powerConsumption_kjPerSec_fpm.fpm_mul_r(totalSpeed).fpm_mul_r(10000 - totalPowerReduction)).toKiloWatt(0, 1, 2, true);

        //entity flags:
        if ((baseEntityFlags & 1) == 1)
        {
            // Only bit 0 of the flags is read here; other bits leave this text unchanged, though
            // any flag change still triggers a rebuild.
            t_str += "\n\n<color=#ff8000>" + PoMgr._po("SPP_RESOURCE_CONVERTER_NOT_ALL_CONNECTIONS_HAVE_FILTER", "Warning: Not all pipe-connections have a set filter.") + "</color>";
        }

        //return
        return t_str;
    }

    /// <summary>
    /// Needs a 0/1 state and a non-zero base id from an earlier poll, then queues a lockstep event
    /// asking for the opposite state: a cached 1 sends false and a cached 0 sends true.
    /// </summary>
    public void onClick_toggleResourceConverter()
    {
        //sanity checks
        if (_cache_lastState != 1 && _cache_lastState != 0) return;
        if (_cache_relatedBaseEntityId == 0) return;

        GameRoot.addLockstepEvent(new ModularBuildingSetStateEvent(GameRoot.getClientCharacter().usernameHash, _cache_relatedBaseEntityId, _cache_lastState == 1 ? false : true));
    }

    /// <summary>
    /// A module id of 0 means either no power-control module or no poll yet, so no frame is opened.
    /// </summary>
    public override void onClick_togglePowerGridFrame()
    {
        //check for init
        if (_cache_pcmModuleId == 0) return;

        PowerGridFrame.showFrame(_cache_pcmModuleId);
    }

    /// <summary>
    /// Opens the adjacency help frame that init hides; the close handler below hides it again, and
    /// neither uses polled data.
    /// </summary>
    public void onClick_showAdjacencyBonusFrame()
    {
        container_adjacencyBonus.SetActive(true);
    }

    public void onClick_closeAdjacencyBonusFrame()
    {
        container_adjacencyBonus.SetActive(false);
    }
}
