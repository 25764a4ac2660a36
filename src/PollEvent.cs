using System;
using System.Runtime.InteropServices;

// MUST MATCH STRUCT LAYOUT IN NATIVE POLLING SYSTEM EVENT UPDATE!

/// <summary>
/// One event polled from the native simulation (PollingSystem.pollingManager_pollEvents): the
/// event type, then the data of that type. Every data struct starts at offset 8 and the largest
/// is 72 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 80)]
public struct PollEvent
{
    [FieldOffset(0)]
    public int eventType;

    [FieldOffset(8)]
    public PollEventData_MachineVisibility machineVisibility;
    [FieldOffset(8)]
    public PollEventData_PowerlineVisibility powerlineVisibility;
    [FieldOffset(8)]
    public PollEventData_LoaderVisualUpdate loaderVisualUpdate;
    [FieldOffset(8)]
    public PollEventData_PipeLoaderVisualUpdate pipeLoaderVisualUpdate;
    [FieldOffset(8)]
    public PollEventData_ConveyorVisualUpdate conveyorVisualUpdate;
    [FieldOffset(8)]
    public PollEventData_ConveyorBalancerVisualUpdate conveyorBalancerVisualUpdate;
    [FieldOffset(8)]
    public PollEventData_DroppedItemVisibility droppedItemVisibility;
    [FieldOffset(8)]
    public PollEventData_StreamingGenericEvent streamingGenericEvent;
    [FieldOffset(8)]
    public PollEventData_ElevatorSegmentVisibility elevatorSegmentVisibility;
    [FieldOffset(8)]
    public PollEventData_TrainTrackVisibility trainTrackVisibility;
    [FieldOffset(8)]
    public PollEventData_TrainVehiclePositionUpdate trainVehiclePositionUpdate;
    [FieldOffset(8)]
    public PollEventData_TrainVehiclePositionUpdateSlotBased trainVehiclePositionUpdateSlotBased;
    [FieldOffset(8)]
    public PollEventData_GenericEvent genericEvent;
}

/// <summary>
/// The native event types, as PollEvent.eventType holds them.
/// </summary>
public enum POLL_EVENT_TYPE
{
    START = 0,
    START_INSTANCED_BATCH_RENDERING,
    BUILDING_VISIBILITY,
    GO_COUNTER_VISIBILITY,
    LOADER_VISIBILITY,
    PIPE_LOADER_VISIBILITY,
    ELEVATOR_SEGMENT_VISIBILITY,
    DROPPED_ITEM_VISIBILITY,
    POWER_LINE_VISIBILITY,
    TRAIN_VEHICLE_POSITION,
    TRAIN_VEHICLE_SLOT_POSITION,
    GENERIC_EVENT,
    CONVEYOR_VISUAL_UPDATE,
    CONVEYOR_BALANCER_VISUAL_UPDATE,
    TRAIN_TRACK_VISIBILITY,
    STREAMING_GENERIC_EVENT
}

/// <summary>
/// The event types that StreamingSystem queues, under the names of their data.
/// </summary>
public static class PollEventType
{
    public const int MachineVisibility = (int)POLL_EVENT_TYPE.BUILDING_VISIBILITY;
    public const int PowerlineVisibility = (int)POLL_EVENT_TYPE.POWER_LINE_VISIBILITY;
    public const int LoaderVisuaslUpdate = (int)POLL_EVENT_TYPE.LOADER_VISIBILITY;
    public const int PipeLoaderVisualUpdate = (int)POLL_EVENT_TYPE.PIPE_LOADER_VISIBILITY;
    public const int ConveyorVisualUpdate = (int)POLL_EVENT_TYPE.CONVEYOR_VISUAL_UPDATE;
    public const int ConveyorBalancerVisualUpdate = (int)POLL_EVENT_TYPE.CONVEYOR_BALANCER_VISUAL_UPDATE;
    public const int DroppedItemVisibility = (int)POLL_EVENT_TYPE.DROPPED_ITEM_VISIBILITY;
    public const int GenericEvent = (int)POLL_EVENT_TYPE.STREAMING_GENERIC_EVENT;
    public const int ElevatorSegmentVisibility = (int)POLL_EVENT_TYPE.ELEVATOR_SEGMENT_VISIBILITY;
    public const int TrainTrackVisibility = (int)POLL_EVENT_TYPE.TRAIN_TRACK_VISIBILITY;
}

/// <summary>
/// What a PollEventData_GenericEvent reports, as its eventType holds it.
/// </summary>
public enum POLL_EVENT_DATA_GENERIC_EVENT_TYPE : ulong
{
    HC_QUANTITY_CHANGE = 1,
    TRAIN_RENDERER_VISIBILITY,
    TRAIN_RENDERER_VEHICLE_VISIBILITY,
    TRAIN_RENDERER_VEHICLE_COUPLING_STATE_REFRESH
}
