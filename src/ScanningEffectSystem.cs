/*
 * Drives the expanding scan wave and the timed reveal of scanned objects. tryStartScan, reached
 * through triggerTryStartScan, takes the camera position as the center, turns on a post-processing
 * volume, queues a ScanLockstepEvent and raises OnShowScannedObjects. On each OnLateUpdate,
 * updateScan grows the wave and pushes its parameters to global shader properties until scanTime
 * runs out. updateScannedObjects then counts down the reveal, fading shader opacity and raising
 * OnHideScannedObjects at zero.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class ScanningEffectSystem : RENMETIX.SystemManager.System
{
    public override void OnAddedToWorld()
    {
        // Loaded from a Resources folder under this name; most methods here read it.
        tuning = UnityEngine.Resources.Load<ScanningTuning>("ScanningTuning");

        Shader.SetGlobalFloat(CURRENT_SCAN_DISTANCE_ID, 0.0f);
        Shader.SetGlobalFloat(SCANNED_OBJECT_OPACITY_ID, 1.0f);
    }

    bool tryStartScan()
    {
        if (isScanActive)
        {
            return false;
        }

        // A new scan started while objects are still revealed hides them first, so
        // OnHideScannedObjects comes before the new OnShowScannedObjects.
        if (scannedObjectTimeRemaining > 0.0f)
        {
            scannedObjectTimeRemaining = 0.0f;
            World.Events.Trigger(new OnHideScannedObjects());
        }

        // The volume is created on the first scan and reused; weight 0 leaves it without effect
        // until a scan runs.
        if (postProcessVolume == null)
        {
            var gameCamera = GameRoot.getMainCamera().GetComponent<GameCamera>();

            postProcessVolume = gameCamera.postProcessingVolume.gameObject.AddComponent<PostProcessVolume>();
            postProcessVolume.profile = tuning.postProcessingProfile;
            postProcessVolume.weight = 0.0f;
            postProcessVolume.isGlobal = true;
        }

        scanCenter = World.Systems.Get<CameraFrustumSystem>().getCamera().transform.position;

        isScanActive = true;
        postProcessVolume.weight = 1.0f;
        scanTimeRemaining = tuning.scanTime;
        scannedObjectTimeRemaining = tuning.timeScannedObjectsAreRevaledFor;

        Shader.SetGlobalFloat(CURRENT_SCAN_DISTANCE_ID, 0.0f);
        Shader.SetGlobalFloat(SCANNED_OBJECT_OPACITY_ID, 1.0f);

        //NOTE - normally we would trigger and event here but because of the way lockstep scanning is implemented we cant!
        //       We do not have a redundant system that runs on all clients, so instead we trigger this from the lockstep event,
        //       which runs on all clients.
        GameRoot.addLockstepEvent(new ScanLockstepEvent() { scanCenter = new Vector3Int((int)(scanCenter.x + 0.5f), (int)(scanCenter.y + 0.5f), (int)(scanCenter.z + 0.5f)), scanRadius = (int)tuning.scanDistance });
       
        // The lockstep event carries the center rounded by adding 0.5 and truncating, so an x of
        // 10.6 becomes 11, and the radius truncated to an int; this local event uses the exact
        // float center and distance.
        World.Events.Trigger(new OnShowScannedObjects() { scanStartPosition = scanCenter, scanDistance = tuning.scanDistance });

        return true;
    }

    void updateScannedObjects()
    {
        if (scannedObjectTimeRemaining > 0.0f)
        {
            scannedObjectTimeRemaining -= Time.deltaTime;

            if (scannedObjectTimeRemaining <= 0.0f)
            {
                scannedObjectTimeRemaining = 0.0f;
                Shader.SetGlobalFloat(SCANNED_OBJECT_OPACITY_ID, 0.0f);
                World.Events.Trigger(new OnHideScannedObjects());
            }
            else
            {
                // Opacity stays at 1 until the remaining time drops below scannedObjectFadeTime,
                // then falls linearly; with a fade time of 2 and 0.5 seconds left it is 0.25.
                float opacity = Mathf.Clamp01(scannedObjectTimeRemaining / tuning.scannedObjectFadeTime);
                Shader.SetGlobalFloat(SCANNED_OBJECT_OPACITY_ID, opacity);
            }
        }
    }

    void updateScan()
    {
        if (!isScanActive)
        {
            return;
        }

        var farClipPlane = World.Systems.Get<CameraFrustumSystem>().getCamera().farClipPlane;
        scanTimeRemaining -= Time.deltaTime;

        // When the wave ends, the volume weight drops to 0 and the shader globals keep their last
        // values.
        if (scanTimeRemaining <= 0.0f)
        {
            scanTimeRemaining = 0.0f;
            isScanActive = false;
            postProcessVolume.weight = 0.0f;
            return;
        }

        float scanDistance = getCurrentScanDistance();
        // Both distances are clamped to the camera's far clip plane.
        Shader.SetGlobalFloat(CURRENT_SCAN_DISTANCE_ID, Mathf.Min(scanDistance, farClipPlane));
        Shader.SetGlobalFloat(MAX_SCAN_DISTANCE_ID, Mathf.Min(tuning.scanDistance, farClipPlane));
        Shader.SetGlobalColor(SCAN_COLOR_ID, tuning.scanColor);
        Shader.SetGlobalFloat(SCAN_EDGE_WIDTH_ID, tuning.scanEdgeWidth);
        Shader.SetGlobalFloat(SCAN_LEADING_EDGE_WIDTH_ID, tuning.scanLeadingEdgeWidth);
        Shader.SetGlobalFloat(SCAN_FADE_DISTANCE_ID, tuning.scanFadeDistance);
        Shader.SetGlobalFloat(SCAN_COLOR_MULTIPLIER_ID, tuning.scanColorMultiplier);

        Shader.SetGlobalVector(SCAN_CENTER_ID, scanCenter);
    }

    [EventHandler]
    void handle(OnLateUpdate evt)
    {
        updateScan();
        updateScannedObjects();
    }

    /// <summary>
    /// Destroys only the added volume component, not the game object it sits on.
    /// </summary>
    public override void OnRemovedFromWorld()
    {
        if (postProcessVolume != null)
        {
            UnityEngine.Object.Destroy(postProcessVolume);
        }
        postProcessVolume = null;
    }

    /// <summary>
    /// Grows linearly from 0 to scanDistance over scanTime; with scanDistance 100, scanTime 4 and 1
    /// second left it returns 75. When no scan is running, scanTimeRemaining is 0, so it returns
    /// the full scanDistance.
    /// </summary>
    public float getCurrentScanDistance()
    {
        return tuning.scanDistance * (1.0f - scanTimeRemaining / tuning.scanTime);
    }

    public bool getIsScanActive()
    {
        return isScanActive;
    }

    public bool triggerTryStartScan()
    {
        return tryStartScan();
    }

    PostProcessVolume postProcessVolume;

    ScanningTuning tuning;

    bool isScanActive;
    float scanTimeRemaining;

    float scannedObjectTimeRemaining;

    Vector3 scanCenter;

    /// <summary>
    /// Static, so each property id is resolved once for all instances.
    /// </summary>
    static int CURRENT_SCAN_DISTANCE_ID = Shader.PropertyToID("_CurrentScanDistance");
    static int MAX_SCAN_DISTANCE_ID = Shader.PropertyToID("_MaxScanDistance");
    static int SCAN_COLOR_ID = Shader.PropertyToID("_ScanColor");
    static int SCAN_EDGE_WIDTH_ID = Shader.PropertyToID("_ScanEdgeWidth");
    static int SCAN_LEADING_EDGE_WIDTH_ID = Shader.PropertyToID("_ScanLeadingEdgeWidth");
    static int SCAN_FADE_DISTANCE_ID = Shader.PropertyToID("_ScanFadeDistance");
    static int SCAN_COLOR_MULTIPLIER_ID = Shader.PropertyToID("_ScanColorMultiplier");
    static int SCAN_CENTER_ID = Shader.PropertyToID("_ScanCenter");
    static int SCANNED_OBJECT_OPACITY_ID = Shader.PropertyToID("_ScannedObjectOpacity");
}
