/*
 * Sales currency warehouse visual that exposes a screen panel manager. Each nativePollingUpdate
 * call reads the entity's state from the native engine into a reused struct, and machineUpdates
 * runs only after a successful read. init just forwards to the base class.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using Unity.Collections;


public class SalesCurrencyWarehouseGO : BuildableObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate {

    #region Components
    public ScreenPanelManager _screenPanelManager;
    public ScreenPanelManager ScreenPanelManager => _screenPanelManager;
    #endregion

    protected SalesCurrencyWarehousePollingUpdateData queryData = new SalesCurrencyWarehousePollingUpdateData();
    [DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)] public static extern IOBool salesCurrencyWarehouseEntity_queryPollingData(ulong entityId, ref SalesCurrencyWarehousePollingUpdateData data);

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }

    public void nativePollingUpdate() {
        // On failure machineUpdates is not called and queryData is not read further.
        if (salesCurrencyWarehouseEntity_queryPollingData(this.relatedEntityId, ref this.queryData) == IOBool.iofalse) {
            return;
        }

        this.machineUpdates();
    }

    /// <summary>
    /// Has no body, so a successful poll changes nothing visible.
    /// </summary>
    private void machineUpdates() {
    }
}
