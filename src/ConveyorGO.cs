/*
 * Picks the visible mesh, materials and collider for one conveyor piece and keeps its data cable
 * connectors in step. Type codes for straight, two curves, up and down come from native building
 * code by position and orientation, both for placed pieces in render mode 2 and for the placement
 * placeholder. setGameObjectType either hands the type to a visual state machine instance or swaps
 * meshes and the material in slot 1 itself, then records lastSetConveyorType, which
 * getAlternateDataCableConnectorVersionIdx turns into the variant each attached connector is
 * refreshed with.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;
using Vector3 = UnityEngine.Vector3;

public class ConveyorGO : BuildableObjectGO {
    /// <summary>
    /// TYPE_COUNT is the number of type codes and sizes the "type" property of the visual state
    /// machine.
    /// </summary>
    public const int TYPE_STRAIGHT = 0;
    public const int TYPE_CURVE_FROM_RIGHT = 1;
    public const int TYPE_CURVE_FROM_LEFT = 2;
    public const int TYPE_UP = 3;
    public const int TYPE_DOWN = 4;
    public const int TYPE_COUNT = 5;

    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;
    public Mesh mesh_foundation;
    public Mesh mesh_sloped;
    public MeshCollider meshCollider;

    /// <summary>
    /// Read by getAlternateDataCableConnectorVersionIdx; written at the end of setGameObjectType
    /// before the connectors are refreshed.
    /// </summary>
    [NonSerialized]
    public int lastSetConveyorType;

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

        if (renderMode == 1) {
            // Arrows are created at unit parent scale so their world-space instantiation keeps the
            // sprite's own scale, then the old scale is restored to scale them with the piece.
            var oldScale = transform.localScale;
            transform.localScale = Vector3.one;
            if (buildableObjectTemplate.conveyor_isSlope) {
                var arrow1 = Instantiate(ResourceDB.sprite_arrow_xPosSlopeUp, transform, true).transform;
                arrow1.localPosition = new Vector3(0f, 0.751f, 0f);
                arrow1.localRotation = Quaternion.Euler(116.5f, -90f, -90f);
                arrow1.localScale = new Vector3(1f, 1f, -1f);

                var arrow2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                arrow2.localPosition = new Vector3(0f, 0.4f, -0.44f);
                arrow2.localRotation = Quaternion.Euler(0f, 0f, 27.5f);
                arrow2.localScale = new Vector3(0.66f, 0.66f, -0.66f);

                var arrow3 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                arrow3.localPosition = new Vector3(0f, 0.4f, 0.44f);
                arrow3.localRotation = Quaternion.Euler(0f, 0f, 27.5f);
                arrow3.localScale = new Vector3(0.66f, 0.66f, 0.66f);
                // With itemMode 1 the pitch angles are flipped: 116.5 becomes 62.5 for the top
                // arrow and 27.5 becomes -27.5 for both side arrows.
                if (itemMode == 1) {
                    arrow1.localRotation = Quaternion.Euler(62.5f, -90f, -90f);
                    arrow2.localRotation = Quaternion.Euler(0f, 0f, -27.5f);
                    arrow3.localRotation = Quaternion.Euler(0f, 0f, -27.5f);
                }
            } else {
                var arrow1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                arrow1.localPosition = new Vector3(0f, 0.255f, 0f);
                arrow1.localScale = new Vector3(0.7f, 0.7f, -0.7f);

                var arrow2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                arrow2.localPosition = new Vector3(0f, 0.125f, -0.44f);
                arrow2.localRotation = Quaternion.Euler(0f, 0f, 0f);
                arrow2.localScale = new Vector3(0.4f, 0.4f, -0.4f);

                var arrow3 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                arrow3.localPosition = new Vector3(0f, 0.125f, 0.44f);
                arrow3.localRotation = Quaternion.Euler(0f, 0f, 0f);
                arrow3.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            }
            transform.localScale = oldScale;
        } else if (renderMode == 2) {
            // Sloped pieces keep their prefab mesh; for flat ones the native code decides straight
            // or curve from the anchor cell and orientation, and any other returned code, such as
            // up or down, leaves the mesh unchanged.
            if (!template.conveyor_isSlope) {
                var cType = BuildingManager.buildingManager_getConveyorTypeForPosition(aabb.anchorToCustomV3I(), (byte)buildOrientation);
                if (cType == TYPE_STRAIGHT) {
                    meshFilter.sharedMesh = ResourceDB.resourceLinker.mesh_conveyor_straight;
                } else if (cType == TYPE_CURVE_FROM_LEFT) {
                    meshFilter.sharedMesh = ResourceDB.resourceLinker.mesh_conveyor_fromLeft;
                } else if (cType == TYPE_CURVE_FROM_RIGHT) {
                    meshFilter.sharedMesh = ResourceDB.resourceLinker.mesh_conveyor_fromRight;    
                }
            }
        }
    }

    /// <summary>
    /// Registers 5 type values times 2 slope values, 10 states in all; for each one the object
    /// itself is switched to that state and then snapshotted.
    /// </summary>
    public override VisualSM setupVisualSM(GameObject prefab) {
        return new VisualSM(true).AddProperty("type", TYPE_COUNT).AddProperty("isSloped",2).ForEveryState((sm,type,isSloped) => {
            setGameObjectType((byte)type, (byte)isSloped);
            sm.createGameObjectSnapshot(type, isSloped, this.gameObject);
        });
    }

    public void setGameObjectType(byte conveyorType, byte slopeModelType) {
        // With a visual state machine instance the state is set there and the manual mesh and
        // material swap below is skipped.
        if (tryGetVisualSMI(out var sm)) {
            sm.SetState(conveyorType, slopeModelType);
        } else {
            Material[] o = meshRenderer.sharedMaterials;
            // Up and down keep the current mesh and only change material slot 1: up uses the
            // inverted conveyor material, down the regular one.
            if (conveyorType == TYPE_DOWN || conveyorType == TYPE_UP) {
                if (conveyorType == TYPE_UP) {
                    o[1] = template.conveyor_material_inv;
                } else {
                    o[1] = template.conveyor_material;
                }
            } else {
                if (conveyorType == TYPE_STRAIGHT) {
                    meshFilter.sharedMesh = ResourceDB.resourceLinker.mesh_conveyor_straight;
                    o[1] = template.conveyor_material;
                } else if (conveyorType == TYPE_CURVE_FROM_RIGHT) {
                    meshFilter.sharedMesh = ResourceDB.resourceLinker.mesh_conveyor_fromRight;
                    o[1] = template.conveyor_material;
                } else {
                    meshFilter.sharedMesh = ResourceDB.resourceLinker.mesh_conveyor_fromLeft;
                    o[1] = template.conveyor_material;
                }
            }

            // sharedMaterials returns a copy of the array, so the edited copy has to be assigned
            // back to take effect.
            meshRenderer.sharedMaterials = o;
        }
        
        // When a collider is present, slope type 0 selects the foundation mesh and any other value
        // the sloped mesh, for the collider and also for the mesh filter, replacing the mesh
        // picked above.
        if (meshCollider != null) {
            meshCollider.sharedMesh = slopeModelType == 0 ? mesh_foundation : mesh_sloped;
            if (meshFilter != null) {
                meshFilter.sharedMesh = slopeModelType == 0 ? mesh_foundation : mesh_sloped;
            }
        }

        // Must be stored before the loop below, which reads it through
        // getAlternateDataCableConnectorVersionIdx.
        lastSetConveyorType = conveyorType;
        
        //manually update data cable visual
        if (dataCableConnectors != null) for (int i = 0; i < Mathf.Min(dataCableConnectors.Length, 8); i++) {
            if (dataCableConnectors[i] == null) continue;
            dataCableConnectors[i].setIndicatorState(dataCableConnectors[i].lastShowIndicatorState, dataCableConnectors[i].lastIndicatorState, getAlternateDataCableConnectorVersionIdx());
        }
    }
    /// <summary>
    /// Curve from left maps to connector variant 1, curve from right to 2, and everything else to
    /// 0, the default meshes.
    /// </summary>
    public override int getAlternateDataCableConnectorVersionIdx() {
        if (lastSetConveyorType == ConveyorGO.TYPE_CURVE_FROM_LEFT) return 1;
        if (lastSetConveyorType == ConveyorGO.TYPE_CURVE_FROM_RIGHT) return 2;

        return 0;
    }

    public override void drawPlaceholderHelperGeometry(BuildableObjectTemplate bot, Vector3Int worldBuildPos, Vector3Int placeholderSizeAfterRotation, BuildingManager.BuildOrientation buildOrientationY, Quaternion orientationUnlocked, int itemMode) {
        base.drawPlaceholderHelperGeometry(bot, worldBuildPos, placeholderSizeAfterRotation, buildOrientationY, orientationUnlocked, itemMode);
        // Same native type lookup as in init, but for the placeholder's world build position, so
        // the preview shows the straight or curved mesh the piece would get.
        if (!template.conveyor_isSlope) {
            var cType = BuildingManager.buildingManager_getConveyorTypeForPosition(new v3i(worldBuildPos), (byte)buildOrientationY);
            if (cType == TYPE_STRAIGHT) {
                meshFilter.sharedMesh = ResourceDB.resourceLinker.mesh_conveyor_straight;
            } else if (cType == TYPE_CURVE_FROM_LEFT) {
                meshFilter.sharedMesh = ResourceDB.resourceLinker.mesh_conveyor_fromLeft;
            } else if (cType == TYPE_CURVE_FROM_RIGHT) {
                meshFilter.sharedMesh = ResourceDB.resourceLinker.mesh_conveyor_fromRight;    
            }
        }
    }

    public override void OnDrawGizmosSelected() {
        base.OnDrawGizmosSelected();
    }
}
