/*
 * Shows on-screen markers for scannable resources found by a scan. On OnShowScannedObjects it
 * gathers scannables of the registered resource types from every chunk section within the scan
 * distance. For each one it computes a world centre and creates a hidden widget. Each late update
 * reveals a marker with an animation and a sound once the growing scan distance from
 * ScanningEffectSystem reaches it. After that the marker is shown only while inside the camera
 * frustum, at its screen position. OnHideScannedObjects scales all markers out and destroys them.
 */
using RENMETIX;
using Unity.Mathematics;
using Sirenix.OdinInspector;
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Stored by value in a List, so OnLateUpdate copies an entry out, changes it and writes it back.
/// </summary>
[Serializable]
public struct ScanIndicator
{
    public ScanIndicatorWidget widget;

    public Vector3 worldPos;
    
    // We need to track this to play an audio cue when the indicator pops into view.
    public bool isInScanRange;
}

public class ScanIndicatorSystem : RENMETIX.SystemManager.System
{
    // Owned by this class
    private ScanningTuning tuning;

    private Vector3 scanCenter;

    private List<ScanIndicator> scanIndicators = new List<ScanIndicator>();
    private List<Scannable> scannables = new List<Scannable>();
    /// <summary>
    /// Only scannables of these resource types are gathered when a scan is shown.
    /// </summary>
    private HashSet<HashId> resourceTypes = new HashSet<HashId>();

    public ScanIndicatorSystem(HashId[] scannableResourceTypes)
    {
        foreach (HashId i in scannableResourceTypes)
        {
            registerScannableResourceType(i);
        }
    }

    public override void OnAddedToWorld()
    {
        // Must run before the first OnShowScannedObjects, which instantiates
        // tuning.scanIndicatorWidgetPrefab.
        tuning = Resources.Load<ScanningTuning>("ScanningTuning");
    }

    [EventHandler]
    void handle(OnShowScannedObjects evt)
    {
        GameObject canvas = GameRoot.getScanIndicatorCanvas();

        scanCenter = evt.scanStartPosition;

        ScannableTrackingSystem trackingSystem = World.Systems.Get<ScannableTrackingSystem>();

        // Only the gather buffer is cleared. Markers from an earlier show stay in scanIndicators
        // until OnHideScannedObjects.
        scannables.Clear();
        foreach (ChunkSection section in new ChunkIterator(evt.scanStartPosition, evt.scanDistance))
        {
            trackingSystem.gatherScannablesForChunk(section.chunkId, resourceTypes, scannables);
        }

        foreach (var scannable in scannables)
        {
            Vector3Int localAABBMid = scannable.chunkLocalAABBPos;
            ChunkManager.getChunkCoordsFromChunkIdx(scannable.chunkId, out int chunkX, out int chunkZ);

            // Chunks are 32 units wide: chunk (2, 3) with local corner (5, 10, 7) gives (69, 10,
            // 103).
            Vector3Int midPoint = localAABBMid +
                new Vector3Int(chunkX * 32, 0, chunkZ * 32);
            // Adds half the box size with integer division. Size (6, 4, 5) adds (3, 2, 2), giving
            // (72, 12, 105).
            Vector3Int center = midPoint + scannable.aabbSize / 2;

            ScanIndicator scanIndicator = new ScanIndicator();
            scanIndicator.widget = UnityEngine.Object.Instantiate(
                tuning.scanIndicatorWidgetPrefab, canvas.transform);
            scanIndicator.widget.resourceText.setText(scannable.indicatorText);
            scanIndicator.widget.insetImage.color = scannable.indicatorColor;
            scanIndicator.widget.icon.sprite = scannable.indicatorIcon;
            scanIndicator.widget.locationText.setText(
                $"({center.x}, {center.y}, {center.z})");
            // Hidden until OnLateUpdate finds it inside the scan radius.
            scanIndicator.widget.gameObject.SetActive(false);
            scanIndicator.worldPos = center;
            scanIndicator.isInScanRange = false;
            
            scanIndicators.Add(scanIndicator);
        }
    }

    [EventHandler]
    void handle(OnHideScannedObjects evt)
    {
        clearScanIndicators();
    }

    private void clearScanIndicators()
    {
        foreach (ScanIndicator scanIndicator in scanIndicators)
        {
            GameObject go = scanIndicator.widget.gameObject;
            // Scales each widget out and destroys it when the animation ends. go is a fresh local
            // on each pass, so each callback destroys its own widget.
            ScaleInAnimator.StartAnimation(
                go, 0f, false, ResourceDB.resourceLinker.scaleInCurveUI,
                () => UnityEngine.Object.Destroy(go));
        }

        scanIndicators.Clear();
    }

    [EventHandler]
    void handle(OnLateUpdate evt)
    {
        CameraFrustumSystem frustumSystem = World.Systems.Get<CameraFrustumSystem>();
        Plane[] frustumPlanes = frustumSystem.GetFrustumPlanes();
        Camera camera = frustumSystem.getCamera();

        float scanDistance = World.Systems
            .Get<ScanningEffectSystem>()
            .getCurrentScanDistance();
        // Compares squared distances to avoid a square root.
        float scanDistanceSqr = scanDistance * scanDistance;

        for (int i = 0; i < scanIndicators.Count; i++)
        {
            ScanIndicator scanIndicator = scanIndicators[i];

            bool isIn = true;
            // A point counts as inside only if it lies on the positive side of every frustum
            // plane.
            foreach (Plane plane in frustumPlanes)
            {
                if (plane.GetDistanceToPoint(scanIndicator.worldPos) < 0)
                {
                    isIn = false;
                    break;
                }
            }

            bool isInScanRange = (scanCenter -
                scanIndicator.worldPos).sqrMagnitude <=
                    scanDistanceSqr;

            // This plays an audio cue when the indicator comes into view. 
            if (isInScanRange)
            {
                // Animates in and plays the cue only on the first frame in range. The flag is
                // never set back to false, so this happens once per marker.
                if (!scanIndicator.isInScanRange)
                {
                    ScaleInAnimator.StartAnimation(
                        scanIndicator.widget.gameObject, 0f, true,
                        ResourceDB.resourceLinker.scaleInCurveUI);

                    AudioManager.playUISoundEffect(
                        ResourceDB.resourceLinker.audioClip_oreVeinScanner);
                    
                    scanIndicator.isInScanRange = true;
                }

                // Within this branch isInScanRange is true, so visibility follows the frustum test
                // alone. Markers not yet in range are skipped and stay hidden.
                bool shouldShowIndicator = isInScanRange && isIn;
                scanIndicator.widget.gameObject.SetActive(shouldShowIndicator);
                scanIndicator.widget.transform.position =
                    camera.WorldToScreenPoint(scanIndicator.worldPos);

                // Writes the changed copy back so the flag set above persists.
                scanIndicators[i] = scanIndicator;
            }
        }
    }

    /// <summary>
    /// Returns this so registrations can be chained.
    /// </summary>
    public ScanIndicatorSystem registerScannableResourceType(HashId resourceType)
    {
        resourceTypes.Add(resourceType);
        return this;
    }
}
