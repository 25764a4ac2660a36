/*
 * Test mode that swaps in a raised camera for world generation checks. It reads and clears the
 * global enable flag at construction. While enabled and before its camera exists, each late update
 * waits for an active camera and a render character, then spawns the test camera and makes it the
 * active one.
 */
using UnityEngine;
using RENMETIX;

public class WorldGenTestSystem : SystemManager.System
{

    private Camera worldGenTestCamera;
    private bool isEnabled;

    public WorldGenTestSystem() : base()
    {
        isEnabled = GlobalStateManager.isWorldGenTestEnabled;
        //Reset static variable so that it can be read as part of the testing
        //routine without being set to false upon new game start.
        GlobalStateManager.isWorldGenTestEnabled = false;
    }


    [EventHandler]
    private void handle(OnLateUpdate a)
    {

        if (!isEnabled) { return; }

        // Creation is retried every frame until it succeeds, then skipped while the test camera
        // exists.
        if (worldGenTestCamera == null)
        {
            var activeCamera = base.World.Systems.Get<CameraFrustumSystem>().getCamera();
            if(activeCamera != null && GameRoot.hasRenderCharacter())
            {
                OnWorldGenTestSystemActivated(activeCamera);
            }
        }
    }

    private void OnWorldGenTestSystemActivated(Camera camera)
    {
        worldGenTestCamera = GameObject.Instantiate(ResourceDB.resourceLinker.worldGenTestCamera);
        worldGenTestCamera.transform.position = camera.transform.position + new Vector3(0, 100, 0);
        worldGenTestCamera.transform.forward = camera.transform.forward;

        // The original camera stops rendering and listening; it is disabled, not destroyed.
        camera.enabled = false;
        camera.gameObject.GetComponent<AudioListener>().enabled = false;

        GameRoot.trySetActiveCamera(worldGenTestCamera);
    }

    public bool getIsEnabled()
    {
        return isEnabled;
    }

    public bool tryGetCameraPosition (out Vector3 pos)
    {
        if (!isEnabled || worldGenTestCamera == null)
        {
            pos = new Vector3();
            return false;
        }

        pos = worldGenTestCamera.transform.position;
        return true;
    }

}
