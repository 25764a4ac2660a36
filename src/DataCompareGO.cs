/*
 * Draws a data compare block and its connection arrows. refreshOperatorMaterial swaps one submesh
 * material to show the chosen operator. The arrows come from visualizeConnectionArrows, which is
 * called with the placeholder's bounds while placing and with the placed bounds when a data cable
 * is the triggering item.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class DataCompareGO : BuildableObjectGO {
    public MeshRenderer meshRenderer_operator;
    public int meshRenderer_operator_submeshIdx;
    public Material[] operatorMaterials = new Material[0];

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }

    public void refreshOperatorMaterial(byte operatorIdx) {
        // Indices past the end of operatorMaterials are ignored; the renderer's material array is
        // copied, one slot is replaced and the array is assigned back, since the getter returns a
        // copy.
        if (operatorIdx >= operatorMaterials.Length) return;
        var sMaterials = meshRenderer_operator.sharedMaterials;
        sMaterials[meshRenderer_operator_submeshIdx] = operatorMaterials[operatorIdx];
        meshRenderer_operator.sharedMaterials = sMaterials;
    }

    public override void drawPlaceholderHelperGeometry(BuildableObjectTemplate bot, Vector3Int worldBuildPos, Vector3Int placeholderSizeAfterRotation, BuildingManager.BuildOrientation buildOrientationY, Quaternion orientationUnlocked, int itemMode) {
        base.drawPlaceholderHelperGeometry(bot, worldBuildPos, placeholderSizeAfterRotation, buildOrientationY, orientationUnlocked, itemMode);

        // Bounds use the rotated placeholder size, so connector offsets map to the cells the
        // placed block would occupy.
        var aabbToUse = new AABB3D(worldBuildPos.x, worldBuildPos.y, worldBuildPos.z, placeholderSizeAfterRotation.x, placeholderSizeAfterRotation.y,placeholderSizeAfterRotation.z);
        visualizeConnectionArrows(aabbToUse, buildOrientationY, orientationUnlocked);
    }

    public override void _renderHelperGeometry(BuildableObjectTemplate triggeringItem) {
        if (triggeringItem != null && triggeringItem.type == BuildableObjectTemplate.BuildableObjectType.DataCable) {
            visualizeConnectionArrows(aabb, buildOrientation, transform.rotation);
        }
    }

    void visualizeConnectionArrows(AABB3D aabbToUse, BuildingManager.BuildOrientation buildOrientationToUse, Quaternion unlockedOrientationToUse) {
        int i = 0;
        // For each connector, the cell one step outside along its direction flag is found; a
        // connector at local (0,0,0) with flag xPos gives (1,0,0). Both cells are mapped to world
        // space with the same orientation.
        foreach (var conn in template.dsm_connections) {
            //figure out direction
            var assumedInputPos = conn.localOffset;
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
            
            wDirRaw = Quaternion.LookRotation(worldAssumedInputPos - worldPos, UnityEngine.Vector3.up);
            // The first connector's arrow is turned -90 degrees about up and all later ones +90,
            // so connection 0 points the other way from the rest.
            if (i == 0) {
                wDirRaw *= Quaternion.Euler(0f, -90f, 00f);
            } else {
                wDirRaw *= Quaternion.Euler(0f, 90f, 00f);
            }
            
            // The arrow sits in the neighbour cell, offset by half a cell in x and z and a quarter
            // in y, at half size; Graphics.DrawMesh draws it for the current frame only, so it
            // must be issued every frame.
            var animTRS = Matrix4x4.TRS(worldAssumedInputPos + new Vector3(0.5f, 0.25f,0.5f), wDirRaw, new Vector3(0.5f, 0.5f, 0.5f));
            Graphics.DrawMesh(ResourceDB.mesh_arrow, animTRS, ResourceDB.material_glow_blue, 0);
            i++;
        }
    }
}
