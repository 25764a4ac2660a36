/*
 * Drives a walkway piece's railing look from one byte of flags: the low four bits choose which
 * sides show a railing and the high four bits choose corner pieces. setupVisualSM pre-renders one
 * snapshot per flag value by running refreshRailings on a throwaway copy of the prefab. On a live
 * object, refreshRailings either switches its visual state machine instance to that flag value or,
 * when there is none, swaps the model mesh and spawns corner children directly. The railing
 * colliders are toggled for railed templates, and hits on them are resolved by
 * populateCSMForRailingHit into a neighbouring grid cell and a height adjustment.
 */
using Unity.Mathematics;
using UnityEngine;
using static BuildingManager;

public class WalkwayGO : BuildableObjectGO
{
    /// <summary>
    /// Receives the chosen railing mesh and its Y rotation in setModelMesh, but only while no
    /// visual state machine instance exists.
    /// </summary>
    public MeshFilter meshFilter_model;

    /// <summary>
    /// For a railed template each of these four colliders ends up enabled exactly when its side's
    /// bit is set in the flags given to refreshRailings; the normals of hits on them are what
    /// populateCSMForRailingHit turns into a side.
    /// </summary>
    public Collider collider_railing_xPos;
    public Collider collider_railing_xNeg;
    public BoxCollider boxCollider_railing_zPos;
    public BoxCollider boxCollider_railing_zNeg;

    /// <summary>
    /// Corner instances are created lazily by refreshCorners and stay null while their flag bit is
    /// clear, so refreshing again with the same flags neither duplicates nor leaves stray corners.
    /// </summary>
    GameObject xPos_zPos_Corner;
    GameObject xPos_zNeg_Corner;

    GameObject xNeg_zNeg_Corner;
    GameObject xNeg_zPos_Corner;

    /// <summary>
    /// Excluded from Unity serialization, so it is not stored with the prefab and a fresh instance
    /// starts with it null.
    /// </summary>
    [System.NonSerialized]
    public BuildableObjectGO intraWalkwayParent; // used for temporary intra-walkway railing removal

    /// <summary>
    /// Builds one state per railing-flags value, 256 to cover every byte, or a single state when
    /// the template has no railings. For each state a temporary copy of the prefab is refreshed
    /// with that value, snapshotted under the same index and destroyed, so refreshRailings on a
    /// live object only has to select the index.
    /// </summary>
    public override VisualSM setupVisualSM(GameObject prefab) {
        int numRailingStates = 256;
        if (template.hasRailings == false) {
            numRailingStates = 1;
        }
        VisualSM visSM = new VisualSM(true)
            .AddProperty("railingFlags", numRailingStates)
            .ForEveryState((VisualSM sm, int railingsFlags) => {
                    GameObject variationGO = GameObject.Instantiate(prefab);
                
                    WalkwayGO walkwayGO = variationGO.GetComponent<WalkwayGO>();
                    walkwayGO.refreshRailings((byte)railingsFlags);
                    sm.CreateGameObjectSnapshot(railingsFlags, variationGO);

                    GameObject.Destroy(variationGO);
                });

        return visSM;
    }

    /// <summary>
    /// Applies a flags byte: bit 1 is xPos, 2 xNeg, 4 zPos, 8 zNeg side railings, and bits 16 to
    /// 128 are corners. Example: 21 (16+4+1) sets the xPos and zPos railings plus the xPos-zPos
    /// corner. The SMI state index is the raw byte, matching the 256 states from setupVisualSM, or
    /// 0 for railing-less templates whose machine has only one state.
    /// </summary>
    public void refreshRailings(byte railingsFlags) {
        VisualSMI? smi;
        if(this.tryGetVisualSMI(out smi)) {
            byte smiRailingFlags = railingsFlags;
            if (template.hasRailings == false) {
                smiRailingFlags = 0; // there is only one state = Default.
            }
            smi.SetState(smiRailingFlags);
        }

        // Only the low four bits decide mesh and colliders below; corner bits are ignored there,
        // so flags 16 and 0 both pick the no-railings mesh.
        bool xPosRailing = (railingsFlags & 1) != 0;
        bool xNegRailing = (railingsFlags & 2) != 0;
        bool zPosRailing = (railingsFlags & 4) != 0;
        bool zNegRailing = (railingsFlags & 8) != 0;

        if(template.hasRailings == true) {
            // The sixteen branches below cover all combinations of the four side bits, each
            // pairing a template mesh entry, which carries its own orientation, with the matching
            // set of enabled colliders.
            WalkwayMeshEntry meshToUse = new WalkwayMeshEntry();
            if (xPosRailing == false && xNegRailing == false && zPosRailing == false && zNegRailing == false) {
                meshToUse = template.walkway_mesh_noRailings;
                // enable railings colliders.
                collider_railing_xPos.enabled = false;
                collider_railing_xNeg.enabled = false;
                boxCollider_railing_zPos.enabled = false;
                boxCollider_railing_zNeg.enabled = false;
            } else if (xPosRailing == true && xNegRailing == false && zPosRailing == false && zNegRailing == false) {
                meshToUse = template.walkway_mesh_xPos;
                // enable railings colliders.
                collider_railing_xPos.enabled = true;
                collider_railing_xNeg.enabled = false;
                boxCollider_railing_zPos.enabled = false;
                boxCollider_railing_zNeg.enabled = false;
            } else if (xPosRailing == false && xNegRailing == true && zPosRailing == false && zNegRailing == false) {
                meshToUse = template.walkway_mesh_xNeg;
                // enable railings colliders.
                collider_railing_xPos.enabled = false;
                collider_railing_xNeg.enabled = true;
                boxCollider_railing_zPos.enabled = false;
                boxCollider_railing_zNeg.enabled = false;
            } else if (xPosRailing == false && xNegRailing == false && zPosRailing == true && zNegRailing == false) {
                meshToUse = template.walkway_mesh_zPos;
                // enable railings colliders.
                collider_railing_xPos.enabled = false;
                collider_railing_xNeg.enabled = false;
                boxCollider_railing_zPos.enabled = true;
                boxCollider_railing_zNeg.enabled = false;
            } else if (xPosRailing == false && xNegRailing == false && zPosRailing == false && zNegRailing == true) {
                meshToUse = template.walkway_mesh_zNeg;
                // enable railings colliders.
                collider_railing_xPos.enabled = false;
                collider_railing_xNeg.enabled = false;
                boxCollider_railing_zPos.enabled = false;
                boxCollider_railing_zNeg.enabled = true;
            } else if (xPosRailing == true && xNegRailing == true && zPosRailing == false && zNegRailing == false) {
                meshToUse = template.walkway_mesh_xPos_xNeg;
                // enable railings colliders.
                collider_railing_xPos.enabled = true;
                collider_railing_xNeg.enabled = true;
                boxCollider_railing_zPos.enabled = false;
                boxCollider_railing_zNeg.enabled = false;
            } else if (xPosRailing == false && xNegRailing == false && zPosRailing == true && zNegRailing == true) {
                meshToUse = template.walkway_mesh_z_Pos_zNeg;
                // enable railings colliders.
                collider_railing_xPos.enabled = false;
                collider_railing_xNeg.enabled = false;
                boxCollider_railing_zPos.enabled = true;
                boxCollider_railing_zNeg.enabled = true;
            } else if (xPosRailing == true && xNegRailing == false && zPosRailing == true && zNegRailing == false) {
                meshToUse = template.walkway_mesh_xPos_zPos;
                // enable railings colliders.
                collider_railing_xPos.enabled = true;
                collider_railing_xNeg.enabled = false;
                boxCollider_railing_zPos.enabled = true;
                boxCollider_railing_zNeg.enabled = false;
            } else if (xPosRailing == true && xNegRailing == false && zPosRailing == false && zNegRailing == true) {
                meshToUse = template.walkway_mesh_xPos_zNeg;
                // enable railings colliders.
                collider_railing_xPos.enabled = true;
                collider_railing_xNeg.enabled = false;
                boxCollider_railing_zPos.enabled = false;
                boxCollider_railing_zNeg.enabled = true;
            } else if (xPosRailing == false && xNegRailing == true && zPosRailing == true && zNegRailing == false) {
                meshToUse = template.walkway_mesh_xNeg_zPos;
                // enable railings colliders.
                collider_railing_xPos.enabled = false;
                collider_railing_xNeg.enabled = true;
                boxCollider_railing_zPos.enabled = true;
                boxCollider_railing_zNeg.enabled = false;
            } else if (xPosRailing == false && xNegRailing == true && zPosRailing == false && zNegRailing == true) {
                meshToUse = template.walkway_mesh_xNeg_zNeg;
                // enable railings colliders.
                collider_railing_xPos.enabled = false;
                collider_railing_xNeg.enabled = true;
                boxCollider_railing_zPos.enabled = false;
                boxCollider_railing_zNeg.enabled = true;
            } else if (xPosRailing == true && xNegRailing == true && zPosRailing == false && zNegRailing == true) {
                // Three-sided entries are named by the railed sides; flags 11 (xPos 1 + xNeg 2 +
                // zNeg 8) land here.
                meshToUse = template.walkway_mesh_xPos_zNeg_xNeg;
                // enable railings colliders.
                collider_railing_xPos.enabled = true;
                collider_railing_xNeg.enabled = true;
                boxCollider_railing_zPos.enabled = false;
                boxCollider_railing_zNeg.enabled = true;
            } else if (xPosRailing == true && xNegRailing == false && zPosRailing == true && zNegRailing == true) {
                meshToUse = template.walkway_mesh_zPos_xPos_zNeg;
                // enable railings colliders.
                collider_railing_xPos.enabled = true;
                collider_railing_xNeg.enabled = false;
                boxCollider_railing_zPos.enabled = true;
                boxCollider_railing_zNeg.enabled = true;
            } else if (xPosRailing == true && xNegRailing == true && zPosRailing == true && zNegRailing == false) {
                meshToUse = template.walkway_mesh_xPos_zPos_xNeg;
                // enable railings colliders.
                collider_railing_xPos.enabled = true;
                collider_railing_xNeg.enabled = true;
                boxCollider_railing_zPos.enabled = true;
                boxCollider_railing_zNeg.enabled = false;
            } else if (xPosRailing == false && xNegRailing == true && zPosRailing == true && zNegRailing == true) {
                meshToUse = template.walkway_mesh_zPos_xNeg_zNeg;
                // enable railings colliders.
                collider_railing_xPos.enabled = false;
                collider_railing_xNeg.enabled = true;
                boxCollider_railing_zPos.enabled = true;
                boxCollider_railing_zNeg.enabled = true;
            } else if (xPosRailing == true && xNegRailing == true && zPosRailing == true && zNegRailing == true) {
                meshToUse = template.walkway_mesh_allRailings;
                // enable railings colliders.
                collider_railing_xPos.enabled = true;
                collider_railing_xNeg.enabled = true;
                boxCollider_railing_zPos.enabled = true;
                boxCollider_railing_zNeg.enabled = true;
            } else {
                Debug.LogError("WalkwayGO.refreshRailings: Invalid railingsFlags: " + railingsFlags);
            }

            // Both the mesh and its orientation come from the selected entry; setModelMesh ignores
            // them when an SMI exists, since the state index set above is then what selects the
            // look.
            this.setModelMesh(smi, meshToUse.mesh, meshToUse.orientation);
        }

        // Corner children are spawned only when there is no SMI; with an SMI the state index alone
        // selects the look, and its snapshot was built from a copy refreshed with the same byte.
        if(smi == null) {
            refreshCorners(railingsFlags);
        }
    }

    /// <summary>
    /// Assigning sharedMesh reuses the template mesh instead of creating a per-object copy; the
    /// rotation is set in local space and about Y only.
    /// </summary>
    void setModelMesh(VisualSMI? smi, Mesh mesh, float yRotation) {
        if (smi == null) {
            meshFilter_model.sharedMesh = mesh;
            meshFilter_model.transform.localEulerAngles = new Vector3(0, yRotation, 0);
        }
    }

    /// <summary>
    /// Every corner uses the same prefab, passed a Y rotation of 0, 90, 180 or 270 degrees for bit
    /// 16, 32, 64 or 128 respectively, and is placed at this object's origin. A set bit creates its
    /// corner once; a clear bit destroys an existing one and nulls the field so a later set bit can
    /// recreate it.
    /// </summary>
    void refreshCorners(byte railingsFlags) {
        bool xPos_zPos_CornerEnabled = (railingsFlags & 16) != 0;
        bool xPos_zNeg_CornerEnabled = (railingsFlags & 32) != 0;
        bool xNeg_zNeg_CornerEnabled = (railingsFlags & 64) != 0;
        bool xNeg_zPos_CornerEnabled = (railingsFlags & 128) != 0;

        if (xPos_zPos_CornerEnabled == true) {
            if (xPos_zPos_Corner == null) {
                // Instantiate treats the given position as world space, so localPosition is reset
                // to zero right after parenting to pin the corner to this walkway.
                xPos_zPos_Corner = GameObject.Instantiate(ResourceDB.walkwayRailingsCorner, Vector3.zero, Quaternion.Euler(0, 0, 0), transform);
                xPos_zPos_Corner.transform.localPosition = Vector3.zero;
            }
        } else {
            if (xPos_zPos_Corner != null) {
                GameObject.Destroy(xPos_zPos_Corner);
                xPos_zPos_Corner = null;
            }
        }

        if (xPos_zNeg_CornerEnabled == true) {
            if (xPos_zNeg_Corner == null) {
                xPos_zNeg_Corner = GameObject.Instantiate(ResourceDB.walkwayRailingsCorner, Vector3.zero, Quaternion.Euler(0, 90, 0), transform);
                xPos_zNeg_Corner.transform.localPosition = Vector3.zero;
            }
        } else {
            if (xPos_zNeg_Corner != null) {
                GameObject.Destroy(xPos_zNeg_Corner);
                xPos_zNeg_Corner = null;
            }
        }

        if (xNeg_zNeg_CornerEnabled == true) {
            if (xNeg_zNeg_Corner == null) {
                xNeg_zNeg_Corner = GameObject.Instantiate(ResourceDB.walkwayRailingsCorner, Vector3.zero, Quaternion.Euler(0, 180, 0), transform);
                xNeg_zNeg_Corner.transform.localPosition = Vector3.zero;
            }
        } else {
            if (xNeg_zNeg_Corner != null) {
                GameObject.Destroy(xNeg_zNeg_Corner);
                xNeg_zNeg_Corner = null;
            }
        }

        if (xNeg_zPos_CornerEnabled == true) {
            if (xNeg_zPos_Corner == null) {
                xNeg_zPos_Corner = GameObject.Instantiate(ResourceDB.walkwayRailingsCorner, Vector3.zero, Quaternion.Euler(0, 270, 0), transform);
                xNeg_zPos_Corner.transform.localPosition = Vector3.zero;
            }
        } else {
            if (xNeg_zPos_Corner != null) {
                GameObject.Destroy(xNeg_zPos_Corner);
                xNeg_zPos_Corner = null;
            }
        }
    }

    /// <summary>
    /// Resolves the target cell for a piece aimed at one of this walkway's railings. The hit normal
    /// must lie along x or z; otherwise a warning is logged and both ref outputs stay as passed in.
    /// The target is the anchor cell shifted one step outward, e.g. anchor (4,2,7) with normal
    /// (0,0,-1) gives (4,2,6). out_buildOrientationY is only read here, never written.
    /// </summary>
    public void populateCSMForRailingHit(Vector3 hitColliderNormal, ref Vector3Int out_targetCube, ref BuildOrientation out_buildOrientationY, int objectToAlignItemMode) {
        int walkwayChildRailingSide = -1; // 0 == xPos, 1 == xNeg, 2 == zPos, 3 == zNeg
        // Approximately absorbs float noise in collider normals; a normal like straight up matches
        // none of the four tests and leaves the side at -1.
        if (Mathf.Approximately(hitColliderNormal.x, 1f)) {
            walkwayChildRailingSide = 0;
        } else if (Mathf.Approximately(hitColliderNormal.x, -1f)) {
            walkwayChildRailingSide = 1;
        } else if (Mathf.Approximately(hitColliderNormal.z, 1f)) {
            walkwayChildRailingSide = 2;
        } else if (Mathf.Approximately(hitColliderNormal.z, -1f)) {
            walkwayChildRailingSide = 3;
        }

        if(walkwayChildRailingSide == -1) {
            Debug.LogWarning("WalkwayGO.populateCSMForRailingHit: invalid side calculation.");
            return;
        }

        out_targetCube = this.aabb.anchorToV3I();
        if (walkwayChildRailingSide == 0) {
            out_targetCube.x += 1;
        } else if (walkwayChildRailingSide == 1) {
            out_targetCube.x -= 1;
        } else if (walkwayChildRailingSide == 2) {
            out_targetCube.z += 1;
        } else if(walkwayChildRailingSide == 3) {
            out_targetCube.z -= 1;
        }

        // When the aligned object's item mode is not 1, the target is raised one cell if this
        // walkway has item mode 1 and the hit side matches its orientation in one of four
        // pairings: +x with zNeg, -x with zPos, +z with xPos, -z with xNeg.
        if(objectToAlignItemMode != 1) {
            if (this.itemMode == 1) {
                if(Mathf.Approximately(hitColliderNormal.x, 1f) && this.buildOrientation == BuildOrientation.zNeg  ||
                    Mathf.Approximately(hitColliderNormal.x, -1f) && this.buildOrientation == BuildOrientation.zPos ||
                    Mathf.Approximately(hitColliderNormal.z, 1f) && this.buildOrientation == BuildOrientation.xPos ||
                    Mathf.Approximately(hitColliderNormal.z, -1f) && this.buildOrientation == BuildOrientation.xNeg) {
                    out_targetCube.y += 1;
                }
            }
        }

        // Steps one cell further from the target along the placed piece's orientation (xPos goes
        // +z, zNeg +x, xNeg -z, zPos -x); if that lands back on this walkway's anchor, the target
        // drops one cell. Example: anchor (4,2,7) hit on +z gives (4,2,8); with orientation xNeg
        // the step reaches (4,2,7), so y becomes 1. The earlier raise did not run in this mode, so
        // y is still the anchor's here.
        if (objectToAlignItemMode == 1) { // we are a walkway railing too!
            // only handling alignment of walkway railings here, like:
            // zPos -> walkway -> xPos_walkwayRailing: auto align DOWN
            // zPos -> walkway -> xPos_walkwayRailing -> zPos_walkwayRailing: auto align UP
            Vector3Int targetWalkwayCoord = out_targetCube;
            if(out_buildOrientationY == BuildOrientation.xPos) {
                targetWalkwayCoord.z += 1;
            } else if (out_buildOrientationY == BuildOrientation.zNeg) {
                targetWalkwayCoord.x += 1;
            } else if (out_buildOrientationY == BuildOrientation.xNeg) {
                targetWalkwayCoord.z -= 1;
            } else if (out_buildOrientationY == BuildOrientation.zPos) {
                targetWalkwayCoord.x -= 1;
            }

            if(targetWalkwayCoord == this.aabb.anchorToV3I()) {
                out_targetCube.y -= 1;
            }

            
            // Same raise rule as above but applied after the drop check, so both can fire and
            // leave the target at the anchor's height.
            if (this.itemMode == 1) {
                if (Mathf.Approximately(hitColliderNormal.x, 1f) && this.buildOrientation == BuildOrientation.zNeg ||
                    Mathf.Approximately(hitColliderNormal.x, -1f) && this.buildOrientation == BuildOrientation.zPos ||
                    Mathf.Approximately(hitColliderNormal.z, 1f) && this.buildOrientation == BuildOrientation.xPos ||
                    Mathf.Approximately(hitColliderNormal.z, -1f) && this.buildOrientation == BuildOrientation.xNeg) {
                    out_targetCube.y += 1;
                }
            }
        }
    }
}
