/*
 * Drives the screen panel of a modular scanning building. Each poll reads native scanner data for
 * the base entity and updates the progress bar, a status block with range, speed and power, the
 * seconds-per-chunk line, the current scan target and the module overview, each only when its
 * cached inputs differ. The module overview is checked only in a poll where the scan parameters
 * changed. The on/off state and the power-control module id cached here are what the two click
 * handlers act on.
 */
using UnityEngine;
using UnityEngine.UI;

public class SPP_ScanningEntity : ScreenPanelProfile_Native
{
    public UIText uiText_status;
    public Image uiImage_progress;
    public UIText uiText_currentAction;
    public UIText uiText_secondsPerChunk;

    public UIText uiText_moduleOverview;

    private byte _cache_lastState = byte.MaxValue;
    /// <summary>
    /// Starts at 500, outside the 0 to 1 range an image fill uses, so the first poll always sets
    /// the bar.
    /// </summary>
    private float _cache_progress = 500; //init state.
    /// <summary>
    /// ulong.MaxValue itself means no chunk is being scanned, so the start value sits one below it
    /// and still differs from the first poll.
    /// </summary>
    private ulong _cache_currentChunkBeingScanned = ulong.MaxValue - 1; //init state. Impossible value
    /// <summary>
    /// The remaining caches start at their maximum for the same reason: the first poll fills every
    /// section.
    /// </summary>
    private byte _cache_hasReachedMaxRange = byte.MaxValue;
    private int _cache_totalScanRange = int.MaxValue;
    private long _cache_scanSpeedMultiplier_fpm = long.MaxValue;
    private long _cache_powerCostMultiplier_fpm = long.MaxValue;
    /// <summary>
    /// Sized on the first poll from the base template's modularBuildingLimits and refilled in place
    /// by the native call.
    /// </summary>
    private int[] moduleCountArray;
    private ulong _cache_lastHash = ulong.MaxValue;

    private ulong _cache_relatedBaseEntityId;
    private ulong _cache_pcmModuleId;
    private BuildableObjectTemplate _cache_pcmModuleBOT;

    public override void updatePanel()
    {
        ////////////////////////
        ////GET POLLING DATA///
        //////////////////////
        ScanningEntityPollingUpdateData t_data = new ScanningEntityPollingUpdateData();
        // A failed native query returns before any cache or UI element changes.
        if (ScanningEntityGO.scanningEntity_queryPollingData(relatedBaseEntityId, ref t_data) == IOBool.iofalse) return;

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
        ////CHECK: PCM MODULE ID///
        ///////////////////////////
        if (_cache_pcmModuleId != t_data.pgmModuleId)
        {
            // A module id of 0 clears the template; otherwise it is resolved through the native
            // general data and the template manager, and a miss is only logged.
            if (t_data.pgmModuleId == 0) _cache_pcmModuleBOT = null;
            else
            {
                BuildableEntity.BuildableEntityGeneralData _cache = new BuildableEntity.BuildableEntityGeneralData();
                if (BuildingManager.buildingManager_getBuildableEntityGeneralData(t_data.pgmModuleId, ref _cache) == IOBool.iotrue)
                {
                    _cache_pcmModuleBOT = ItemTemplateManager.getBuildableObjectTemplate(_cache.buildableObjectTemplateId);
                }
                if (_cache_pcmModuleBOT == null) Debug.LogError("SPP_ScanningEntity.updatePanel: could not get PCM module BOT!");
            }
            // Stored after the lookup so it runs once per change of module id.
            _cache_pcmModuleId = t_data.pgmModuleId; //cache, to avoid for-looping
        }

        /////////////////////////////
        ////CHECK: OP/STOP STATE///
        ///////////////////////////
        _cache_lastState = t_data.genericData.isEnabled_b(); //cache data

        ////////////////////////////////////
        ////UPDATE: SCANNING PROGRESS BAR///
        //////////////////////////////////
        if(!Mathf.Approximately(_cache_progress, t_data.uiProgress))
        {
            // The Mathf.Approximately check above skips rewrites for tiny float differences; the
            // value goes to fillAmount unscaled.
            uiImage_progress.fillAmount = t_data.uiProgress;
            _cache_progress = t_data.uiProgress; //cache data
        }

        bool changedParameters = false;
        //////////////////////////////////
        ////UPDATE: SCANNING PARAMETERS///
        ////////////////////////////////
        if(_cache_totalScanRange != t_data.totalScanRange
            || _cache_scanSpeedMultiplier_fpm != t_data.scanSpeedMultiplier_fpm
            || _cache_powerCostMultiplier_fpm != t_data.powerCostMultiplier_fpm)
        {
            string t_str = "";

            t_str += PoMgr._po("POT_SPP_SCANNING_ENTITY_STATUS_RANGE", "Scan Range: {0} Chunks (in each direction)", t_data.totalScanRange);
            // Multipliers use 10000 as 100%, so a scan speed multiplier of 15000 shows as 150%.
            t_str += "\n" + PoMgr._po("POT_SPP_SCANNING_ENTITY_STATUS_SPEED", "Scan Speed: {0}%", Mathf.RoundToInt(t_data.scanSpeedMultiplier_fpm * 100f / 10000f));
            // The power figure is the template consumption scaled by the power cost multiplier,
            // followed by that multiplier as a percent.
            t_str += "\n" + PoMgr._po("POT_SPP_SCANNING_ENTITY_STATUS_PWR", "Power Consuption: {0} ({1}%)", relatedBaseBOT.energyConsumptionKW_fpm.fpm_mul_r(t_data.powerCostMultiplier_fpm).toKiloWatt(0, 1, 2, true), Mathf.RoundToInt(t_data.powerCostMultiplier_fpm * 100f / 10000f));

            uiText_status.setText(t_str);

            float seconds_per_chunk = (float)relatedBaseBOT.scanningEntity_secondsPerChunk;
            // Dividing by the speed factor shortens the time: 10 s with a multiplier of 20000
            // (factor 2) gives 5 s, rounded to one decimal; a multiplier of 0 gives infinity under
            // float division.
            seconds_per_chunk /= t_data.scanSpeedMultiplier_fpm / 10000f;
            uiText_secondsPerChunk.setText(PoMgr._po("POT_SPP_SCANNING_ENTITY_S_PER_C", "{0} seconds per chunk", System.Math.Round((double)seconds_per_chunk, 1)));

            _cache_totalScanRange = t_data.totalScanRange; //cache data
            _cache_scanSpeedMultiplier_fpm = t_data.scanSpeedMultiplier_fpm;
            _cache_powerCostMultiplier_fpm = t_data.powerCostMultiplier_fpm;

            // Marks this poll so the module overview below is checked.
            changedParameters = true;
        }

        ////////////////////////////////
        ////UPDATE: SCANNING ACTION///
        //////////////////////////////
        if (_cache_currentChunkBeingScanned != t_data.currentChunkBeingScanned
            || _cache_hasReachedMaxRange != t_data.hasReachedMaxRange)
        {
            string t_str = "";

            // Three cases: a real chunk index is shown as coordinates, ulong.MaxValue without the
            // max-range flag means idle, and ulong.MaxValue with the flag set means every chunk in
            // range has been scanned.
            if (t_data.currentChunkBeingScanned != ulong.MaxValue)
            {
                int chunk_x, chunk_y; ChunkManager.getChunkCoordsFromChunkIdx(t_data.currentChunkBeingScanned, out chunk_x, out chunk_y);
                t_str += PoMgr._po("POT_SPP_SCANNING_ENTITY_ACTION", "Current scan target: Chunk ({0}|{1})", chunk_x, chunk_y);
            }
            else if (t_data.hasReachedMaxRange == 0)
            {
                t_str += PoMgr._po("POT_SPP_SCANNING_ENTITY_ACTION_NONE", "Current scan target: None");
            }
            else
            {
                t_str += PoMgr._po("POT_SPP_SCANNING_ENTITY_ACTION_ALL_CHUNKS_SCANNED", "Current scan target: None\n<color=red>Scanner scanned all chunks in range!</color>");
            }

            uiText_currentAction.setText(t_str);

            _cache_currentChunkBeingScanned = t_data.currentChunkBeingScanned; //cache data
            _cache_hasReachedMaxRange = t_data.hasReachedMaxRange; //cache data
        }

        // The overview is refreshed only when parameters changed in this poll and the native call,
        // given the last hash, returns true; the new hash is stored then.
        ulong t_hash = 0;
        //UI: update module overview
        if (changedParameters
            && ModularEntityBaseManager.modularEntityBase_populateModuleCountArray(relatedBaseEntityId, moduleCountArray, moduleCountArray.Length, _cache_lastHash, ref t_hash) == IOBool.iotrue)
        {
            _cache_lastHash = t_hash; //cache
            string testText = ModularEntityBaseManager.generateModuleOverviewString(relatedBaseBOT, moduleCountArray);
            uiText_moduleOverview.setText(testText);
        }
    }

    /// <summary>
    /// Ignores clicks until a poll has stored a 0/1 state and a non-zero base id, then queues a
    /// lockstep event requesting the opposite state.
    /// </summary>
    public void onClick_toggleScanningEntity()
    {
        //sanity checks
        if (_cache_lastState != 1 && _cache_lastState != 0) return;
        if (_cache_relatedBaseEntityId == 0) return;

        GameRoot.addLockstepEvent(new ModularBuildingSetStateEvent(GameRoot.getClientCharacter().usernameHash, _cache_relatedBaseEntityId, _cache_lastState == 1 ? false : true));
    }

    /// <summary>
    /// Does nothing while no power-control module id is cached.
    /// </summary>
    public override void onClick_togglePowerGridFrame()
    {
        //check for init
        if (_cache_pcmModuleId == 0) return;

        PowerGridFrame.showFrame(_cache_pcmModuleId);
    }
}
