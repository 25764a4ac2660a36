/// <summary>
/// Called through OnSettingsChanged when the settings change.
/// </summary>
public interface ISettingsListener
{
    void OnSettingsChanged();
}
