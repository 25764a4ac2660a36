using System;
using Unity.Collections;
using UnityEngine;
using System.Runtime.InteropServices;

/** @brief Component on a prefab GameObject client side to sync with the underlying server-side machine and ResearchEntity */
public class ResearchEntityGO : BuildableObjectGO, IHasScreenPanelManager {

    public const int MAX_SCIENCE_ITEM_COUNT = 12;
    public ScreenPanelManager _screenPanelManager;
    public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }

    /** @brief Unity data interface for polling game engine for visuals to show on Unity for ResearchEntity */
    private ResearchEntityPollingUpdateData queryData = new ResearchEntityPollingUpdateData();
    [DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)] public static extern IOBool researchEntity_queryPollingData(UInt64 entityId, ref ResearchEntityPollingUpdateData data, CubeInterOp.ItemBufferPollingUpdateData[] itemBufferPollingData, uint itemBufferPollingDataArraySize);

    public void nativePollingUpdate() {

        // Null with size 0 means no item buffer data is requested.
        if (researchEntity_queryPollingData(this.relatedEntityId, ref this.queryData, null, 0) == IOBool.iofalse) {
            return;
        }


        this.machineUpdates();
    }

    private void machineUpdates() {

    }
}
