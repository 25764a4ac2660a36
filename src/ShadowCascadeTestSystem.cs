/*
 * Each late update rebuilds a command buffer that, when the tuning enables it, draws the test
 * object's renderer into the first directional shadow cascade just before the light's shadow map
 * pass.
 */
using UnityEngine;
using UnityEngine.Rendering;

public sealed class ShadowCascadeTestSystem : RENMETIX.SystemManager.System {
	private ShadowCascadeTestTuning tuning = default;

	private GameObject testObject = default;
	private CommandBuffer commandBuffer = default;
	private Light light = default;

	[EventHandler]
	private void handle(OnLateUpdate _) {
		commandBuffer = new();
		commandBuffer.name = "ShadowCascadeTest";
		testObject.transform.position = tuning.objectPos;
		testObject.SetActive(tuning.isObjectEnabled);

		// Clearing every buffer first keeps at most one test buffer attached, even when the toggle
		// is off.
		light.RemoveAllCommandBuffers();

		if (tuning.isCommandBufferEnabled) {
			MeshRenderer meshRenderer = testObject.GetComponent<MeshRenderer>();
			MeshFilter meshFilter = testObject.GetComponent<MeshFilter>();
			// Draws submesh 0 of the renderer using shader pass 2 of its shared material.
			commandBuffer.DrawRenderer(meshRenderer, meshRenderer.sharedMaterial, 0, 2);
			light.AddCommandBuffer(LightEvent.BeforeShadowMapPass, commandBuffer, ShadowMapPass.DirectionalCascade0);
		}
	}
}
