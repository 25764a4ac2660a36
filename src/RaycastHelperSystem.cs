/*
 * Casts a ray straight ahead of the camera against the Terrain layer and returns the hit position
 * with its integer cell. Two static helpers pick the nearest hit from a buffer or sort a buffer by
 * distance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaycastHelperSystem : RENMETIX.SystemManager.System
{
    public bool raycastFromCameraToTerrain(out Vector3 worldPos, out Vector3Int worldCellPos)
    {
        Camera camera = World.Systems.Get<CameraFrustumSystem>().getCamera();
        Ray ray = new Ray(camera.transform.position, camera.transform.forward);
        int terrainLayer = LayerMask.GetMask("Terrain");
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, float.MaxValue, terrainLayer))
        {
            // Pulling the point 0.01 back along the ray keeps it on the camera side of the
            // surface, so the cell chosen is the one in front of the terrain face.
            Vector3 hitPoint = hit.point - (ray.direction.normalized * 0.01f);
            worldPos = hitPoint;
            // Casting to int truncates toward zero, so negative values are shifted down first: x =
            // -0.3 becomes -1.3 and casts to -1.
            if (hitPoint.x < 0) hitPoint.x -= 1;
            if (hitPoint.y < 0) hitPoint.y -= 1;
            if (hitPoint.z < 0) hitPoint.z -= 1;

            worldCellPos = new Vector3Int((int)hitPoint.x, (int)hitPoint.y, (int)hitPoint.z);
            return true;
        }
        else
        {
            worldPos = Vector3.zero;
            worldCellPos = Vector3Int.zero;
            return false;
        }
    }

    public static RaycastHit SortedRaycastHit(RaycastHit[] buffer, int results_count)
    {
        // Reads buffer[0] whatever results_count is, so the buffer needs at least one entry. The
        // strict comparison keeps the earliest of several equal distances.
        RaycastHit raycastHit = buffer[0];
        for (int i = 1; i < results_count; i++)
        {
            if (raycastHit.distance > buffer[i].distance)
            {
                raycastHit = buffer[i];
            }
        }
        return raycastHit;
    }

    public static void SortRaycastBuffer(ref RaycastHit[] buffer, int results_count)
    {
        if (results_count > 0)
        {
            Array.Sort(buffer, 0, results_count, Comparer<RaycastHit>.Create(delegate (RaycastHit hit1, RaycastHit hit2)
            {
                return hit1.distance.CompareTo(hit2.distance);
            }));
        }
    }
}
