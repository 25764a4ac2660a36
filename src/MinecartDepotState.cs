/// <summary>
/// The rail miner's state in the minecart depot's polling data, as the native library reports it.
/// </summary>
public enum MinecartDepotState : byte
{
    running,
    running_couldNotReserverArea,
    running_miningIsBlockedByBuilding,
    running_miningIsBlockedByOreVein,
    running_miningIsBlockedByReservoir,
    running_railMinerCouldNotMineElement,
    running_railMinerInventoryIsFull,
}
