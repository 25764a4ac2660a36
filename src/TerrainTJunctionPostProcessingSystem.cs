/*
 * Adds a pass to the main camera, before opaque image effects, that copies the camera image into a
 * temporary HDR target of the same size and then draws it back through the T-junction material.
 */
using UnityEngine;
using UnityEngine.Rendering;
using RENMETIX;

public class TerrainTJunctionPostProcessingSystem : SystemManager.System
{
    private CommandBuffer commandBuffer;
    public override void OnAddedToWorld()
    {
        var mat = ResourceDB.resourceLinker.terrain_tjunction_post_processing_material;
        commandBuffer = new CommandBuffer();
        commandBuffer.name = this.ToString();
        var screenTexture = Shader.PropertyToID("_ScreenTex");
        commandBuffer.GetTemporaryRT(screenTexture, -1, -1, 0, FilterMode.Point, RenderTextureFormat.DefaultHDR);
        commandBuffer.Blit(BuiltinRenderTextureType.CameraTarget, screenTexture);
        commandBuffer.Blit(screenTexture, BuiltinRenderTextureType.CameraTarget, mat);
        commandBuffer.ReleaseTemporaryRT(screenTexture);

        Camera.main.AddCommandBuffer(CameraEvent.BeforeImageEffectsOpaque, commandBuffer);
    }

    public override void OnRemovedFromWorld()
    {
        // Camera.main may be gone on removal, so the command buffer is detached only when a main
        // camera exists.
        Camera.main?.RemoveCommandBuffer(CameraEvent.BeforeImageEffectsOpaque, commandBuffer);
        commandBuffer.Release();
    }
}
