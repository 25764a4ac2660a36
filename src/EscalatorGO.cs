/*
 * Attaches direction-arrow sprites to an escalator piece and, for placed pieces, works out where a
 * new slope piece should snap next to it. init builds the arrows when renderMode is 1, and when
 * renderMode is 10 it records the type and template that later calls read. refreshType switches a
 * straight piece between its tile, start and end meshes by toggling three assigned child objects.
 * populateCSM maps the face that was hit, together with this piece's orientation, to a target cube
 * and a build orientation for the slope template being placed. It only works on pieces that went
 * through init with renderMode 10.
 */
using UnityEngine;

public class EscalatorGO : MovingPlatformGO
{
    /// <summary>
    /// Codes accepted by refreshType: 0 shows the tiling mesh, 1 the start mesh and 2 the end mesh
    /// of a straight piece.
    /// </summary>
    const int ESCALATOR_STRAIGHT_TYPE_TILING = 0;
    const int ESCALATOR_STRAIGHT_TYPE_START = 1;
    const int ESCALATOR_STRAIGHT_TYPE_END = 2;
    /// <summary>
    /// Shape of an escalator piece, read from the template's escalator_type; it picks the arrow
    /// layout in init and the snap rules in populateCSM.
    /// </summary>
    public enum EscalatorType
    {
        Straight,
        SlopeUp,
        SlopeDown,
        CurveLeft,
        CurveRight
    }
    /// <summary>
    /// Set from the template only when init runs with renderMode 10. Until then it holds the enum
    /// default, Straight, so refreshType still acts on such an object.
    /// </summary>
    EscalatorType escalatorType;
    /// <summary>
    /// Last code passed to refreshType; it is only written there and read right after.
    /// </summary>
    uint straightPiecetype;
    /// <summary>
    /// Template of this placed piece, stored by init in renderMode 10. It stays null in every other
    /// mode, and populateCSM then returns false, so only pieces set up in that mode can serve as
    /// snap targets.
    /// </summary>
    BuildableObjectTemplate currentBuildableObjectTemplate;

    /// <summary>
    /// Child objects for the three straight variants. refreshType needs all three assigned and
    /// leaves at most one of them active.
    /// </summary>
    public GameObject gameObject_tile;
    public GameObject gameObject_start;
    public GameObject gameObject_end;

    /// <summary>
    /// Runs the base setup first, then does mode-specific work. The two renderMode checks are
    /// separate ifs, so mode 1 only adds arrow sprites, mode 10 only stores the template and type,
    /// and any other mode does nothing beyond the base call.
    /// </summary>
    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
    {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

        if (renderMode == 1)
        {
            // The piece's scale is kept aside and held at one while the arrows are attached, then
            // put back at the end of this block, so the arrows end up scaled along with the piece.
            Vector3 newScale = this.transform.localScale;
            this.transform.localScale = Vector3.one;

            // Straight piece: one large arrow lying just above the base, and two smaller ones at
            // half height on the two long sides, at z -0.9 and z +0.9.
            if (buildableObjectTemplate.escalator_type == EscalatorType.Straight)
            {
                // Each arrow is instantiated under this transform with its world transform kept.
                // Its local position, rotation and scale are then overwritten, so only the values
                // set here decide where it sits.
                Transform triangle_centerLeft = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangle_centerLeft.localPosition = new Vector3(0, 0.1505f, 0);
                triangle_centerLeft.localRotation = Quaternion.Euler(270, 180f, 0);
                triangle_centerLeft.localScale = new Vector3(0.7f, 0.7f, 0.7f);

                // The two side arrows differ in the sign of z and in an extra 180 degree turn
                // about x for the one at z +0.9.
                Transform triangleBackRight = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangleBackRight.localPosition = new Vector3(0, 0.5f, -0.9f);
                triangleBackRight.localRotation = Quaternion.Euler(0, 180, 0);
                triangleBackRight.localScale = new Vector3(0.4f, 0.4f, 0.4f);

                Transform triangleFrontRight = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangleFrontRight.localPosition = new Vector3(0, 0.5f, 0.9f);
                triangleFrontRight.localRotation = Quaternion.Euler(180, 180, 0);
                triangleFrontRight.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            }
            else if (buildableObjectTemplate.escalator_type == EscalatorType.SlopeUp || buildableObjectTemplate.escalator_type == EscalatorType.SlopeDown)
            {
                // Slope arrow in the middle at half height, tilted 135 degrees about x; its
                // negative z scale mirrors the sprite.
                Transform triangleBottomLeft = Instantiate(ResourceDB.sprite_arrow_xPosSlopeUp, transform, true).transform;
                triangleBottomLeft.localPosition = new Vector3(0f, 0.5f, 0);
                triangleBottomLeft.localRotation = Quaternion.Euler(135f, 90f, -90f);
                triangleBottomLeft.localScale = new Vector3(0.7f, 0.7f, -0.7f);

                // Two smaller arrows at full height on the sides, at z -0.9 and z +0.9, rolled 135
                // degrees about z. Only the first is mirrored by a negative z scale.
                Transform triagnleTopLeftBackFirst = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triagnleTopLeftBackFirst.localPosition = new Vector3(0, 1f, -0.9f);
                triagnleTopLeftBackFirst.localRotation = Quaternion.Euler(0, 0, 135);
                triagnleTopLeftBackFirst.localScale = new Vector3(0.5f, 0.5f, -0.5f);

                Transform triangleTopLeftBackSecond = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangleTopLeftBackSecond.localPosition = new Vector3(0, 1f, 0.9f);
                triangleTopLeftBackSecond.localRotation = Quaternion.Euler(0, 0, 135);
                triangleTopLeftBackSecond.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                // For SlopeDown each of the three rotations is moved by 90 degrees: the middle
                // arrow goes from 135 to 45 about x, and the side arrows go from 135 to 225 about
                // z. Positions and scales stay as set above.
                if (buildableObjectTemplate.escalator_type == EscalatorType.SlopeDown)
                {
                    triangleBottomLeft.localRotation = Quaternion.Euler(45f, 90f, -90f);
                    triangleTopLeftBackSecond.localRotation = Quaternion.Euler(0, 0, 225);
                    triagnleTopLeftBackFirst.localRotation = Quaternion.Euler(0, 0, 225);
                }
            }
            else if (buildableObjectTemplate.escalator_type == EscalatorType.CurveLeft)
            {
                Transform triangleCenterLeft = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangleCenterLeft.localPosition = new Vector3(0.7f, 0.1505f, 0);
                triangleCenterLeft.localRotation = Quaternion.Euler(270, 180, 0);
                triangleCenterLeft.localScale = new Vector3(0.6f, 0.6f, 0.6f);

                Transform triangleCenterRight = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangleCenterRight.localPosition = new Vector3(0, 0.1505f, -0.7f);
                triangleCenterRight.localRotation = Quaternion.Euler(270, 270, 180);
                triangleCenterRight.localScale = new Vector3(0.6f, 0.6f, 0.6f);

                Transform triangle1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangle1.localPosition = new Vector3(0.5f, 0.5f, 0.775f);
                triangle1.localRotation = Quaternion.Euler(180, 160, 0);
                triangle1.localScale = new Vector3(0.4f, 0.4f, 0.4f);

                Transform triangle2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangle2.localPosition = new Vector3(-0.3f, 0.5f, 0.3f);
                triangle2.localRotation = Quaternion.Euler(180, 130, 0);
                triangle2.localScale = new Vector3(0.4f, 0.4f, 0.4f);

                Transform triangle3 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangle3.localPosition = new Vector3(-0.775f, 0.5f, -0.5f);
                triangle3.localRotation = Quaternion.Euler(0, 100, 0);
                // Only the last side arrow of the left curve is mirrored by a negative z scale,
                // and it has no 180 degree turn about x.
                triangle3.localScale = new Vector3(0.4f, 0.4f, -0.4f);
            }
            else if (buildableObjectTemplate.escalator_type == EscalatorType.CurveRight)
            {
                Transform triangleCenterLeft = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangleCenterLeft.localPosition = new Vector3(0.7f, 0.1505f, 0);
                triangleCenterLeft.localRotation = Quaternion.Euler(270, 180, 0);
                triangleCenterLeft.localScale = new Vector3(0.6f, 0.6f, 0.6f);

                Transform triangleCenterRight = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangleCenterRight.localPosition = new Vector3(0, 0.1505f, 0.7f);
                triangleCenterRight.localRotation = Quaternion.Euler(270, 270, 0);
                triangleCenterRight.localScale = new Vector3(0.6f, 0.6f, 0.6f);

                Transform triangle1 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangle1.localPosition = new Vector3(0.5f, 0.5f, -0.775f);
                triangle1.localRotation = Quaternion.Euler(180, 200, 0);
                triangle1.localScale = new Vector3(0.4f, 0.4f, -0.4f);

                Transform triangle2 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangle2.localPosition = new Vector3(-0.3f, 0.5f, -0.3f);
                triangle2.localRotation = Quaternion.Euler(180, 220, 0);
                triangle2.localScale = new Vector3(0.4f, 0.4f, -0.4f);

                Transform triangle3 = Instantiate(ResourceDB.sprite_arrow_xPos, transform, true).transform;
                triangle3.localPosition = new Vector3(-0.775f, 0.5f, 0.5f);
                triangle3.localRotation = Quaternion.Euler(0, 260, 0);
                triangle3.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            }
            else
            {
                Debug.LogError("EscalatorGO: itemMode not supported");
            }

            this.transform.localScale = newScale;
        }

        // Only this mode keeps the type and template that refreshType and populateCSM read later.
        if (renderMode == 10)
        {
            escalatorType = buildableObjectTemplate.escalator_type;
            currentBuildableObjectTemplate = buildableObjectTemplate;
        }
    }
    /// <summary>
    /// Shows the mesh for a straight piece's place in a run, using code 0, 1 or 2 from the
    /// constants above. Pieces whose stored type is not Straight ignore the call and keep their
    /// current mesh.
    /// </summary>
    public void refreshType(uint newStraightType)
    {
        if (escalatorType != EscalatorType.Straight)
        {
            return;
        }
        straightPiecetype = newStraightType;
        // All three are hidden before one is shown, so switching codes never leaves two visible; a
        // code above 2 leaves the piece with none of them active.
        gameObject_tile.SetActive(false);
        gameObject_start.SetActive(false);
        gameObject_end.SetActive(false);

        if (straightPiecetype == ESCALATOR_STRAIGHT_TYPE_TILING)
        {
            gameObject_tile.SetActive(true);
        }
        else if (straightPiecetype == ESCALATOR_STRAIGHT_TYPE_START)
        {
            gameObject_start.SetActive(true);
        }
        else if (straightPiecetype == ESCALATOR_STRAIGHT_TYPE_END)
        {
            gameObject_end.SetActive(true);
        }
    }

    /// <summary>
    /// Computes where a slope piece of template escalatorToAlignBoT should be built when the
    /// placement hit lands on this piece. The hit-face normal becomes an orientation. Paired with
    /// this piece's buildOrientation, it picks a cube offset from this piece's anchor and an entry
    /// of this piece's forward-direction array. Returns true and fills both ref values on a match.
    /// Returns false when this piece has no stored template, the placed template is not a slope,
    /// the two are SlopeUp and SlopeDown in either order, or the face and orientation pair is not
    /// listed.
    /// </summary>
    public bool populateCSM(Vector3 hitColliderNormal, ref Vector3Int out_targetCube, ref BuildingManager.BuildOrientation out_buildOrientationY, BuildableObjectTemplate escalatorToAlignBoT)
    {
        if (currentBuildableObjectTemplate == null)
        {
            return false;
        }
        // Only SlopeUp and SlopeDown templates can be aligned; every other placed type falls to
        // the final return false without touching either ref value.
        if (escalatorToAlignBoT.escalator_type == EscalatorType.SlopeDown || escalatorToAlignBoT.escalator_type == EscalatorType.SlopeUp)
        {
            // A normal close to +x, -z, -x or +z, tested in that order, selects the matching
            // orientation. Any other normal, such as that of a top face, keeps the default xPos.
            BuildingManager.BuildOrientation hitColliderBuildOrientationY = BuildingManager.BuildOrientation.xPos;
            if (Mathf.Approximately(hitColliderNormal.x, 1f)) { hitColliderBuildOrientationY = BuildingManager.BuildOrientation.xPos; }
            else if (Mathf.Approximately(hitColliderNormal.z, -1f)) { hitColliderBuildOrientationY = BuildingManager.BuildOrientation.zNeg; }
            else if (Mathf.Approximately(hitColliderNormal.x, -1f)) { hitColliderBuildOrientationY = BuildingManager.BuildOrientation.xNeg; }
            else if (Mathf.Approximately(hitColliderNormal.z, 1f)) { hitColliderBuildOrientationY = BuildingManager.BuildOrientation.zPos; }

            // Offsets below are added to this piece's anchor cube. This write comes before the
            // later checks, so a caller's out_targetCube is replaced even when the method then
            // returns false. out_buildOrientationY is written only on success.
            out_targetCube = this.aabb.anchorToV3I();
            // Index into this piece's escalator_localForwardDirection: entry 0 is used for joins
            // along its own orientation, and entry 1 for the side joins of curves.
            uint finalRotationOffset = 0;
            if (escalatorToAlignBoT.escalator_type == EscalatorType.SlopeDown)
            {
                // A SlopeDown is never snapped onto a SlopeUp.
                if (currentBuildableObjectTemplate.escalator_type == EscalatorType.SlopeUp)
                {
                    return false;
                }
                // Straight target: a hit face opposite to this piece's orientation puts the new
                // slope one cube out past that face and one level lower. A face in the same
                // direction puts it one cube out at the same level. For example, anchor (5, 2, 7),
                // orientation xPos and hit normal (-1, 0, 0) give xNeg and a target of (4, 1, 7).
                // Side faces, where the two directions are perpendicular, are rejected.
                if (currentBuildableObjectTemplate.escalator_type == EscalatorType.Straight)
                {
                    if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.x -= 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.z += 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x += 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z -= 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.x += 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.z -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z += 1;
                    }
                    else
                    {
                        return false;
                    }
                    // Straight joins always take entry 0 of the forward-direction array.
                    finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                }
                else if (currentBuildableObjectTemplate.escalator_type == EscalatorType.SlopeDown)
                {
                    if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.x -= 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.z += 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x += 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z -= 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.x += 1; out_targetCube.y += 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        // Example: anchor (5, 2, 7), orientation zNeg and hit normal (0, 0, -1)
                        // give zNeg and a target of (5, 3, 6).
                        out_targetCube.z -= 1; out_targetCube.y += 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x -= 1; out_targetCube.y += 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z += 1; out_targetCube.y += 1;
                    }
                    else
                    {
                        return false;
                    }
                    finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                }
                else if (currentBuildableObjectTemplate.escalator_type == EscalatorType.CurveLeft)
                {
                    if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.y -= 1; out_targetCube.z -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.x -= 1; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        // Example: anchor (5, 2, 7), orientation xNeg and hit normal (0, 0, 1)
                        // give zPos and a target of (5, 1, 9), with entry 1.
                        out_targetCube.z += 2; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.x += 2; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.x += 2;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.z -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z += 2;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (currentBuildableObjectTemplate.escalator_type == EscalatorType.CurveRight)
                {
                    if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.y -= 1; out_targetCube.z += 2;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.x += 2; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.z -= 1; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.x -= 1; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.x += 2;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.z -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z += 2;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    Debug.LogWarning("EscalatorGO: No CustomSnapModeSupport for this escalator type");
                }
            }
            else if (escalatorToAlignBoT.escalator_type == EscalatorType.SlopeUp)
            {
                // A SlopeUp is never snapped onto a SlopeDown.
                if (currentBuildableObjectTemplate.escalator_type == EscalatorType.SlopeDown)
                {
                    return false;
                }
                // Straight target: the opposite face keeps the level and the same-direction face
                // drops one, the reverse of the SlopeDown case.
                if (currentBuildableObjectTemplate.escalator_type == EscalatorType.Straight)
                {
                    if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.x -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.z += 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x += 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.x += 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.z -= 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x -= 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z += 1; out_targetCube.y -= 1;
                    }
                    else
                    {
                        return false;
                    }
                    // As with SlopeDown, straight joins take entry 0.
                    finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                }
                else if (currentBuildableObjectTemplate.escalator_type == EscalatorType.SlopeUp)
                {
                    if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.x -= 1; out_targetCube.y += 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.z += 1; out_targetCube.y += 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x += 1; out_targetCube.y += 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z -= 1; out_targetCube.y += 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.x += 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.z -= 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x -= 1; out_targetCube.y -= 1;
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z += 1; out_targetCube.y -= 1;
                    }
                    else
                    {
                        return false;
                    }
                    finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                }
                else if (currentBuildableObjectTemplate.escalator_type == EscalatorType.CurveLeft)
                {
                    if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.z -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.x -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.z += 2;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.x += 2;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        // Example: anchor (5, 2, 7), orientation xPos and hit normal (1, 0, 0)
                        // give xPos and a target of (7, 1, 7), with entry 0.
                        out_targetCube.x += 2; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.z -= 1; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x -= 1; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z += 2; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (currentBuildableObjectTemplate.escalator_type == EscalatorType.CurveRight)
                {
                    if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.z += 2;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.x += 2;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.z -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.x -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[1];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xPos && buildOrientation == BuildingManager.BuildOrientation.xPos)
                    {
                        out_targetCube.x += 2; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zNeg && buildOrientation == BuildingManager.BuildOrientation.zNeg)
                    {
                        out_targetCube.z -= 1; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.xNeg && buildOrientation == BuildingManager.BuildOrientation.xNeg)
                    {
                        out_targetCube.x -= 1; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else if (hitColliderBuildOrientationY == BuildingManager.BuildOrientation.zPos && buildOrientation == BuildingManager.BuildOrientation.zPos)
                    {
                        out_targetCube.z += 2; out_targetCube.y -= 1;
                        finalRotationOffset = (uint)currentBuildableObjectTemplate.escalator_localForwardDirection[0];
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    Debug.LogWarning("EscalatorGO: No CustomSnapModeSupport for this escalator type");
                }
            }

            // The chosen forward-direction entry is turned by this piece's orientation, then by
            // the placed template's own entry 0, wrapping past 3 after each sum. One subtraction
            // of 4 keeps the result in 0 to 3 as long as every term is in that range. Example:
            // entry 1 and orientation value 3 give 4, which wraps to 0; adding a template entry of
            // 2 yields 2.
            finalRotationOffset += (uint)buildOrientation;
            if (finalRotationOffset > 3)
            {
                finalRotationOffset -= 4;
            }

            uint finalBuildOrientationY = finalRotationOffset + (uint)escalatorToAlignBoT.escalator_localForwardDirection[0];
            if (finalBuildOrientationY > 3)
            {
                finalBuildOrientationY -= 4;
            }
            // The wrapped sum is used directly as the numeric value of the orientation enum.
            out_buildOrientationY= (BuildingManager.BuildOrientation)finalBuildOrientationY;
            return true;
        }
        return false;
    }
}
