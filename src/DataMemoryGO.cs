/*
 * Shows a data memory block as on or off by swapping its single shared material, and draws arrows
 * for each data connection. Placement previews build bounds from the rotated placeholder size,
 * while placed blocks draw the arrows only when the triggering item is a data cable.
 * visualizeConnectionArrows works like the one in DataCompareGO.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class DataMemoryGO : BuildableObjectGO {
    public MeshRenderer meshRenderer;
    public Material material_on;
    public Material material_off;

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }

    public void setMemoryState(bool newState) {
        // No cached state is kept, so the material is assigned on every call.
        meshRenderer.sharedMaterial = newState ? material_on : material_off;
    }
    
    public override void drawPlaceholderHelperGeometry(BuildableObjectTemplate bot, Vector3Int worldBuildPos, Vector3Int placeholderSizeAfterRotation, BuildingManager.BuildOrientation buildOrientationY, Quaternion orientationUnlocked, int itemMode) {
        base.drawPlaceholderHelperGeometry(bot, worldBuildPos, placeholderSizeAfterRotation, buildOrientationY, orientationUnlocked, itemMode);

        var aabbToUse = new AABB3D(worldBuildPos.x, worldBuildPos.y, worldBuildPos.z, placeholderSizeAfterRotation.x, placeholderSizeAfterRotation.y,placeholderSizeAfterRotation.z);
        visualizeConnectionArrows(aabbToUse, buildOrientationY, orientationUnlocked);
    }

    public override void _renderHelperGeometry(BuildableObjectTemplate triggeringItem) {
        // Placed blocks use their own bounds, build orientation and current transform rotation; a
        // null or non-cable trigger draws nothing.
        if (triggeringItem != null && triggeringItem.type == BuildableObjectTemplate.BuildableObjectType.DataCable) {
            visualizeConnectionArrows(aabb, buildOrientation, transform.rotation);
        }
    }

    void visualizeConnectionArrows(AABB3D aabbToUse, BuildingManager.BuildOrientation buildOrientationToUse, Quaternion unlockedOrientationToUse) {
        int i = 0;
        foreach (var conn in template.dsm_connections) {
            //figure out direction
            var assumedInputPos = conn.localOffset;
            // The neighbour cell is the connector cell moved one unit along its flag, so zNeg on
            // (0,1,0) gives (0,1,-1); flags outside the six axes leave it on the connector cell.
            switch (conn.connectorFlag) {
                case BuildableObjectTemplate.PipeConnectorFlags.xPos: assumedInputPos.x += 1; break;
                case BuildableObjectTemplate.PipeConnectorFlags.xNeg: assumedInputPos.x -= 1; break;
                case BuildableObjectTemplate.PipeConnectorFlags.yPos: assumedInputPos.y += 1; break;
                case BuildableObjectTemplate.PipeConnectorFlags.yNeg: assumedInputPos.y -= 1; break;
                case BuildableObjectTemplate.PipeConnectorFlags.zPos: assumedInputPos.z += 1; break;
                case BuildableObjectTemplate.PipeConnectorFlags.zNeg: assumedInputPos.z -= 1; break;
            }

            //map to world
            var worldPos = BuildableEntity.getWorldPositionByLocalOffset(template, aabbToUse, conn.localOffset, buildOrientationToUse, unlockedOrientationToUse);
            var worldAssumedInputPos = BuildableEntity.getWorldPositionByLocalOffset(template, aabbToUse, assumedInputPos, buildOrientationToUse, unlockedOrientationToUse);

            //figure out quaternion
            var wDirRaw = new Quaternion();
            
            // Forward is the world step from the connector to the neighbour cell, with world up as
            // the up axis; connection 0 then gets a -90 degree yaw and every later one +90.
            wDirRaw = Quaternion.LookRotation(worldAssumedInputPos - worldPos, UnityEngine.Vector3.up);
            if (i == 0) {
                wDirRaw *= Quaternion.Euler(0f, -90f, 00f);
            } else {
                wDirRaw *= Quaternion.Euler(0f, 90f, 00f);
            }
            
            // A half-scale arrow is placed at the neighbour cell plus (0.5, 0.25, 0.5) and drawn
            // with the glow material on layer 0 for this frame.
            var animTRS = Matrix4x4.TRS(worldAssumedInputPos + new Vector3(0.5f, 0.25f,0.5f), wDirRaw, new Vector3(0.5f, 0.5f, 0.5f));
            Graphics.DrawMesh(ResourceDB.mesh_arrow, animTRS, ResourceDB.material_glow_blue, 0);
            i++;
        }
    }
}
