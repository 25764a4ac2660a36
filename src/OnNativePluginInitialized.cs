/// <summary>
/// Raised once the native library has been initialized with the game's templates.
/// </summary>
public struct OnNativePluginInitialized : IEvent
{
}
