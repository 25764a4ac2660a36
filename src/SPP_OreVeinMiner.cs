/*
 * Shows an ore vein miner's screen panel: three pooled item slots for its output buffer, a status
 * line, a stats line and a core-mining explanation. init takes the slots from the pool and
 * OnDestroy returns them. Each successful poll refreshes the three slots every time. It rebuilds
 * the status line only when the mining step, the error state or the enabled flag changed, and it
 * rebuilds the stats and core-mining texts on the first poll and whenever the ore mined in the
 * last minute changes. The two click handlers open the item buffer inventory or queue a quick-take
 * lockstep event.
 */
using RENMETIX;
using CubeInterOp;
using UnityEngine;

public class SPP_OreVeinMiner : ScreenPanelProfile_Native
{
    public GameObject slotContainer_miningInventory;

    public UIText uiText_statusText;
    public UIText uiText_statsText;
    public UIText uiText_coreMiningText;

    /// <summary>
    /// Exactly three slots, one per buffer record the polling call fills.
    /// </summary>
    private ScreenPanel_ItemSlot[] itemSlots_inventory = new ScreenPanel_ItemSlot[3];

    private bool _cache_statsTextGenerated;

    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);

        // Each slot is taken from the shared pool, parented without keeping its world position,
        // and styled for a row of three.
        for (uint i = 0; i < 3; i++)
        {
            this.itemSlots_inventory[i] = GameRoot.getSppItemSlotSingleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlot>();
            this.itemSlots_inventory[i].transform.SetParent(this.slotContainer_miningInventory.transform, false);
            this.itemSlots_inventory[i].applySlotStyleBasedOnRowItems(3);
        }
    }

    void OnDestroy()
    {
        // When the game is exiting to the main menu the pooled slots are not returned.
        if (GameRoot.ExitToMainMenuCalled) return;

        for (uint i = 0; i < 3; i++)
        {
            GameRoot.getSppItemSlotSingleTextObjectPool().returnObject(this.itemSlots_inventory[i].gameObject);
        }
    }

    /// <summary>
    /// Mirrors the byte miningStepState from polling; a value outside these members falls to the
    /// default branch of the status switch.
    /// </summary>
    public enum MiningStepState : byte
    {
        None = 0,
        HasBlocksToMine = 1,
        MiningIsBlocked = 2,
        StepIsEmpty = 3,

        HasReachedMaxMiningRange = 4,
        CoreMiningMode = 5,
    }

    /// <summary>
    /// Read from the polled errorState and consulted only when the step state is MiningIsBlocked.
    /// </summary>
    public enum ErrorState : byte
    {
        None = 0,
        BlockedByBuildableEntity = 1,
        BlockedByBuildableEntityWorldDecor = 2,
        BlockedByPowerLine = 3,
        BlockedByReservedArea = 4,
        BlockedByBuildingPart = 5,
        BlockedByIndestructibleTerrain = 6,
        BlockedByReservoir = 7,
        BlockedByRegularOre = 8
    }

    /// <summary>
    /// The caches start at byte.MaxValue and int.MaxValue so the first poll normally takes the
    /// refresh paths; the stats text also has its own generated flag, so it is built even if the
    /// first polled count equals int.MaxValue.
    /// </summary>
    private byte _cache_miningStepState = byte.MaxValue;
    private byte _cache_errorState = byte.MaxValue;
    private byte _cache_isMachineEnabled = byte.MaxValue;
    private int _cache_oreMinedLastMinute = int.MaxValue;

    public override unsafe void updatePanel()
    {
        OreVeinMinerPollingUpdateData pollingUpdateData = new OreVeinMinerPollingUpdateData();
        // A new three-element array is allocated on every call, and the native query fills it with
        // one record per inventory slot.
        ItemBufferPollingUpdateData[] itemBufferPollingUpdateData = new ItemBufferPollingUpdateData[3];
        if (OreVeinMinerGO.oreVeinMinerEntity_queryPollingData(this.relatedEntityId, ref pollingUpdateData, itemBufferPollingUpdateData, (uint)itemBufferPollingUpdateData.Length) == IOBool.iotrue)
        {
            this.refreshGenericScreenPanelData(pollingUpdateData.genericData);

            // The item slots are updated on every successful poll, with no change check.
            for (uint i = 0; i < 3; i++)
            {
                this.itemSlots_inventory[i].slotUpdateNative(itemBufferPollingUpdateData[i]);
            }

            // Turning the machine on or off rebuilds the status even when the step and error
            // states are unchanged.
            if (
                this._cache_miningStepState != pollingUpdateData.miningStepState
                || this._cache_errorState != pollingUpdateData.errorState
                || this._cache_isMachineEnabled != pollingUpdateData.genericData.isEnabled_b())
            {
                // A disabled machine always shows the shut-down text, whatever its step and error
                // states.
                if (pollingUpdateData.genericData.isEnabled_b() == 1)
                {
                    MiningStepState miningStepState = (MiningStepState)pollingUpdateData.miningStepState;
                    ErrorState errorState = (ErrorState)pollingUpdateData.errorState;

                    switch (miningStepState)
                    {
                        // An empty step and no step both read as waiting.
                        case MiningStepState.StepIsEmpty:
                        case MiningStepState.None:
                            {
                                this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_WAITING", "Status: Waiting."));
                                break;
                            }
                        case MiningStepState.HasBlocksToMine:
                            {
                                this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_HAS_BLOCKS_TO_MINE", "Status: Mining ore vein blocks towards core."));
                                break;
                            }
                        case MiningStepState.MiningIsBlocked:
                            {
                                // Only a blocked step looks at the error state to name the
                                // obstacle; ErrorState.None still reports a general block.
                                switch (errorState)
                                {
                                    case ErrorState.None:
                                        {
                                            this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_MINING_BLOCKED", "Status: Mining is blocked."));
                                            break;
                                        }
                                    case ErrorState.BlockedByBuildableEntity:
                                        {
                                            this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_BLOCKED_BY_BUILDING", "Status: Mining is blocked by buildings."));
                                            break;
                                        }
                                    case ErrorState.BlockedByBuildableEntityWorldDecor:
                                        {
                                            this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_BLOCKED_BY_WORLD_DECOR", "Status: Mining is blocked by vegetation."));
                                            break;
                                        }
                                    case ErrorState.BlockedByPowerLine:
                                        {
                                            this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_BLOCKED_BY_POWERLINE", "Status: Mining is blocked by powerlines."));
                                            break;
                                        }
                                    case ErrorState.BlockedByReservedArea:
                                        {
                                            this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_BLOCKED_BY_RESERVED_AREA", "Status: Mining is blocked by an area that has been reserved by another building."));
                                            break;
                                        }
                                    case ErrorState.BlockedByBuildingPart:
                                        {
                                            this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_BLOCKED_BY_BUILDING_PART", "Status: Mining is blocked by building blocks."));
                                            break;
                                        }
                                    case ErrorState.BlockedByIndestructibleTerrain:
                                        {
                                            this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_BLOCKED_BY_INDESTRUCTIBLE_TERRAIN", "Status: Mining is blocked by indestructible terrain."));
                                            break;
                                        }
                                    case ErrorState.BlockedByReservoir:
                                        {
                                            this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_BLOCKED_BY_RESERVOIR", "Status: Mining is blocked by a liquid reservoir."));
                                            break;
                                        }
                                    case ErrorState.BlockedByRegularOre:
                                        {
                                            this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_BLOCKED_BY_REGULAR_ORE", "Status: Mining is blocked by regular ore."));
                                            break;
                                        }
                                    default:
                                        {
                                            Debug.LogError("SPP_OreVeinMiner.updatePanel: MISSING IMPLEMENTATION (error state)!");
                                            break;
                                        }
                                }
                            }
                            break;
                        case MiningStepState.HasReachedMaxMiningRange:
                            {
                                this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_HAS_REACHED_MAX_MINING_RANGE", "Status: Has reached maximum mining range."));
                                break;
                            }
                        case MiningStepState.CoreMiningMode:
                            {
                                // lacks mining fluid?
                                if (pollingUpdateData.coreMiningModeLacksMiningFluid == 1)
                                {
                                    this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_LACKS_MINING_FLUID", "Status: Missing fracking liquid for ore vein core mining."));
                                }
                                else
                                {
                                    this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_MINING_ORE_VEIN_CORE", "Status: Mining ore vein core, has sufficient fracking liquid."));
                                }
                            }
                            break;
                        default:
                            {
                                Debug.LogError("SPP_OreVeinMiner.updatePanel: MISSING IMPLEMENTATION!");
                                break;
                            }
                    }
                }
                else
                {
                    this.uiText_statusText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_DISABLED", "Status: Machine is shut down."));
                }

                // The caches are updated only inside this branch, after the status text was set.
                this._cache_miningStepState = pollingUpdateData.miningStepState;
                this._cache_errorState = pollingUpdateData.errorState;
                this._cache_isMachineEnabled = pollingUpdateData.genericData.isEnabled_b();
            }

            // On the first pass the generated flag is false, so the texts are built even when the
            // polled count matches the cache.
            if (!this._cache_statsTextGenerated || this._cache_oreMinedLastMinute != pollingUpdateData.oreMinedLastMinute)
            {
                // A null template leaves the vein name empty and the fluid consumption at 0.
                OreVeinTemplate oreVeinTemplate = ItemTemplateManager.getOreVeinTemplateById(pollingUpdateData.oreVeinTemplateId);

                // Mining speed is fpm_div_r of a fixed constant by the building's ticksPerOre
                // fixed-point value, shown with two decimals; the count mined last minute is shown
                // as polled.
                this.uiText_statsText.setText(
                    PoMgr._po("SPP_ORE_VEIN_MINER_STATS", "Vein: {0}\nMining speed: {1}/min\nMined last minute: {2}", 
                    oreVeinTemplate == null ? "" : oreVeinTemplate.mineableBlockType.name,
                    FixedPointMath.fpm_div_r(36000000L, this.relatedBOT.oreVeinMiner_ticksPerOre_fpm).toFPM(2),
                    pollingUpdateData.oreMinedLastMinute));

                // The consumption figure is the vein's liters per minute per miner, converted with
                // toLiter.
                this.uiText_coreMiningText.setText(PoMgr._po("SPP_ORE_VEIN_MINER_TXT_CORE", "Once all mineable ore has been mined, the ore vein miner may continue to mine endlessly at the Ore Vein Core as long as a fracking tower is pumping fracking liquid into the vein.\n\nCore mining fracking liquid consumption: {0}/m", (oreVeinTemplate == null ? (object)0 : oreVeinTemplate.requiredMiningFluid_literPerMinutePerMiner.toLiter())));

                this._cache_statsTextGenerated = true;
                this._cache_oreMinedLastMinute = pollingUpdateData.oreMinedLastMinute;
            }
        }
    }

    public void onClick_manageInventory()
    {
        // Opens the item buffer inventory view for this miner's entity.
        InventoryFrame.viewItemBufferModule(this.relatedEntityId);
    }

    public void onClick_quickTake()
    {
        // Quick-take is not done locally; it is queued as a lockstep event carrying the client
        // character and this entity id.
        GameRoot.addLockstepEvent(new ItemQuickTakeEntityEvent(GameRoot.getClientCharacter(), this.relatedEntityId));
    }
}
