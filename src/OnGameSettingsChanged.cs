/// <summary>
/// Raised when the player changes the game settings.
/// </summary>
public struct OnGameSettingsChanged : IEvent
{
}
