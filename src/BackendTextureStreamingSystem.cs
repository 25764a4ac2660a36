/*
 * Reference-counts which buildable templates are live in the world and, through them, which
 * streamable textures are in use, raising their requested mip level on first use and sending them
 * back to the stream-out level on last release. Streamed-in entities and placeholders both feed
 * AddInstance and RemoveInstance. The texture arrays come from TextureStreamingProcessor when the
 * system is added to the world, so OnAddedToWorld must run before any entity events arrive. The
 * editor panels inspect the counts, list texture sizes and non-streaming textures, and let the
 * requested mip level and streaming itself be changed at runtime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImGuiNET;
using UnityEngine;


public class BackendTextureStreamingSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// Number of live instances per template id, counting streamed-in entities and placeholders
    /// together; a key exists only while its count is at least 1.
    /// </summary>
    Dictionary<ulong, int> botIdToEntityCount = new Dictionary<ulong, int>();
    /// <summary>
    /// Per texture, the number of array entries of currently active templates that point at it. A
    /// texture listed twice in one template's array counts twice and is decremented twice on
    /// removal, so it stays balanced.
    /// </summary>
    Dictionary<Texture2D, int> textureIdToInstanceCount = new Dictionary<Texture2D, int>();
    /// <summary>
    /// Shared with TextureStreamingProcessor and null until OnAddedToWorld, so an AddInstance
    /// before that fails.
    /// </summary>
    Dictionary<ulong, Texture2D[]> botIdToTextureArray;
    bool enableTextureStreaming = true;
    /// <summary>
    /// Built lazily by DrawNonStreamingTextures the first time its tree node is drawn, then reused.
    /// </summary>
    Texture2D[] nonStreamingTextures;
    /// <summary>
    /// Mip level requested for textures of active templates; 0 by default, meaning full resolution,
    /// and kept between 0 and MIPS_TO_STREAM_OUT by the editor.
    /// </summary>
    private int requestedMipLevel;

    public override void OnAddedToWorld()
    {
        botIdToTextureArray = RENMETIX.AssetProcessorManager.GetAssetProcessor<TextureStreamingProcessor>()
            .GetBotIdToTextureArray();
    }

    public override void OnRemovedFromWorld()
    {
        // Only tracked textures are reset here; the counts themselves are kept.
        foreach (var pair in textureIdToInstanceCount)
        {
            var texture = pair.Key;
            // Unity's overloaded null check also catches textures destroyed after they were
            // counted.
            if (texture == null)
            {
                continue;
            }

            texture.requestedMipmapLevel = TextureStreamingProcessor.MIPS_TO_STREAM_OUT;
        }
    }

    [EventHandler]
    void Handle(OnEntityStreamedIn<BuildableObjectGO> evt)
    {
        // Each add event must be matched by the corresponding streamed-out or destroyed event, or
        // the template stays counted.
        AddInstance(evt.cmp.template.id);
    }

    [EventHandler]
    void Handle(OnEntityStreamedOut<BuildableObjectGO> evt)
    {
        RemoveInstance(evt.cmp.template.id);
    }

    [EventHandler]
    void Handle(OnEntityPlaceholderCreated<BuildableObjectGO> evt)
    {
        AddInstance(evt.cmp.template.id);
    }

    [EventHandler]
    void Handle(OnEntityPlaceholderDestroyed<BuildableObjectGO> evt)
    {
        RemoveInstance(evt.cmp.template.id);
    }

    public void AddInstance(ulong templateId)
    {
        // Textures are touched only when a template goes from zero to one instance; later
        // instances only bump the template count. Example: two entities of template A sharing
        // texture T with template B give A=2, T=1, and a B entity then makes T=2.
        if (!botIdToEntityCount.TryGetValue(templateId, out int entityCount))
        {
            // The indexer throws KeyNotFoundException for a template id the processor did not
            // record.
            var textures = botIdToTextureArray[templateId];
            foreach (var texture in textures)
            {
                // First reference to a texture: request the active mip level, unless streaming is
                // off, in which case the texture keeps whatever level it already has.
                if (!textureIdToInstanceCount.TryGetValue(texture, out int instanceCount))
                {
                    instanceCount = 0;

                    if (enableTextureStreaming)
                    {
                        texture.requestedMipmapLevel = requestedMipLevel;
                    }
                }

                textureIdToInstanceCount[texture] = instanceCount + 1;
            }
        }

        botIdToEntityCount[templateId] = entityCount + 1;
    }

    public void RemoveInstance(ulong templateId)
    {
        // While streaming is disabled, removals leave both counts as they are.
        if (!enableTextureStreaming)
        {
            return;
        }

        // Throws KeyNotFoundException for a template with no recorded instances.
        int entityCount = botIdToEntityCount[templateId];
        if (entityCount == 1)
        {
            // last instance, erase all textures and bot id
            var textures = botIdToTextureArray[templateId];
            foreach (var texture in textures)
            {
                int instanceCount = textureIdToInstanceCount[texture];
                // Only the last referencing entry lets the texture drop back to the stream-out
                // level, so textures shared with other active templates stay loaded.
                if (instanceCount == 1)
                {
                    // Erase this entry
                    if (enableTextureStreaming)
                    {
                        texture.requestedMipmapLevel = TextureStreamingProcessor.MIPS_TO_STREAM_OUT;
                    }

                    textureIdToInstanceCount.Remove(texture);
                }
                else
                {
                    textureIdToInstanceCount[texture] = instanceCount - 1;
                }
            }

            botIdToEntityCount.Remove(templateId);
        }
        else
        {
            botIdToEntityCount[templateId] = entityCount - 1;
        }
    }

    public override void DrawEditor(RENMETIX.EditorGUI gui)
    {
        DrawBuildings(gui);
        DrawTextures(gui);
        DrawTexturesBySize(gui);
        DrawNonStreamingTextures(gui);
        DrawCheckIfUnloadedTexturesHaveProperStreamingSetting(gui);
        DrawEnableTextureStreaming(gui);
        DrawRequestedMipLevel(gui);
    }

    private void DrawCheckIfUnloadedTexturesHaveProperStreamingSetting(RENMETIX.EditorGUI gui)
    {
        gui.TreeNode("Textures With Improper Streaming Setting:", () =>
        {
            foreach (var (_, textures) in botIdToTextureArray)
            {
                foreach (var texture in textures)
                {
                    // A texture counts as unloaded when it is absent from the counts, and such a
                    // texture is expected to carry the stream-out request; anything else is
                    // listed. A texture shared by several templates can appear more than once.
                    if (!textureIdToInstanceCount.TryGetValue(texture, out var instanceCount) || instanceCount == 0)
                    {
                        if (texture.requestedMipmapLevel != TextureStreamingProcessor.MIPS_TO_STREAM_OUT)
                        {
                            gui.Object(texture);
                        }
                    }
                }
            }
        });
    }

    private void DrawRequestedMipLevel(RENMETIX.EditorGUI gui)
    {
        if (gui.Int("Requested Mip Level:", ref requestedMipLevel))
        {
            // Clamps the typed value, so 7 becomes MIPS_TO_STREAM_OUT (3 by default) and -2
            // becomes 0.
            requestedMipLevel = Mathf.Max(requestedMipLevel, 0);
            requestedMipLevel = Mathf.Min(requestedMipLevel, TextureStreamingProcessor.MIPS_TO_STREAM_OUT);

            // The new level is pushed to every counted texture at once. When streaming is off only
            // the field changes, and the level is applied when streaming is re-enabled.
            if (enableTextureStreaming)
            {
                foreach (var pair in textureIdToInstanceCount)
                {
                    var texture = pair.Key;
                    texture.requestedMipmapLevel = requestedMipLevel;
                }
            }
        }
    }

    private void DrawEnableTextureStreaming(RENMETIX.EditorGUI gui)
    {
        if (gui.Checkbox("Enable Texture Streaming", ref enableTextureStreaming))
        {
            // Re-enabling restores the chosen level on counted textures, and disabling sends them
            // all to the stream-out level; untracked textures are left alone either way.
            if (enableTextureStreaming)
            {
                foreach (var pair in textureIdToInstanceCount)
                {
                    var texture = pair.Key;
                    texture.requestedMipmapLevel = requestedMipLevel;
                }
            }
            else
            {
                foreach (var pair in textureIdToInstanceCount)
                {
                    var texture = pair.Key;
                    texture.requestedMipmapLevel = TextureStreamingProcessor.MIPS_TO_STREAM_OUT;
                }
            }
        }
    }

    private void DrawTexturesBySize(RENMETIX.EditorGUI gui)
    {
        gui.TreeNode("Textures By Size", () =>
        {
            var textures = textureIdToInstanceCount.Keys.ToList();
            // OrderByDescending is deferred, so the sort runs again for each of the two loops
            // below.
            var orderedTextures = textures.OrderByDescending(x =>
            {
                int size = GetTextureSize(x);
                return size;
            });

            var totalTextureSize = 0;
            foreach (var texture in orderedTextures)
            {
                totalTextureSize += GetTextureSize(texture);
            }

            // Integer division truncates here, so 5,592,404 bytes shows as 5 MB while the
            // per-texture line below shows 5.3 MB.
            gui.Text($"Total: {totalTextureSize / 1048576} MB");
            foreach (var texture in orderedTextures)
            {
                var size = GetTextureSize(texture);
                float sizeInMegaBytes = size / 1048576f; // (1024 * 1024)

                gui.Text($"{texture.name}: dims=({texture.width}x{texture.height}x{texture.mipmapCount}), fmt={texture.format}, size={sizeInMegaBytes:0.0} MB");
            }
        });
    }

    private void DrawTextures(RENMETIX.EditorGUI gui)
    {
        gui.TreeNode("Textures", () =>
        {
            foreach (var (texture, instanceCount) in textureIdToInstanceCount)
            {
                var size = GetTextureSize(texture);
                float sizeInMegaBytes = size / 1048576f; // (1024 * 1024)

                gui.Text(
                    $"{texture.name}: instances={instanceCount}, dims=({texture.width}x{texture.height}x{texture.mipmapCount}), fmt={texture.format}, size={sizeInMegaBytes:0.0} MB");
            }
        });
    }

    private void DrawBuildings(RENMETIX.EditorGUI gui)
    {
        gui.TreeNode("Buildings", () =>
        {
            foreach (var (templateId, instanceCount) in botIdToEntityCount)
            {
                gui.Text($"{templateId}={instanceCount}");
            }
        });
    }

    private void DrawNonStreamingTextures(RENMETIX.EditorGUI gui)
    {
        gui.TreeNode("Non Streaming Textures", () =>
        {
            // Built once and cached; textures loaded afterwards do not appear while the cached
            // array is kept.
            if (nonStreamingTextures == null)
            {
                // A set, because the same texture can come from an asset bundle and from both
                // Resources loaders.
                var textures = new HashSet<Texture2D>();

                var assetBundleToAssets = RENMETIX.AssetManager.getAllLoadedAssetBundles();
                foreach (var (_, assets) in assetBundleToAssets)
                {
                    foreach (var asset in assets)
                    {
                        if (asset is Texture2D texture2D && texture2D != null)
                        {
                            textures.Add(texture2D);
                        }
                    }
                }

                var texture2Ds = ResourcesV2.LoadAll<Texture2D>("");
                foreach (Texture2D texture2D in texture2Ds)
                {
                    if (texture2D == null)
                    {
                        continue;
                    }

                    textures.Add(texture2D);
                }

                var texture2Ds2 = Resources.LoadAll<Texture2D>("");
                foreach (Texture2D texture2D in texture2Ds2)
                {
                    if (texture2D == null)
                    {
                        continue;
                    }

                    textures.Add(texture2D);
                }

                // Keeps only textures without streamingMipmaps.
                textures.RemoveWhere(x => x.streamingMipmaps);

                nonStreamingTextures = textures.ToList()
                    .OrderByDescending(x =>
                    {
                        int size = GetTextureSize(x);
                        return size;
                    })
                    .ToArray();
            }

            // Cached entries are re-checked at draw time, because they may have been destroyed or
            // had their streaming flag changed since caching.
            foreach (var texture in nonStreamingTextures)
            {
                if (texture == null)
                {
                    continue;
                }

                if (!texture.streamingMipmaps)
                {
                    var size = GetTextureSize(texture);
                    var sizeInMegaBytes = size / 1048576f; // (1024 * 1024)

                    gui.Text(
                        $"{texture.name}: dims=({texture.width}x{texture.height}x{texture.mipmapCount}), fmt={texture.format}, size={sizeInMegaBytes:0.0} MB");
                }
            }
        });
    }

    /// <summary>
    /// Estimates the bytes for all mip levels from a per-format bytes-per-pixel rate, with
    /// block-compressed formats at their average rate, e.g. DXT1 at 0.5. Any format outside the
    /// switch throws, which aborts whichever panel asked.
    /// </summary>
    static int GetTextureSize(Texture2D texture)
    {
        float bytesPerPixel = 1f;
        switch (texture.format)
        {
            case TextureFormat.Alpha8:
            {
                bytesPerPixel = 1f;
                break;
            }
            case TextureFormat.ARGB32:
            {
                bytesPerPixel = 4f;
                break;
            }
            case TextureFormat.R8:
            {
                bytesPerPixel = 1f;
                break;
            }
            case TextureFormat.RGBA32:
            {
                bytesPerPixel = 4f;
                break;
            }
            case TextureFormat.RGBAFloat:
            {
                bytesPerPixel = 16f;
                break;
            }
            case TextureFormat.RGB24:
            {
                bytesPerPixel = 3f;
                break;
            }
            case TextureFormat.DXT1:
            {
                bytesPerPixel = 0.5f;
                break;
            }
            case TextureFormat.DXT5:
            {
                bytesPerPixel = 1f;
                break;
            }
            case TextureFormat.BC4:
            {
                bytesPerPixel = 0.5f;
                break;
            }
            case TextureFormat.BC5:
            {
                bytesPerPixel = 1f;
                break;
            }
            case TextureFormat.BC7:
            {
                bytesPerPixel = 1f;
                break;
            }
            default:
            {
                throw new Exception($"Unhandled texture format: {texture.format}");
            }
        }

        // Each mip level has a quarter of the previous level's pixels. Example: a 1024x1024 RGBA32
        // texture with 11 mips starts at 4,194,304 bytes and sums to about 5,592,404 bytes.
        var mainSize = texture.width * texture.height * bytesPerPixel;
        var totalSize = 0f;
        for (int i = 0; i < texture.mipmapCount; i++)
        {
            totalSize += mainSize;
            mainSize /= 4;
        }

        // The float total is truncated to int.
        return (int)totalSize;
    }
}
