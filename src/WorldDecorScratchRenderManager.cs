/*
 * Spawns the scratch renderer prefab at a point, facing along direction with a random roll around
 * that axis. It then passes the buildable and the mining time to init.
 */
using UnityEngine;

public class WorldDecorScratchRenderManager
{
    public static WorldDecorScratchRenderer initWorldDecorScratchRendererAtPosition(Vector3 scratchPosition, BuildableObjectGO buildable, Vector3 direction, float miningTimeInSec)
    {
        var prefab = ResourceDB.worldDecorScratchRender;
        var instance = Object.Instantiate(prefab, scratchPosition, Quaternion.identity);

        var worldDecorScratchRenderer = instance.GetComponent<WorldDecorScratchRenderer>();
        worldDecorScratchRenderer.transform.LookAt(worldDecorScratchRenderer.transform.position + direction);
        // Multiplying on the right rolls the object around its own forward axis.
        worldDecorScratchRenderer.transform.rotation *= Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
        worldDecorScratchRenderer.init(buildable, miningTimeInSec);

        return worldDecorScratchRenderer;
    }
}
