/*
 * Adds a custom post-processing effect with no settings of its own. Its renderer looks up a hidden
 * shader once in Init, and on each Render it copies source to destination through pass 0 of that
 * shader with a full-screen triangle.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[UnityEngine.Scripting.Preserve]
[PostProcess(typeof(ScanningEffectRenderer), PostProcessEvent.BeforeStack, "Custom/ScanningEffect", true)]
public sealed class ScanningEffect : PostProcessEffectSettings
{
}

[UnityEngine.Scripting.Preserve]
public sealed class ScanningEffectRenderer : PostProcessEffectRenderer<ScanningEffect>
{
    Shader shader;

    public override void Init()
    {
        base.Init();


        shader = Shader.Find("Hidden/Custom/ScanningEffect");
    }

    public override void Render(PostProcessRenderContext context)
    {
        var sheet = context.propertySheets.Get(shader);

        RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
    }
}
