/*
 * Debug panel for switching kinds of rendering on and off. Some toggles apply their change only
 * when Checkbox returns true. Chunk settings are pushed to ChunkManager on every draw once any
 * chunk checkbox has reported a change. Compute rendering and building item flags are bound by
 * reference, so those checkboxes write them directly. Global shader keywords are toggled through
 * handles that are created lazily.
 */
using ComputeRendering;
using UnityEngine;
using UnityEngine.Rendering;

public class GpuProfilingSystem : RENMETIX.SystemManager.System
{
    string[] shaderKeyWords = new string[] { "NONE" };
    GlobalKeyword[] globalKeyWords = null;
    bool[] isKeywordEnabled = null;

    bool isChunkRenderingEnabled = true;
    bool isChunkShadowRenderingEnabled = true;
    bool isChunkTrimRenderingEnabled = true;
    bool hasChunkRenderingEverBeenToggled = false;
    bool isChunksUsingSimpleMaterial = false;
    bool enableBuidlableObjects = true;
    bool enableLineRenderers = true;
    bool enableSpriteRenderers = true;

    public override void DrawEditor(RENMETIX.EditorGUI gui)
    {
        // The OR keeps the flag true once any chunk checkbox has reported a change. From then on,
        // chunk settings are reapplied on every draw.
        hasChunkRenderingEverBeenToggled |= gui.Checkbox("Chunks", ref isChunkRenderingEnabled);
        hasChunkRenderingEverBeenToggled |= gui.Checkbox("Chunks Use Simple Material", ref isChunksUsingSimpleMaterial);

        hasChunkRenderingEverBeenToggled |= gui.Checkbox("Chunk Shadows", ref isChunkShadowRenderingEnabled);
        hasChunkRenderingEverBeenToggled |= gui.Checkbox("Chunk Trim", ref isChunkTrimRenderingEnabled);
        if(gui.Checkbox("EnableBuildableObjects", ref enableBuidlableObjects))
        {
            // Applies the new state to every object in the streaming system's buildable object
            // table.
            foreach(var pair in StreamingSystem.getBuildableObjectTable())
            { 
                pair.Value.gameObject.SetActive(enableBuidlableObjects);
            }
        }
        {
            // Read fresh on each draw, so the checkbox mirrors the liquid system's current state.
            bool flag = World.Systems.Get<LiquidRenderSystem>().isRenderingEnabled();
            if(gui.Checkbox("Liquid", ref flag))
            {
                World.Systems.Get<LiquidRenderSystem>().setRenderingEnabled(flag);
            }
        }

        if (hasChunkRenderingEverBeenToggled)
        {
            Material material = ResourceDB.resourceLinker.material_txarray_terrain_ingame;
            // Chunks switch to the simple diffuse material when checked, otherwise they use the
            // in-game terrain material.
            if(isChunksUsingSimpleMaterial) {
                material = ResourceDB.resourceLinker.simpleDiffuseMaterial;
            }

            ChunkManager.SetRenderChunkRenderingEnabled(isChunkRenderingEnabled, isChunkShadowRenderingEnabled, isChunkTrimRenderingEnabled, material);
        }

        var renderingSystem = World.Systems.Get<RenderingSystem>();
        gui.Checkbox("Enable Compute Rendering", ref renderingSystem.enableRendering);
        gui.Checkbox("Conveyor Items", ref BuildingManager.shouldRenderConveyorItems);
        gui.Checkbox("Assembly Line Items", ref BuildingManager.shouldRenderAssemblyLineItems);
        gui.Checkbox("Mine Carts", ref BuildingManager.shouldRenderMineCarts);
        gui.Checkbox("Freight Containers", ref BuildingManager.shouldRenderFreightContainers);
        gui.Checkbox("Managed Game Objects", ref BuildingManager.shouldRenderManagedGameObjects);

        if(gui.Checkbox("Line Renderers", ref enableLineRenderers))
        {
            // FindObjectsOfType returns only active objects, so renderers on inactive objects keep
            // their current state.
            foreach (LineRenderer lineRenderer in GameObject.FindObjectsOfType<LineRenderer>())
            {
                lineRenderer.enabled = enableLineRenderers;
            }
        }

        if (gui.Checkbox("Sprite Renderers", ref enableSpriteRenderers))
        {
            foreach (SpriteRenderer spriteRenderer in GameObject.FindObjectsOfType<SpriteRenderer>())
            {
                spriteRenderer.enabled = enableSpriteRenderers;
            }
        }

        shaderToggles(gui);
    }

    void shaderToggles(RENMETIX.EditorGUI gui)
    {
        // Keyword handles and their checkbox states are built once, in parallel with
        // shaderKeyWords. Every checkbox starts unchecked.
        if (globalKeyWords == null)
        {
            globalKeyWords = new GlobalKeyword[shaderKeyWords.Length];
            for (int i = 0; i < shaderKeyWords.Length; i++)
            {
                globalKeyWords[i] = GlobalKeyword.Create(shaderKeyWords[i]);
            }

            isKeywordEnabled = new bool[shaderKeyWords.Length];
        }

        for (int i = 0; i < shaderKeyWords.Length; i++)
        {
            if (gui.Checkbox(shaderKeyWords[i], ref isKeywordEnabled[i]))
            {
                Shader.SetKeyword(ref globalKeyWords[i], isKeywordEnabled[i]);
            }
        }
    }
}
