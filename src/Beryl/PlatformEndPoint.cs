namespace Beryl
{
    /// <summary>
    /// Address of a peer or of a local listening point on the networking platform. Each platform
    /// connection casts it to its own endpoint type (see SteamPlatformEndPoint).
    /// </summary>
    public abstract class PlatformEndPoint
    {
    }
}
