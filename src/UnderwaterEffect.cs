/*
 * Adds an underwater effect to the post-processing stack. The settings class exposes a near color,
 * a far color and a maximum distance. Its renderer passes these values to a hidden shader and
 * draws that shader over the full screen before the stack's built-in effects.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Binds the settings to their renderer, runs the effect before the stack, names its menu entry and
/// allows it in the scene view.
/// </summary>
[Serializable]
[PostProcess(typeof(UnderwaterEffectRenderer), PostProcessEvent.BeforeStack, "Custom/Underwater Effect", true) ]
[UnityEngine.Scripting.Preserve]
public sealed class UnderwaterEffect : PostProcessEffectSettings 
{
    [TooltipAttribute("Near Color.")]
    public ColorParameter nearColor = new ColorParameter();
    [TooltipAttribute("Far Color.")]
    public ColorParameter farColor = new ColorParameter();
    [TooltipAttribute("Max Distance.")]
    public FloatParameter maxDistance = new FloatParameter();
}

[UnityEngine.Scripting.Preserve]
public sealed class UnderwaterEffectRenderer : PostProcessEffectRenderer<UnderwaterEffect>
{
    Shader shader;

    public override void Init() {
        base.Init();

        // Looked up by name, so the shader must be included in the build for this to find it.
        this.shader = Shader.Find("Hidden/Custom/UnderwaterEffect");
    }

        public override void Render(PostProcessRenderContext context) {
            PropertySheet sheet = context.propertySheets.Get(shader);
            sheet.properties.SetFloat("_MaxDistance", settings.maxDistance.value);
            sheet.properties.SetColor("_NearColor", settings.nearColor.value);
            sheet.properties.SetColor("_FarColor", settings.farColor.value);
            // Draws shader pass 0 from the source to the destination with a fullscreen triangle.
            RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
        }
}
