/*
 * Turns a 3x3 tile neighbourhood into a texture index and looks textures up by that index.
 */
using UnityEngine;

public class VoxelTiler {
    public const string GENERATED_TEXTURE_PATH = "Data/World/TerrainBlockTypes/Textures/FactoryTiles/Generated";
    private Texture2D[] textureMapping;

    public VoxelTiler(Texture2D[] textureMapping) {
        this.textureMapping = textureMapping;
    }

    /// <summary>
    /// Packs the nine flags into bits 0 to 8, row by row from the bottom left, giving ids from 0 to
    /// 511. For example, centre, right and top give 16 + 32 + 128 = 176.
    /// </summary>
    public static int CreateTextureId(
        bool bottomLeft,
        bool bottom,
        bool bottomRight,
        bool left,
        bool center,
        bool right,
        bool topLeft,
        bool top,
        bool topRight) {

        int bit = 0;
        if (bottomLeft) {
            bit |= (1 << 0);
        }
        if (bottom) {
            bit |= (1 << 1);
        }
        if (bottomRight) {
            bit |= (1 << 2);
        }
        if (left) {
            bit |= (1 << 3);
        }
        if (center) {
            bit |= (1 << 4);
        }
        if (right) {
            bit |= (1 << 5);
        }
        if (topLeft) {
            bit |= (1 << 6);
        }
        if (top) {
            bit |= (1 << 7);
        }
        if (topRight) {
            bit |= (1 << 8);
        }

        return bit;
    }

    /// <summary>
    /// Indexes the array directly, so an id beyond its length throws.
    /// </summary>
    public Texture2D GetTexture(int id) {
        return textureMapping[id];
    }
}
