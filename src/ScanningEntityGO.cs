/*
 * Polls a scanning entity's native state and turns it into one on/off flag and a power level for
 * the modular base's spawned objects. Nothing is pushed to them unless the poll succeeds.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class ScanningEntityGO : BuildableObjectGO, IHasModularEntityBaseManager, IHasScreenPanelManager, IHasNativePollingUpdate {

    #region Components
    public ScreenPanelManager _screenPanelManager;
    public ModularEntityBaseManager _modularEntityBaseManager;

    public ScreenPanelManager ScreenPanelManager => _screenPanelManager;
    public ModularEntityBaseManager ModularEntityBaseManager => _modularEntityBaseManager;
    #endregion

    public override void init(int render_mode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(render_mode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }

    private ScanningEntityPollingUpdateData queryData = new ScanningEntityPollingUpdateData();
    [DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)] public static extern IOBool scanningEntity_queryPollingData(ulong entityId, ref ScanningEntityPollingUpdateData data);
    public void nativePollingUpdate() {
        if (scanningEntity_queryPollingData(relatedEntityId, ref queryData) == IOBool.iofalse) 
            return;

        machineUpdates();
    }
    private void machineUpdates() {
        // First step: power is available if either the pole grid state or the energy grid state is
        // anything other than Off.
        bool isOn = queryData.genericData.poleGridState != (byte)GridConnectionState.Off || queryData.genericData.energyGridState != (byte)GridConnectionState.Off;
        // The machine also has to be enabled, and currentChunkBeingScanned must not be
        // ulong.MaxValue. For example, a powered and enabled scanner with that value counts as
        // off.
        isOn = queryData.genericData.isEnabled_b().IsTrue() && isOn && queryData.currentChunkBeingScanned != ulong.MaxValue;

        // Only two levels are used: 1 when on and 0 when off.
        float powerLevel = (isOn) ? 1 : 0;
        ModularEntityBaseManager.container_spawnedGOs.machineUpdates(isOn, powerLevel);
    }
}
