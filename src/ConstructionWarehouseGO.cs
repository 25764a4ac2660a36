/*
 * Polls the native construction warehouse entity: nativePollingUpdate fills queryData by reference
 * from native code and continues to machineUpdates only when the native call reports true. A
 * second native entry point reads the current and maximum amount of one item template, with a flag
 * for whether it counts as material.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class ConstructionWarehouseGO : BuildableObjectGO,IHasScreenPanelManager, IHasNativePollingUpdate {
    /// <summary>
    /// One buffer reused for every poll, so no new data object is made per update.
    /// </summary>
    protected ConstructionWarehousePollingUpdateData queryData = new ConstructionWarehousePollingUpdateData();

    [DllImport("FoundryNative")]
    public static extern IOBool constructionWarehouseEntity_queryPollingData(ulong entityId, ref ConstructionWarehousePollingUpdateData data);

    [DllImport("FoundryNative")]
    public static extern void constructionWarehouseEntity_queryItemData(ulong entityId, ulong itemTemplateId, IOBool isMaterial, ref int out_amount, ref int out_maxAmount);

    public ScreenPanelManager _screenPanelManager;
    public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }

    public void nativePollingUpdate() {
        if (constructionWarehouseEntity_queryPollingData(relatedEntityId, ref queryData) == IOBool.iofalse) {
            return;
        }

        machineUpdates();
    }

    void machineUpdates() {

    }
}
