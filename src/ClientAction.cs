/*
 * Runs timed client actions that remove terrain blocks or world decor. The base class adds up
 * progress on each advanceProgress call and, once the required time is reached, runs the
 * subclass's executeAction; abortAction is the cleanup path when progress stops. Each concrete
 * action creates its scratch renderer when constructed and destroys it on either execute or abort.
 * On execution it queues a lockstep event. On a multiplayer client that is not the host, it first
 * applies a local change (a terrain removal placeholder, or a hidden decor object with a despawn
 * effect) and passes the resulting placeholder id inside that event.
 */
using UnityEngine;

// actions are only advanced every frame while a relevant button is pressed, otherwise they get aborted

// base class and flags

public abstract class ClientAction {
    /// <summary>
    /// The values are explicit; the action system compares type to decide whether a new request can
    /// continue the current action or must abort it.
    /// </summary>
    public enum ActionType : int {
        RemoveTerrain = 0,
        RemoveWorldDecor = 1,
        DemolishBuilding = 2,
        EmptyPipe = 3,
        EmptyPipeSegment = 4
    }
    public ActionType type;

    /// <summary>
    /// Progress is never reset here; after an action executes, its owner discards it rather than
    /// reusing it.
    /// </summary>
    public float currentProgressSec;
    public float requiredProgressSec;

    public ClientAction(ActionType type, float requiredProgressSec) {
        this.type = type;
        this.requiredProgressSec = requiredProgressSec;
    }

    public abstract void executeAction();
    public abstract void abortAction();

    /// <summary>
    /// Adds the delta and runs executeAction once the total reaches requiredProgressSec, returning
    /// true. With required 1.5 and 0.5 per call, it executes on the third call. The total is not
    /// reset, so the caller has to drop the action after a true result.
    /// </summary>
    public bool advanceProgress(float deltaTimeMs) {
        this.currentProgressSec += deltaTimeMs;

        if (currentProgressSec >= requiredProgressSec) {
            executeAction();
            return true;
        }

        return false;
    }
}


// concrete

public class ClientAction_RemoveTerrain : ClientAction {
    /// <summary>
    /// The block coordinates this action targets; a request for any other position aborts it.
    /// </summary>
    Vector3Int worldPos = Vector3Int.zero;
    /// <summary>
    /// Zero means a real terrain block; a nonzero value points at a client placeholder block and
    /// sends executeAction down its second branch.
    /// </summary>
    int triggeringFadeInPlaceholderId;

    BlockScratchRenderer bsr;

    /// <summary>
    /// The scratch renderer is centred on the block: worldPos (3, 10, -2) puts it at (3.5, 10.5,
    /// -1.5), and it also receives requiredProgressSec.
    /// </summary>
    public ClientAction_RemoveTerrain(Vector3Int worldPos, float requiredProgressSec, TerrainBlockType tbt, int triggeringFadeInPlaceholderId) : base(ActionType.RemoveTerrain, requiredProgressSec) {
        this.worldPos = worldPos;
        this.triggeringFadeInPlaceholderId = triggeringFadeInPlaceholderId;

        // set up / ensure everything needed for client-sided removal done
        this.bsr = BlockScratchRenderManager.initBlockScratchRendererAtPosition(new Vector3(worldPos[0] + 0.5f, worldPos[1] + 0.5f, worldPos[2] + 0.5f), requiredProgressSec, tbt);
    }

    /// <summary>
    /// Only the position decides whether the running action continues; a different placeholder id
    /// is adopted instead of causing an abort.
    /// </summary>
    public bool validateParams(Vector3Int worldPos, int triggeringFadeInPlaceholderId) {
        if (this.worldPos[0] != worldPos[0] || this.worldPos[1] != worldPos[1] || this.worldPos[2] != worldPos[2]) {
            return false;
        }
        this.triggeringFadeInPlaceholderId = triggeringFadeInPlaceholderId; // either all zeros or the exact placeholder id, so we can be safe about overriding
        return true;
    }

    /// <summary>
    /// Plays the destroy sound and removes the scratch effect, then chooses a path by placeholder
    /// id.
    /// </summary>
    public override void executeAction() {
        Character clientCharacter = GameRoot.getClientCharacter();
        AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_blockDestroy, new Vector3(worldPos[0], worldPos[1], worldPos[2]), 1f, 15f);

        if (bsr != null) {
            bsr.destroyBlockScratchRenderer();
        }

        // Real block: the lockstep event is queued even when local validation fails or the block
        // is ore. Only the local placeholder, the chunk redraw and the shatter cube depend on that
        // check, and terRemPhId stays 0 when they are skipped.
        if (triggeringFadeInPlaceholderId == 0) {
            ulong terRemPhId = 0;
            if (Character.RemoveTerrainEvent.validateEvent(false, clientCharacter, worldPos, out TerrainBlockType terrainType, out Chunk chunk, out uint blockIdx) && !terrainType.flags.HasFlagNonAlloc(TerrainBlockType.TerrainTypeFlags.Ore)) {
                ChunkManager.getChunkCoordsAndTerrainArrayCoordsFromWorldCoords(worldPos[0], worldPos[1], worldPos[2], out int cx, out int cz, out uint tx, out uint ty, out uint tz);

                // Only a multiplayer client that is not the host creates a local removal
                // placeholder and redraws the chunk.
                if (GameRoot.IsMultiplayerEnabled && !GameRoot.IsHostMode) {
                    ulong chunkId = ChunkManager.calculateChunkIdx(cx, cz);
                    terRemPhId = ClientAction_RemoveTerrain.createTerrainRemovePlaceholder(chunkId, tx, ty, tz);
                    ChunkManager.flagChunkVisualsAsDirty(chunkId, true, true);

                    // neighbouring chunks share the border faces
                    if (tx == 0) {
                        // Only x and z are checked because chunks are addressed by (cx, cz). For
                        // example, tx = 31, tz = 5 also redraws chunk (cx + 1, cz), while a block
                        // at tx = 0, tz = 0 redraws both (cx - 1, cz) and (cx, cz - 1).
                        ChunkManager.flagChunkVisualsAsDirty(ChunkManager.calculateChunkIdx(cx - 1, cz), true, true);
                    }
                    if (tx == 31) {
                        ChunkManager.flagChunkVisualsAsDirty(ChunkManager.calculateChunkIdx(cx + 1, cz), true, true);
                    }
                    if (tz == 0) {
                        ChunkManager.flagChunkVisualsAsDirty(ChunkManager.calculateChunkIdx(cx, cz - 1), true, true);
                    }
                    if (tz == 31) {
                        ChunkManager.flagChunkVisualsAsDirty(ChunkManager.calculateChunkIdx(cx, cz + 1), true, true);
                    }
                }

                ShatterCubeSystem shatterCubeSys = GameRoot.World.Systems.Get<ShatterCubeSystem>();
                // The debris uses the chunk and terrain type returned by validation.
                shatterCubeSys.SpawnShatterCube(chunk.chunkId, new v3i(worldPos[0], worldPos[1], worldPos[2]), terrainType);
            }

            Character.RemoveTerrainEvent removeTerrainEvent = new Character.RemoveTerrainEvent(clientCharacter.usernameHash, worldPos, terRemPhId);
            GameRoot.addLockstepEvent(removeTerrainEvent);
        } else {
            // Placeholder block: if the id no longer resolves, no event is sent and no effect
            // spawns.
            BuildableObjectGO placeholder = BuildingManager.client_getPlaceholderById(triggeringFadeInPlaceholderId);
            if (placeholder != null) {
                // The component is read before the placeholder is removed; its tbt feeds the
                // shatter cube below.
                TerrainPlaceholderGO terrainPlaceholderGO = placeholder.GetComponent<TerrainPlaceholderGO>();
                BuildingManager.client_removePlaceholder(placeholder);

                // despawn through terrain manager here
                ChunkManager.getChunkCoordsAndTerrainArrayCoordsFromWorldCoords(worldPos[0], worldPos[1], worldPos[2], out int cx, out int cz, out uint tx, out uint ty, out uint tz);
                ulong chunkId = ChunkManager.calculateChunkIdx(cx, cz);

                // Unlike the real-block branch, this path does no validation and flags no chunk
                // visuals.
                ulong terRemPhId = 0;
                if (GameRoot.IsMultiplayerEnabled && !GameRoot.IsHostMode) {
                    terRemPhId = ClientAction_RemoveTerrain.createTerrainRemovePlaceholder(chunkId, tx, ty, tz);
                }

                // inform multiplayer system about despawn through mul state here
                Character.RemoveTerrainEvent removeTerrainEvent = new Character.RemoveTerrainEvent(clientCharacter.usernameHash, worldPos, terRemPhId);
                GameRoot.addLockstepEvent(removeTerrainEvent);

                // do the actual despawn physics (manually lol)
                ShatterCubeSystem shatterCubeSys = GameRoot.World.Systems.Get<ShatterCubeSystem>();
                shatterCubeSys.SpawnShatterCube(chunkId, new v3i(worldPos[0], worldPos[1], worldPos[2]), terrainPlaceholderGO.tbt);
            }
        }
    }

    /// <summary>
    /// Registers the placeholder in chunk data, announces its id and local coordinates on the world
    /// event bus, and returns the id that RemoveTerrainEvent carries.
    /// </summary>
    public static ulong createTerrainRemovePlaceholder(ulong chunkId, uint tx, uint ty, uint tz) {
        ulong placeholderId = ChunkManager.chunks_createTerrainRemovalPlaceholder(chunkId, tx, ty, tz);
        OnCreateTerrainRemovePlaceholder phEv = new OnCreateTerrainRemovePlaceholder();
        phEv.placeholderId = placeholderId;
        phEv.chunkId = chunkId;
        phEv.tx = tx;
        phEv.ty = ty;
        phEv.tz = tz;
        GameRoot.World.Events.Trigger(phEv, false);
        return placeholderId;
    }

    /// <summary>
    /// Runs in the reverse order of creation: the event goes out while the chunk entry still
    /// exists, and the entry is removed afterwards.
    /// </summary>
    public static void destroyTerrainRemovePlaceholder(ulong placeholderId) {
        OnDestroyTerrainRemovePlaceholder phEv = new OnDestroyTerrainRemovePlaceholder();
        phEv.placeholderId = placeholderId;
        GameRoot.World.Events.Trigger(phEv, false);
        ChunkManager.chunks_removeTerrainRemovalPlaceholder(placeholderId);
    }

    /// <summary>
    /// Aborting only removes the visual; no event or placeholder is created.
    /// </summary>
    public override void abortAction() {
        if (bsr != null) {
            bsr.destroyBlockScratchRenderer();
        }
    }
}

public class ClientAction_RemoveWorldDecor : ClientAction {
    ulong entityId;

    WorldDecorScratchRenderer wdsr;

    /// <summary>
    /// Looks up the decor object by entity id so the scratch renderer can be built for it at the
    /// hit position and direction.
    /// </summary>
    public ClientAction_RemoveWorldDecor(ulong entityId, Vector3 scratchPosition, Vector3 direction, float requiredProgressSec) : base(ActionType.RemoveWorldDecor, requiredProgressSec) {
        this.entityId = entityId;

        // fetch object, create wdsr
        BuildableObjectGO building = StreamingSystem.getBuildableObjectGOByEntityId(entityId);
        this.wdsr = WorldDecorScratchRenderManager.initWorldDecorScratchRendererAtPosition(scratchPosition, building, direction, requiredProgressSec);
    }

    /// <summary>
    /// Only the entity id matters; a changed scratch position or direction keeps the running
    /// action.
    /// </summary>
    public bool validateParams(ulong entityId) {
        if (this.entityId != entityId) {
            return false;
        }
        return true;
    }

    public override void executeAction() {
        // Stays 0 on the host, in single player, or when local demolition is refused; the event
        // always carries this value.
        ulong afterTwcPlaceholderId = 0;

        if (wdsr != null) {
            wdsr.Destroy(); // wish they all had the same name LOL cba
        }

        if (GameRoot.IsMultiplayerEnabled && !GameRoot.IsHostMode) {
            BuildableObjectGO building = StreamingSystem.getBuildableObjectGOByEntityId(entityId);
            if (building != null) {
                // Returns a status code; only 0 and 1 lead to the local despawn.
                uint ret = Character.RemoveWorldDecorEvent.buildingManager_demolishWorldDecor(entityId, GameRoot.getClientCharacter().usernameHash, IOBool.iotrue, IOBool.iotrue, IOBool.iofalse, IOBool.iotrue);

                if (ret == 0 || ret == 1) {
                    // The building is hidden, not destroyed, and a despawn prefab takes its place
                    // with the model's rotation and scale. The cast assumes the building is a
                    // WorldDecorMineAbleGO.
                    building.gameObject.SetActive(false);

                    GameObject go = GameObject.Instantiate(building.template.worldDecor_despawnPrefab);
                    go.transform.position = building.transform.position;
                    go.transform.rotation = ((WorldDecorMineAbleGO)building).model.transform.rotation;
                    go.transform.localScale = ((WorldDecorMineAbleGO)building).model.transform.localScale;

                    if (building.template.worldDecor_audioClip_afterHarvesting != null) {
                        AudioManager.playSoundEffectAtPosition(building.template.worldDecor_audioClip_afterHarvesting, building.transform.position, 1f, 15f);
                    }

                    // The despawn object is stored under a fresh generic id, which then goes into
                    // the removal event.
                    afterTwcPlaceholderId = BuildingManager.client_getGenericPlaceholderId();
                    BuildingManager.client_insertGenericPlaceholderToDictionary(afterTwcPlaceholderId, go);
                }
            }
        }

        Character.RemoveWorldDecorEvent remEv = new Character.RemoveWorldDecorEvent(GameRoot.getClientCharacter().usernameHash, entityId, afterTwcPlaceholderId);
        GameRoot.addLockstepEvent(remEv);
    }

    public override void abortAction() {
        if (wdsr != null) {
            wdsr.Destroy(); // wish they all had the same name LOL cba
        }
    }
}
