/*
 * Shows a pump's power state by swapping materials. Each poll reads the pump's state from the
 * native engine, and only when that succeeds does machineUpdates turn the grid state and the
 * data-system flag into a material swap state.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class PumpGO: BuildableObjectGO, IHasFluidBoxManager, IHasNativePollingUpdate {
    #region Components
    public FluidBoxManager _fluidBoxManager;
    public MaterialSwapManager _materialSwapManager;

    public FluidBoxManager FluidBoxManager => _fluidBoxManager;

    
    public MaterialSwapManager MaterialSwapManager => _materialSwapManager;
    #endregion

    private PumpPollingUpdateData queryData = new PumpPollingUpdateData();
    [DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)] public static extern IOBool pumpEntity_queryPollingData(UInt64 entityId, ref PumpPollingUpdateData data);

    public void nativePollingUpdate() {
        if (pumpEntity_queryPollingData(this.relatedEntityId, ref this.queryData) == IOBool.iofalse) {
            return;
        }
        this.machineUpdates();
    }

    private void machineUpdates() {
        MaterialSwapManager.SwapState state = MaterialSwapManager.SwapState.Off;
        // The energy grid takes priority, and the pole grid is checked only when there is no
        // energy grid connection. A state of 1 gives Strained, 2 gives On, and any other value
        // leaves Off.
        if (this.template.hasEnergyGridConnection) {
            if (queryData.genericData.energyGridState == 1) state = MaterialSwapManager.SwapState.Strained;
            else if (queryData.genericData.energyGridState == 2) state = MaterialSwapManager.SwapState.On;
        }
        else if (this.template.hasPoleGridConnection) {
            if (queryData.genericData.poleGridState == 1) state = MaterialSwapManager.SwapState.Strained;
            else if (queryData.genericData.poleGridState == 2) state = MaterialSwapManager.SwapState.On;
        }
        // Applied after the grid mapping, so it overrides it. For example, energyGridState 2 with
        // isDisabledByDataSystem 1 ends as Off.
        if (queryData.isDisabledByDataSystem == 1) state = MaterialSwapManager.SwapState.Off;
        MaterialSwapManager.setMaterialStates(state);
    }


}
