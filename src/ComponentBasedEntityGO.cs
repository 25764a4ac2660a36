/// <summary>
/// Buildable object whose only addition is exposing its serialized ScreenPanelManager through
/// IHasScreenPanelManager.
/// </summary>
public class ComponentBasedEntityGO : BuildableObjectGO, IHasScreenPanelManager {
  public ScreenPanelManager _screenPanelManager;

  public ScreenPanelManager ScreenPanelManager => _screenPanelManager;
}
