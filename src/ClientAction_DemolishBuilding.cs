/*
 * Turns a timed demolish action into lockstep events for the local client character. The target is
 * either an existing entity or, when entityId is 0, a client placeholder at an anchored position.
 * The caller builds the action with its target and may refresh the entity and placeholder ids
 * through validateParams while the anchor and bot stay the same. It then calls executeAction. For
 * an entity, the client shows a demolition placeholder, hides the building or covers its terrain,
 * and sends the new placeholder ids with the event. For a placeholder, it swaps the target for a
 * demolition placeholder and records the pair in
 * BuildingManager.dict_activePlaceholderDemolitions.
 */
using UnityEngine;

public class ClientAction_DemolishBuilding : ClientAction
{
    private ulong entityId;
    private Vector3Int anchoredPos;
    /// <summary>
    /// Id of a client placeholder standing for the target. When entityId is 0 it is the thing
    /// demolished; otherwise it is removed once the demolition placeholder exists.
    /// </summary>
    private int demolitionTargetPlaceholderId;
    private ulong botId;

    public ClientAction_DemolishBuilding(ulong entityId, int demolitionTargetPlaceholderId, Vector3Int anchoredPos, ulong botId, float requiredProgressSec) : base(ClientAction.ActionType.DemolishBuilding, requiredProgressSec)
    {
        this.entityId = entityId;
        this.anchoredPos = anchoredPos;
        this.demolitionTargetPlaceholderId = demolitionTargetPlaceholderId;
        this.botId = botId;
    }

    /// <summary>
    /// Returns false when the anchor position or bot differ from the values stored at construction.
    /// On a match it overwrites entityId and the placeholder id with the new values, so
    /// executeAction works with the latest ones.
    /// </summary>
    public bool validateParams(ulong entityId, int demolitionTargetPlaceholderId, Vector3Int anchoredPos, ulong botId)
    {
        if (this.anchoredPos != anchoredPos)
        {
            return false;
        }
        if (this.botId != botId)
        {
            return false;
        }

        this.entityId = entityId;
        this.demolitionTargetPlaceholderId = demolitionTargetPlaceholderId;

        return true;
    }

    public override void executeAction()
    {
        // Bridges, fences and decorations skip validation and all placeholder work: each sends the
        // event with both placeholder ids as 0 and returns.
        if (EntityManager.checkForEntityType(this.entityId, (ulong)(ushort)BuildableEntityTemplate.BuildableEntityType.Bridge))
        {
            GameRoot.addLockstepEvent(new Character.DemolishBuildingEvent(GameRoot.getClientCharacter().usernameHash, this.entityId, 0, 0));
            return;
        }

        if (EntityManager.checkForEntityType(this.entityId, (ulong)(ushort)BuildableEntityTemplate.BuildableEntityType.Fence))
        {
            GameRoot.addLockstepEvent(new Character.DemolishBuildingEvent(GameRoot.getClientCharacter().usernameHash, this.entityId, 0, 0));
            return;
        }

        if (EntityManager.checkForEntityType(this.entityId, (ulong)(ushort)BuildableEntityTemplate.BuildableEntityType.Decoration))
        {
            GameRoot.addLockstepEvent(new Character.DemolishBuildingEvent(GameRoot.getClientCharacter().usernameHash, this.entityId, 0, 0));
            return;
        }


        // An entityId of 0 means the target exists only as a placeholder, which the else branch
        // handles.
        if (this.entityId != 0)
        {
            BuildableEntity.BuildableEntityGeneralData data = new BuildableEntity.BuildableEntityGeneralData();
            // If the general data can't be read, no event is sent at all.
            if (BuildingManager.buildingManager_getBuildableEntityGeneralData(this.entityId, ref data) == IOBool.iofalse)
            {
                return;
            }

            int demolitionPlaceholderId = 0;
            ulong chunkModificationPlaceholderId = 0;
            ulong botId = 0;
            // validateEvent fills botId by reference. When it fails, the event below is still
            // sent, but both placeholder ids stay 0 and nothing is shown or played.
            if (Character.DemolishBuildingEvent.validateEvent(false, GameRoot.getClientCharacter(), this.entityId, ref botId))
            {
                // The botId found by validation is handed to the placeholder, and its id travels
                // with the event.
                demolitionPlaceholderId = BuildingManager.client_createDemolitionPlaceholder(data, botId).placeholderId;

                // placeholder to hide terrain removal
                if (EntityManager.checkForEntityType(this.entityId, (ulong)(ushort)BuildableEntityTemplate.BuildableEntityType.BuildingPart))
                {
                    // Only a multiplayer client that is not the host builds the terrain removal
                    // placeholder; the host and single player leave chunkModificationPlaceholderId
                    // at 0.
                    if (GameRoot.IsMultiplayerEnabled == true && GameRoot.IsHostMode == false)
                    {
                        int chunkCoordsX, chunkCoordsZ;
                        uint localTerrainArrayCoordsX, localTerrainArrayCoordsY, localTerrainArrayCoordsZ;
                        // The entity's world position is split into chunk coordinates and the cell
                        // inside that chunk's terrain array, which then give the chunk index.
                        ChunkManager.getChunkCoordsAndTerrainArrayCoordsFromWorldCoords(data.pos.x, data.pos.y, data.pos.z, out chunkCoordsX, out chunkCoordsZ, out localTerrainArrayCoordsX, out localTerrainArrayCoordsY, out localTerrainArrayCoordsZ);
                        var chunkId = ChunkManager.calculateChunkIdx(chunkCoordsX, chunkCoordsZ);
                        chunkModificationPlaceholderId = ChunkManager.chunks_createTerrainRemovalPlaceholder_BuildingParts(chunkId, localTerrainArrayCoordsX, localTerrainArrayCoordsY, localTerrainArrayCoordsZ);

                        // force mesh update
                        ChunkManager.flagChunkVisualsAsDirty(chunkId, true, true);
                    }
                }
                else
                {
                    // hides the demolished building
                    StreamingSystem.hideForDemolishPlaceholder(this.entityId);
                }

                // A non-zero id means a placeholder also stood for this target; it is removed once
                // the demolition placeholder is in place.
                if (this.demolitionTargetPlaceholderId != 0)
                {
                    BuildingManager.client_removePlaceholder(this.demolitionTargetPlaceholderId);
                }

                AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_demolishObjects, data.center.toUnityV3());
            }

            // Sent whether or not validation passed; it carries the ids of any placeholders
            // created above, or 0 for each one that wasn't.
            GameRoot.addLockstepEvent(new Character.DemolishBuildingEvent(GameRoot.getClientCharacter().usernameHash, this.entityId, demolitionPlaceholderId, chunkModificationPlaceholderId));
        }
        else
        {
            // get demolition target
            BuildableObjectGO targetPlaceholder = BuildingManager.client_getPlaceholderById(this.demolitionTargetPlaceholderId);
            // If the target placeholder is already gone, nothing is created, recorded or sent.
            if (targetPlaceholder != null)
            {
                // create demolition placeholder
                BuildableObjectGO demolitionPlaceholder = BuildingManager.client_createDemolitionPlaceholder(targetPlaceholder.template, targetPlaceholder.buildOrientation, targetPlaceholder.transform.rotation, targetPlaceholder.itemMode, (int)targetPlaceholder.aabb.x0, (int)targetPlaceholder.aabb.y0, (int)targetPlaceholder.aabb.z0, 0);
                // The target is named by anchor position and template id rather than by entity id,
                // together with both placeholder ids.
                GameRoot.addLockstepEvent(new Character.DemolishBuildingByAnchorPositionEvent(GameRoot.getClientCharacter().usernameHash, this.anchoredPos, targetPlaceholder.template.id, this.demolitionTargetPlaceholderId, demolitionPlaceholder.placeholderId));

                AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_demolishObjects, targetPlaceholder.aabb.getCenter());

                if (targetPlaceholder.template.type == BuildableObjectTemplate.BuildableObjectType.BuildingPart)
                {
                    ulong chunkModificationPlaceholderId = 0;
                    // placeholder to hide terrain removal
                    if (GameRoot.IsMultiplayerEnabled == true && GameRoot.IsHostMode == false)
                    {
                        Chunk chunk;
                        uint terrainArrayCoords;
                        // The terrain cell comes from the anchored position, since this branch has
                        // no entity data to read a position from.
                        ChunkManager.getTerrainDataForWorldCoord(this.anchoredPos, out chunk, out terrainArrayCoords);
                        uint localTerrainArrayCoordsX, localTerrainArrayCoordsY, localTerrainArrayCoordsZ;
                        Chunk.getTerrainArrayCoords(terrainArrayCoords, out localTerrainArrayCoordsX, out localTerrainArrayCoordsY, out localTerrainArrayCoordsZ);

                        chunkModificationPlaceholderId = ChunkManager.chunks_createTerrainRemovalPlaceholder_BuildingParts(chunk.chunkId, localTerrainArrayCoordsX, localTerrainArrayCoordsY, localTerrainArrayCoordsZ);

                    }

                    // Keyed by the target placeholder id. Each entry pairs the target with the
                    // demolition placeholder, the current Time.time and the terrain placeholder
                    // id, which is 0 when none was made. If an entry for the same target already
                    // exists, it is kept and a warning is logged.
                    if (BuildingManager.dict_activePlaceholderDemolitions.ContainsKey(targetPlaceholder.placeholderId) == false)
                    {
                        BuildingManager.dict_activePlaceholderDemolitions.Add(targetPlaceholder.placeholderId,
                            new BuildingManager.DemolishedPlaceholderData(targetPlaceholder.placeholderId, demolitionPlaceholder.placeholderId, Time.time,
                            chunkModificationPlaceholderId));
                    }
                    else
                    {
                        Debug.LogWarning("placeholder cancellation data exists already, seems wrong! 01");
                    }
                }
                else
                {
                    // Other object types never get a terrain placeholder, so the stored id is 0.
                    if (BuildingManager.dict_activePlaceholderDemolitions.ContainsKey(targetPlaceholder.placeholderId) == false)
                    {
                        BuildingManager.dict_activePlaceholderDemolitions.Add(targetPlaceholder.placeholderId, new BuildingManager.DemolishedPlaceholderData(targetPlaceholder.placeholderId, demolitionPlaceholder.placeholderId, Time.time, 0));
                    }
                    else
                    {
                        Debug.LogWarning("placeholder cancellation data exists already, seems wrong! 02");
                    }
                }

                // The target is removed only after its data has been copied into the demolition
                // placeholder and the dictionary entry.
                BuildingManager.client_removePlaceholder(targetPlaceholder);
            }
        }
    }

    /// <summary>
    /// Nothing is undone here, because nothing changes until executeAction runs.
    /// </summary>
    public override void abortAction()
    {
    }
}
