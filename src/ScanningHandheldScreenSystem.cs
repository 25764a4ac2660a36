/*
 * Draws markers for scanned resources into a small single-channel texture exposed to shaders,
 * centered on the player and turned with the player's facing, and fades a grid intensity value.
 * OnShowScannedObjects collects scannables of the registered types from the chunks the scan covers
 * and records their world XZ positions as hidden markers. Each OnLateUpdate reveals markers the
 * scan wave has reached, then redraws and uploads the whole texture from the revealed markers.
 * OnHideScannedObjects clears both the markers and the texture.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using C3.Profiling;
using UnityEngine;

public class ScanningHandheldScreenSystem : RENMETIX.SystemManager.System
{
    public ScanningHandheldScreenSystem(HashId[] scannableResourceTypes)
    {
        foreach (var resourceType in scannableResourceTypes)
        {
            registerScannableResourceType(resourceType);
        }
    }

    public override void OnAddedToWorld()
    {
        tuning = UnityEngine.Resources.Load<ScanningHandheldScreenTuning>("ScanningHandheldScreenTuning");

        // R8 stores one byte per texel, so textureData holds textureDimensions squared bytes, 4096
        // for the default of 64.
        texture = new Texture2D(tuning.textureDimensions, tuning.textureDimensions, TextureFormat.R8, 0, true);
        textureData = new byte[tuning.textureDimensions * tuning.textureDimensions];

        texture.SetPixelData(textureData, 0);
        texture.Apply();

        Shader.SetGlobalTexture(HANDHELD_SCREEN_MARKERS_TEX_ID, texture);
        Shader.SetGlobalFloat(GRID_INTENSITY_FACTOR_ID, 0.0f);
    }

    public override void OnRemovedFromWorld()
    {
        UnityEngine.Object.Destroy(texture);
        texture = null;
    }

    [EventHandler]
    void handle(OnShowScannedObjects evt)
    {
        gridTargetIntensityFactor = 1.0f;

        var scannableTrackingSystem = World.Systems.Get<ScannableTrackingSystem>();

        // scannables is a reused scratch list, cleared here because gatherScannablesForChunk only
        // appends.
        scannables.Clear();

        foreach (var chunkSection in new ChunkIterator(evt.scanStartPosition, evt.scanDistance))
        {
            // No additional unlocks are passed, so only unlocks registered with
            // ScannableTrackingSystem count.
            scannableTrackingSystem.gatherScannablesForChunk(chunkSection.chunkId, scannableResourceTypes, scannables);
        }

        foreach (var scannable in scannables)
        {
            var pos = scannable.chunkLocalAABBPos;

            ChunkManager.getChunkCoordsFromChunkIdx(scannable.chunkId, out var chunkX, out var chunkZ);

            // Chunk coordinates are scaled by 32 to turn a chunk-local position into world X and
            // Z; a local X of 5 in chunk X 2 gives 69.
            pos += new Vector3Int(chunkX * 32, 0, chunkZ * 32);

            // Markers start hidden and are added to any already in the list; only the
            // OnHideScannedObjects handler empties it.
            scannedObjects.Add(new ScannedObjectEntry { position = new Vector2(pos.x, pos.z), isVisible = false });
        }

        scanDistance = evt.scanDistance;
    }

    [EventHandler]
    void handle(OnHideScannedObjects evt)
    {
        gridTargetIntensityFactor = 0.0f;

        Array.Clear(textureData, 0, textureData.Length);

        texture.SetPixelData(textureData, 0);
        texture.Apply();

        scannedObjects.Clear();
    }

    static class Markers
    {
        public static readonly ProfilerMarker updateVisibility = new ProfilerMarker(nameof(updateVisibility));
        public static readonly ProfilerMarker updateTexture = new ProfilerMarker(nameof(updateTexture));
        public static readonly ProfilerMarker uploadTexture = new ProfilerMarker(nameof(uploadTexture));
    }

    [EventHandler]
    void handle(OnLateUpdate evt)
    {
        // Each frame moves a fraction deltaTime times gridIntensityFadeSpeed of the way toward the
        // target; Lerp clamps that fraction to 1.
        gridIntensityFactor = Mathf.Lerp(gridIntensityFactor, gridTargetIntensityFactor, Time.deltaTime * tuning.gridIntensityFadeSpeed);
        Shader.SetGlobalFloat(GRID_INTENSITY_FACTOR_ID, gridIntensityFactor);

        // With no markers the texture keeps its last upload, which is all zero after a hide.
        if(scannedObjects.Count == 0)
        {
            return;
        }

        //position info for texture

        var playerTransform = GameRoot.getClientRenderCharacter().transform;
        var playerPosition = playerTransform.position;

        var playerPosition2 = new Vector2(playerPosition.x, playerPosition.z);

        using (var updateVisibilityMarkerScope = Markers.updateVisibility.Auto())
        {
            var currentScanDistance = World.Systems.Get<ScanningEffectSystem>().getCurrentScanDistance();

            for (int i = 0; i < scannedObjects.Count; i++)
            {
                var check = scannedObjects[i];

                if (!check.isVisible)
                {
                    var dif = playerPosition2 - check.position;
                    // A marker is revealed once the current wave distance comes within
                    // objectRadius of it, measured from the player's present XZ position, and it
                    // then stays revealed. After the wave ends, getCurrentScanDistance returns the
                    // full distance.
                    if (dif.magnitude - tuning.objectRadius <= currentScanDistance)
                    {
                        check.isVisible = true;
                        scannedObjects[i] = check;
                    }
                }
            }
        }

        using (var updateTextureMarkerScope = Markers.updateTexture.Auto())
        {
            var currentForwardVector = playerTransform.forward;
            var currentForwardVector2 = new Vector2(currentForwardVector.x, currentForwardVector.z);

            Array.Clear(textureData, 0, textureData.Length);

            // The texture spans scanDistance on each side of the player, and width / 2 is integer
            // division; with scanDistance 100 and width 64 a texel covers 3.125 units, so a
            // markerRadiusInTexels of 3 gives 9.375 units.
            var distancePerTexel = scanDistance / (texture.width / 2);
            var radiusInTextureSpace = tuning.markerRadiusInTexels * distancePerTexel;
            var squaredRadiusInTextureSpace = radiusInTextureSpace * radiusInTextureSpace;

            // Signed angle from the player's forward on XZ to +Z; rotating each texel offset by it
            // makes the texture's +y axis point along the player's forward.
            var angleInRadians = Vector2.SignedAngle(currentForwardVector2, new Vector2(0.0f, 1.0f)) * Mathf.Deg2Rad;

            for (int y = 0; y < texture.height; ++y)
            {
                for (int x = 0; x < texture.width; ++x)
                {
                    // Maps a texel index to an offset in [-scanDistance, scanDistance); with width
                    // 64, x 0 gives -scanDistance and x 63 gives 0.96875 times scanDistance.
                    var px = 2.0f * (((float)x / (float)texture.width) - 0.5f) * scanDistance;
                    var py = 2.0f * (((float)y / (float)texture.height) - 0.5f) * scanDistance;

                    var uv = new Vector2(px, py);

                    uv = rotateVectorAroundYAxis(uv, angleInRadians);

                    var samplePos = playerPosition2 + uv;

                    var smallestSquaredDistance = float.MaxValue;

                    // Every marker is tested for every texel, so cost grows with texels times
                    // markers; hidden markers are skipped.
                    foreach (var obj in scannedObjects)
                    {
                        if (!obj.isVisible)
                        {
                            continue;
                        }
                        var dist = (obj.position - samplePos).sqrMagnitude;
                        smallestSquaredDistance = Mathf.Min(smallestSquaredDistance, dist);
                    }

                    if (smallestSquaredDistance <= squaredRadiusInTextureSpace)
                    {
                        var index = x + y * texture.width;
                        // Intensity falls from 255 at a marker's center to 0 at the radius, based
                        // on squared distance; at half the radius strength is 0.75, stored as 191.
                        var strength = 1.0f - (smallestSquaredDistance / squaredRadiusInTextureSpace);
                        textureData[index] = (byte)(strength * 255);
                    }
                }
            }
        }

        using (var uploadTextureMarkerScope = Markers.uploadTexture.Auto())
        {
            texture.SetPixelData(textureData, 0);
            texture.Apply();
        }
    }

    /// <summary>
    /// Rotates clockwise in x,y terms for a positive angle; (0,1) rotated by 90 degrees gives
    /// (1,0).
    /// </summary>
    Vector2 rotateVectorAroundYAxis(Vector2 vector, float angleInRadians)
    {
        float x = vector.x;
        float y = vector.y;

        float xPrime = x * Mathf.Cos(angleInRadians) + y * Mathf.Sin(angleInRadians);
        float yPrime = -x * Mathf.Sin(angleInRadians) + y * Mathf.Cos(angleInRadians);

        return new Vector2(xPrime, yPrime);
    }

    struct ScannedObjectEntry
    {
        public Vector2 position;
        public bool isVisible;
    }

    public void registerScannableResourceType(HashId resourceType)
    {
        scannableResourceTypes.Add(resourceType);
    }

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Object(tuning);

        gui.DrawTexture(texture, 280, 280);
    }

    ScanningHandheldScreenTuning tuning;
    byte[] textureData;
    Texture2D texture;

    float scanDistance;
    float gridIntensityFactor;
    float gridTargetIntensityFactor;

    int HANDHELD_SCREEN_MARKERS_TEX_ID = Shader.PropertyToID("_HandheldScreenMarkersTex");
    int GRID_INTENSITY_FACTOR_ID = Shader.PropertyToID("_GridIntensityFactor");
    List<ScannedObjectEntry> scannedObjects = new List<ScannedObjectEntry>();
    HashSet<HashId> scannableResourceTypes = new HashSet<HashId>();
    List<Scannable> scannables = new List<Scannable>();
}
