/// <summary>
/// The texture half of a FullTextureInfo; no file reads more of it yet.
/// </summary>
public sealed class TextureData
{
}
