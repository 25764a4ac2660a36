/*
 * Client object for a drone transport building, exposing its screen panel and fluid box managers
 * together with native bindings that read and write the entity's state. Each nativePollingUpdate
 * call fills the queryData field through native code without requesting item buffer data, and it
 * calls machineUpdates only when the query succeeds. Station name, destination name and
 * load-condition changes are not applied directly. They travel as MessagePack lockstep events
 * whose processEvent forwards the data to the native setters when the event is processed.
 */
using MessagePack;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using static GameRoot;

public class DroneTransportGO : BuildableObjectGO, IHasScreenPanelManager, IHasFluidBoxManager, IHasNativePollingUpdate
{
    // ----------------------------------------
    // Constants
    // ----------------------------------------
    public static uint MAX_ITEM_SLOTS = 10u;



    // ----------------------------------------
    // Field Backings
    // ----------------------------------------
    public ScreenPanelManager _screenPanelManager;
    public FluidBoxManager _fluidBoxManager;

    public ScreenPanelManager ScreenPanelManager
    {
        get { return _screenPanelManager; }
    }
    public FluidBoxManager FluidBoxManager
    {
        get { return _fluidBoxManager; }
    }
    // ----------------------------------------


    // ----------------------------------------
    // Polling data containers
    // ----------------------------------------
    DroneTransportPollingUpdateData queryData;
    // ----------------------------------------

    [DllImport("FoundryNative")]
    public static extern IOBool droneTransportEntity_queryPollingData(ulong entityId,
                                          ref DroneTransportPollingUpdateData data,
                                          CubeInterOp.ItemBufferPollingUpdateData[] itemBufferPollingData,
                                          uint itemBufferPollingDataArraySize);

    /// <summary>
    /// Takes a UTF-8 byte buffer plus its byte length, not a .NET string.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void droneTransportEntity_setStationName(ulong entityId, byte[] stationName, uint stationNameLength);

    /// <summary>
    /// Writes into the caller's buffer, whose capacity is given by stationNameLength, and returns
    /// the number of bytes written through the ref parameter.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void droneTransportEntity_getStationName(ulong entityId, byte type, byte[] out_stationName, uint stationNameLength, ref uint out_stationNameLength);

    [DllImport("FoundryNative")]
    public static extern void droneTransportEntity_setDestinationName(ulong entityId, byte[] stationName, uint stationNameLength);

    // ----------------------------------------
    // Load conditions 
    // ----------------------------------------
    public static byte LOAD_CONDITION_FLAG_INVENTORY_FILL_RATE = 1;
    /// <summary>
    /// Bit values 1 and 2, OR-ed into loadConditionFlags so that a fill-rate condition and a timer
    /// condition can both be active.
    /// </summary>
    public static byte LOAD_CONDITION_FLAG_TIMER = 2;

    [DllImport("FoundryNative")]
    public static extern void droneTransportEntity_setLoadConditions(ulong entityId, byte loadConditionFlags, byte loadCondition_fillRatePercentage, uint loadCondition_seconds, byte loadCondition_comparisonType);


    public void nativePollingUpdate()
    {
        // Passing null with size 0 asks for the transport's own polling data only, without item
        // buffer entries.
        IOBool result = droneTransportEntity_queryPollingData(relatedEntityId, ref queryData, null, 0u);

        // On a failed query the per-machine update step is skipped for this poll.
        if (result == IOBool.iofalse)
            return;

        machineUpdates();
    }

    void machineUpdates()
    {

    }
}

/// <summary>
/// The Key indices fix the MessagePack field order, so every peer must agree on them for the event
/// to deserialize.
/// </summary>
[MessagePackObject()]
public class DroneTransportSetNameEvent : LockstepEvent
{
    [Key(0)]
    public ulong characterHash;
    [Key(1)]
    public string stationName;
    [Key(2)]
    public ulong entityId;
    [Key(3)]
    public byte type;

    public DroneTransportSetNameEvent(ulong characterHash, string stationName, ulong entityId, byte type)
    {
        this.characterHash = characterHash;
        this.stationName = stationName;
        this.entityId = entityId;
        this.type = type;
    }

    public override void processEvent()
    {
        // The byte count and the byte array both cover the whole string; only the length passed to
        // native code is capped afterwards.
        int count = Encoding.UTF8.GetByteCount(stationName);
        byte[] charArray = Encoding.UTF8.GetBytes(stationName);

        // Native code receives at most 128 bytes, for example 128 for a 150-byte name, even though
        // charArray keeps all of its bytes.
        count = Mathf.Min(count, 128);

        // type 0 sets the station's own name; any other value sets the destination name.
        if (type == 0)
        {
            DroneTransportGO.droneTransportEntity_setStationName(entityId, charArray, (uint)count);
        }
        else
        {
            DroneTransportGO.droneTransportEntity_setDestinationName(entityId, charArray, (uint)count);
        }
    }
}

[MessagePackObject()]
public class DroneTransportLoadConditionEvent : LockstepEvent
{
    [Key(0)]
    public ulong characterHash;
    [Key(1)]
    public ulong entityId;
    [Key(2)]
    public byte loadConditionFlags;
    [Key(3)]
    public byte loadCondition_fillRatePercentage;
    [Key(4)]
    public uint loadCondition_seconds;
    [Key(5)]
    public byte loadCondition_comparisonType;

    public DroneTransportLoadConditionEvent(ulong characterHash, ulong entityId, byte loadConditionFlags, byte loadCondition_fillRatePercentage, uint loadCondition_seconds, byte loadCondition_comparisonType)
    {
        this.characterHash = characterHash;
        this.entityId = entityId;
        this.loadConditionFlags = loadConditionFlags;
        this.loadCondition_fillRatePercentage = loadCondition_fillRatePercentage;
        this.loadCondition_seconds = loadCondition_seconds;
        this.loadCondition_comparisonType = loadCondition_comparisonType;
    }

    public override void processEvent()
    {
        // All load-condition fields are forwarded unchanged, with no range check on the fill-rate
        // percentage.
        DroneTransportGO.droneTransportEntity_setLoadConditions(entityId, loadConditionFlags, loadCondition_fillRatePercentage, loadCondition_seconds, loadCondition_comparisonType);
    }
}
