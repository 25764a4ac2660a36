/*
 * Swaps the scene skybox for a private copy so that changes don't affect the shared material.
 * Whenever RenderSettings.skybox is no longer that copy, the old copy is destroyed and a new one
 * is made from the current skybox.
 */
using UnityEngine;

public class SkyboxUtility
{
    static Material cachedSkybox;
    static Material instancedSkybox;

    public static Material GetInstancedSkybox()
    {
        var currentSkybox = RenderSettings.skybox;
        if (currentSkybox != instancedSkybox)
        {
            cachedSkybox = currentSkybox;
            if (instancedSkybox)
            {
                Object.Destroy(instancedSkybox);
            }

            instancedSkybox = new Material(currentSkybox);
            instancedSkybox.name = "Instanced Skybox";
            RenderSettings.skybox = instancedSkybox;
        }

        return instancedSkybox;
    }
}
