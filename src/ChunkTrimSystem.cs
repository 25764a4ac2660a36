/*
 * Generates a lookup texture that holds every 3x3 on/off trim-mask pattern, and exposes it to the
 * chunk material system together with its tile and texel UV sizes. The texture is built once when
 * the system is added and destroyed when it is removed, so getTexture returns null before it is
 * added.
 */
using RENMETIX;
using Unity.Collections;
using UnityEngine;

public class ChunkTrimSystem : SystemManager.System
{
    private static readonly int TEXELS_PER_PERMUTATION = 9;
    /// <summary>
    /// 2^9 = 512 patterns, one for each combination of the nine tile bits.
    /// </summary>
    private static readonly int PERMUTATION_COUNT = (int) Mathf.Pow(2, TEXELS_PER_PERMUTATION);
    private static readonly int PERMUTATION_DIMENSIONS_IN_TEXELS = 3;

    /// <summary>
    /// 512 tiles of 3 texels laid side by side, giving 1536 x 3 texels.
    /// </summary>
    private static readonly int TEXTURE_WIDTH = PERMUTATION_COUNT * PERMUTATION_DIMENSIONS_IN_TEXELS;
    private static readonly int TEXTURE_HEIGHT = PERMUTATION_DIMENSIONS_IN_TEXELS;

    private static readonly Vector2 PERMUTATION_UV_SIZE = new Vector2((float)PERMUTATION_DIMENSIONS_IN_TEXELS / TEXTURE_WIDTH, 1.0f / TEXTURE_HEIGHT);
    private static readonly Vector2 TEXEL_UV_SIZE = new Vector2(1.0f / TEXTURE_WIDTH, 1.0f / TEXTURE_HEIGHT);

    private Texture2D trimMaskTexture;

    public override void OnAddedToWorld()
    {
        trimMaskTexture = new Texture2D(TEXTURE_WIDTH, TEXTURE_HEIGHT, TextureFormat.R8, false);
        trimMaskTexture.filterMode = FilterMode.Bilinear;

        // encodes the shape of a trim mask tile. bits 0-8
        
        var data = trimMaskTexture.GetPixelData<byte>(0);
        // R8 stores one byte per texel in row-major order, so row r begins at r * TEXTURE_WIDTH,
        // and bit k of the permutation lands in row k / 3, column k % 3 of its tile. For
        // permutation 5 (bits 0 and 2), texels 15 and 17 of row 0 become 255 and the rest of that
        // tile stays 0.
        for (var permutation = 0; permutation < PERMUTATION_COUNT; permutation++)
        {
            // layer 1

            var layer1RowIndex = permutation * PERMUTATION_DIMENSIONS_IN_TEXELS + TEXTURE_WIDTH * 0;
            data[layer1RowIndex + 0] = (permutation & (1 << 0)) != 0 ? (byte) 255 : (byte) 0;
            data[layer1RowIndex + 0 + 1] = (permutation & (1 << 1)) != 0 ? (byte) 255 : (byte) 0;
            data[layer1RowIndex + 0 + 2] = (permutation & (1 << 2)) != 0 ? (byte) 255 : (byte) 0;

            // layer 2

            var layer2RowIndex = permutation * PERMUTATION_DIMENSIONS_IN_TEXELS + TEXTURE_WIDTH * 1;
            data[layer2RowIndex + 0] = (permutation & (1 << 3)) != 0 ? (byte) 255 : (byte) 0;
            data[layer2RowIndex + 0 + 1] = (permutation & (1 << 4)) != 0 ? (byte) 255 : (byte) 0;
            data[layer2RowIndex + 0 + 2] = (permutation & (1 << 5)) != 0 ? (byte) 255 : (byte) 0;

            // layer 3

            var layer3RowIndex = permutation * PERMUTATION_DIMENSIONS_IN_TEXELS + TEXTURE_WIDTH * 2;
            data[layer3RowIndex + 0] = (permutation & (1 << 6)) != 0 ? (byte) 255 : (byte) 0;
            data[layer3RowIndex + 0 + 1] = (permutation & (1 << 7)) != 0 ? (byte) 255 : (byte) 0;
            data[layer3RowIndex + 0 + 2] = (permutation & (1 << 8)) != 0 ? (byte) 255 : (byte) 0;
        }

        // Uploads the edited pixel data to the GPU; without this call, the GPU copy does not
        // contain the writes above.
        trimMaskTexture.Apply();
    }

    public override void OnRemovedFromWorld()
    {
        Object.Destroy(trimMaskTexture);
    }

    public Texture2D getTexture()
    {
        return trimMaskTexture;
    }

    public Vector4 getTrimMaskParameters()
    {
        // Packs the tile size (3/1536, 1/3) and the texel size (1/1536, 1/3) in UV units.
        return new Vector4(
            PERMUTATION_UV_SIZE.x,
            PERMUTATION_UV_SIZE.y,
            TEXEL_UV_SIZE.x,
            TEXEL_UV_SIZE.y
        );
    }
}
