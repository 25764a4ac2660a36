/*
 * Editor buttons for trying different ways of releasing the textures of every TerrainBlockType
 * asset: unloading, destroying, dropping the asset references, unloading unused assets and forcing
 * a garbage collection. Each button acts only in the frame it is pressed, and the steps can be
 * combined in any order.
 */
using System.Collections.Generic;
using UnityEngine;


[AddSystemToGameClient]
public class TerrainUnloadTestSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// Collects the eight texture slots of every block and drops empty ones, so after Clear Texture
    /// References the first three buttons find nothing to act on.
    /// </summary>
    private List<Texture2D> getTerrainTextures()
    {
        var textures = new List<Texture2D>();
        foreach (var block in RENMETIX.AssetManager.getAllAssetsOfType<TerrainBlockType>().Values)
        {
            textures.Add(block.texture_abledo);
            textures.Add(block.texture_metalHeightSmoothHeight);
            textures.Add(block.texture_side_mask);
            textures.Add(block.texture_side_mask_metalSmoothHeight);
            textures.Add(block.texture_side_abledo);
            textures.Add(block.texture_side_metalSmoothHeight);
            textures.Add(block.texture_bottom_abledo);
            textures.Add(block.texture_bottom_metalSmoothHeight);
        }

        textures.RemoveAll(x => x == null);
        return textures;
    }

    public override void DrawEditor(RENMETIX.EditorGUI gui)
    {
        if (gui.Button("Resources.UnloadAsset"))
        {
            var textures = getTerrainTextures();
            foreach (var texture in textures)
            {
                Resources.UnloadAsset(texture);
            }
        }

        if (gui.Button("GameObject.Destroy"))
        {
            var textures = getTerrainTextures();
            foreach (var texture in textures)
            {
                // Destroy takes effect at the end of the frame, while DestroyImmediate below
                // removes the texture at once.
                Object.Destroy(texture);
            }
        }

        if (gui.Button("GameObject.DestroyImmediate"))
        {
            var textures = getTerrainTextures();
            foreach (var texture in textures)
            {
                Object.DestroyImmediate(texture);
            }
        }

        if (gui.Button("Clear Texture References"))
        {
            // Only the block fields are cleared; other references to the same textures are
            // unaffected.
            foreach (var block in RENMETIX.AssetManager.getAllAssetsOfType<TerrainBlockType>().Values)
            {
                block.texture_abledo = null;
                block.texture_metalHeightSmoothHeight = null;
                block.texture_side_mask = null;
                block.texture_side_mask_metalSmoothHeight = null;
                block.texture_side_abledo = null;
                block.texture_side_metalSmoothHeight = null;
                block.texture_bottom_abledo = null;
                block.texture_bottom_metalSmoothHeight = null;
            }
        }

        if (gui.Button("Resources.UnloadUnusedAssets"))
        {
            // The returned async operation is not awaited, so unloading completes over later
            // frames.
            Resources.UnloadUnusedAssets();
        }

        if (gui.Button("GarbageCollect"))
        {
            System.GC.Collect();
        }
    }
}
