/// <summary>
/// What the visual variations manager keeps per prefab; no file reads more of it yet.
/// </summary>
public sealed class VisualVariationsTemplate
{
}
