/*
 * Transport drone port object. On each native polling update it queries the entity into the
 * protected queryData, which subclasses can read. It stops when the query fails and otherwise
 * calls machineUpdates, whose body here is empty. It also declares a native lookup for the last
 * target entity of a drone chosen by index.
 */
using System.Runtime.InteropServices;



public class TransportDronePortGO : BuildableObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate {
    /// <summary>
    /// Protected so derived classes can read the most recent polling data after nativePollingUpdate
    /// has filled it.
    /// </summary>
    protected TransportDronePortPollingUpdateData queryData;
    public ScreenPanelManager _screenPanelManager;
    public ScreenPanelManager ScreenPanelManager {
        get => _screenPanelManager;
    }

    [DllImport("FoundryNative", EntryPoint = "transportDronePortEntity_queryPollingData")]
    public static extern IOBool transportDronePortEntity_queryPollingData(ulong entityId, ref TransportDronePortPollingUpdateData data);

    [DllImport("FoundryNative", EntryPoint = "transportDronePortEntity_getLastTargetEntityId")]
    public static extern ulong transportDronePortEntity_getLastTargetEntityId(ulong entityId, int droneIdx);

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, UnityEngine.Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }

    public void nativePollingUpdate() {
        var result = transportDronePortEntity_queryPollingData(relatedEntityId, ref queryData);
        // A zero result means the query failed, so machineUpdates is skipped for this poll.
        if ((byte)result == 0) return;

        machineUpdates();
    }

    void machineUpdates() {
    }

} //End of class TransportDronePortGO
