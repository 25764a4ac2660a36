/// <summary>
/// Fixed figures of the camera set-up.
/// </summary>
public static class CullingUtils
{
    /// <summary>
    /// The aspect ratio that the horizontal field of view setting is converted against.
    /// </summary>
    public const float RATIO_16_9 = 16f / 9f;
}
