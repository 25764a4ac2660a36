/*
 * Registers a post-processing effect with no settings that runs before transparent geometry. Its
 * renderer looks up a hidden shader by name on every render and blits the source to the
 * destination through pass 0 of that shader's property sheet.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[UnityEngine.Scripting.Preserve]
[PostProcess(typeof(DeferredFogPostFallbackEffectRenderer), PostProcessEvent.BeforeTransparent, "Custom/DeferredFogPostFallbackEffect", true)]
public sealed class DeferredFogPostFallbackEffect : PostProcessEffectSettings {
}

[UnityEngine.Scripting.Preserve]
public sealed class DeferredFogPostFallbackEffectRenderer : PostProcessEffectRenderer<DeferredFogPostFallbackEffect> {
	public override void Render(PostProcessRenderContext context) {
		var shader = Shader.Find("Hidden/Custom/DeferredFogPostFallbackEffect");
		var sheet = context.propertySheets.Get(shader);

		RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
	}
}
