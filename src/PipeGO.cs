/*
 * Renders a pipe building and its fluid content. At init, pipes whose template asks for visual
 * updates get the shared content material and their own MaterialPropertyBlock. setPipeData turns
 * native flow data (world direction, speed and element index) into shader values, and
 * refreshVisuals pushes only the values that changed. When selected in the editor, the pipe draws
 * connector ports plus a fill bar and a flow bar per fluid box, read from native code. Static
 * helpers map connector side flags through the build rotation to world sides and neighbour cells.
 * refreshVisuals needs mpb, which init creates only for visual-update templates.
 */
using UnityEngine;
using TMPro;
using MessagePack;
using System.Runtime.InteropServices;

public class PipeGO : BuildableObjectGO, IHasFluidBoxManager
{
    /// <summary>
    /// This child object shows the pipe's contents. For visual-update pipes it is hidden at init
    /// unless renderMode is 10.
    /// </summary>
    public GameObject gameObject_content;
    public MeshRenderer meshRenderer_content;

    public FluidBoxManager _fluidBoxManager;
    public FluidBoxManager FluidBoxManager { get { return _fluidBoxManager; } }

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
    {
        // The material is shared, so per-pipe values go through the property block rather than
        // onto the material.
        if (buildableObjectTemplate.pipe_hasVisualUpdate)
        {
            meshRenderer_content.sharedMaterial = ResourceDB.pipeContentMaterial;
            mpb = new MaterialPropertyBlock();
        }

        // Content stays visible only in render mode 10. Every other mode hides it for pipes with
        // visual updates.
        if (renderMode != 10 && buildableObjectTemplate.pipe_hasVisualUpdate) 
        {
            this.gameObject_content.SetActive(false);
        }

        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

        VisualSMHelpers.SetDefaultSMIState(this);
    }

    public override VisualSM setupVisualSM(GameObject prefab)
    {
        return VisualSMHelpers.CreateDefaultSM(prefab, false);
    }

    [DllImport("FoundryNative")]
    static extern void fluidBoxManager_getFluidBoxDbgData(ulong entityId, uint fluidBoxIdx, ref float fillRate_out, ref float content_l_out, float[] flowArray_out);

    public override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();

        // Native debug data is looked up by entity id, so gizmos are drawn only while playing and
        // with a bound entity (id not 0).
        if (Application.isPlaying && relatedEntityId != 0ul)
        {
            foreach (var fb in template.fbm_fluidBoxes)
            {
                foreach (var conn in fb.connectors)
                {
                    // Each connector's local offset is converted to a world block position. The
                    // +0.5 offset centres the wire cube on that block.
                    var wp = BuildableEntity.getWorldPositionByLocalOffset(template, aabb, conn.localOffset, buildOrientation, transform.rotation);
                    
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawWireCube((Vector3)wp + new Vector3(0.5f, 0.5f, 0.5f), Vector3Int.one);
                    var portCenter = (Vector3)wp + new Vector3(0.5f, 0.5f, 0.5f);
                    // rotateConnectorFlag turns the template-local side into a world side. The
                    // small marker is pushed 0.45 toward that face, just inside the block's 0.5
                    // half-size.
                    var sideFlag = rotateConnectorFlag(conn.connectorFlag, template, buildOrientation, transform.rotation);
                    if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.xPos) portCenter.x += 0.45f;
                    else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.xNeg) portCenter.x -= 0.45f;
                    else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.zPos) portCenter.z += 0.45f;
                    else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.zNeg) portCenter.z -= 0.45f;
                    else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.yPos) portCenter.y += 0.45f;
                    else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.yNeg) portCenter.y -= 0.45f;
                    Gizmos.DrawCube(portCenter, new Vector3(0.1f, 0.1f, 0.1f));
                }
            }

            // idx follows the order of template.fbm_fluidBoxes and is passed as the native fluid
            // box index.
            for (int idx = 0; idx < template.fbm_fluidBoxes.Length; ++idx)
            {
                float fillRate = 0.0f;
                float content_l = 0.0f;
                // The native call fills this three-element array with per-direction flow values.
                float[] flowArray = new float[3];
                fluidBoxManager_getFluidBoxDbgData(relatedEntityId, (uint)idx, ref fillRate, ref content_l, flowArray);

                // The raw fill rate is divided by 10000 and then by 100. A raw 1,000,000 becomes
                // 1.0, a full-block bar, and 500,000 becomes 0.5.
                float fillRateReal = (float)(fillRate / 10000.0f) / 100.0f;

                float flowAbs = 0.0f;
                foreach (var flow in flowArray)
                {
                    // Each flow is truncated toward zero by the long cast and then taken as a
                    // magnitude relative to the content. The 0.000001 term keeps an empty box from
                    // dividing by zero. For example, flows 20.7, -10 and 0 with content 100 give
                    // (20 + 10) / 100 = 0.3.
                    long flowVal = (long)flow;
                    flowAbs += Mathf.Abs((float)flowVal) / (0.000001f + content_l);
                }

                Gizmos.color = new Color(1.0f, 0.5019608f, 0.0f);
                // The orange fill bar sits left of centre with its base at y -0.5. Its centre is
                // offset by half its height, so the bar grows upward from the block's bottom.
                Gizmos.DrawCube(transform.position + new Vector3(-0.25f, -0.5f + fillRateReal / 2.0f, 0.0f), new Vector3(0.5f, fillRateReal, 0.5f));

                Gizmos.color = new Color(0.0f, 0.6f, 1.0f);
                // The blue flow bar uses the same layout on the right. flowAbs is not clamped, so
                // the bar can rise above the block.
                Gizmos.DrawCube(transform.position + new Vector3(0.25f, -0.5f + flowAbs / 2.0f, 0.0f), new Vector3(0.5f, flowAbs, 0.5f));
            }
        }
    }

    #region VISUAL_UPDATE

    /// <summary>
    /// setPipeData sets this from the running index; it stays null when the pipe is empty.
    /// </summary>
    ElementTemplate content_elementTemplate = null;

    /// <summary>
    /// setPipeData updates this only for non-zero content types, so an empty pipe keeps its last
    /// colour.
    /// </summary>
    Color currentColor = Color.white;
    int currentContentType;
    long currentFlowDirection;

    /// <summary>
    /// The shader property IDs are resolved once and shared by all pipe instances.
    /// </summary>
    static int CONTENT_TYPE_ID = Shader.PropertyToID("_contentType");
    static int FLOW_DIRECTION_ID = Shader.PropertyToID("_flowDirection");
    static int COLOR_ID = Shader.PropertyToID("_color");
    MaterialPropertyBlock mpb;

    /// <summary>
    /// These sentinels differ from the field defaults (type 0, flow 0, white), so the first
    /// refreshVisuals writes all three values and applies the block.
    /// </summary>
    int _cache_contentType = int.MaxValue;
    long _cache_flowDirection = long.MaxValue;
    Color _cache_color = Color.black;

    /// <summary>
    /// Compares each current value with its cached copy and writes only the changed ones into mpb.
    /// SetPropertyBlock is called once, and only when something changed.
    /// </summary>
    public void refreshVisuals()
    {
        bool dirty = false;

        if (_cache_contentType != currentContentType)
        {
            mpb.SetInt(CONTENT_TYPE_ID, currentContentType);
            _cache_contentType = currentContentType;
            dirty = true;
        }
        if (_cache_flowDirection != currentFlowDirection)
        {
            // The shader receives the speed scaled down by 10000, so 25000 becomes 2.5. The sign
            // carries the direction along the pipe.
            mpb.SetFloat(FLOW_DIRECTION_ID, currentFlowDirection / 10000.0f);
            _cache_flowDirection = currentFlowDirection;
            dirty = true;
        }
        if (_cache_color != currentColor)
        {
            mpb.SetColor(COLOR_ID, currentColor);
            _cache_color = currentColor;
            dirty = true;
        }
        if (dirty)
        {
            meshRenderer_content.SetPropertyBlock(mpb);
        }
    }

    /// <summary>
    /// Per the switch, flowDirectionWorld 0 to 5 mean +x, +y, +z, -x, -y, -z, and 6 means no flow.
    /// An elementTemplateRunningIdx of int.MaxValue marks an empty pipe.
    /// </summary>
    public void setPipeData(int flowDirectionWorld, long flowSpeedFPM, int elementTemplateRunningIdx)
    {
        content_elementTemplate = null;

        if (elementTemplateRunningIdx != int.MaxValue)
        {
            // Any other index is used directly as a position in the running-index table of element
            // templates.
            content_elementTemplate = GameRoot.RunningIdxTable_elementTemplates_all.table_data[elementTemplateRunningIdx];
        }

        // Empty pipes get content type 0; otherwise the element's pipeContentType is used.
        currentContentType = elementTemplateRunningIdx == int.MaxValue ? 0 : content_elementTemplate.pipeContentType;
        if (currentContentType != 0)
        {
            currentColor = content_elementTemplate.pipeContentColor;
        }

        if (flowDirectionWorld == 6)
        {
            currentFlowDirection = 0;
        }
        else
        {
            // posPipe is the anchor block stepped one cell in the flow direction. For example,
            // anchor (4,0,7) with direction 2 gives (4,0,8).
            var posPipe = aabb.anchorToV3I();
            switch (flowDirectionWorld)
            {
                case 0: posPipe.x++; break;
                case 1: posPipe.y++; break;
                case 2: posPipe.z++; break;
                case 3: posPipe.x--; break;
                case 4: posPipe.y--; break;
                case 5: posPipe.z--; break;
            }

            currentFlowDirection = flowSpeedFPM;
            // posAbsolute is the world cell of the template's local +z neighbour under the current
            // rotation. Flow toward it keeps a positive sign, and any other direction is negated.
            // If local +z faces world +x, direction 0 stays positive and direction 3 turns
            // negative.
            var posAbsolute = BuildableEntity.getWorldPositionByLocalOffset(template, aabb, new Vector3Int(0, 0, 1), buildOrientation, transform.rotation);
            BuildableEntity.getWorldPositionByLocalOffset(template, aabb, new Vector3Int(0, 0, -1), buildOrientation, transform.rotation);

            if (posPipe != posAbsolute)
            {
                currentFlowDirection *= -1;
            }
        }

        // This runs on every call, but only changed values reach the renderer.
        refreshVisuals();
    }
    #endregion

    /// <summary>
    /// Side bits 1, 2, 4, 8, 16 and 32 map to +x, -x, +y, -y, +z and -z; any other value gives a
    /// zero vector. The offset is rotated and rounded to whole cells to remove float error. For
    /// example, +x rotated 90 degrees about y comes out near (0,0,-1) and rounds to exactly
    /// (0,0,-1).
    /// </summary>
    public static Vector3Int getWorldOffsetByConnectorFlag(uint sideFlag, Quaternion orientationUnlocked)
    {
        Vector3 localOffset = new Vector3();
        if (sideFlag == 1u)
        {
            localOffset.x = 1;
        }
        else if (sideFlag == 2u)
        {
            localOffset.x = -1;
        }
        else if (sideFlag == 4u)
        {
            localOffset.y = 1;
        }
        else if (sideFlag == 8u)
        {
            localOffset.y = -1;
        }
        else if (sideFlag == 16u)
        {
            localOffset.z = 1;
        }
        else if (sideFlag == 32u)
        {
            localOffset.z = -1;
        }

        Vector3 rotated = orientationUnlocked * localOffset;
        return new Vector3Int(Mathf.RoundToInt(rotated.x), Mathf.RoundToInt(rotated.y), Mathf.RoundToInt(rotated.z));
    }

    /// <summary>
    /// Templates that can rotate around X rotate the side through the full quaternion and choose
    /// the flag from the non-zero axis of the result. Other templates use only the Y build
    /// orientation. When a side or orientation is not recognised, the method logs and returns the
    /// input flag unchanged.
    /// </summary>
    public static BuildableObjectTemplate.PipeConnectorFlags rotateConnectorFlag(BuildableObjectTemplate.PipeConnectorFlags sideFlag, BuildableObjectTemplate bot, BuildingManager.BuildOrientation orientationY, Quaternion orientationUnlocked)
    {
        if (bot.canBeRotatedAroundXAxis)
        {
            var sideFlagWorld = new v3i(getWorldOffsetByConnectorFlag((uint)sideFlag, orientationUnlocked));
            if (sideFlagWorld.x == 1)
            {
                return BuildableObjectTemplate.PipeConnectorFlags.xPos;
            }
            else if (sideFlagWorld.x == -1)
            {
                return BuildableObjectTemplate.PipeConnectorFlags.xNeg;
            }
            else if (sideFlagWorld.y == 1)
            {
                return BuildableObjectTemplate.PipeConnectorFlags.yPos;
            }
            else if (sideFlagWorld.y == -1)
            {
                return BuildableObjectTemplate.PipeConnectorFlags.yNeg;
            }
            else if (sideFlagWorld.z == 1)
            {
                return BuildableObjectTemplate.PipeConnectorFlags.zPos;
            }
            else if (sideFlagWorld.z == -1)
            {
                return BuildableObjectTemplate.PipeConnectorFlags.zNeg;
            }

            Debug.Log("FluidBoxManager::rotateConnectorFlag: FAILED FOR QUATERNION ROTATION!");
            return sideFlag;
        }

        // Rotation about the vertical axis cannot move top or bottom sides, so these return before
        // the orientation switch.
        if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.yNeg || sideFlag == BuildableObjectTemplate.PipeConnectorFlags.yPos)
        {
            return sideFlag;
        }
        switch(orientationY)
        {
            // zNeg is a quarter turn: xPos becomes zNeg, xNeg becomes zPos, zPos becomes xPos and
            // zNeg becomes xNeg.
            case BuildingManager.BuildOrientation.zNeg:
            {
                if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.xPos)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.zNeg;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.xNeg)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.zPos;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.yPos)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.yPos;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.yNeg)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.yNeg;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.zPos)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.xPos;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.zNeg)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.xNeg;
                }
                Debug.Log("FluidBoxManager::rotateConnectorFlag: FAILED FOR Y-ROTATION ZNEG!");
                return sideFlag;
            }
            // zPos is the opposite quarter turn: xPos becomes zPos and zPos becomes xNeg.
            case BuildingManager.BuildOrientation.zPos:
            {
                if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.xPos)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.zPos;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.xNeg)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.zNeg;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.yPos)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.yPos;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.yNeg)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.yNeg;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.zPos)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.xNeg;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.zNeg)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.xPos;
                }
                Debug.Log("FluidBoxManager::rotateConnectorFlag: FAILED FOR Y-ROTATION ZPOS!");
                return sideFlag;
            }
            // xNeg is a half turn, so both horizontal axes swap sign.
            case BuildingManager.BuildOrientation.xNeg:
            {
                if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.xPos)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.xNeg;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.xNeg)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.xPos;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.yPos)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.yPos;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.yNeg)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.yNeg;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.zPos)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.zNeg;
                }
                else if (sideFlag == BuildableObjectTemplate.PipeConnectorFlags.zNeg)
                {
                    return BuildableObjectTemplate.PipeConnectorFlags.zPos;
                }
                Debug.Log("FluidBoxManager::rotateConnectorFlag: FAILED FOR Y-ROTATION XNEG!");
                return sideFlag;
            }
            // xPos is the reference orientation, so local sides already equal world sides.
            case BuildingManager.BuildOrientation.xPos:
            {
                return sideFlag;
            }
            default:
            {
                Debug.Log("FluidBoxManager::rotateConnectorFlag: INVALID Y-ROT!");
                return sideFlag;
            }
        }
    }

    /// <summary>
    /// Moves pos one cell toward the given side. Vector3Int is a struct, so the caller's value is
    /// untouched. Any flag other than the six single sides returns pos unchanged; for example,
    /// (2,5,3) with yNeg gives (2,4,3).
    /// </summary>
    public static Vector3Int applyConnectorFlagToV3I(Vector3Int pos, BuildableObjectTemplate.PipeConnectorFlags connectorFlag)
    {
        switch (connectorFlag)
        {
            case BuildableObjectTemplate.PipeConnectorFlags.xPos:   pos.x++; break;
            case BuildableObjectTemplate.PipeConnectorFlags.yPos:   pos.y++; break;
            case BuildableObjectTemplate.PipeConnectorFlags.zPos:   pos.z++; break;
            case BuildableObjectTemplate.PipeConnectorFlags.xNeg:   pos.x--; break;
            case BuildableObjectTemplate.PipeConnectorFlags.yNeg:   pos.y--; break;
            case BuildableObjectTemplate.PipeConnectorFlags.zNeg:   pos.z--; break;
        }
        return pos;
    }
}
