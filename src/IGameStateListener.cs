/// <summary>
/// Called through OnGameInitializationDone once game initialization has finished.
/// </summary>
public interface IGameStateListener
{
    void OnGameInitializationDone();
}
