/// <summary>
/// The places exiting the game can lead to: Desktop, MainMenu or LoadGame.
/// </summary>
public enum GameExitDestination
{
    Desktop,

    MainMenu,

    LoadGame
}
