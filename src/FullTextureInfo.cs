/// <summary>
/// Pairs an integer mask with a TextureData value.
/// </summary>
internal struct FullTextureInfo
{
    public int mask;

    public TextureData texture;
}
