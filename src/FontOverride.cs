/// <summary>
/// Serializable pair of font assets: an original one and its override.
/// </summary>
[System.Serializable]
public class FontOverride
{
    public FontAsset originalFont;
    public FontAsset overrideFont;
}
