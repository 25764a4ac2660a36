/*
 * Pairs a point-filtered texture without mipmaps with a byte buffer holding one byte per texel.
 * Apply copies the buffer into the texture and uploads it.
 */
using UnityEngine;

internal sealed class MapTexture
{
    public MapTexture( int width, int height, TextureFormat format )
    {
        this.texture = new Texture2D( width, height, format, false );
        this.texture.filterMode = FilterMode.Point;
        this.data = new byte[width * height];
    }

    public void Apply()
    {
        this.texture.LoadRawTextureData( this.data );
        this.texture.Apply();
    }

    public Texture2D texture { get; private set; }
    public byte[] data { get; private set; }
}
