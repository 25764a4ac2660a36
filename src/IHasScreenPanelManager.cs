/// <summary>
/// Gives access to the ScreenPanelManager that belongs to an object.
/// </summary>
public interface IHasScreenPanelManager
{
    ScreenPanelManager ScreenPanelManager { get; }
}
