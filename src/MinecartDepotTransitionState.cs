/// <summary>
/// The shutdown stage in the minecart depot's polling data, as the native library reports it.
/// </summary>
public enum MinecartDepotTransitionState : byte
{
    shutdown,
    shutdown_empty_inventory,
    shutdown_empty_tracks,
    shutdown_finished,
}
