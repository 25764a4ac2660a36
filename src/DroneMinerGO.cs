/*
 * Runs the client-side visuals of a drone miner building. In render mode 10, init asks native code
 * for the entity's polling data and, if that succeeds, spawns the template's number of drone
 * prefabs as children. Each drone gets its loop index as its id and the same nav-area world
 * position. notifyAboutDroneTakeOff later looks up a drone by that same index. While the building
 * is being placed, drawPlaceholderHelperGeometry scans a cube around the build position for
 * exposed ore blocks, reports their count as info text and draws a highlight over each one in a
 * single instanced call, reusing one matrix array and one property block across frames. In play
 * mode, the editor gizmo marks the template's traversable blocks.
 */
using RENMETIX;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class DroneMinerGO : BuildableObjectGO, IHasScreenPanelManager
{
    // ----------------------------------------
    // Screen panel messages
    // ----------------------------------------
    public const int MSG_FLAGS_INVENTORY_FULL = 1 << 0;
    /// <summary>
    /// Single-bit values (1 and 2), so both messages can be OR-ed into one flags mask.
    /// </summary>
    public const int MSG_FLAGS_NO_PATH_TO_ORE = 1 << 1;
    // ----------------------------------------

    public ScreenPanelManager _screenPanelManager;

    public ScreenPanelManager ScreenPanelManager
    {
        get { return _screenPanelManager; }
    }

    /// <summary>
    /// Indexed by drone index, because init adds drones in order 0..droneCount-1 and passes the
    /// same index to each drone, so droneIdx values match list positions.
    /// </summary>
    List<MiningDroneGO> list_miningDrones = new List<MiningDroneGO>();

    /// <summary>
    /// Created on first use with room for 1023 entries and reused on every placeholder frame, so
    /// the highlight pass does not allocate per frame.
    /// </summary>
    Matrix4x4[] matrixArray_oreBlocks;
    MaterialPropertyBlock _mpb;

    [DllImport("FoundryNative")]
    public static extern IOBool droneMinerEntity_queryPollingData(ulong entityId,
        ref DroneMinerPollingUpdateData data);

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate,
        ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
    {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

        // Only render mode 10 gets drones; every other mode stops after the base initialisation.
        if(renderMode == 10)
        {
            DroneMinerPollingUpdateData up;
            up = new DroneMinerPollingUpdateData();
            IOBool result = droneMinerEntity_queryPollingData(relatedEntityId, ref up);

            // On failure no drones are spawned and the list stays empty, so
            // notifyAboutDroneTakeOff can only be used once this query has succeeded.
            if (result == IOBool.iofalse)
                return;

            // Instantiate the mining drones
            for(int i = 0; i < buildableObjectTemplate.droneMiner_droneCount; i++)
            {
                GameObject newDrone = GameObject.Instantiate(buildableObjectTemplate.droneMiner_dronePrefab, this.transform);
                MiningDroneGO newDroneGO = newDrone.GetComponent<MiningDroneGO>();
                // The cast loop index is the drone's id on the native side, and every drone
                // receives the same nav area position from the single polling query.
                newDroneGO.init(buildableObjectTemplate, relatedEntityId, (uint)i, up.navAreaWorldPos, this);
                list_miningDrones.Add(newDroneGO);
            }
        }
    }

    public void notifyAboutDroneTakeOff(int droneIdx)
    {
        // droneIdx must lie in 0..droneCount-1, the range filled by init.
        list_miningDrones[droneIdx].refreshVisualPollingData(false);
    }

    public override void drawPlaceholderHelperGeometry(BuildableObjectTemplate bot, Vector3Int worldBuildPos, Vector3Int placeholderSizeAfterRotation, BuildingManager.BuildOrientation buildOrientationY, Quaternion orientationUnlocked, int itemMode)
    {
        base.drawPlaceholderHelperGeometry(bot, worldBuildPos, placeholderSizeAfterRotation, buildOrientationY, orientationUnlocked, itemMode);

        // ----------------------------------------
        bool isConnectorDatabaseOperativeAndInRange = false;
        // ----------------------------------------
        Character clientCharacter = GameRoot.getClientCharacter();
        RenderCharacter clientRenderCharacter = GameRoot.getClientRenderCharacter();
        if (clientCharacter != null && clientRenderCharacter != null)
        {
            int x, y, z;
            BuildingManager.getWidthFromOrientation(bot, (BuildingManager.BuildOrientation)clientCharacter.clientData.buildOrientationY, out x, out y, out z);
            Vector3Int charBuildOrientation_extent = new Vector3Int(x, y, z);
            // The raycast reach is 6 plus the larger horizontal footprint side, for example 6 +
            // max(3, 5) = 11 for a 3x5 building, so larger buildings can be aimed from further
            // away.
            int maxWidthLength = (Mathf.Max(charBuildOrientation_extent.x, charBuildOrientation_extent.z));

            RaycastHit outHit;
            // A return value of -1 means nothing was hit, and the coverage check also needs the
            // coverage modifier key to be held.
            if (clientRenderCharacter.getDefaultRaycastTarget(6f + maxWidthLength, out outHit, 0, 0) != -1 &&
                GlobalStateManager.checkForKeyboardModifier(KeyBindingManager.KeyboardModifier.BUILDING_SHOW_COVERAGE) == true)
            {
                BuildableObjectGO bogo = outHit.collider.gameObject.GetComponentInParent<BuildableObjectGO>();
                // Matches only a placed entity (id above 0) of a different template that shares
                // this template's conversion group; an entity with the same template id does not
                // count.
                if (bogo != null && bogo.relatedEntityId > 0 && bogo.template != null && bogo.template.id != bot.id
                    && bogo.template.conversionGroup != null && bot.conversionGroup != null
                    && bogo.template.conversionGroup.id == bot.conversionGroup.id)
                {
                    isConnectorDatabaseOperativeAndInRange = true;
                }
            }
        }
        // Returning here suppresses both the ore highlight and the ore-count info text for this
        // frame.
        if (isConnectorDatabaseOperativeAndInRange)
        {
            return;
        }
        // ----------------------------------------


        // Render the ore blocks in range
        Vector3Int oreSearchStartPos = new Vector3Int(worldBuildPos.x - bot.droneMiner_oreSearchRadius, worldBuildPos.y - bot.droneMiner_oreSearchRadius, worldBuildPos.z - bot.droneMiner_oreSearchRadius);
        Vector3Int oreSearchCubeSize = new Vector3Int(bot.droneMiner_oreSearchRadius * 2 + bot.size.x, bot.droneMiner_oreSearchRadius * 2 + bot.size.y, bot.droneMiner_oreSearchRadius * 2 + bot.size.z);

        // ----------------------------------------
        if (matrixArray_oreBlocks == null)
        {
            // 1023 is the most instances that Graphics.DrawMeshInstanced accepts in one call, so
            // the array is sized to a single draw.
            matrixArray_oreBlocks = new Matrix4x4[1023];
        }
        // ----------------------------------------

        // Count the number of ore blocks in range
        int numOreBlocksFound = 0;
        Vector3Int pos = Vector3Int.zero;
        for (int x = 0; x < oreSearchCubeSize.x; x++)
            for (int y = 0; y < oreSearchCubeSize.y; y++)
                for (int z = 0; z < oreSearchCubeSize.z; z++)
                {

                    // After 1023 hits, the remaining iterations skip at once instead of breaking
                    // out of the nested loops.
                    if(numOreBlocksFound >= 1023)
                        continue;

                    pos.x = x + oreSearchStartPos.x;
                    pos.y = y + oreSearchStartPos.y;
                    pos.z = z + oreSearchStartPos.z;

                    // Only layers 1 to 255 are sampled; positions at or below 0 and at or above
                    // 256 are never looked up.
                    if (pos.y <= 0 || pos.y >= 256)
                        continue;

                    Chunk chunk;
                    uint chunkLocalIdx;
                    byte terrainByte = ChunkManager.getTerrainDataForWorldCoord(pos, out chunk, out chunkLocalIdx);


                    // Is terrain byte not available
                    if (terrainByte == 0)
                        continue;

                    // Check whether the ore block is non empty (has already been mined)
                    if (terrainByte >= 128)
                        continue;

                    // ----------------------------------------
                    // First, we check whether there is an empty neighbour block
                    // Without any empty neighbour, the pos can't get rendered and we do not have to check whether it is an ore
                    IOBool isEmptyNeigh_px = ChunkManager.chunks_checkBlockEmpty(pos.x + 1, pos.y, pos.z, IOBool.iotrue, IOBool.iofalse);
                    IOBool isEmptyNeigh_nx = ChunkManager.chunks_checkBlockEmpty(pos.x - 1, pos.y, pos.z, IOBool.iotrue, IOBool.iofalse);
                    IOBool isEmptyNeigh_py = ChunkManager.chunks_checkBlockEmpty(pos.x, pos.y + 1, pos.z, IOBool.iotrue, IOBool.iofalse);
                    IOBool isEmptyNeigh_ny = ChunkManager.chunks_checkBlockEmpty(pos.x, pos.y - 1, pos.z, IOBool.iotrue, IOBool.iofalse);
                    IOBool isEmptyNeigh_pz = ChunkManager.chunks_checkBlockEmpty(pos.x, pos.y, pos.z + 1, IOBool.iotrue, IOBool.iofalse);
                    IOBool isEmptyNeigh_nz = ChunkManager.chunks_checkBlockEmpty(pos.x, pos.y, pos.z - 1, IOBool.iotrue, IOBool.iofalse);
                    // A block whose six neighbours are all solid is skipped before the template
                    // lookup, so only ore with at least one exposed face is counted.
                    if (isEmptyNeigh_px == IOBool.iofalse &&
                        isEmptyNeigh_nx == IOBool.iofalse &&
                        isEmptyNeigh_py == IOBool.iofalse &&
                        isEmptyNeigh_ny == IOBool.iofalse &&
                        isEmptyNeigh_pz == IOBool.iofalse &&
                        isEmptyNeigh_nz == IOBool.iofalse)
                        continue;
                    // ----------------------------------------

                    bool isOre = ItemTemplateManager.getTerrainBlockTemplateByByteIdx(terrainByte).flags.HasFlagNonAlloc(TerrainBlockType.TerrainTypeFlags.Ore);
                    if (isOre)
                    {
                        // ----------------------------------------
                        matrixArray_oreBlocks[numOreBlocksFound] = Matrix4x4.TRS(pos + new Vector3(0.5f, 0f, 0.5f), Quaternion.identity, new Vector3(1.05f, 1.05f, 1.05f));
                        numOreBlocksFound++;
                        // ----------------------------------------
                    }
                }

        if (numOreBlocksFound <= 0)
        {
            // The localisation key and the fallback English text are passed together.
            GameRoot.setInfoText(PoMgr._po("DM_NO_BLOCKS_IN_RANGE", "No mineable ore blocks in range."));
        }
        else 
        {
            // The plural form is chosen by numOreBlocksFound, which also fills the {0}
            // placeholder.
            GameRoot.setInfoText(PoMgr._pop( "DM_NUMBER_BLOCKS_IN_RANGE", "{0} mineable ore block in range.", "{0} mineable ore blocks in range.", numOreBlocksFound, numOreBlocksFound));
            
            // ----------------------------------------
            if (_mpb == null) { _mpb = new MaterialPropertyBlock(); }
            // The count cannot exceed 1023 because of the loop guard; Min keeps the call within
            // the instancing limit anyway.
            Graphics.DrawMeshInstanced(ResourceDB.mesh_cubeBottomPivot, 0, ResourceDB.material_glow_blue, matrixArray_oreBlocks, Mathf.Min(1023, numOreBlocksFound), _mpb);
            // ----------------------------------------
        }
    }

    public override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        
        // The template's traversal list is only read at runtime with a template set, so edit-mode
        // gizmos draw nothing.
        if (Application.isPlaying == false || template == null)
        {
            return;
        }
        foreach (Vector3Int localPos in template.droneMiner_list_localBlocksAllowedToBeTraversed)
        {
            // Maps a template-local offset to world space using this building's aabb, build
            // orientation and rotation, so the gizmo follows the placed rotation.
            Vector3Int worldPos = BuildableEntity.getWorldPositionByLocalOffset(template, aabb, (Vector3Int)new v3i(localPos), buildOrientation, transform.rotation);

            Gizmos.color = Color.yellow;
            // The 0.5 offset centres a unit cube on the integer block coordinate.
            Gizmos.DrawCube(worldPos + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
        }
    }
}
