/*
 * Lets the local player mark out a box-shaped area in the world and then resize or move it one
 * face or axis at a time. _updateBehavoir runs a state machine over BlueprintToolState. The two
 * init modes build selectionAreaPos and selectionAreaScale from where the character looks, and
 * Action then moves on to AREA_SELECTION_OPTIONS; the scaling and positioning modes edit those
 * same two fields from keypad input. The box is drawn with a bottom-pivot cube mesh, so
 * selectionAreaPos is the centre in x and z but the bottom in y. Face markers are recomputed only
 * when upateFaceCalculations is set, and the BlueprintToolFrame UI is toggled on equip and
 * unequip.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;
using static GlobalStaticCache;
using MessagePack;

public class BlueprintToolHH : HandheldGameObject
{
    /// <summary>
    /// Only the two init modes change state inside this class, both to AREA_SELECTION_OPTIONS on
    /// Action; every other transition comes in through setState.
    /// </summary>
    public enum BlueprintToolState {
        MODE_SELECTION,
        AREA_SELECTION_MODE_SELECTION,
        AREA_SELECTION_INIT_MODE_VAR1,
        AREA_SELECTION_INIT_MODE_VAR2,
        AREA_SELECTION_OPTIONS,
        AREA_SELECTION_SCALING_MODE,
        AREA_SELECTION_POSITIONING_MODE,
        AREA_SELECTION_FRUSTUM_ON_EDGE_CONFIRMATION
    }

    /// <summary>
    /// Gates the drawing block at the end of _updateBehavoir; it starts at the threshold, so
    /// drawing already happens on the first frame.
    /// </summary>
    private float refreshTimer_selectionAreaMatrix = 0.1f;
    /// <summary>
    /// Speed factor for the idle bob. Each frame it moves 3% of the way toward 1, so the bob starts
    /// at double speed and settles to normal speed.
    /// </summary>
    private float bobMultiplier = 2f;
    private float bobTimer;

    /// <summary>
    /// These are arrays because Graphics.DrawMeshInstanced takes an array of matrices.
    /// selectedFaceMatrix has two slots for the pair of markers drawn in positioning mode.
    /// </summary>
    private Matrix4x4[] selectionAreaMatrix = new Matrix4x4[1];
    private Matrix4x4[] selectedFaceMatrix = new Matrix4x4[2];

    /// <summary>
    /// Box size in blocks. The shrink keys in scaling mode refuse to take any axis below 1.
    /// </summary>
    public Vector3 selectionAreaScale = new Vector3(1, 1, 1);

    // AREA_SELECTION_INIT_MODE
    public int selectionInitModeVar2SubeState = 0;
    
    //VAR2
    Matrix4x4[] selectionInitModeVar2FirstCubeMatrix = new Matrix4x4[1];

    // AREA_SELECTION_SCALING_MODE
    public bool upateFaceCalculations = true;

    // AREA_SELECTION_POSITIONING_MODE
    BlueprintToolState state = BlueprintToolState.MODE_SELECTION;
    

    //Both:
    Vector3 selectionAreaPos;

    //Var 2
    Vector3 selectionInitModeVar2FirstCubePos;

    /// <summary>
    /// Copy of the box scale with the selected face's axis flattened to 0.2, so the marker is drawn
    /// as a thin slab on that face.
    /// </summary>
    Vector3 faceSelectionScale;
    /// <summary>
    /// Selected face in scaling mode: 0 is +x, 1 is -z, 2 is -x, 3 is +z, 4 is the top and 5 the
    /// bottom. allowFaceSelect keeps it within 0 to 5.
    /// </summary>
    public uint faceSelectionScaleIdx = 0;

    /// <summary>
    /// Marker positions. Positioning mode uses both, one for each of the two faces on the chosen
    /// axis; scaling mode uses only the first.
    /// </summary>
    Vector3 faceSelectionPos1;
    Vector3 faceSelectionPos2;
    /// <summary>
    /// Selected axis in positioning mode: 0 is x, 1 is z, 2 is y. allowFaceSelect keeps it within 0
    /// to 2.
    /// </summary>
    public uint faceSelectionPosIdx = 0;

    /// <summary>
    /// Called every frame. Only the local client's equipped copy bobs, reads input and draws, so
    /// other players' copies return here without doing anything.
    /// </summary>
    public override void _updateBehavoir() {
        if (!relatedCharacter.sessionOnly_isClientCharacter) {
            return;
        }

        if (!isClientCharacterEquip) {
            return;
        }

        if (isClientCharacterEquip) {
            Vector3 pos = base.transform.localPosition;

            {
            // Perlin noise in roughly 0..1 is mapped to -1..1 and scaled, so the tool drifts about
            // 0.0075 units above or below its default height.
            bobMultiplier = bobMultiplier * 0.97f + 0.03f;
            bobTimer += Time.deltaTime * bobMultiplier;
            pos.y = defaultPosition.y + (Mathf.PerlinNoise(0f, bobTimer) * 2 - 1) * 0.0075f;
            }

            base.transform.localPosition = pos;
        }

        if (state == BlueprintToolState.MODE_SELECTION || state == BlueprintToolState.AREA_SELECTION_MODE_SELECTION || state == BlueprintToolState.AREA_SELECTION_OPTIONS) {
            allowBlueprintToolFrameNavigation();
        }
        else if (state == BlueprintToolState.AREA_SELECTION_INIT_MODE_VAR1) {
            // Follows the look target every frame until Action is pressed. The target is shifted
            // half a block in x and z to centre the box on a cell, and dropped one block; the box
            // is a fixed 3×3×3. Example: target (10, 5, 20) gives position (10.5, 4, 20.5). The
            // clamp keeps the bottom at 1 or above and the top at 256 or below.
            var ghostLookTarget = relatedCharacter.renderCharacter.getGhostLookTarget(8f);
            selectionAreaPos[0] = ghostLookTarget[0];
            selectionAreaPos[1] = ghostLookTarget[1];
            selectionAreaPos[2] = ghostLookTarget[2];
            selectionAreaPos += new Vector3(0.5f, -1f, 0.5f);
            selectionAreaScale = new Vector3(3, 3, 3);
            selectionAreaPos[1] = Mathf.Clamp(selectionAreaPos[1], 1, 256 - selectionAreaScale.y);

            if (GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action"))
            {
                state = BlueprintToolState.AREA_SELECTION_OPTIONS;
                BlueprintToolFrame.showAreaSelectionOptionsContainer();
            }
        }
        else if (state == BlueprintToolState.AREA_SELECTION_INIT_MODE_VAR2)
        {
            // Two clicks. Substate 0 tracks a one-block anchor cube until Action fixes it;
            // substate 1 then stretches the box from that anchor to the look target.
            if (selectionInitModeVar2SubeState == 0)
            {
                var ghostLookTarget = relatedCharacter.renderCharacter.getGhostLookTarget(8f);
                selectionInitModeVar2FirstCubePos[0] = ghostLookTarget[0];
                selectionInitModeVar2FirstCubePos[1] = ghostLookTarget[1];
                selectionInitModeVar2FirstCubePos[2] = ghostLookTarget[2];
                // Centres the anchor on its cell in x and z. y stays the cell's bottom, clamped to
                // 1..255 so the one-block cube fits under 256.
                selectionInitModeVar2FirstCubePos += new Vector3(0.5f, 0f, 0.5f);
                selectionInitModeVar2FirstCubePos[1] = Mathf.Clamp(selectionInitModeVar2FirstCubePos[1], 1, 255);

                if (GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action"))
                {
                    selectionInitModeVar2SubeState = 1;
                }
            }else if (selectionInitModeVar2SubeState == 1)
            {
                var ghostLookTarget = relatedCharacter.renderCharacter.getGhostLookTarget(8f);
                // Subtracting 0.5 recovers the anchor cell's whole-number coordinate. x1..x2 and
                // z1..z2 then run from the lower of the two cells to the higher one.
                float x1 = Mathf.Min(ghostLookTarget[0], selectionInitModeVar2FirstCubePos[0] - 0.5f);
                float x2 = Mathf.Max(ghostLookTarget[0], selectionInitModeVar2FirstCubePos[0] - 0.5f);
                float z1 = Mathf.Min(ghostLookTarget[2], selectionInitModeVar2FirstCubePos[2] - 0.5f);
                float z2 = Mathf.Max(ghostLookTarget[2], selectionInitModeVar2FirstCubePos[2] - 0.5f);
                selectionAreaScale = new Vector3(Mathf.Max(1, x2 - x1), Mathf.Max(1, Mathf.Abs(ghostLookTarget[1] - selectionInitModeVar2FirstCubePos[1])), Mathf.Max(1, z2-z1));
                // The span measures the distance from cell to cell, so one is added whenever the
                // corners differ, which takes in both end cells; with equal corners the Max(1,
                // ...) above already gives 1. Example: anchor x 10 and target x 13 give span 3 and
                // scale 4, with centre 10 + 2 = 12, covering 10 to 14.
                if (ghostLookTarget[0] != (int)(selectionInitModeVar2FirstCubePos[0] - 0.5f)) { selectionAreaScale.x++; }
                if (ghostLookTarget[1] != ((int)selectionInitModeVar2FirstCubePos[1])) { selectionAreaScale.y+=1; }
                if (ghostLookTarget[2] != (int)(selectionInitModeVar2FirstCubePos[2] - 0.5f)) { selectionAreaScale.z++; }

                selectionAreaPos[0] = x1 + selectionAreaScale.x / 2f;
                // y is the bottom of the box, so it takes the lower of the two corners rather than
                // a midpoint.
                selectionAreaPos[1] = Mathf.Min(ghostLookTarget[1], selectionInitModeVar2FirstCubePos[1]);
                selectionAreaPos[2] = z1 + selectionAreaScale.z / 2f;

                selectionAreaPos[1] = Mathf.Clamp(selectionAreaPos[1], 1, 256 - selectionAreaScale.y);

                if (GlobalStateManager.getRewiredPlayer0().GetButtonDown("Action"))
                {
                    // Resets the substate so that the next pass through this mode starts with the
                    // anchor again.
                    selectionInitModeVar2SubeState = 0;
                    state = BlueprintToolState.AREA_SELECTION_OPTIONS;
                    BlueprintToolFrame.showAreaSelectionOptionsContainer();
                }
            }
        }
        else if(state == BlueprintToolState.AREA_SELECTION_SCALING_MODE)
        {
            // Keypad8 pushes the selected face outward by one block and Keypad5 pulls it in by
            // one.
            allowBlueprintToolFrameNavigation();
            allowFaceSelect();

            if (Input.GetKeyDown(KeyCode.Keypad8))
            {
                if(faceSelectionScaleIdx == 0)
                {
                    // Growing an axis by 1 while shifting the centre by half a block keeps the
                    // opposite face in place, so only the selected face moves. The sign of the
                    // shift follows the face's direction.
                    selectionAreaScale.x += 1;
                    selectionAreaPos.x += 0.5f;
                }else if (faceSelectionScaleIdx == 1)
                {
                    selectionAreaScale.z += 1;
                    selectionAreaPos.z -= 0.5f;
                }else if (faceSelectionScaleIdx == 2)
                {
                    selectionAreaScale.x += 1;
                    selectionAreaPos.x -= 0.5f;
                }
                else if (faceSelectionScaleIdx == 3)
                {
                    selectionAreaScale.z += 1;
                    selectionAreaPos.z += 0.5f;
                }
                else if (faceSelectionScaleIdx == 4)
                {
                    // The top face grows only while the new top stays at or below 256. The
                    // position is unchanged because y is the bottom.
                    if (selectionAreaPos.y + selectionAreaScale.y + 1 <= 256)
                    {
                        selectionAreaScale.y += 1;
                    }
                }
                else if (faceSelectionScaleIdx == 5)
                {
                    // The bottom face grows downward only while the new bottom stays above 0. The
                    // height and the bottom change together, so the top stays where it was.
                    if (selectionAreaPos.y - 1 > 0)
                    {
                        selectionAreaScale.y += 1;
                        selectionAreaPos.y -= 1;
                    }
                }
                upateFaceCalculations = true;
            }

            if (Input.GetKeyDown(KeyCode.Keypad5))
            {
                if (faceSelectionScaleIdx == 0)
                {
                    // Shrinking is refused once the axis would drop below 1 block. Each centre
                    // shift mirrors the matching grow case, so again only the selected face moves.
                    if (selectionAreaScale.x - 1 >= 1) { 
                        selectionAreaScale.x -= 1;
                        selectionAreaPos.x -= 0.5f;
                    }
                }
                else if (faceSelectionScaleIdx == 1)
                {
                    if (selectionAreaScale.z - 1 >= 1) {
                        selectionAreaScale.z -= 1;
                        selectionAreaPos.z += 0.5f;
                    }
                }
                else if (faceSelectionScaleIdx == 2)
                {
                    if (selectionAreaScale.x - 1 >= 1) {
                        selectionAreaScale.x -= 1;
                        selectionAreaPos.x += 0.5f;
                    }
                }
                else if (faceSelectionScaleIdx == 3)
                {
                    if (selectionAreaScale.z - 1 >= 1) {
                        selectionAreaScale.z -= 1;
                        selectionAreaPos.z -= 0.5f;
                    }
                }
                else if (faceSelectionScaleIdx == 4)
                {
                    if (selectionAreaScale.y - 1 >= 1)
                    {
                        selectionAreaScale.y -= 1;
                    }
                }
                else if (faceSelectionScaleIdx == 5)
                {
                    if (selectionAreaScale.y - 1 >= 1)
                    {
                        selectionAreaScale.y -= 1;
                        selectionAreaPos.y += 1;
                    }
                }
                upateFaceCalculations = true;
            }
            
            // Places the marker on the selected face. Side faces sit half the scale away from the
            // centre, the top face sits a full height above the bottom pivot, and the bottom face
            // (5) keeps the box position. Example: position (12, 5, 20) with scale (4, 4, 3) and
            // face 0 gives a marker at (14, 5, 20) sized (0.2, 4, 3).
            if (upateFaceCalculations)
            {
                faceSelectionPos1 = selectionAreaPos;
                faceSelectionScale = selectionAreaScale;

                if (faceSelectionScaleIdx == 0)
                {
                    faceSelectionPos1.x += selectionAreaScale.x / 2.0f;
                    faceSelectionScale.x = 0.2f;
                }
                else if (faceSelectionScaleIdx == 1)
                {
                    faceSelectionPos1.z -= selectionAreaScale.z / 2.0f;
                    faceSelectionScale.z = 0.2f;
                }
                else if (faceSelectionScaleIdx == 2)
                {
                    faceSelectionPos1.x -= selectionAreaScale.x / 2.0f;
                    faceSelectionScale.x = 0.2f;
                }
                else if (faceSelectionScaleIdx == 3)
                {
                    faceSelectionPos1.z += selectionAreaScale.z / 2.0f;
                    faceSelectionScale.z = 0.2f;
                }
                else if (faceSelectionScaleIdx == 4)
                {
                    faceSelectionPos1.y += selectionAreaScale.y;
                    faceSelectionScale.y = 0.2f;
                }
                else if (faceSelectionScaleIdx == 5)
                {
                    faceSelectionScale.y = 0.2f;
                }

                upateFaceCalculations = false;
            }
        }
        else if (state == BlueprintToolState.AREA_SELECTION_POSITIONING_MODE)
        {
            // Keypad8 and Keypad5 move the whole box one block along the chosen axis, forward or
            // back. x and z have no bounds; y keeps the bottom above 0 and the top at 256 or
            // below.
            allowBlueprintToolFrameNavigation();
            allowFaceSelect();

            if (Input.GetKeyDown(KeyCode.Keypad8))
            {
                if (faceSelectionPosIdx == 0)
                {
                    selectionAreaPos.x += 1;
                }
                else if (faceSelectionPosIdx == 1)
                {
                    selectionAreaPos.z += 1;
                }
                else if (faceSelectionPosIdx == 2)
                {
                    if (selectionAreaPos.y + selectionAreaScale.y + 1 <= 256)
                    {
                        selectionAreaPos.y += 1;
                    }
                }

                upateFaceCalculations = true;
            }

            if (Input.GetKeyDown(KeyCode.Keypad5))
            {
                if (faceSelectionPosIdx == 0)
                {
                    selectionAreaPos.x -= 1;
                }
                else if (faceSelectionPosIdx == 1)
                {
                    selectionAreaPos.z -= 1;
                }
                else if (faceSelectionPosIdx == 2)
                {
                    if (selectionAreaPos.y - 1 > 0)
                    {
                        selectionAreaPos.y -= 1;
                    }
                }

                upateFaceCalculations = true;
            }

            // Two markers show the chosen axis. For x and z they sit on the two opposite side
            // faces; for y the first goes on top and the second stays at the bottom pivot.
            if (upateFaceCalculations)
            {
                faceSelectionPos1 = selectionAreaPos;
                faceSelectionPos2 = selectionAreaPos;
                faceSelectionScale = selectionAreaScale;

                if (faceSelectionPosIdx == 0)
                {
                    faceSelectionPos1.x += selectionAreaScale.x / 2.0f;
                    faceSelectionPos2.x -= selectionAreaScale.x / 2.0f;
                    faceSelectionScale.x = 0.2f;
                }
                else if (faceSelectionPosIdx == 1)
                {
                    faceSelectionPos1.z -= selectionAreaScale.z / 2.0f;
                    faceSelectionPos2.z += selectionAreaScale.z / 2.0f;
                    faceSelectionScale.z = 0.2f;
                }
                else if (faceSelectionPosIdx == 2)
                {
                    faceSelectionPos1.y += selectionAreaScale.y;
                    faceSelectionScale.y = 0.2f;
                }

                upateFaceCalculations = false;
            }
        }



            // Graphics.DrawMeshInstanced renders only for the current frame, so these calls repeat
            // on every update for as long as a state lasts. Green is the area, red the var2
            // anchor, yellow the face markers.
            if (refreshTimer_selectionAreaMatrix >= 0.1f) {
            if(state == BlueprintToolState.AREA_SELECTION_INIT_MODE_VAR1 || state == BlueprintToolState.AREA_SELECTION_INIT_MODE_VAR2 || state == BlueprintToolState.AREA_SELECTION_OPTIONS || state == BlueprintToolState.AREA_SELECTION_SCALING_MODE || state == BlueprintToolState.AREA_SELECTION_POSITIONING_MODE)
            {
                selectionAreaMatrix[0] = Matrix4x4.TRS(selectionAreaPos, Quaternion.identity, selectionAreaScale);
                Graphics.DrawMeshInstanced(ResourceDB.mesh_cubeBottomPivot, 0, ResourceDB.material_placeholder_green, selectionAreaMatrix, 1);
            }

            if(state == BlueprintToolState.AREA_SELECTION_INIT_MODE_VAR2)
            {
                selectionInitModeVar2FirstCubeMatrix[0] = Matrix4x4.TRS(selectionInitModeVar2FirstCubePos, Quaternion.identity, new Vector3(1,1,1));
                Graphics.DrawMeshInstanced(ResourceDB.mesh_cubeBottomPivot, 0, ResourceDB.material_placeholder_red, selectionInitModeVar2FirstCubeMatrix, 1);
            }

            if (state == BlueprintToolState.AREA_SELECTION_SCALING_MODE)
            {
                selectedFaceMatrix[0] = Matrix4x4.TRS(faceSelectionPos1, Quaternion.identity, faceSelectionScale);
                Graphics.DrawMeshInstanced(ResourceDB.mesh_cubeBottomPivot, 0, ResourceDB.material_placeholder_yellow, selectedFaceMatrix, 1);
            }

            // Both markers go out in one instanced call with a count of 2.
            if (state == BlueprintToolState.AREA_SELECTION_POSITIONING_MODE)
            {
                selectedFaceMatrix[0] = Matrix4x4.TRS(faceSelectionPos1, Quaternion.identity, faceSelectionScale);
                selectedFaceMatrix[1] = Matrix4x4.TRS(faceSelectionPos2, Quaternion.identity, faceSelectionScale);
                Graphics.DrawMeshInstanced(ResourceDB.mesh_cubeBottomPivot, 0, ResourceDB.material_placeholder_yellow, selectedFaceMatrix, 2);
            }
        }
        refreshTimer_selectionAreaMatrix += Time.deltaTime;
    }

    /// <summary>
    /// Switches the mode without resetting the face indices, the var2 substate or the box, so all
    /// of these carry over into the new mode.
    /// </summary>
    public void setState(BlueprintToolState stateToSet)
    {
        state = stateToSet;
    }

    /// <summary>
    /// Q and E step backward and forward through the BlueprintToolFrame entries, and F invokes the
    /// current one. It is called only in the modes that work through the frame.
    /// </summary>
    private void allowBlueprintToolFrameNavigation() {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            BlueprintToolFrame.selectPreviousEntry();
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            BlueprintToolFrame.selectNextEntry();
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            BlueprintToolFrame.invokeCurrentEntry();
        }
    }

    /// <summary>
    /// Keypad6 and Keypad4 cycle the face or axis index forward and back, wrapping at both ends,
    /// and flag the marker to be recomputed. The indices are uint, so stepping back from 0 is
    /// handled as a jump to the last value.
    /// </summary>
    private void allowFaceSelect()
    {
        if (state == BlueprintToolState.AREA_SELECTION_SCALING_MODE)
        {
            if (Input.GetKeyDown(KeyCode.Keypad6))
            {
                faceSelectionScaleIdx ++;
                if (faceSelectionScaleIdx > 5) {
                    faceSelectionScaleIdx = 0;
                }
                upateFaceCalculations = true;
            }

            if (Input.GetKeyDown(KeyCode.Keypad4))
            {
                if (faceSelectionScaleIdx == 0)
                {
                    faceSelectionScaleIdx = 5;
                    upateFaceCalculations = true;
                }
                else
                {
                    faceSelectionScaleIdx--;
                    upateFaceCalculations = true;
                }
            }
        }
        else if (state == BlueprintToolState.AREA_SELECTION_POSITIONING_MODE)
        {
            if (Input.GetKeyDown(KeyCode.Keypad6))
            {
                faceSelectionPosIdx++;
                if (faceSelectionPosIdx > 2)
                {
                    faceSelectionPosIdx = 0;
                }
                upateFaceCalculations = true;
            }

            if (Input.GetKeyDown(KeyCode.Keypad4))
            {
                if (faceSelectionPosIdx == 0)
                {
                    faceSelectionPosIdx = 2;
                }
                else
                {
                    faceSelectionPosIdx--;
                }
                upateFaceCalculations = true;
            }
        }
    }

    /// <summary>
    /// Toggles the frame and shows the mode selection; unequip toggles it again. Whether the frame
    /// ends up open or closed depends on these two calls alternating.
    /// </summary>
    public override void equipCallback() {
        BlueprintToolFrame.toggleFrame();
        BlueprintToolFrame.showModeSelectionContainer();
        base.equipCallback();
    }
    public override void unequip() {
        BlueprintToolFrame.toggleFrame();
        base.unequip();
    }
}
