/// <summary>
/// The indices under which GameRoot registers the audio clips that the native library plays; they
/// follow the registration order at start (the transformer shutdown sound takes 0).
/// </summary>
public enum IOAudioClip : uint
{
    DemolishObjects = 1,
    BlockDestroy = 2,
    PlacingObjectsLong = 3,
}
