/*
 * Forces a fixed mip level on the main texture of every material under this object on each frame,
 * after enabling the discarding of unused mips in Awake.
 */
using UnityEngine;


public class TextureStreamingTest : MonoBehaviour
{
    public int requestedMipMapLevel = 6;

    void Awake()
    {
        Texture.streamingTextureDiscardUnusedMips = true;
    }

    void Update()
    {
        // Renderers are fetched again every frame, so children added later are included.
        var renderers = GetComponentsInChildren<Renderer>();

        foreach (var renderer in renderers)
        {
            var materials = renderer.sharedMaterials;
            foreach (var material in materials)
            {
                var mainTexture = material.mainTexture as Texture2D;
                if (mainTexture == null)
                {
                    continue;
                }

                mainTexture.requestedMipmapLevel = requestedMipMapLevel;
            }
        }
    }
}
