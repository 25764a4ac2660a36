/// <summary>
/// Gives access to the AudioSourceFaderManager that belongs to an object.
/// </summary>
public interface IHasAudioSourceFaderManager
{
    AudioSourceFaderManager AudioSourceFaderManager { get; }
}
