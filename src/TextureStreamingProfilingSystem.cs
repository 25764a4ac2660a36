/*
 * Shows Unity's texture streaming counters and memory totals in the editor, with byte values in
 * whole megabytes.
 */
using UnityEngine;


[AddSystemToEditor]
public class TextureStreamingProfilingSystem : RENMETIX.SystemManager.System
{
    public override void DrawEditor(RENMETIX.EditorGUI gui)
    {
        gui.Text("currentTextureMemory: " + FormatMemoryStr(Texture.currentTextureMemory));
        gui.Text("desiredTextureMemory: " + FormatMemoryStr((ulong)Texture.desiredTextureMemory));
        gui.Text("totalTextureMemory: " + FormatMemoryStr((ulong)Texture.totalTextureMemory));
        gui.Text("targetTextureMemory: " + FormatMemoryStr((ulong)Texture.targetTextureMemory));
        gui.Text("nonStreamingTextureMemory: " + FormatMemoryStr((ulong)Texture.nonStreamingTextureMemory));
        gui.Text($"streamingMipmapUploadCount: {Texture.streamingMipmapUploadCount}");
        gui.Text($"nonStreamingTextureCount: {Texture.nonStreamingTextureCount}");
        gui.Text($"streamingTextureCount: {Texture.streamingTextureCount}");
        gui.Text($"streamingRendererCount: {Texture.streamingRendererCount}");
        // The memory budget is shown as Unity reports it, without conversion.
        gui.Text($"streamingMipmapsMemoryBudget: {QualitySettings.streamingMipmapsMemoryBudget}");
    }

    static string FormatMemoryStr(ulong amount)
    {
        // Integer division truncates, so 1,600,000,000 bytes shows as 1525 MB.
        return $"{amount / 1048576ul} MB";
    }
}
