/*
 * A minecart depot building object. It exposes its screen panel manager, declares native calls for
 * polling data and the rail miner's position and rotation, and provides track snapping and
 * direction arrows. populateCustomSnapModeForMinecartTracks picks the cube and orientation where a
 * track snaps beside the depot. _renderHelperGeometry draws the arrows only while a depot or track
 * template is the triggering item.
 */
using System.Runtime.InteropServices;
using PDX;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MinecartDepotGO : BuildableObjectGO, IHasScreenPanelManager
{
    public ScreenPanelManager _screenPanelManager;

    public const uint MAX_MINING_INVENTORY_SIZE = 12;

    public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

    [DllImport("FoundryNative")] public static extern IOBool minecartDepotEntity_queryPollingData(ulong entityId, ref MinecartDepotPollingUpdateData data);
    [DllImport("FoundryNative")] public static extern IOBool minecartDepotEntity_getRailMinerPositionData(ulong minecartDepotEntityId, ref v3 pos, ref Quaternion rot);

    /// <summary>
    /// The target always uses the depot's lowest y; the x/z offset and track orientation depend on
    /// the depot's orientation. For example, a zPos depot with x0 = 10 gets x = 6 (x0 - 4), z = z0,
    /// and tracks along xPos. zNeg and xNeg add 6 along z or x and keep the depot's orientation.
    /// Any other orientation subtracts 4 from z and uses zPos.
    /// </summary>
    public void populateCustomSnapModeForMinecartTracks(ref Vector3Int targetCube, ref BuildingManager.BuildOrientation buildOrientationY)
    {
        targetCube[1] = aabb.y0;
        if (this.buildOrientation == BuildingManager.BuildOrientation.zPos)
        {
            targetCube[0] = aabb.x0 - 4;
            targetCube[2] = aabb.z0;
            buildOrientationY = BuildingManager.BuildOrientation.xPos;
        }
        else if (this.buildOrientation == BuildingManager.BuildOrientation.zNeg)
        {
            targetCube[0] = aabb.x0;
            targetCube[2] = aabb.z0 + 6;
            buildOrientationY = BuildingManager.BuildOrientation.zNeg;
        }
        else if (this.buildOrientation == BuildingManager.BuildOrientation.xNeg)
        {
            targetCube[0] = aabb.x0 + 6;
            targetCube[2] = aabb.z0;
            buildOrientationY = BuildingManager.BuildOrientation.xNeg;
        }
        else
        {
            targetCube[0] = aabb.x0;
            targetCube[2] = aabb.z0 - 4;
            buildOrientationY = BuildingManager.BuildOrientation.zPos;
        }
    }

    public override void _renderHelperGeometry(BuildableObjectTemplate triggeringItem)
    {
        base._renderHelperGeometry(triggeringItem);

        if (triggeringItem.type != BuildableObjectTemplate.BuildableObjectType.MinecartDepot && triggeringItem.type != BuildableObjectTemplate.BuildableObjectType.MinecartTracks)
        {
            return;
        }

        // Reuses the placeholder drawing with the depot's own anchor, size, orientation and item
        // mode.
        drawPlaceholderHelperGeometry(this.template, this.aabb.anchorToV3I(), new Vector3Int(this.aabb.wx, this.aabb.wy, this.aabb.wz), this.buildOrientation, this.transform.rotation, this.itemMode);
    }

    /// <summary>
    /// Draws two arrows 0.5 up and 3.5 units along yOrthoDirection, both starting from this
    /// object's transform rather than worldBuildPos. The blue arrow is offset by yRot with yaw
    /// orientation × 90. The red arrow is offset by negYOrthoDirection and turned a further 180°;
    /// if the orientation casts to 1, the yaws are 90 and 270.
    /// </summary>
    public override void drawPlaceholderHelperGeometry(BuildableObjectTemplate bot, Vector3Int worldBuildPos, Vector3Int placeholderSizeAfterRotation, BuildingManager.BuildOrientation buildOrientationY, Quaternion orientationUnlocked, int itemMode)
    {
        BuildingManager.getOrientationDataForBlock(buildOrientationY, new Vector3Int(0, 0, 0), out var dataOut__orthoDirection, out var dataOut__yOrthoDirection, out var dataOut__negYOrthoDirection, out var dataOut__yRot);

        Graphics.DrawMesh(ResourceDB.mesh_arrow, Matrix4x4.TRS(this.transform.position + dataOut__yRot + new Vector3(0, 0.5f, 0) + (Vector3)dataOut__yOrthoDirection * 3.5f, Quaternion.Euler(0, (int)buildOrientationY * 90, 0), Vector3.one), ResourceDB.material_glow_blue, 0);
        Graphics.DrawMesh(ResourceDB.mesh_arrow, Matrix4x4.TRS(this.transform.position + dataOut__negYOrthoDirection + new Vector3(0, 0.5f, 0) + (Vector3)dataOut__yOrthoDirection * 3.5f, Quaternion.Euler(0, (int)buildOrientationY * 90 + 180, 0), Vector3.one), ResourceDB.material_glow_red, 0);
    }

    public override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
    }
}
