/*
 * Shows a modular fluid tank's screen panel: an overview of its built modules, a state text with
 * capacities, and the tank's fluid slot. Each updatePanel polls the native tank entity and, only
 * on success, updates these three parts. The module overview is rebuilt only when the native
 * module count call reports a new hash, and the state text only when the number of tops or towers
 * changes.
 */
using RENMETIX;
using CubeInterOp;
using System.Runtime.CompilerServices;
using UnityEngine;

public class SPP_ModularFluidTank : ScreenPanelProfile_Native
{
    public UIText uiText_moduleOverview;
    public UIText uiText_state;
    public ScreenPanel_ItemSlotElemental elementalSlot;

    private int[] moduleCountArray;

    private long _cache_currentState = long.MaxValue;
    private ulong _cache_lastHash = ulong.MaxValue;

    public override unsafe void updatePanel()
    {
        ModularFluidTankPollingUpdateData pollingData = new ModularFluidTankPollingUpdateData();
        if (ModularFluidTankBaseGO.modularFluidTankEntity_queryPollingData(this.relatedEntityId, ref pollingData) == IOBool.iotrue)
        {
            this.refreshGenericScreenPanelData(pollingData.genericData);

            // lazy allocation save a few mega bytes memory allocation on startup
            if (this.moduleCountArray == null)
            {
                this.moduleCountArray = new int[this.relatedBaseBOT.modularBuildingLimits.Length];
            }

            ulong lastHash = 0;
            // The previous hash goes in and a new one comes back in lastHash; only when the call
            // returns iotrue is that hash kept and the overview text rebuilt from the filled
            // counts.
            if (ModularEntityBaseManager.modularEntityBase_populateModuleCountArray(this.relatedBaseEntityId, this.moduleCountArray, this.moduleCountArray.Length, this._cache_lastHash, ref lastHash) == IOBool.iotrue)
            {
                this._cache_lastHash = lastHash;
                this.uiText_moduleOverview.setText(ModularEntityBaseManager.generateModuleOverviewString(this.relatedBaseBOT, this.moduleCountArray));
            }

            // Both counts are packed into one key, so 2 tops and 5 towers give 200005; the
            // starting long.MaxValue forces the first build.
            long stateHash = pollingData.amountTops * 100000 + pollingData.amountTowers;
            if (this._cache_currentState != stateHash)
            {
                string text = "";
                // Zero tops means construction is unfinished, so a red underlined warning replaces
                // the total capacity line.
                if (pollingData.amountTops == 0)
                {
                    text += "<u><color=red>" + PoMgr._po("SPP_MODULAR_FLUID_TANK_NOT_OPERATIONAL", "Storage tank is not yet completed, finish construction site first.") + "</color></u>";
                }
                else
                {
                    text += PoMgr._po("SPP_MODULAR_FLUID_TANK_OPERATIONAL", "Storage tank is operational\n<u>Total capacity: {0}</u>", pollingData.fbData.capacity_l.toLiter());
                }

                text += "\n\n";

                text += PoMgr._po("SPP_MODULAR_FLUID_TANK_CAPACITY", "Base capacity: {0}\nCapacity increase per tower module: {1}", this.relatedBOT.modularFluidTank_baseFluidCapacity.toLiter(), this.relatedBOT.modularFluidTank_fluidCapacityPerTower.toLiter());
                this.uiText_state.setText(text);
                this._cache_currentState = stateHash;
            }

            // The fluid slot is refreshed on every successful poll, without a cache.
            this.elementalSlot.slotUpdateNative(pollingData.fbData);
        }
    }
}
