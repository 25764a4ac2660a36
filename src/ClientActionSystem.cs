/*
 * Owns the single client action allowed at a time, and creates, continues, aborts or finishes it
 * from per-frame advance calls. Each advance method aborts an action of another type or with other
 * parameters, creates a new one when none is running, adds the frame's delta, and marks the frame
 * as advanced. renderUpdate aborts the action in any frame without that mark. Init must run before
 * every other method except getCurrentAction, which alone handles a missing singleton. After a
 * removal or demolition whose event still validates locally, the same target cannot start a new
 * action for two seconds.
 */
using UnityEngine;

// only one action (block scratch etc) can happen at the same time
public class ClientActionSystem {
    private static ClientActionSystem singleton;

    /// <summary>
    /// Holds at most one action; null when idle.
    /// </summary>
    private ClientAction currentAction = null;
    /// <summary>
    /// Set by every advance call and cleared by renderUpdate, so an action survives only while
    /// advance calls keep arriving between two renderUpdate calls.
    /// </summary>
    private bool anyActionAdvancedThisFrame = false;

    /// <summary>
    /// The last removed block and the Time.time it was recorded. MaxValue marks that nothing has
    /// been recorded, and with the timer at 0 even a match would only block during the first two
    /// seconds of Time.time.
    /// </summary>
    Vector3Int removeTerrain_lagCompPos = new Vector3Int(int.MaxValue, int.MaxValue, int.MaxValue);
    float removeTerrain_lagCompTimer = 0;
    /// <summary>
    /// The same cooldown pattern for world decor and demolition, keyed by entity id.
    /// </summary>
    ulong removeWorldDecor_lagCompId = ulong.MaxValue;
    float removeWorldDecor_lagCompTimer = 0;
    ulong demolish_lagCompId = ulong.MaxValue;
    float demolish_lagCompTimer = 0;

    public static void Init() {
        singleton = new ClientActionSystem();
    }

    // every frame, nothing = abort
    public static void renderUpdate() {
        // Aborts when no advance call arrived since the previous renderUpdate, then resets the
        // flag for the next interval.
        if (!singleton.anyActionAdvancedThisFrame && singleton.currentAction != null) {
            abortCurrentAction();
        }

        singleton.anyActionAdvancedThisFrame = false;
    }

    public static ClientAction getCurrentAction() {
        if (singleton == null) {
            return null;
        }
        return singleton.currentAction;
    }

    // to be used by functions placing new actions, ensures current one is aborted (anims...)

    private static void validateCurrentActionForType(ClientAction.ActionType type) {
        // A different type aborts; the same type is kept so the caller can check its parameters
        // next. The casts in the advance methods rely on each subclass passing its own ActionType
        // to the base constructor.
        if (singleton.currentAction != null && singleton.currentAction.type != type) {
            abortCurrentAction();
        }
    }

    /// <summary>
    /// Runs the action's visual cleanup before dropping it; every caller checks first that an
    /// action exists.
    /// </summary>
    private static void abortCurrentAction() {
        singleton.currentAction.abortAction();
        singleton.currentAction = null;
    }

    // when current action was allowed to be executed

    private static void currentActionExecutedCallback() {
        singleton.currentAction = null; // no need for cleanup here
    }

    /// <summary>
    /// Continues, replaces or starts the terrain removal at worldPos, then advances it by
    /// deltaTime.
    /// </summary>
    public static void advanceRemoveTerrainAction(TerrainBlockType tbt, Vector3Int worldPos, int triggeringFadeInPlaceholderId, float requiredProgressSec, float deltaTime) {
        validateCurrentActionForType(ClientAction.ActionType.RemoveTerrain);

        if (singleton.currentAction != null) {
            if (!((ClientAction_RemoveTerrain)singleton.currentAction).validateParams(worldPos, triggeringFadeInPlaceholderId)) {
                abortCurrentAction();
            }
        }

        if (singleton.currentAction == null) {
            // Cooldown: after a removal recorded at Time.time 10.0, a request for the same block
            // at 11.5 returns without creating an action, while one at 12.1 proceeds. The early
            // return also skips setting the advanced flag, which changes nothing because no action
            // exists.
            if (worldPos[0] == singleton.removeTerrain_lagCompPos.x && worldPos[1] == singleton.removeTerrain_lagCompPos.y && worldPos[2] == singleton.removeTerrain_lagCompPos.z) {
                if (Time.time - singleton.removeTerrain_lagCompTimer < 2.0f) {
                    return;
                }
            }

            singleton.currentAction = new ClientAction_RemoveTerrain(worldPos, requiredProgressSec, tbt, triggeringFadeInPlaceholderId);
        }

        if (singleton.currentAction.advanceProgress(deltaTime)) {
            currentActionExecutedCallback();

            bool oreIsLast = false;
            // For ore, an oreYieldLeft above 1 sets oreIsLast and so skips the cooldown below.
            // Additional block data is read only when the terrain byte is nonzero and below 128.
            if (tbt.flags.HasFlagNonAlloc(TerrainBlockType.TerrainTypeFlags.Ore)) {
                byte terrainBlockType = ChunkManager.getTerrainDataForWorldCoord(worldPos, out Chunk chunk, out uint blockIdx);

                if (terrainBlockType != 0 && terrainBlockType < 128) {
                    Chunk.AdditionalBlockData ordAdditional = default(Chunk.AdditionalBlockData);
                    if (chunk.getAdditionalBlockDataForBlockIdx_readOnly(blockIdx, ref ordAdditional) && ordAdditional.oreYieldLeft > 1) {
                        oreIsLast = true;
                    }
                }
            }

            // Checked after execution: when the event still validates and oreIsLast is false, the
            // block position and current time start the two-second cooldown.
            if (Character.RemoveTerrainEvent.validateEvent(false, GameRoot.getClientCharacter(), worldPos, out TerrainBlockType triggering_terrainBlockType, out Chunk triggering_chunk, out uint triggering_blockIdx) && !oreIsLast) {
                singleton.removeTerrain_lagCompPos = new Vector3Int(worldPos[0], worldPos[1], worldPos[2]);
                singleton.removeTerrain_lagCompTimer = Time.time;
            }
        }

        singleton.anyActionAdvancedThisFrame = true;
    }

    public static void advanceRemoveWorldDecorAction(ulong entityId, Vector3 scratchPosition, Vector3 direction, float requiredProgressSec, float deltaTime) {
        validateCurrentActionForType(ClientAction.ActionType.RemoveWorldDecor);

        if (singleton.currentAction != null) {
            if (!((ClientAction_RemoveWorldDecor)singleton.currentAction).validateParams(entityId)) {
                abortCurrentAction();
            }
        }

        if (singleton.currentAction == null) {
            if (singleton.removeWorldDecor_lagCompId == entityId) {
                if (Time.time - singleton.removeWorldDecor_lagCompTimer < 2.0f) { // same as above
                    return;
                }
            }

            singleton.currentAction = new ClientAction_RemoveWorldDecor(entityId, scratchPosition, direction, requiredProgressSec);
        }

        if (singleton.currentAction.advanceProgress(deltaTime)) {
            currentActionExecutedCallback();

            // Follows the same cooldown rule as terrain removal, keyed by entity id.
            if (Character.RemoveWorldDecorEvent.validateEvent(false, GameRoot.getClientCharacter(), entityId)) {
                singleton.removeWorldDecor_lagCompId = entityId;
                singleton.removeWorldDecor_lagCompTimer = Time.time;
            }
        }

        singleton.anyActionAdvancedThisFrame = true;
    }

    public static void advanceDemolishBuildingAction(ulong entityId, int demolitionTargetPlaceholderId, Vector3Int anchoredPos, ulong botId, float requiredProgressSec, float deltaTime) {
        validateCurrentActionForType(ClientAction.ActionType.DemolishBuilding);

        if (singleton.currentAction != null) {
            if (!((ClientAction_DemolishBuilding)singleton.currentAction).validateParams(entityId, demolitionTargetPlaceholderId, anchoredPos, botId)) {
                abortCurrentAction();
            }
        }

        if (singleton.currentAction == null) {
            if (singleton.demolish_lagCompId == entityId) {
                if (Time.time - singleton.demolish_lagCompTimer < 2.0f) {
                    return;
                }
            }

            singleton.currentAction = new ClientAction_DemolishBuilding(entityId, demolitionTargetPlaceholderId, anchoredPos, botId, requiredProgressSec);
        }

        if (singleton.currentAction.advanceProgress(deltaTime)) {
            currentActionExecutedCallback();

            // Receives an error code from validation; only the returned bool is used here.
            ulong exceptionMessageBuffer = 0;
            if (Character.DemolishBuildingEvent.validateEvent(false, GameRoot.getClientCharacter(), entityId, ref exceptionMessageBuffer)) {
                singleton.demolish_lagCompId = entityId;
                singleton.demolish_lagCompTimer = Time.time;
            }
        }

        singleton.anyActionAdvancedThisFrame = true;
    }

    public static void advanceEmptyPipeAction(ulong entityId, float requiredProgressSec, float deltaTime) {
        validateCurrentActionForType(ClientAction.ActionType.EmptyPipe);

        if (singleton.currentAction != null) {
            if (!((ClientAction_EmptyPipe)singleton.currentAction).validateParams(entityId)) {
                abortCurrentAction();
            }
        }

        // Pipe emptying has no cooldown, so after an action executes, the next call for the same
        // entity starts a new one at once.
        if (singleton.currentAction == null) {
            singleton.currentAction = new ClientAction_EmptyPipe(entityId, requiredProgressSec);
        }

        if (singleton.currentAction.advanceProgress(deltaTime)) {
            currentActionExecutedCallback();
        }

        singleton.anyActionAdvancedThisFrame = true;
    }

    public static void advanceEmptyPipeSegmentAction(ulong entityId, float requiredProgressSec, float deltaTime) {
        validateCurrentActionForType(ClientAction.ActionType.EmptyPipeSegment);

        if (singleton.currentAction != null) {
            if (!((ClientAction_EmptyPipeSegment)singleton.currentAction).validateParams(entityId)) {
                abortCurrentAction();
            }
        }

        if (singleton.currentAction == null) {
            singleton.currentAction = new ClientAction_EmptyPipeSegment(entityId, requiredProgressSec);
        }

        if (singleton.currentAction.advanceProgress(deltaTime)) {
            currentActionExecutedCallback();
        }

        singleton.anyActionAdvancedThisFrame = true;
    }
}
