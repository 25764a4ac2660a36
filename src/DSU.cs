/// <summary>
/// The states of the drone transport and elevator systems as the native library reports them in
/// their polling data (one byte each). Within each state the values follow the native order: the
/// elevator's build modes come before its dismantle modes, so "mode &lt;= BuildLowerMode" means
/// building.
/// </summary>
public static class DSU
{
    public enum StationType : byte
    {
        Solid,
        Liquid,
    }

    public enum StationTakeOffConditionComparison : byte
    {
        Or,
        And,
    }

    public enum DroneState : byte
    {
        Home_Idle,
        Home_BlockedAscent,
        Home_WaitForLoadCondition,
        Home_NoDestinationSet,
        Home_NoTargetFound,
        Home_PendingDepart,
        Home_OutboundTransit,
        Target_InboundTransit_DockedWaitForUnload,
        Home_ReturnTransit,
        Home_Recharging,
        Target_NoCompatibleTarget,
    }

    public enum TargetState : byte
    {
        Idle,
        IncomingDroneTransit,
        IncomingDroneDocked,
        ActualBlockedByTerrain,
    }

    public enum ElevatorSegmentState : byte
    {
        Idle,
        Busy_Moving,
        Busy_Construction,
    }

    public enum ElevatorConstructionMode : byte
    {
        BuildBothMode,
        BuildMidMode,
        BuildUpperMode,
        BuildLowerMode,
        DismantleBothMode,
        DismantleMidMode,
        RemovingObsoleteUpperMode,
        RemovingObsoleteMidMode,
    }

    public enum ElevatorBuildErrorState : byte
    {
        None,
        Error,
        MineableBlocked,
    }
}
