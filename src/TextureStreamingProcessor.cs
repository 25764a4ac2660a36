/*
 * At startup, builds a map from each buildable template id to the streamable textures its prefab
 * uses and requests the stream-out mip level on all of them, so buildings start at reduced
 * resolution. gatherStreamableTextures collects textures from the prefab's BuildableObjectGO and,
 * for templates that are not building parts, from every renderer's materials.
 * gatherMaterialStreamableTextures filters each material's texture slots.
 * BackendTextureStreamingSystem reads the map through GetBotIdToTextureArray.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class TextureStreamingProcessor : RENMETIX.AssetProcessor
{
    /// <summary>
    /// Mip level requested for textures not in use; textures with fewer mips than this are not
    /// streamed at all.
    /// </summary>
    public static int MIPS_TO_STREAM_OUT = 3;

    Dictionary<ulong, Texture2D[]> botIdToTextureArray =
        new Dictionary<ulong, Texture2D[]>();

    public override void OnAddedToManager()
    {
        Texture.streamingTextureDiscardUnusedMips = true;

        botIdToTextureArray = gatherStreamableTextures(null);
        foreach (var (_, textures) in botIdToTextureArray)
        {
            foreach (var texture in textures)
            {
                texture.requestedMipmapLevel = MIPS_TO_STREAM_OUT;
            }
        }
    }

    /// <summary>
    /// Passing a set collects textures that would qualify but lack streamingMipmaps; passing null
    /// skips that step.
    /// </summary>
    public static Dictionary<ulong, Texture2D[]> gatherStreamableTextures(HashSet<Texture2D> texturesNotMarkedForStreaming)
    {
        var renderers = new List<MeshRenderer>();
        var textures = new List<Texture2D>();
        var botIdToTextureArray = new Dictionary<ulong, Texture2D[]>();

        RENMETIX.AssetManager.initialize();
        foreach (var template in RENMETIX.AssetManager.getAllAssetsOfType<BuildableObjectTemplate>().Values)
        {
            renderers.Clear();
            textures.Clear();
            template.prefabOnDisk.GetComponent<BuildableObjectGO>()
                .gatherStreamableTextures(textures, texturesNotMarkedForStreaming);

            if (template.type != BuildableObjectTemplate.BuildableObjectType.BuildingPart)
            {
                // The true argument includes inactive children.
                template.prefabOnDisk.GetComponentsInChildren(true, renderers);
                foreach (var renderer in renderers)
                {
                    var materials = renderer.sharedMaterials;
                    foreach (var material in materials)
                    {
                        gatherMaterialStreamableTextures(material, textures, texturesNotMarkedForStreaming);
                    }
                }
            }

            // ToArray copies the shared list, so each template gets its own array; a texture found
            // by both sources appears in it twice.
            botIdToTextureArray[template.id] = textures.ToArray();
        }


        return botIdToTextureArray;
    }

    public static void gatherMaterialStreamableTextures(Material material, List<Texture2D> textures, HashSet<Texture2D> texturesNotMarkedForStreaming)
    {
        if (material == null)
        {
            return;
        }

        var propertyNameIds = material.GetTexturePropertyNameIDs();

        foreach (var nameId in propertyNameIds)
        {
            if (!material.HasTexture(nameId))
            {
                continue;
            }

            var texture = material.GetTexture(nameId) as Texture2D;
            if (texture == null)
            {
                continue;
            }

            // For example, a texture with 2 mips is skipped when this value is 3.
            if (texture.mipmapCount < MIPS_TO_STREAM_OUT)
            {
                continue;
            }

            if (!texture.streamingMipmaps)
            {
                if (texturesNotMarkedForStreaming != null)
                {
                    texturesNotMarkedForStreaming.Add(texture);
                }

                continue;
            }

            textures.Add(texture);
        }
    }

    public Dictionary<ulong, Texture2D[]> GetBotIdToTextureArray()
    {
        return botIdToTextureArray;
    }
}
