/*
 * Keeps a half-resolution HDR copy of the main camera's image for shaders to sample as a
 * refraction background. A command buffer on the main camera copies the camera target into the
 * texture before transparent geometry is drawn. The texture and its aspect ratio are published as
 * global shader values. Each late update rebuilds the texture and the copy command if the halved
 * screen size has changed.
 */
using UnityEngine;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Unity.Mathematics;

public class RefractionPostProcessingSystem : RENMETIX.SystemManager.System {
	RenderTexture renderTexture = null;
	CommandBuffer commandBuffer = null;

	public override void OnAddedToWorld() {
		createRenderTexture();

		commandBuffer = new CommandBuffer();
		commandBuffer.name = this.ToString();
		commandBuffer.Blit(BuiltinRenderTextureType.CameraTarget, renderTexture);
		Camera.main.AddCommandBuffer(CameraEvent.BeforeForwardAlpha, commandBuffer);
	}

	void createRenderTexture() {
		renderTexture = new RenderTexture(Screen.width / 2, Screen.height / 2, 0, RenderTextureFormat.DefaultHDR);
		Shader.SetGlobalTexture("_RefractionBackground", renderTexture);
		Shader.SetGlobalFloat("_RefactionAspectRatio", (float)renderTexture.width / (float)renderTexture.height);
	}

	void onScreenSizeChanged() {
		// The buffer's blit points at the old texture, so its commands are cleared and rebuilt,
		// while the buffer itself stays attached to the camera.
		Object.Destroy(renderTexture);
		createRenderTexture();
		commandBuffer.Clear();
		commandBuffer.Blit(BuiltinRenderTextureType.CameraTarget, renderTexture);
	}

	[EventHandler]
	void handle(OnLateUpdate a)
	{
		// Uses the same integer halving as creation, so an odd width such as 1921 matches a
		// 960-wide texture and does not trigger a rebuild.
		if ((Screen.width / 2 != renderTexture.width) ||
			(Screen.height / 2 != renderTexture.height))
		{
			onScreenSizeChanged();
		}
	}

	public override void OnRemovedFromWorld() {
		Camera.main?.RemoveCommandBuffer(CameraEvent.BeforeForwardAlpha, commandBuffer);
		commandBuffer.Release();
		Object.Destroy(renderTexture);
	}

    public override void DrawEditor(RENMETIX.EditorGUI gui) {
        gui.Object("Opaque Texture", renderTexture);
    }
}
