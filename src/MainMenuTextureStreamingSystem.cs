/*
 * Requests full resolution (mip 0) for every streaming Texture2D used by mesh renderers in the
 * active scene when the system is added, and returns those textures to the stream-out level when
 * it is removed. The set ensures each texture is handled once, and the editor view lists its
 * contents.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MainMenuTextureStreamingSystem : RENMETIX.SystemManager.System
{
    HashSet<Texture2D> textures = new HashSet<Texture2D>();
    List<MeshRenderer> renderers = new List<MeshRenderer>();

    public override void OnAddedToWorld()
    {
        var scene = SceneManager.GetActiveScene();
        var rootGameObjects = scene.GetRootGameObjects();
        foreach (var gameObject in rootGameObjects)
        {
            renderers.Clear();
            // One list is reused across roots; this overload returns only active renderers.
            gameObject.GetComponentsInChildren<MeshRenderer>(renderers);
            foreach (var renderer in renderers)
            {
                foreach (var material in renderer.sharedMaterials)
                {
                    if (material == null)
                    {
                        continue;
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

                        if (!texture.streamingMipmaps)
                        {
                            continue;
                        }

                        // Add returns false for a texture already recorded from another material
                        // or renderer, so its level is set only once.
                        if (!textures.Add(texture))
                        {
                            continue;
                        }

                        texture.requestedMipmapLevel = 0;
                    }
                }
            }
        }
    }

    public override void OnRemovedFromWorld()
    {
        foreach (var texture in textures)
        {
            // Only textures that passed the streaming check above are reset.
            texture.requestedMipmapLevel = TextureStreamingProcessor.MIPS_TO_STREAM_OUT;
        }
    }

    public override void DrawEditor(RENMETIX.EditorGUI gui)
    {
        foreach (var texture in textures)
        {
            gui.Object(texture);
        }
    }
}
