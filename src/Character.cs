/*
 * Defines the player character and the lockstep events that change it. Each nested event class
 * carries a character's username hash and serialized fields. Its processEvent looks the character
 * up by that hash, logs a warning and returns if no character matches, and otherwise applies the
 * change through native calls, managers or the character's own data. Each character keeps two
 * ClientData copies: clientData is changed at once by local input, while saveSyncData is changed
 * only by SaveSync events and loading, and is what toSavegame writes. The constructors create or
 * restore a character, fill both copies, allocate an unmanaged slot buffer and register the
 * character; the finalizer frees that buffer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using MessagePack;
using System.Runtime.CompilerServices;

/// <summary>
/// Nested event classes can read and write Character's private members, as
/// SetCharacterSkinDataEvent does with the two skin dictionaries.
/// </summary>
public class Character
{
    /// <summary>
    /// Mines one terrain block at worldPos for the character. terrainRemovalPlaceholderId is
    /// nonzero when the sending client has already drawn a removal placeholder. processEvent
    /// removes that placeholder on the owning client when the removal does not take place.
    /// </summary>
    [MessagePackObject]
    public class RemoveTerrainEvent : GameRoot.LockstepEvent
    {
        /// <summary>
        /// The Key numbers fix each field's slot in the MessagePack array. Every peer must agree on
        /// them, so renumbering a key changes the wire format of the event.
        /// </summary>
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public Vector3Int worldPos;
        [Key(2)]
        public ulong terrainRemovalPlaceholderId;

        public RemoveTerrainEvent(ulong characterHash, Vector3Int worldPos, ulong terrainRemovalPlaceholderId)
        {
            this.characterHash = characterHash;
            this.worldPos = worldPos;
            this.terrainRemovalPlaceholderId = terrainRemovalPlaceholderId;
        }

        /// <summary>
        /// Checks, without changing anything, whether the character may mine the block at worldPos,
        /// and returns the block's template, chunk and in-chunk index through the out parameters.
        /// The checks run in order, and any of these gives false: a terrain id outside 1 to 127; a
        /// hardness above the researched level; for ore, a missing yield template, unreadable block
        /// data, no yield left or no inventory room; otherwise, a block that is not destructible or
        /// no room for its dig yield. Error messages appear only when isRealEvent is true.
        /// </summary>
        public static bool validateEvent(bool isRealEvent, Character character, Vector3Int worldPos, 
         out TerrainBlockType tbt, out Chunk chunk, out uint blockIdx)
        {
            // Set first so the out parameter has a value even when the id check returns early.
            // chunk and blockIdx are filled by the lookup on the next line.
            tbt = null;
            byte terrainId = ChunkManager.getTerrainDataForWorldCoord(worldPos, out chunk, out blockIdx);
            
            // Only ids 1 through 127 pass. 0 and anything from 128 upward are rejected before any
            // template lookup.
            if (terrainId == 0 || terrainId >= 128 ) return false;

            tbt = ItemTemplateManager.getTerrainBlockTemplateByByteIdx(terrainId);
            
            // Equal values pass. With level 2 unlocked, a block requiring 2 can be mined and a
            // block requiring 3 cannot.
            if (tbt.requiredMiningHardnessLevel > ResearchSystem.getUnlockedMiningHardnessLevel())
            {
                // The required level is passed to the message as text, by concatenating it with an
                // empty string.
                if (isRealEvent) ErrorMessageSystem.showCharacterErrorMessage(ErrorMessageSystem.ERROR_MSG_ID_INSUFFICIENT_MINER_QUALITY, character, tbt.requiredMiningHardnessLevel + "");
                return false;
            }

            // Ore blocks are judged by their remaining yield and by the room for the ore item.
            // Their destructible flag is not checked on this path.
            if (tbt.flags.HasFlagNonAlloc(TerrainBlockType.TerrainTypeFlags.Ore))
            {
                if (tbt.ore_yield_template == null) return false;

                // The struct is filled by the read-only lookup. A false return from the lookup
                // rejects the block.
                Chunk.AdditionalBlockData abd = new Chunk.AdditionalBlockData();
                if (!chunk.getAdditionalBlockDataForBlockIdx_readOnly(blockIdx, ref abd)) return false;

                // A yield of zero or less counts as used up.
                if (abd.oreYieldLeft <= 0) return false;

                // A capacity of 0 for the ore item means not even one unit fits, so the
                // backpack-full message is shown for real events and the block is rejected.
                if (InventoryManager.inventoryManager_getCapacityForItemTemplate(character.inventoryId, tbt.ore_yield_template.id, IOBool.iofalse) == 0) {
					if (isRealEvent)
						ErrorMessageSystem.showCharacterErrorMessage(
							ErrorMessageSystem.ERROR_MSG_ID_BACKPACK_FULL,
							character);
					return false;
				}
            }
            else
            {
                // Only destructible blocks can be mined
                if (!tbt.destructible) return false;

                // Create a backpack full handle here so we can report it, if needed, back to the miner.
                if (tbt.yieldItemOnDig_template != null &&
					InventoryManager.inventoryManager_getCapacityForItemTemplate(
						character.inventoryId, 
						tbt.yieldItemOnDig_template.id, 
						IOBool.iofalse) < 1) {

					// Reached only when the block yields an item on dig and the inventory has room
					// for fewer than one. A block with no dig yield never stops here.
					if (isRealEvent)
						ErrorMessageSystem.showCharacterErrorMessage(
							ErrorMessageSystem.ERROR_MSG_ID_BACKPACK_FULL, 
							character);
					return false;
				}
            }

            // All checks passed, and tbt, chunk and blockIdx now describe the target block.
            return true;
        }

        /// <summary>
        /// Runs on every peer in lockstep order. It re-validates the block with messages enabled
        /// and then asks the chunk manager to remove it. On the owning client, a failed validation
        /// or a removal result of 0 destroys the placeholder by id and flags the chunk for redraw.
        /// </summary>
        public override void processEvent()
        {
            // A hash with no matching character is logged and the event is dropped. The events
            // below handle a missing character the same way.
            Character character = CharacterManager.getByUsernameHash(characterHash);

            if ( character == null )
            {
                Debug.LogWarning("RemoveTerrainEvent: missing character hash \"" + characterHash + "\"");
                return;
            }

            TerrainBlockType tbt;
            Chunk chunk;
            uint blockIdx;

            // Make sure all is okay
            if (!validateEvent(true, character, worldPos, out tbt, out chunk, out blockIdx))
            {
                 // Only the sending client created a placeholder, so only it cleans up. An id of 0
                 // means no placeholder was created.
                 if (character.sessionOnly_isClientCharacter && terrainRemovalPlaceholderId != 0)
                 {
                    // Only the chunk column coordinates cX and cZ are used. The in-chunk
                    // coordinates are discarded.
                    ChunkManager.getChunkCoordsAndTerrainArrayCoordsFromWorldCoords(worldPos.x, worldPos.y, worldPos.z, out int cX, out int cZ, out uint tX, out uint tY, out uint tZ);
                    ulong chunkIdx = ChunkManager.calculateChunkIdx(cX, cZ);
                    ClientAction_RemoveTerrain.destroyTerrainRemovePlaceholder(terrainRemovalPlaceholderId);
                    // Flagging the chunk dirty makes its visuals rebuild now that the placeholder
                    // is gone.
                    ChunkManager.flagChunkVisualsAsDirty(chunkIdx);
                 }

                return;
            }
            
            // The native result is narrowed to a byte. A result of 0 gets the same placeholder
            // cleanup as a failed validation.
            byte removeResult = (byte)ChunkManager.removeTerrainEvent_process(new v3i(worldPos), characterHash, 2u);
            if (removeResult == 0 && character.sessionOnly_isClientCharacter && terrainRemovalPlaceholderId != 0)
            {
                ChunkManager.getChunkCoordsAndTerrainArrayCoordsFromWorldCoords(worldPos.x, worldPos.y, worldPos.z, out int cX, out int cZ, out uint tX, out uint tY, out uint tZ);
                ulong chunkIdx = ChunkManager.calculateChunkIdx(cX, cZ);
                ClientAction_RemoveTerrain.destroyTerrainRemovePlaceholder(terrainRemovalPlaceholderId);
                ChunkManager.flagChunkVisualsAsDirty(chunkIdx);
            }
        }
    }

    /// <summary>
    /// Removes a world decoration entity through a native routine that returns a status code. The
    /// same routine only validates when its validateOnly flag is set. placeholderId is nonzero when
    /// the sending client already created a placeholder object for the removal.
    /// </summary>
    [MessagePackObject]
    public class RemoveWorldDecorEvent : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong entityId;
        [Key(2)]
        public ulong placeholderId;

        /// <summary>
        /// Native entry point used both for a dry-run check and for the real removal, chosen by
        /// validateOnly. This class reads the return codes 0, 1 and 3.
        /// </summary>
        [DllImport("FoundryNative")]
        public static extern uint buildingManager_demolishWorldDecor(ulong worldDecorEntityId, ulong characterHash, IOBool validateOnly, IOBool useVisualInventory, IOBool placeholderAlreadySpawned, IOBool showPickUpNotificationsOnValidation);

        public RemoveWorldDecorEvent( ulong characterHash, ulong entityId, ulong placeholderId)
        {
            this.characterHash = characterHash;
            this.entityId = entityId;
            this.placeholderId = placeholderId;
        }

        /// <summary>
        /// Calls the native routine in validate-only mode with the visual-inventory flag set, so
        /// nothing changes. A status of 3 shows the backpack-full message whatever isRealEvent is,
        /// and only 0 and 1 count as valid.
        /// </summary>
        public static bool validateEvent(bool isRealEvent, Character character, ulong entityId)
        {
            uint returnVal = buildingManager_demolishWorldDecor(entityId, character.usernameHash, IOBool.iotrue, IOBool.iotrue, IOBool.iofalse, IOBool.iofalse);
            if (returnVal == 3)
            {
                // Backpack is full
                ErrorMessageSystem.showCharacterErrorMessage(ErrorMessageSystem.ERROR_MSG_ID_BACKPACK_FULL, character);
            }

            return returnVal == 0 || returnVal == 1; // 0 = OK, 1 = OK but no items to drop, 3 = Inventory Full
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);

            if ( character == null )
            {
                Debug.LogWarning("RemoveWorldDecorEvent: missing character hash \"" + characterHash + "\"");
                return;
            }

            // The real removal. placeholderAlreadySpawned is true only on the sending client, and
            // only when it created a placeholder; every other peer reports that none exists.
            uint returnVal = buildingManager_demolishWorldDecor(entityId, characterHash, IOBool.iofalse, IOBool.iofalse, (placeholderId != 0) && character.sessionOnly_isClientCharacter ? IOBool.iotrue : IOBool.iofalse, IOBool.iofalse);
            
            // Remove placeholder object if it was just spawned
            if (returnVal != 0 && returnVal != 1 && placeholderId != 0 && character.sessionOnly_isClientCharacter)
            {
                // Any status other than 0 or 1 counts as failure on the sending client. The
                // placeholder is taken out of the dictionary before it is destroyed, so no later
                // lookup returns a destroyed object.
                if ( BuildingManager.client_tryGetGenericPlaceholder<GameObject>(placeholderId, out GameObject pao))
                {
                    BuildingManager.client_removeGenericPlaceholderFromDictionary(placeholderId);
                    GameObject.Destroy(pao);
                }

                // Reactivates the real decor object so it shows again after the failed removal.
                // The object may not be streamed in, hence the null check.
                BuildableObjectGO bogo = StreamingSystem.getBuildableObjectGOByEntityId(entityId);
                if (bogo != null) bogo.gameObject.SetActive(true);
            }

            // Status 1 plays the special drop sound, and only on the client that issued the
            // removal, when the clip is assigned.
            if ( returnVal == 1 && character.sessionOnly_isClientCharacter)
            {
                if (ResourceDB.resourceLinker.audioClip_worldDecorSpecialDrop != null)
                {
                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_worldDecorSpecialDrop);
                }
            }
        }
    }

    /// <summary>
    /// Demolishes the buildable whose anchor sits at anchorPosition; the native lookup also uses
    /// botId. triggeringFadeInPlaceholderId keys the sending client's pending entry in
    /// BuildingManager.dict_activePlaceholderDemolitions. The event drops that entry on success and
    /// uses it to restore visuals on failure.
    /// </summary>
    [MessagePackObject]
    public class DemolishBuildingByAnchorPositionEvent: GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public Vector3Int anchorPosition;
        [Key(2)]
        public ulong botId;
        [Key(3)]
        public int triggeringFadeInPlaceholderId;
        [Key(4)]
        public int demolishPlaceholderId;

        /// <summary>
        /// Returns 0 when no buildable matches the anchor position and botId.
        /// </summary>
        [DllImport("FoundryNative")]
        public static extern ulong buildingManager_tryGetBuildableEntityByAnchorPos(v3i anchorPos, ulong botId);

        public DemolishBuildingByAnchorPositionEvent(ulong characterHash, Vector3Int anchorPosition, ulong botId, int triggeringFadeInPlaceholderId, int demolishPlaceholderId)
        {
            this.characterHash = characterHash;
            this.anchorPosition = anchorPosition;
            this.botId = botId;
            this.triggeringFadeInPlaceholderId = triggeringFadeInPlaceholderId;
            this.demolishPlaceholderId = demolishPlaceholderId;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("DemolishBuildingByAnchorPositionEvent: missing character hash \"" + characterHash + "\"");
                return;
            }

            // An id of 0 ends the event at once, before any placeholder handling.
            ulong entityId = buildingManager_tryGetBuildableEntityByAnchorPos(new v3i(anchorPosition), botId);
            if (entityId == 0 ) return;

            // The general data is read before demolition because both outcome branches still need
            // the center and template id afterwards. A failed read ends the event.
            BuildableEntity.BuildableEntityGeneralData bData = new BuildableEntity.BuildableEntityGeneralData();
            if (BuildingManager.buildingManager_getBuildableEntityGeneralData(entityId, ref bData) == IOBool.iofalse)
            {
                return;
            }
            // The template is used only on the failure path, to tell building parts from other
            // buildables.
            BuildableObjectTemplate bot = ItemTemplateManager.getBuildableObjectTemplate(bData.buildableObjectTemplateId);

            // Finalize demolition
            if (BuildingManager.buildingManager_demolishBuildableWrapper(entityId, characterHash, 0, IOBool.iofalse) == IOBool.iotrue)
            {
                // The sending client already shows the demolition, so it only forgets its pending
                // entry. Every other peer creates its own demolition placeholder and plays the
                // sound at the building's center.
                if (character.sessionOnly_isClientCharacter)
                {
                    BuildingManager.dict_activePlaceholderDemolitions.Remove(triggeringFadeInPlaceholderId);
                }
                else
                {
                    // Passes 0 as the second argument, where DemolishBuildingEvent passes the
                    // value returned by its validation.
                    BuildingManager.client_createDemolitionPlaceholder(bData, 0);
                    AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_demolishObjects, bData.center.toUnityV3(), 1f, 15f);
                }
            }
            // Show Fail Feedback
            else
            {
                // On failure only the sending client has anything to undo, and only if its pending
                // entry still exists.
                if (character.sessionOnly_isClientCharacter)
                {
                    if (BuildingManager.dict_activePlaceholderDemolitions.TryGetValue(triggeringFadeInPlaceholderId, out BuildingManager.DemolishedPlaceholderData pd))
                    {
                        // Building parts are undone through the chunk system: the block patch
                        // placeholder is removed and the chunk under the anchor is flagged for
                        // redraw. Other buildables get their streamed objects re-enabled. Both
                        // kinds then remove the fade-out placeholder and the pending entry.
                        if (bot.type == BuildableObjectTemplate.BuildableObjectType.BuildingPart)
                        {
                            // Return blocks
                            ChunkManager.chunks_removeTerrainRemovalPlaceholder_BuildingParts(pd.blockPatchPlaceholderId);
                            // Called only to find the chunk that contains the anchor. The terrain
                            // id and the block index are discarded.
                            ChunkManager.getTerrainDataForWorldCoord(anchorPosition, out Chunk chunk, out uint _);
                            ChunkManager.flagChunkVisualsAsDirty(chunk.chunkId);

                            // Update buildings
                            BuildingManager.client_removePlaceholder(pd.fadeOutPlaceholderId);
                        }
                        else
                        {
                            // Revert existing cubes
                            StreamingSystem.reenableForInvalidDemolishPlaceholder(pd.entityId);
                            BuildingManager.client_removePlaceholder(pd.fadeOutPlaceholderId);
                        }

                        // Remove request
                        BuildingManager.dict_activePlaceholderDemolitions.Remove(triggeringFadeInPlaceholderId);
                    }
                }
            }
        }

        /// <summary>
        /// Debug text with the event's fields. botId is not included.
        /// </summary>
        public override string getDbgInfo()
        {
            return "DemolishBuildingByAnchorPositionEvent[" + characterHash + "," + anchorPosition + "," + triggeringFadeInPlaceholderId + "," + demolishPlaceholderId + "]";
        }
    }

    /// <summary>
    /// Demolishes one entity by id. Train tracks, train vehicles and poles go to their own
    /// handlers, and other entities are validated and then demolished. clientPlaceholderId and
    /// clientTerrainRemovalPlaceholderId are nonzero when the sending client already changed its
    /// visuals; they are used to undo those changes when validation fails.
    /// </summary>
    [MessagePackObject]
    public class DemolishBuildingEvent: GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong entityId;
        [Key(2)]
        public int clientPlaceholderId;
        [Key(3)]
        public ulong clientTerrainRemovalPlaceholderId;

        public DemolishBuildingEvent(ulong characterHash, ulong entityId, int clientPlaceholderId, ulong clientTerrainRemovalPlaceholderId)
        {
            this.characterHash = characterHash;
            this.entityId = entityId;
            this.clientPlaceholderId = clientPlaceholderId;
            this.clientTerrainRemovalPlaceholderId = clientTerrainRemovalPlaceholderId;
        }

        /// <summary>
        /// Returns true at once for tracks, vehicles and poles. Entities without a native pointer,
        /// and conveyors, are rejected. Everything else goes to the native demolition check, which
        /// receives out_data01 by ref; processEvent later passes that value to the demolition
        /// placeholder.
        /// </summary>
        public static bool validateEvent(bool isRealEvent, Character character, ulong entityId, ref ulong out_data01)
        {
            // Train tracks, train vehicles and poles are handled directly when the event is processed.
            if (EntityManager.checkForEntityType(entityId, EntityManager.ENTITY_TYPE_TRAIN_TRACK))
            {
                return true;
            }

            if (EntityManager.checkForEntityType(entityId, EntityManager.ENTITY_TYPE_TRAIN_VEHICLE))
            {
                return true;
            }

            if (EntityManager.checkForEntityType(entityId, EntityManager.ENTITY_TYPE_POLE))
            {
                return true;
            }

            // Fail-safe
            if (BuildingManager.buildingManager_getEntityPtr(entityId) == 0 || EntityManager.checkForEntityType(entityId, EntityManager.ENTITY_TYPE_CONVEYOR) ) return false;

            // isRealEvent is converted to the native boolean type. The character's username hash
            // identifies who demolishes.
            return BuildingManager.buildingManager_validateDemolitionWrapper(character.usernameHash, entityId, isRealEvent ? IOBool.iotrue : IOBool.iofalse, 0, ref out_data01) == IOBool.iotrue;
        }

        /// <summary>
        /// Tracks, vehicles and poles return before validateEvent is called, so its early true
        /// results for those types do not affect this method.
        /// </summary>
        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("DemolishBuildingEvent: missing character hash \"" + characterHash + "\"");
                return;
            }

            // When it's a train track then directly call the native implementation at this point.
            if (EntityManager.checkForEntityType(entityId, EntityManager.ENTITY_TYPE_TRAIN_TRACK))
            {
                // Track demolition is handled entirely in native code. No validation and no
                // placeholder cleanup happen on this path.
                TrainSystem.trainSystemManager_tryDemolishTracks(characterHash, entityId);
                return;
            }

            // When it's a train vehicle then directly call the native implementation at this point.
            if (EntityManager.checkForEntityType(entityId, EntityManager.ENTITY_TYPE_TRAIN_VEHICLE))
            {
                TrainSystem.trainSystemManager_tryDemolishVehicle(characterHash, entityId);
                return;
            }

            if (EntityManager.checkForEntityType(entityId, EntityManager.ENTITY_TYPE_POLE))
            {
                // Poles go through the pole disconnection handler with the power-line item
                // template. On success the disconnect sound plays at the character, but only if
                // the character has a rendered body.
                IOBool bReturn = PoleDisconnectionEvent.poleDisconnectionEventByEntityId_processEvent(characterHash, ItemTemplateManager.IT_POWERLINE, entityId);
                if (bReturn == IOBool.iotrue)
                {
                    if (character.renderCharacter != null)
                    {
                        AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_disConnectPowerline, character.renderCharacter.transform.position, 1f, 15f);
                    }
                }
                return;
            }


            // Read before validation and demolition. If the read fails, bData stays default and
            // isRegularBuildable is false. That limits the failure cleanup below, but demolition
            // is still attempted.
            BuildableEntity.BuildableEntityGeneralData bData = new BuildableEntity.BuildableEntityGeneralData();
            bool isRegularBuildable = BuildingManager.buildingManager_getBuildableEntityGeneralData(entityId, ref bData) == IOBool.iotrue;

            // Filled by validation and passed to the demolition placeholder on success.
            ulong out_data01 = 0;
            if (!validateEvent(true, character, entityId, ref out_data01))
            {
                // Failure cleanup runs only on the sending client, and only for entities whose
                // general data was read. Each nonzero placeholder id is undone: the streamed
                // object is re-enabled, and the terrain removal placeholder is removed with a
                // redraw of the chunk at the entity's position.
                if (character.sessionOnly_isClientCharacter)
                {
                    if (isRegularBuildable)
                    {
                        if (clientPlaceholderId != 0) StreamingSystem.reenableForInvalidDemolishPlaceholder(entityId);
                        if (clientTerrainRemovalPlaceholderId != 0)
                        {
                            // The chunk coordinates come from the entity's stored position. The
                            // in-chunk coordinates are discarded.
                            ChunkManager.getChunkCoordsAndTerrainArrayCoordsFromWorldCoords(bData.pos.x, bData.pos.y, bData.pos.z, out int cX, out int cZ, out uint tX, out uint tY, out uint tZ);
                            ulong chunkIdx = ChunkManager.calculateChunkIdx(cX, cZ);
                            ChunkManager.chunks_removeTerrainRemovalPlaceholder_BuildingParts(clientTerrainRemovalPlaceholderId);
                            ChunkManager.flagChunkVisualsAsDirty(chunkIdx);
                        }
                    }
                }
                return;
            }

            // A false result from the demolition produces no feedback here.
            if (BuildingManager.buildingManager_demolishBuildableWrapper(entityId, character.usernameHash, 0, IOBool.iofalse) == IOBool.iotrue)
            {
                // Spawn Placeholder
                if (!character.sessionOnly_isClientCharacter && !GlobalStateManager.isDedicatedServer)
                {
                    // Only peers other than the sender, and only when not a dedicated server,
                    // create the placeholder and play the sound themselves.
                    BuildingManager.client_createDemolitionPlaceholder(bData, out_data01);
                    AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_demolishObjects, bData.center.toUnityV3(), 1f, 15f);
                }
            }
        }

        public override string getDbgInfo()
        {
            return "DemolishBuildingEvent[" + characterHash + "," + entityId + "]";
        }
    }

    /// <summary>
    /// Demolishes, through one native call, whatever the bulk routine accepts in a box given by a
    /// position and a size. Both are sent as integer vectors and converted to the native vector
    /// type.
    /// </summary>
    [MessagePackObject]
    public class BulkDemolishBuildingEvent: GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public Vector3Int demolitionAreaAABB_pos;
        [Key(2)]
        public Vector3Int demolitionAreaAABB_size;

        public BulkDemolishBuildingEvent(ulong characterHash, Vector3Int demolitionAreaAABB_pos, Vector3Int demolitionAreaAABB_size)
        {
            this.characterHash = characterHash;
            this.demolitionAreaAABB_pos = demolitionAreaAABB_pos;
            this.demolitionAreaAABB_size = demolitionAreaAABB_size;
        }
        
        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("BulkDemolishBuildingEvent: missing character hash \"" + characterHash + "\"");
                return;
            }

            // One sound plays for the whole batch, at the character, when the native routine
            // reports true and the character has a rendered body.
            if (BuildingManager.buildingManager_processBulkDemolishEvent(new v3i(demolitionAreaAABB_pos), new v3i(demolitionAreaAABB_size), characterHash) == IOBool.iotrue)
            {
                if (character.renderCharacter != null)
                {
                    AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_bulkDemolishObjects, character.renderCharacter.transform.position, 1f, 15f);
                }
            }
        }

        public override string getDbgInfo()
        {
            return "BulkDemolishBuildingEvent[" + characterHash + "," + demolitionAreaAABB_pos + "," + demolitionAreaAABB_size + "]";
        }
    }

    /// <summary>
    /// Adds amount crafts of recipeId to the character's native crafting queue. On a multiplayer
    /// client that is not the host, the sending constructor first makes the native call with the
    /// lag-compensation request flag set. The filled lagCompData then travels with the event, and
    /// processEvent makes the real queue addition on every peer.
    /// </summary>
    [MessagePackObject]
    public class CharacterCraftingEvent: GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong recipeId;
        [Key(2)]
        public int amount;
        [Key(3)]
        public bool hasLagCompData;
        [Key(4)]
        public NativeCraftingQueue.NativeCraftingLagCompData lagCompData;

        /// <summary>
        /// Used by MessagePack when deserializing, so every field, including the lag data, arrives
        /// exactly as sent.
        /// </summary>
        [SerializationConstructor]
        public CharacterCraftingEvent(ulong characterHash, ulong recipeId, int amount, bool hasLagCompData, NativeCraftingQueue.NativeCraftingLagCompData lagCompData)
        {
            this.characterHash = characterHash;
            this.recipeId = recipeId;
            this.amount = amount;
            this.hasLagCompData = hasLagCompData;
            this.lagCompData = lagCompData;
        }

        /// <summary>
        /// Constructor for the sending side. In single player and on the host, hasLagCompData stays
        /// false and lagCompData keeps its default.
        /// </summary>
        public CharacterCraftingEvent(ulong characterHash, ulong recipeId, int amount)
        {
            this.characterHash = characterHash;
            this.recipeId = recipeId;
            this.amount = amount;
            this.hasLagCompData = false;

            if (GameRoot.IsMultiplayerEnabled && !GameRoot.IsHostMode)
            {
                // Interaction type 0 = queue addition, data04 = 1 requests lag compensation data
                character_craftingQueueInteraction(characterHash, 0u, recipeId, (uint)amount, 0, 1, ref lagCompData);
                this.hasLagCompData = true;
            }
        }

        public override void processEvent()
        {
            // Interaction type 0 with data04 set to 0 performs the queue addition. amount is cast
            // to uint, so -1 would become 4294967295.
            character_craftingQueueInteraction(characterHash, 0u, recipeId, (uint)amount, 0, 0, ref lagCompData);
        }
    }

    /// <summary>
    /// Counterpart of CharacterCraftingEvent for cancelling. It uses interaction type 1 and passes
    /// craftingActionId where the recipe id would go.
    /// </summary>
    [MessagePackObject]
    public class CharacterCraftingCancelEvent: GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong craftingActionId;
        [Key(2)]
        public int amount;
        [Key(3)]
        public bool hasLagCompData;
        [Key(4)]
        public NativeCraftingQueue.NativeCraftingLagCompData lagCompData;

        [SerializationConstructor]
        public CharacterCraftingCancelEvent(ulong characterHash, ulong craftingActionId, int amount, bool hasLagCompData, NativeCraftingQueue.NativeCraftingLagCompData lagCompData)
        {
            this.characterHash = characterHash;
            this.craftingActionId = craftingActionId;
            this.amount = amount;
            this.hasLagCompData = hasLagCompData;
            this.lagCompData = lagCompData;
        }

        public CharacterCraftingCancelEvent(ulong characterHash, ulong craftingActionId, int amount)
        {
            this.characterHash = characterHash;
            this.craftingActionId = craftingActionId;
            this.amount = amount;
            this.hasLagCompData = false;

            if (GameRoot.IsMultiplayerEnabled && !GameRoot.IsHostMode)
            {
                // Interaction type 1 = queue cancellation, data04 = 1 requests lag compensation data
                character_craftingQueueInteraction(characterHash, 1u, craftingActionId, (uint)amount, 0, 1, ref lagCompData);
                this.hasLagCompData = true;
            }
        }

        public override void processEvent()
        {
            // Interaction type 1 with data04 set to 0 performs the cancellation on every peer.
            character_craftingQueueInteraction(characterHash, 1u, craftingActionId, (uint)amount, 0, 0, ref lagCompData);
        }
    }

    /// <summary>
    /// Takes an item off a conveyor entity for the character. hitPos is passed to native code
    /// unchanged. A true result plays the pickup sound half a unit above the character.
    /// </summary>
    [MessagePackObject]
    public class ConveyorItemPickupEvent: GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong entityId;
        [Key(2)]
        public byte hitPos;
        
        [DllImport("FoundryNative")]
        public static extern IOBool ConveyorItemPickUp_processEvent(ulong characterHash, ulong entityId, byte hitPos);
        
        [DllImport("FoundryNative")]
        public static extern IOBool ConveyorItemPickUp_validatePickUpTarget(ulong entityId, byte hitPos);

        public ConveyorItemPickupEvent(ulong characterHash, ulong entityId, byte hitPos)
        {
            this.characterHash = characterHash;
            this.entityId = entityId;
            this.hitPos = hitPos;
        }

        public override void processEvent()
        {
            // No character lookup happens here; the native routine decides whether the pickup
            // happens.
            if (Character.ConveyorItemPickupEvent.ConveyorItemPickUp_processEvent(characterHash, entityId, hitPos) == IOBool.iotrue)
            {
                AudioManager.playSoundEffectAtCharacterHash(ResourceDB.resourceLinker.audioClip_takeFromBelt, characterHash, Vector3.up * 0.5f, 1f, 15f);
            }
        }
    }

    /// <summary>
    /// Passes the assembly-line pickup entirely to native code. There is no character lookup and no
    /// feedback on this side.
    /// </summary>
    [MessagePackObject]
    public class AssemblyLineItemPickupEvent: GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong alItemId;
        
        [DllImport("FoundryNative")]
        public static extern void AssemblyLineItemPickUp_processEvent(ulong characterHash, ulong alItemId);

        public AssemblyLineItemPickupEvent(ulong characterHash, ulong alItemId)
        {
            this.characterHash = characterHash;
            this.alItemId = alItemId;
        }

        public override void processEvent()
        {
            Character.AssemblyLineItemPickupEvent.AssemblyLineItemPickUp_processEvent(characterHash, alItemId);
        }
    }

    /// <summary>
    /// Adds a waypoint to the character's waypoint dictionary. The position is a three-int array,
    /// and both constructors copy values into the field's own array, so the event never shares the
    /// caller's array.
    /// </summary>
    [MessagePackObject]
    public class AddWaypointEvent : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public int[] position = new int[3];
        [Key(2)]
        public string description;
        [Key(3)]
        public string colorHexCode;

        public AddWaypointEvent(ulong characterHash, int wx, int wy, int wz, string description, string colorHexCode)
        {
            this.characterHash = characterHash;
            position[0] = wx;
            position[1] = wy;
            position[2] = wz;
            this.description = description;
            this.colorHexCode = colorHexCode;
        }

        /// <summary>
        /// Deserialization constructor. The incoming array must hold at least three values, or the
        /// indexing throws.
        /// </summary>
        [SerializationConstructor]
        public AddWaypointEvent(ulong characterHash, int[] position, string description, string colorHexCode)
        {
            this.characterHash = characterHash;
            this.position[0] = position[0];
            this.position[1] = position[1];
            this.position[2] = position[2];
            this.description = description;
            this.colorHexCode = colorHexCode;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);

            if (character == null)
            {
                Debug.LogWarning("AddWaypointEvent: missing character, hash: " + characterHash);
                return;
            }

            // The waypoint is created on every peer so all peers hold the same set. UI elements
            // are built only on the owning client.
            Waypoint wptn = character._generateWaypointInternal(position, description, colorHexCode);
            // Only render markers for client character
            if (character.sessionOnly_isClientCharacter)
            {
                wptn.generateUIElements();
            }
        }
    }

    [MessagePackObject]
    public class RemoveWaypointEvent : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong waypointId;

        public RemoveWaypointEvent(ulong characterHash, ulong waypointId)
        {
            this.characterHash = characterHash;
            this.waypointId = waypointId;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);

            if (character == null)
            {
                Debug.LogWarning("RemoveWaypointEvent: missing character, hash: " + characterHash);
                return;
            }

            // An unknown waypoint id is ignored without a message.
            Waypoint wptn = character.getWaypointById(waypointId);
            if (wptn == null) return;

            // Removed from the data first. On the owning client the frame manager is told before
            // the marker's UI elements are removed.
            character.dict_waypoints.Remove(waypointId);
            if (character.sessionOnly_isClientCharacter)
            {
                WaypointFrameManager.waypointDeletedCallback(wptn);
                wptn.removeUIElements();
            }
        }
    }

    /// <summary>
    /// Replaces the description, color and position of an existing waypoint. An unknown id does
    /// nothing.
    /// </summary>
    [MessagePackObject]
    public class EditWaypointEvent : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong waypointId;
        [Key(2)]
        public string newDescription;
        [Key(3)]
        public string newColorHexCode;
        [Key(4)]
        public int[] newPosition = new int[3];

        public EditWaypointEvent(ulong characterHash, ulong waypointId, string newDescription, string newColorHexCode, int newX, int newY, int newZ)
        {
            this.characterHash = characterHash;
            this.waypointId = waypointId;
            this.newDescription = newDescription;
            this.newColorHexCode = newColorHexCode;
            this.newPosition[0] = newX;
            this.newPosition[1] = newY;
            this.newPosition[2] = newZ;
        }

        [SerializationConstructor]
        public EditWaypointEvent(ulong characterHash, ulong waypointId, string newDescription, string newColorHexCode, int[] newPosition)
        {
            this.characterHash = characterHash;
            this.waypointId = waypointId;
            this.newDescription = newDescription;
            this.newColorHexCode = newColorHexCode;
            this.newPosition[0] = newPosition[0];
            this.newPosition[1] = newPosition[1];
            this.newPosition[2] = newPosition[2];
        }
      
        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);

            if (character == null)
            {
                Debug.LogWarning("EditWaypointEvent: missing character, hash: " + characterHash);
                return;
            }

            Waypoint wptn = character.getWaypointById(waypointId);
            if (wptn == null) return;

            wptn.description = newDescription;

            wptn.colorHexCode = newColorHexCode;
            // Parses the hex code with Unity's ColorUtility. On failure the waypoint falls back to
            // grey, and colorHexCode is rewritten so the stored text matches the color.
            if (ColorUtility.TryParseHtmlString(newColorHexCode, out Color parsedColor))
            {
                // Operation was successful
                wptn.waypointMarkerColor = parsedColor;
            }
            else
            {
                // Operation failed
                Debug.LogError("EditWayPointEvent: Color does not exist: " + newColorHexCode);
                // 0.7333… is 187/255, the channel value of the BB in the hex string set on the
                // next line.
                wptn.waypointMarkerColor = new Color(0.73333333333f, 0.73333333333f, 0.73333333333f);
                wptn.colorHexCode = "#BBBBBB";
            }

            // Copied element by element into the waypoint's existing array.
            wptn.waypointPosition[0] = newPosition[0];
            wptn.waypointPosition[1] = newPosition[1];
            wptn.waypointPosition[2] = newPosition[2];

            // Update UI
            if (character.sessionOnly_isClientCharacter)
            {
                // The frame manager refresh runs before the marker's text and icon color are set
                // directly.
                WaypointFrameManager.refreshWaypointAfterUpdate(wptn);

                wptn.uiMarker.uiText_description.setText(wptn.description);
                wptn.uiMarker.uiImage_icon.color = wptn.waypointMarkerColor;
            }
        }
    }

    /// <summary>
    /// Sets one waypoint's visibility flag on every peer. The marker is updated only on the owning
    /// client, and unknown ids are ignored.
    /// </summary>
    [MessagePackObject]
    public class ToggleWaypointVisibility : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong waypointId;
        [Key(2)]
        public bool newState;

        public ToggleWaypointVisibility(ulong characterHash, ulong waypointId, bool newState)
        {
            this.characterHash = characterHash;
            this.waypointId = waypointId;
            this.newState = newState;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);

            if (character == null)
            {
                Debug.LogWarning("ToggleWaypointVisibility: missing character, hash: " + characterHash);
                return;
            }

            Waypoint wptn = character.getWaypointById(waypointId);
            if (wptn == null) return;

            wptn.isVisible = newState;

            // Client-Only Code
            if (character.sessionOnly_isClientCharacter)
            {
                wptn.uiMarker.hideShowWaypointMarker(wptn);
            }
        }
    }

    /// <summary>
    /// Sets one of three character-wide waypoint display flags, chosen by type as listed on the
    /// field. Any other type value logs an error and changes nothing.
    /// </summary>
    [MessagePackObject]
    public class ToggleGlobalWaypointVisibility : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public int type; // 0 = HUD, 1 = Map, 2 = Player waypoints at HUD
        [Key(2)]
        public bool newState;

        public ToggleGlobalWaypointVisibility(ulong characterHash, int type, bool newState)
        {
            this.characterHash = characterHash;
            this.type = type;
            this.newState = newState;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);

            if (character == null)
            {
                Debug.LogWarning("RenameWaypointEvent: missing character, hash: " + characterHash);
                return;
            }

            switch (type)
            {
                case 0:
                    character.displayWaypointsAtHud = newState;
                    break;

                case 1:
                    character.displayWaypointsAtMap = newState;
                    break;

                case 2:
                    character.displayPlayerWaypointsAtHud = newState;
                    break;

                default:
                    Debug.LogError("ToggleGlobalWaypointVisibility: MISSING IMPLEMENTATION (" + type + ")");
                    break;
            }
        }
    }

    /// <summary>
    /// Moves the character's stored position and, if it has a rendered body, the body's transform
    /// to the same point. A character with no body only gets the data position.
    /// </summary>
    [MessagePackObject]
    public class CharacterRelocateEvent : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public float x;
        [Key(2)]
        public float y;
        [Key(3)]
        public float z;
        
        public CharacterRelocateEvent(ulong characterHash, float x, float y, float z)
        {
            this.characterHash = characterHash;
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);

            if (character == null)
            {
                Debug.LogWarning("CharacterRelocateEvent: missing character, hash: " + characterHash);
                return;
            }
            
            character.position = new Vector3(x, y, z);

            if (character.renderCharacter == null) return;

            character.renderCharacter.transform.position = new Vector3(x, y, z);
            // Compared by reference with the client character. Only that character has its
            // movement disabled, for 2.5 seconds.
            if (character == GameRoot.getClientCharacter())
            {
                character.renderCharacter.disableMovementForXSeconds(2.5f);
            }
        }
    }

    /// <summary>
    /// Consumes jetpack fuel natively from targetInventoryId and adds the returned fixed-point
    /// amount to the character's pre-consumed fuel in kJ. fuelLeftOnEventCreation is the sender's
    /// value when the event was made.
    /// </summary>
    [MessagePackObject]
    public class ConsumeFuelForJetpackEvent : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong targetInventoryId;
        [Key(2)]
        public float fuelLeftOnEventCreation;

        [DllImport("FoundryNative")]
        public static extern IOBool character_checkHasAvailableFuelForJetpack(ulong characterHash, ulong targetInventoryId);
        [DllImport("FoundryNative")]
        public static extern IOBool character_consumeFuelForJetpack(ulong characterHash, ulong targetInventoryId, ref long out_fuelValue);

        public ConsumeFuelForJetpackEvent(ulong characterHash, ulong targetInventoryId, float fuelLeftOnEventCreation)
        {
            this.characterHash = characterHash;
            this.targetInventoryId = targetInventoryId;
            this.fuelLeftOnEventCreation = fuelLeftOnEventCreation;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);

            if (character == null)
            {
                Debug.LogWarning("ConsumeFuelForJetpackEvent: missing character, hash: " + characterHash);
                return;
            }

            long out_fuelValue = 0;
            // The native call fills out_fuelValue with a fixed-point amount. Its bool result is
            // not read.
            Character.ConsumeFuelForJetpackEvent.character_consumeFuelForJetpack(characterHash, targetInventoryId, ref out_fuelValue);

            Character clientChar = GameRoot.getClientCharacter();
            if (clientChar != null && clientChar.usernameHash == character.usernameHash)
            {
                // For the local character, the amount is converted by dividing by FPM_ONE_10k and
                // added to clientData, and the jetpack is notified. For example, a value of 3 ×
                // FPM_ONE_10k adds 3 kJ.
                character.clientData.preConsumedFuel_kj += (float)out_fuelValue / (float)FixedPointMath.FPM_ONE_10k;
                character.renderCharacter.characterJetpack.consumeFuelEventCallback();
            }
            else
            {
                // For any other character, saveSyncData is set outright to the sender's value plus
                // the converted amount, rather than accumulated.
                character.saveSyncData.preConsumedFuel_kj = fuelLeftOnEventCreation + (float)out_fuelValue / (float)FixedPointMath.FPM_ONE_10k;
            }
        }
    }

    /// <summary>
    /// Records the chosen skin for a skin group and the chosen color variation for that skin,
    /// overwriting earlier choices. Both dictionaries are private to Character and reachable
    /// because this class is nested.
    /// </summary>
    [MessagePackObject]
    public class SetCharacterSkinDataEvent : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong skinGroupTemplateId;
        [Key(2)]
        public ulong skinTemplateId;
        [Key(3)]
        public uint colorVariationArrayIdx;

        public SetCharacterSkinDataEvent( ulong characterHash, ulong skinGroupTemplateId, ulong skinTemplateId, uint colorVariationArrayIdx )
        {
            this.characterHash = characterHash;
            this.skinGroupTemplateId = skinGroupTemplateId;
            this.skinTemplateId = skinTemplateId;
            this.colorVariationArrayIdx = colorVariationArrayIdx;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if ( character == null )
            {
                Debug.LogWarning("SetCharacterSkinDataEvent: missing character hash \"" + characterHash + "\"");
                return;
            }

            // Insert when the group is new, otherwise overwrite its skin. The color map below
            // follows the same rule per skin.
            if (!character.dict_selectedSkinPerSkinGroup.ContainsKey(skinGroupTemplateId))
            {
                character.dict_selectedSkinPerSkinGroup.Add( skinGroupTemplateId, skinTemplateId );
            }
            else
            {
                character.dict_selectedSkinPerSkinGroup[skinGroupTemplateId] = skinTemplateId;
            }

            if (!character.dict_selectedSkinColorPerSkin.ContainsKey(skinTemplateId))
            {
                character.dict_selectedSkinColorPerSkin.Add( skinTemplateId, colorVariationArrayIdx );
            }
            else
            {
                character.dict_selectedSkinColorPerSkin[skinTemplateId] = colorVariationArrayIdx;
            }

            // Rebuilds the rendered skin. A character without a body only keeps the data.
            if (character.renderCharacter != null)
            {
                character.renderCharacter.refreshCharacterSkin();
            }

            //If this was our character, refresh our previews if they're open
            if (character.sessionOnly_isClientCharacter && SkinSelectionFrame.isOpen())
            {
                SkinSelectionFrame.RefreshTintDisplay();
            }
        }
    }

    /// <summary>
    /// Turns on critter simulation around a world X/Z position at the tick carried in the event.
    /// The character is only checked for existence and is not otherwise used.
    /// </summary>
    [MessagePackObject]
    public class EnableCritterSimEvent: GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public int worldPosX;
        [Key(2)]
        public int worldPosZ;
        [Key(3)]
        public ulong tickId;

        [DllImport("FoundryNative")]
        public static extern void enableCritterSimulationEvent_process(ulong tickId, int worldX, int worldZ);

        public EnableCritterSimEvent(ulong characterHash, int worldPosX, int worldPosZ, ulong tickId)
        {
            this.characterHash = characterHash;
            this.worldPosX = worldPosX;
            this.worldPosZ = worldPosZ;
            this.tickId = tickId;
        }

        public override void processEvent()
        {
            if (CharacterManager.getByUsernameHash(characterHash) == null)
            {
                Debug.LogWarning("EnableCritterSimEvent: missing character hash \"" + characterHash + "\"");
                return;
            }

            enableCritterSimulationEvent_process(tickId, worldPosX, worldPosZ);
        }
    }

    /// <summary>
    /// The SaveSync events below each copy one value from a client's local clientData into
    /// saveSyncData on every peer, so saved state changes only through lockstep. This one stores or
    /// overwrites the mode index for an item template.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_ItemMode : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong itemTemplateId;
        [Key(2)]
        public int itemMode;

        public SaveSync_ItemMode( ulong characterHash, ulong itemTemplateId, int itemMode )
        {
            this.characterHash = characterHash;
            this.itemTemplateId = itemTemplateId;
            this.itemMode = itemMode;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if ( character == null )
            {
                Debug.LogWarning("SaveSync_ItemMode: missing character hash \"" + characterHash + "\"");
                return;
            }

            if ( !character.saveSyncData.dict_itemModes.ContainsKey( itemTemplateId ) )
            {
                character.saveSyncData.dict_itemModes.Add( itemTemplateId, itemMode );
            }
            else
            {
                character.saveSyncData.dict_itemModes[itemTemplateId] = itemMode;
            }
        }
    }

    /// <summary>
    /// Stores or overwrites the drag mode index for a buildable template in saveSyncData.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_DragMode : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong buildableObjectTemplateId;
        [Key(2)]
        public int dragMode;

        public SaveSync_DragMode( ulong characterHash, ulong buildableObjectTemplateId, int dragMode )
        {
            this.characterHash = characterHash;
            this.buildableObjectTemplateId = buildableObjectTemplateId;
            this.dragMode = dragMode;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if ( character == null )
            {
                Debug.LogWarning("SaveSync_DragMode: missing character hash \"" + characterHash + "\"");
                return;
            }

            if ( !character.saveSyncData.dict_dragModes.ContainsKey( buildableObjectTemplateId ) )
            {
                character.saveSyncData.dict_dragModes.Add( buildableObjectTemplateId, dragMode );
            }
            else
            {
                character.saveSyncData.dict_dragModes[buildableObjectTemplateId] = dragMode;
            }
        }
    }

    /// <summary>
    /// Stores the flashlight flag. For another player's character, this peer also toggles the
    /// spotlight and plays the click sound.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_FlashlightEnabled : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public bool newState;

        public SaveSync_FlashlightEnabled(ulong characterHash, bool newState)
        {
            this.characterHash = characterHash;
            this.newState = newState;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_FlashlightEnabled: missing character hash \"" + characterHash + "\"");
                return;
            }

            character.saveSyncData.spotlightEnabled = newState;
            
            // Toggle Flashlight for other player's character
            if (character.renderCharacter != null && GameRoot.getClientCharacter() != null && character.usernameHash != GameRoot.getClientCharacter().usernameHash)
            {
                // Skipped for the local character, and when there is no client character or no
                // render body.
                character.renderCharacter.spotLightToggle(newState);
                character.renderCharacter.audioSource_flashlight.PlayOneShot(ResourceDB.resourceLinker.audioClip_flashLight);
            }
        }
    }

    /// <summary>
    /// Stores the jetpack-active flag in saveSyncData; ClientData.setJetpackState sends it.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_JetpackState : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public bool newState;

        public SaveSync_JetpackState(ulong characterHash, bool newState)
        {
            this.characterHash = characterHash;
            this.newState = newState;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_JetpackState: missing character hash \"" + characterHash + "\"");
                return;
            }

            character.saveSyncData.isJetpackActive = newState;
        }
    }

    /// <summary>
    /// Overwrites the pre-consumed fuel in saveSyncData with the sent value.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_JetpackPreconsumedFuel : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public float preConsumedFuel_kj;

        public SaveSync_JetpackPreconsumedFuel(ulong characterHash, float preConsumedFuel_kj)
        {
            this.characterHash = characterHash;
            this.preConsumedFuel_kj = preConsumedFuel_kj;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_JetpackPreconsumedFuel: missing character hash \"" + characterHash + "\"");
                return;
            }

            character.saveSyncData.preConsumedFuel_kj = preConsumedFuel_kj;
        }
    }

    /// <summary>
    /// Stores the handheld mouse-down flag, which focusMode reads.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_HandheldMouseDown : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public bool newState;

        public SaveSync_HandheldMouseDown( ulong characterHash, bool newState )
        {
            this.characterHash = characterHash;
            this.newState = newState;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if ( character == null )
            {
                Debug.LogWarning("SaveSync_HandheldMouseDown: missing character hash \"" + characterHash + "\"");
                return;
            }
            
            character.saveSyncData.handheld_mouseDown = newState;
        }
    }

    /// <summary>
    /// Carries where the character's mining hits, for the mining display on other clients. Key
    /// numbers do not follow declaration order: the arrays use keys 2 and 3 and the target fields
    /// use 4 and 5. The wire layout follows the keys.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_MiningHitPoint: GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public bool hitState;
        [Key(4)]
        public ulong miningTargetId;
        [Key(5)]
        public uint miningTargetType;

        [Key(2)]
        public float[] hitPoint = new float[3];
        [Key(3)]
        public float[] hitNormal = new float[3];

        /// <summary>
        /// Sending constructor. It takes the character itself and splits both vectors into
        /// three-element arrays.
        /// </summary>
        public SaveSync_MiningHitPoint( Character character, bool hitState, Vector3 hitPoint, Vector3 hitNormal, ulong miningTargetId, uint miningTargetType )
        {
            this.characterHash = character.usernameHash;
            this.hitState = hitState;
            this.hitPoint[0] = hitPoint.x;
            this.hitPoint[1] = hitPoint.y;
            this.hitPoint[2] = hitPoint.z;
            this.hitNormal[0] = hitNormal.x;
            this.hitNormal[1] = hitNormal.y;
            this.hitNormal[2] = hitNormal.z;
            this.miningTargetId = miningTargetId;
            this.miningTargetType = miningTargetType;
        }

        /// <summary>
        /// Deserialization constructor. Both arrays must hold at least three values.
        /// </summary>
        [SerializationConstructor]
        public SaveSync_MiningHitPoint( ulong characterHash, bool hitState, float[] hitPoint, float[] hitNormal, ulong miningTargetId, uint miningTargetType )
        {
            this.characterHash = characterHash;
            this.hitState = hitState;
            this.hitPoint[0] = hitPoint[0];
            this.hitPoint[1] = hitPoint[1];
            this.hitPoint[2] = hitPoint[2];
            this.hitNormal[0] = hitNormal[0];
            this.hitNormal[1] = hitNormal[1];
            this.hitNormal[2] = hitNormal[2];
            this.miningTargetId = miningTargetId;
            this.miningTargetType = miningTargetType;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if ( character == null )
            {
                Debug.LogWarning("SaveSync_MiningHitPoint: missing character hash \"" + characterHash + "\"");
                return;
            }

            character.saveSyncData.miningHitState = hitState;
            character.saveSyncData.miningHitPoint = new Vector3( hitPoint[0], hitPoint[1], hitPoint[2] );
            character.saveSyncData.miningHitNormal = new Vector3( hitNormal[0], hitNormal[1], hitNormal[2] );
            character.saveSyncData.miningTargetId = miningTargetId;
            character.saveSyncData.miningTargetType = miningTargetType;
        }
    }

    /// <summary>
    /// Unlocks one info database page in saveSyncData. An unknown template is rejected with an
    /// error. An already-unlocked page only logs a warning, because HashSet.Add returns false for
    /// it.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_UnlockedPerCharacterInfoDbPage : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong pageTempalteId;

        public SaveSync_UnlockedPerCharacterInfoDbPage(ulong characterHash, ulong pageTempalteId)
        {
            this.characterHash = characterHash;
            this.pageTempalteId = pageTempalteId;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_UnlockedPerCharacterInfoDbPage: missing character hash \"" + characterHash + "\"");
                return;
            }

            InfoDatabaseTemplate infoDbTemplate = ItemTemplateManager.getInfoDbTemplate(pageTempalteId);
            if (infoDbTemplate == null)
            {
                Debug.LogError("SaveSync_UnlockedPerCharacterInfoDbPage.processEvent: template null, " + pageTempalteId);
                return;
            }
            if (!character.saveSyncData.hs_unlockedInfoDatabaseMessages.Add(pageTempalteId))
            {
                Debug.LogWarning("SaveSync_UnlockedPerCharacterInfoDbPage: page was already unlocked: " + infoDbTemplate.identifier);
            }
        }
    }

    [MessagePackObject]
    public class SaveSync_SeenRecipe : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong recipeId;

        public SaveSync_SeenRecipe(ulong characterHash, ulong recipeId)
        {
            this.characterHash = characterHash;
            this.recipeId = recipeId;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_SeenRecipe: missing character hash \"" + characterHash + "\"");
                return;
            }

            // A duplicate id leaves the set unchanged.
            character.saveSyncData.hs_seenRecipes.Add(recipeId);
        }
    }

    /// <summary>
    /// Id 0 means nothing is equipped. An id with no template logs an error and still stores null,
    /// so the synced equipped item becomes empty.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_EquippedItem : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong itemTemplateId;

        public SaveSync_EquippedItem(ulong characterHash, ulong itemTemplateId)
        {
            this.characterHash = characterHash;
            this.itemTemplateId = itemTemplateId;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_EquippedItem: missing character hash \"" + characterHash + "\"");
                return;
            }

            ItemTemplate itemTemplate = itemTemplateId == 0 ? null : ItemTemplateManager.getItemTemplate(itemTemplateId);
            if (itemTemplateId != 0 && itemTemplate == null)
            {
                Debug.LogError("SaveSync_EquippedItem: itemTemplate (" + itemTemplateId + ") is null");
            }
            character.saveSyncData.setEquippedItemTemplateFromSaveSyncEvent(itemTemplate);
        }
    }

    [MessagePackObject]
    public class SaveSync_EquipmentMode : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public int equipmentMode;

        public SaveSync_EquipmentMode(ulong characterHash, int equipmentMode)
        {
            this.characterHash = characterHash;
            this.equipmentMode = equipmentMode;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_EquipmentMode: missing character hash \"" + characterHash + "\"");
                return;
            }

            // Values outside 0 to EQUIPMENT_MODE_COUNT − 1 are dropped by this setter, which also
            // sends no further event.
            character.saveSyncData.setEquipmentModeFromSaveSyncEvent(equipmentMode);
        }
    }

    [MessagePackObject]
    public class SaveSync_ToggleSprint : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public bool newState;

        public SaveSync_ToggleSprint(ulong characterHash, bool newState)
        {
            this.characterHash = characterHash;
            this.newState = newState;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_ToggleSprint: missing character hash \"" + characterHash + "\"");
                return;
            }

            character.saveSyncData.toggleSprint = newState;
        }
    }

    /// <summary>
    /// Stores the auto-climb mode; its values are listed on ClientData.autoClimbMode.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_ToggleAutoClimb : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public int newState;

        public SaveSync_ToggleAutoClimb(ulong characterHash, int newState)
        {
            this.characterHash = characterHash;
            this.newState = newState;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_ToggleAutoClimb: missing character hash \"" + characterHash + "\"");
                return;
            }

            character.saveSyncData.autoClimbMode = newState;
        }
    }

    /// <summary>
    /// Marks a page as read. Unknown pages, and pages that are read by default, are refused with a
    /// warning.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_ReadInfoDbPage : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong pageTemplateId;

        public SaveSync_ReadInfoDbPage(ulong characterHash, ulong pageTemplateId)
        {
            this.characterHash = characterHash;
            this.pageTemplateId = pageTemplateId;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_ReadInfoDbPage: missing character hash \"" + characterHash + "\"");
                return;
            }

            InfoDatabaseTemplate template = ItemTemplateManager.getInfoDbTemplate(pageTemplateId);
            if (template == null)
            {
                Debug.LogWarning("SaveSync_ReadInfoDbPage: missing pageTemplate \"" + pageTemplateId + "\"");
                return;
            }

            if (template.isReadByDefault)
            {
                Debug.LogWarning("SaveSync_ReadInfoDbPage: pageTemplate \"" + pageTemplateId + "\" is read by default, sending read event is wrong.");
                return;
            }

            character.saveSyncData.hs_readInfoDbPages.Add(pageTemplateId);
        }
    }

    /// <summary>
    /// Edits the custom color list by eventSubType. 0 adds an entry and sets the id generator to
    /// its id; 1 changes the title and color of the entry with that id; 2 removes that entry; 3
    /// only stores the last selected color. Other subtypes do nothing, and a missing entry logs an
    /// error.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_ColorToolEvent : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public byte eventSubType;
        [Key(2)]
        public int id;
        [Key(3)]
        public string title;
        [Key(4)]
        public Color color;

        public SaveSync_ColorToolEvent(ulong characterHash, byte eventSubType, int id, string title, Color color)
        {
            this.characterHash = characterHash;
            this.eventSubType = eventSubType;
            this.id = id;
            this.title = title;
            this.color = color;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_ColorToolEvent: missing character hash \"" + characterHash + "\"");
                return;
            }

            if (eventSubType == 0)
            {
                character.saveSyncData.list_colorEntries_custom.Add(new Character.ClientData.ColorEntry(id, title, color));
                // Keeps saveSyncData's generator at the newest id. For example, adding id 4 sets
                // it to 4, and the next id handed out after loading is 5.
                character.saveSyncData.colorSystemIdGenerator = id;
                return;
            }
            else if (eventSubType == 1)
            {
                bool found = false;
                // Linear search by id; the first match is changed and the loop stops.
                foreach ( Character.ClientData.ColorEntry ce in character.saveSyncData.list_colorEntries_custom )
                {
                    if ( ce.id == id )
                    {
                        ce.title = title;
                        ce.color = color;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    Debug.LogError("SaveSync_ColorToolEvent: entry not found (1)");
                    return;
                }
            }
            else if (eventSubType == 2)
            {
                Character.ClientData.ColorEntry entryToRemove = null;
                foreach ( Character.ClientData.ColorEntry ce in character.saveSyncData.list_colorEntries_custom )
                {
                    if ( ce.id == id )
                    {
                        ce.title = title;
                        ce.color = color;
                        entryToRemove = ce;
                        break;
                    }
                }

                // Removal happens after the loop, so the list is not modified while it is being
                // enumerated.
                if ( entryToRemove != null) 
                {
                    character.saveSyncData.list_colorEntries_custom.Remove(entryToRemove);
                }
                else
                {
                    Debug.LogError("SaveSync_ColorToolEvent: entry not found (2)");
                    return;
                }
            }
            else if (eventSubType == 3)
            {
                character.saveSyncData.lastSelectedColor = color;
                return;
            }
        }
    }

    /// <summary>
    /// Copies the camera tool's global settings into saveSyncData. Per-camera settings and saved
    /// positions travel in their own events.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_GlobalCameraToolData : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public bool showUI;
        [Key(2)]
        public bool showCharacters;
        [Key(3)]
        public bool showWaterMark;
        [Key(4)]
        public float lastSetFogDistance;
        [Key(5)]
        public float lastSetShadowDistance;

        [SerializationConstructor]
        public SaveSync_GlobalCameraToolData(ulong characterHash, bool showUI, bool showCharacters, bool showWaterMark, float lastSetFogDistance, float lastSetShadowDistance)
        {
            this.characterHash = characterHash;
            this.showUI = showUI;
            this.showCharacters = showCharacters;
            this.showWaterMark = showWaterMark;
            this.lastSetFogDistance = lastSetFogDistance;
            this.lastSetShadowDistance = lastSetShadowDistance;
        }

        /// <summary>
        /// Sending constructor that reads the five global fields from a CameraToolData.
        /// </summary>
        public SaveSync_GlobalCameraToolData(ulong characterHash, Character.ClientData.CameraToolData cameraToolData)
        {
            this.characterHash = characterHash;
            this.showUI = cameraToolData.showUI;
            this.showCharacters = cameraToolData.showCharacters;
            this.showWaterMark = cameraToolData.showWaterMark;
            this.lastSetFogDistance = cameraToolData.lastSetFogDistance;
            this.lastSetShadowDistance = cameraToolData.lastSetShadowDistance;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_GlobalCameraToolData: missing character hash \"" + characterHash + "\"");
                return;
            }

            character.saveSyncData.cameraToolData.showUI = showUI;
            character.saveSyncData.cameraToolData.showCharacters = showCharacters;
            character.saveSyncData.cameraToolData.showWaterMark = showWaterMark;
            character.saveSyncData.cameraToolData.lastSetFogDistance = lastSetFogDistance;
            character.saveSyncData.cameraToolData.lastSetShadowDistance = lastSetShadowDistance;
        }
    }

    /// <summary>
    /// Replaces the settings of one camera slot. The field starts as its own object, and the
    /// sending constructor copies into it, so later changes to the caller's object do not alter the
    /// event.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_CameraToolPerCameraData : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public Character.ClientData.CameraToolData.CameraSettingsData cameraSettingsData = new Character.ClientData.CameraToolData.CameraSettingsData();
        [Key(2)]
        public int cameraIdx;

        public SaveSync_CameraToolPerCameraData(ulong characterHash, Character.ClientData.CameraToolData.CameraSettingsData cameraSettingsData, int cameraIdx)
        {
            this.characterHash = characterHash;
            this.cameraSettingsData.copyFrom(cameraSettingsData);
            this.cameraIdx = cameraIdx;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_CameraToolPerCameraData: missing character hash \"" + characterHash + "\"");
                return;
            }

            Character.ClientData.CameraToolData.CameraSettingsData[] perCameraData = character.saveSyncData.cameraToolData.cameraSettingsData;
            // cameraIdx must index the saveSyncData array, which CameraToolData creates with five
            // entries, so 5 or -1 is refused. A null settings object is refused too.
            if (cameraSettingsData == null || cameraIdx < 0 || cameraIdx >= perCameraData.Length)
            {
                Debug.LogWarning("SaveSync_CameraToolPerCameraData: invalid camera index \"" + cameraIdx + "\"");
                return;
            }

            // Copied field by field into the existing slot object, which stays the same instance.
            perCameraData[cameraIdx].copyFrom(cameraSettingsData);
        }
    }

    /// <summary>
    /// Stores or overwrites a saved camera position under its nameHash. The stored object is
    /// created fresh and copied into, so it is not shared with the event.
    /// </summary>
    [MessagePackObject]
    public class SaveSync_SavedCameraPos : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public Character.ClientData.CameraToolData.SavedCameraPos savedCameraPos = new Character.ClientData.CameraToolData.SavedCameraPos();

        public SaveSync_SavedCameraPos(ulong characterHash, Character.ClientData.CameraToolData.SavedCameraPos savedCameraPos)
        {
            this.characterHash = characterHash;
            this.savedCameraPos.copyFrom(savedCameraPos);
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_SavedCameraPos: missing character hash \"" + characterHash + "\"");
                return;
            }

            character.saveSyncData.cameraToolData.dict_savedCameraPositions[savedCameraPos.nameHash] = new Character.ClientData.CameraToolData.SavedCameraPos();
            character.saveSyncData.cameraToolData.dict_savedCameraPositions[savedCameraPos.nameHash].copyFrom(savedCameraPos);
        }
    }

    [MessagePackObject]
    public class SaveSync_DeleteSavedCameraPos : GameRoot.LockstepEvent
    {
        [Key(0)]
        public ulong characterHash;
        [Key(1)]
        public ulong dataHash;

        public SaveSync_DeleteSavedCameraPos(ulong characterHash, ulong dataHash)
        {
            this.characterHash = characterHash;
            this.dataHash = dataHash;
        }

        public override void processEvent()
        {
            Character character = CharacterManager.getByUsernameHash(characterHash);
            if (character == null)
            {
                Debug.LogWarning("SaveSync_DeleteSavedCameraPos: missing character hash \"" + characterHash + "\"");
                return;
            }

            // An unknown hash leaves the dictionary unchanged.
            character.saveSyncData.cameraToolData.dict_savedCameraPositions.Remove(dataHash);
        }
    }

    /// <summary>
    /// Divisor used by getCraftingTimeForRecipeInMs: three times the fixed-point one.
    /// </summary>
    public const long FPM_CHARACTER_RECIPE_CRAFTING_DIVISOR = FixedPointMath.FPM_ONE_10k * 3;
    /// <summary>
    /// Number of hotkey bars. It equals the slot count of 10, so hotkeyBar_slots is a 10 by 10
    /// table and savegames hold 100 entries.
    /// </summary>
    public const uint HOTKEY_MAX_BAR_COUNT = HOTKEYBAR_SLOT_COUNT;
    public const  uint HOTKEYBAR_SLOT_COUNT = 10;
    public const string CHARACTER_CRAFTING_TAG = "character";
    public const uint AMOUNT_ORE_MINED_PER_ACTION = 2;
    
    /// <summary>
    /// Single native entry point for crafting-queue changes. interactionType 0 adds, with data01 as
    /// the recipe id and data02 as the amount; 1 cancels, with data01 as the crafting action id.
    /// data04 is 1 when the sender fills lagCompData and 0 when the event is processed.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void character_craftingQueueInteraction(ulong characterHash, uint interactionType, ulong data01, ulong data02, ulong data03, ulong data04, ref NativeCraftingQueue.NativeCraftingLagCompData lagCompData);

    [DllImport("FoundryNative")]
    public static extern void character_getLastHashData(ulong characterHash, ref ulong out_hash_inventory, ref ulong out_hash_craftingQueue);
    
    [DllImport("FoundryNative")]
    public static extern void character_getDataForCraftableTooltip(ulong characterHash, ulong craftingRecipeId, IOBool useVisualInventory, byte[] out_data, uint out_dataLength);
    
    [DllImport("FoundryNative")]
    public static extern void character_populateMaxCraftableArray(ulong characterHash, Int32[] out_maxCraftableArray, uint maxCraftableArrayLength);
    
    [DllImport("FoundryNative")]
    public static extern void character_triggerManualMaxCraftableRefresh(ulong characterHash);
    
    [DllImport("FoundryNative")]
    public static extern long character_getTotalFuelValueFromInventory(ulong targetInventoryId, IOBool useVisualInventory);
    
    /// <summary>
    /// Used when loading a character. The inventory size is ensured by character hash with the slot
    /// count summed from finished research.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void character_ensureInventorySize(ulong characterHash, uint researchedSlotCount);
    
    /// <summary>
    /// Starts false and is not written to savegames. Events use it to decide which peer owns
    /// placeholders and UI.
    /// </summary>
    public bool sessionOnly_isClientCharacter = false;
    /// <summary>
    /// Key for every lockstep event and for the character lookup. It is built from the name by
    /// generateStringHash64 in the first constructor, or restored from the save.
    /// </summary>
    public ulong usernameHash = 0;
    public ulong lastSetPlatformId = 0;
    
    /// <summary>
    /// One set of per-character settings and UI state. Character holds two instances, clientData
    /// and saveSyncData. The public setters here change the instance they are called on and queue a
    /// SaveSync event with the client character's hash. The FromSaveSyncEvent setters only store,
    /// so processing an event never queues another one.
    /// </summary>
    public class ClientData
    {
        public enum eBuildMode
        {
            INVALID = -1,
            SNAPMODE,
            FREEMODE
        }

        /// <summary>
        /// Reset to SNAPMODE by every setEquippedItemTemplate call.
        /// </summary>
        public eBuildMode buildMode = eBuildMode.SNAPMODE;

        public int buildOrientationY = 0;
		public Quaternion buildOrientationUnlocked = Quaternion.identity;

        /// <summary>
        /// Item template id to the index of the chosen toggleable mode. The new-character
        /// constructor adds an entry for every template that has a default mode.
        /// </summary>
        public Dictionary<ulong, int> dict_itemModes = new Dictionary<ulong, int>();

        /// <summary>
        /// Buildable template id to the index of the chosen drag mode.
        /// </summary>
        public Dictionary<ulong, int> dict_dragModes = new Dictionary<ulong, int>();

        public bool toggleSprint = false;
        
        /// <summary>
        /// Not serialized. Savegames store the equipped template's id, and loading looks the
        /// template up again.
        /// </summary>
        [NonSerialized]
        private ItemTemplate equippedItem = null;
        public ItemTemplate getEquippedItemTemplate() { return equippedItem; }
        
        public int autoClimbMode = 1; // 0 = Off, 1 = On Full Sprint, 2 = Always

        /// <summary>
        /// Indexed [bar, slot]. Each cell holds an item template id, with 0 meaning empty.
        /// </summary>
        public ulong[ , ] hotkeyBar_slots = new ulong[HOTKEYBAR_SLOT_COUNT, HOTKEYBAR_SLOT_COUNT];
        /// <summary>
        /// The bar whose slots respond to slot presses in userPressedBarSlotCallback.
        /// </summary>
        public uint hotkeyBar_currentBarIdx = 0;
        
        public bool handheld_mouseDown = false;
        // For the visualization of mining actions on remote clients, mining events are transmitted
        public bool miningHitState = false;
        public Vector3 miningHitPoint = Vector3.zero;
        public Vector3 miningHitNormal = Vector3.zero;
        public ulong miningTargetId = 0;
        public uint miningTargetType = 0;

        public ulong lastBuiltPoleId = 0;
        
        public bool spotlightEnabled = false;
        public bool isJetpackActive = false;
        public float preConsumedFuel_kj = 0;

        /// <summary>
        /// Valid equipment modes are 0 to 3. Per the checks below, 0 is the default, 2 is regular
        /// demolition and 3 is bulk demolition.
        /// </summary>
        public const int EQUIPMENT_MODE_COUNT = 4;
        /// <summary>
        /// Private, so changes go through setEquipmentMode, which bounds the value and syncs it.
        /// </summary>
        private int equipmentMode = 0;

        public HashSet<ulong> hs_unlockedInfoDatabaseMessages = new HashSet<ulong>();
        public HashSet<ulong> hs_readInfoDbPages = new HashSet<ulong>();

        public HashSet<ulong> hs_seenRecipes = new HashSet<ulong>();

        /// <summary>
        /// Last id handed out by getNewColorEntryId. It is internal so the SaveSync color event and
        /// loading can set it.
        /// </summary>
        internal int colorSystemIdGenerator = 0;
        public List<ColorEntry> list_colorEntries_custom = new List<ColorEntry>();
        public Color lastSelectedColor = Color.white;
        
        /// <summary>
        /// Template used for building with copied settings. Every equip and every equipment-mode
        /// change clears it, and it is not serialized.
        /// </summary>
        [NonSerialized]
        private BuildableObjectTemplate buildWithCopiedSettingsBOT = null;

        public CameraToolData cameraToolData = new CameraToolData();

        public class ColorEntry
        {
            public int id;
            public string title = "";
            public Color color = Color.white;

            public ColorEntry(int id, string title, Color color)
            {
                this.id = id;
                this.title = title;
                this.color = color;
            }
        }

        /// <summary>
        /// Camera tool settings: global flags, five per-camera setting slots and saved positions
        /// keyed by name hash. It converts to and from the savegame form and can copy from another
        /// instance.
        /// </summary>
        public class CameraToolData
        {
            public bool showUI = true;
            public bool showCharacters = true;
            public bool showWaterMark = true;

            public float lastSetFogDistance = -1;
            public float lastSetShadowDistance = -1;
            
            /// <summary>
            /// Fixed at five slots. The constructor fills every slot, so entries are never null
            /// after construction.
            /// </summary>
            public CameraSettingsData[] cameraSettingsData = new CameraSettingsData[5];
            public Dictionary<ulong, SavedCameraPos> dict_savedCameraPositions = new Dictionary<ulong, SavedCameraPos>();

            public CameraToolData()
            {
                for (int i = 0; i < cameraSettingsData.Length; i++)
                {
                    cameraSettingsData[i] = new CameraSettingsData();
                    if (i == 1) cameraSettingsData[i].movementType = 1; // For the detached cam, set it to FPS-like movement
                    if (i == 3 || i == 4) cameraSettingsData[i].moveCharacterWithCamera = false; // For these 2 cam types, initialize as false as these are neither attached or reactive.
                }
            }

            /// <summary>
            /// Copies the global fields, optionally the per-camera slots, and all saved positions.
            /// Slots are copied up to the length of the shorter array. Saved positions are added
            /// with Dictionary.Add, which throws on a key already present, so the target must not
            /// yet hold any of the source's hashes; clientData is empty when loading calls this.
            /// </summary>
            public void copyFrom( CameraToolData source, bool copyPerCamData)
            {
                showUI = source.showUI;
                showCharacters = source.showCharacters;
                showWaterMark = source.showWaterMark;
                lastSetFogDistance = source.lastSetFogDistance;
                lastSetShadowDistance = source.lastSetShadowDistance;

                if (copyPerCamData)
                {
                    for (int i = 0; i < Math.Min(cameraSettingsData.Length, source.cameraSettingsData.Length); i++)
                    {
                        cameraSettingsData[i].copyFrom(source.cameraSettingsData[i]);
                    }
                }

                foreach (SavedCameraPos camPos in source.dict_savedCameraPositions.Values)
                {
                    dict_savedCameraPositions.Add(camPos.nameHash, new SavedCameraPos());
                    dict_savedCameraPositions[camPos.nameHash].copyFrom(camPos);
                }
            }

            /// <summary>
            /// Reads the savegame form. A missing per-camera array keeps the constructor defaults,
            /// and at most five slots are read. Saved positions are added with Add, so the
            /// dictionary must start empty and the saved dictionary must not be null.
            /// </summary>
            public void initFromSavegame( CubeSavegame.CharacterData.CameraToolData data )
            {
                showUI = data.showUI;
                showCharacters = data.showCharacters;
                showWaterMark = data.showWaterMark;
                lastSetFogDistance = data.lastSetFogDistance;
                lastSetShadowDistance = data.lastSetShadowDistance;

                if (data.cameraSettingsData != null)
                {
                    for (int i = 0; i < Math.Min(5, data.cameraSettingsData.Length); i++)
                    {
                        cameraSettingsData[i].copyFrom(data.cameraSettingsData[i]);
                    }
                }

                foreach (SavedCameraPos camPos in data.dict_savedCamPositions.Values)
                {
                    dict_savedCameraPositions.Add(camPos.nameHash, new SavedCameraPos());
                    dict_savedCameraPositions[camPos.nameHash].copyFrom(camPos);
                }
            }

            /// <summary>
            /// Builds a new savegame object. Every slot and every saved position is copied into new
            /// objects, so later edits do not reach the saved data.
            /// </summary>
            public CubeSavegame.CharacterData.CameraToolData toSavegame()
            {
                CubeSavegame.CharacterData.CameraToolData ctd = new CubeSavegame.CharacterData.CameraToolData();

                ctd.showUI = showUI;
                ctd.showCharacters = showCharacters;
                ctd.showWaterMark = showWaterMark;
                ctd.lastSetFogDistance = lastSetFogDistance;
                ctd.lastSetShadowDistance = lastSetShadowDistance;

                ctd.cameraSettingsData = new CameraSettingsData[5];
                for (int i = 0; i < 5; i++)
                {
                    ctd.cameraSettingsData[i] = new CameraSettingsData();
                    ctd.cameraSettingsData[i].copyFrom(cameraSettingsData[i]);
                }

                foreach (SavedCameraPos camPos in dict_savedCameraPositions.Values)
                {
                    ctd.dict_savedCamPositions.Add(camPos.nameHash, new SavedCameraPos());
                    ctd.dict_savedCamPositions[camPos.nameHash].copyFrom(camPos);
                }

                return ctd;
            }

            /// <summary>
            /// Per-camera settings, serialized by MessagePack as part of the per-camera event and
            /// of saved positions.
            /// </summary>
            [MessagePackObject]
            public class CameraSettingsData
            {
                [Key(0)]
                public float camSpeed = 5f;
                [Key(1)]
                public float adjustInterval = 1.0f;
                [Key(2)]
                public bool hideCharacters = false;
                [Key(3)]
                public float tiltSpeed = 1.0f;
                [Key(4)]
                public int movementType = 0;
                [Key(5)]
                public bool moveCharacterWithCamera = true;
                [Key(6)]
                public bool showPOI = true;
                [Key(7)]
                public bool autoSpeedUp = false;
                [Key(8)]
                public bool autoSpeedDown = false;
                [Key(9)]
                public bool autoSpeedLeft = false;
                [Key(10)]
                public bool autoSpeedRight = false;
                [Key(11)]
                public bool autoSpeedFwd = false;
                [Key(12)]
                public bool autoSpeedBwd = false;

                /// <summary>
                /// Copies every field; source must not be null.
                /// </summary>
                public void copyFrom( CameraSettingsData source )
                {
                    this.camSpeed = source.camSpeed;
                    this.adjustInterval = source.adjustInterval;
                    this.hideCharacters = source.hideCharacters;
                    this.tiltSpeed = source.tiltSpeed;
                    this.movementType = source.movementType;
                    this.moveCharacterWithCamera = source.moveCharacterWithCamera;
                    this.showPOI = source.showPOI;
                    this.autoSpeedUp = source.autoSpeedUp;
                    this.autoSpeedDown = source.autoSpeedDown;
                    this.autoSpeedLeft = source.autoSpeedLeft;
                    this.autoSpeedRight = source.autoSpeedRight;
                    this.autoSpeedFwd = source.autoSpeedFwd;
                    this.autoSpeedBwd = source.autoSpeedBwd;
                }
            }

            /// <summary>
            /// A named camera setup with settings, camera type and optional position and rotation
            /// data. rot_base and rot_sublevel hold four floats each, and poiMarkerPos holds three.
            /// </summary>
            [MessagePackObject]
            public class SavedCameraPos
            {
                [Key(0)]
                public CameraSettingsData settings = new CameraSettingsData();
                [Key(1)]
                public string name = "";
                [Key(2)]
                public ulong nameHash;
                [Key(3)]
                public int camType;
                [Key(4)]
                public bool includePosData;
                [Key(5)]
                public Vector3 pos = Vector3.zero;
                [Key(6)]
                public float[] rot_base = new float[4];
                [Key(7)]
                public float[] rot_sublevel = new float[4];
                [Key(8)]
                public float[] poiMarkerPos = new float[3];

                /// <summary>
                /// Settings are copied into this object's own instance, and the arrays into its own
                /// arrays with Array.Copy. Source arrays shorter than 4, 4 and 3 make Array.Copy
                /// throw.
                /// </summary>
                public void copyFrom( SavedCameraPos source )
                {
                    this.settings.copyFrom(source.settings);
                    this.name = source.name;
                    this.nameHash = source.nameHash;
                    this.camType = source.camType;
                    this.includePosData = source.includePosData;
                    this.pos = source.pos;
                    Array.Copy( source.rot_base, this.rot_base, 4 );
                    Array.Copy( source.rot_sublevel, this.rot_sublevel, 4 );
                    Array.Copy( source.poiMarkerPos, this.poiMarkerPos, 3 );
                }
            }
        }

        /// <summary>
        /// Sets the flag on this instance and queues the sync event with the client character's
        /// hash, whichever character owns this instance.
        /// </summary>
        public void setJetpackState(bool newState)
        {
            this.isJetpackActive = newState;

            GameRoot.addLockstepEvent(new SaveSync_JetpackState(GameRoot.getClientCharacter().usernameHash, newState));
        }

        /// <summary>
        /// Pre-increments, so a generator at 0 hands out 1 first, and each call adds one.
        /// </summary>
        public int getNewColorEntryId()
        {
            colorSystemIdGenerator++;
            return colorSystemIdGenerator;
        }

        /// <summary>
        /// Clears the equipped item, the equipment mode and the copy-settings template. The item
        /// and mode setters are called only when something is set, so no needless sync event is
        /// queued for them.
        /// </summary>
        public void deselect()
        {
            if (getEquippedItemTemplate() != null)
            {
                setEquippedItemTemplate(null);
            }
            if (getEquipmentMode() != 0)
            {
                setEquipmentMode(0);
            }
            setBuildModeIntoCopyWithSettingsMode(null);
        }
        
        /// <summary>
        /// Handles a press of slotIdx on the current bar. An empty slot unequips. An item the
        /// player holds none of shows an error and unequips. Pressing the slot of the equipped item
        /// unequips with the deselect animation, and any other item is equipped. Every path ends in
        /// setEquippedItemTemplate, which also syncs.
        /// </summary>
        public void userPressedBarSlotCallback(uint slotIdx)
        {
            ItemTemplate itemTemplate = getItemTemplateForHotkeybarSlot(hotkeyBar_currentBarIdx, slotIdx);
            Character c = GameRoot.getClientCharacter();
            if (itemTemplate == null)
            {
                HotkeyBar.triggerClickAnimationForSlot(slotIdx);
                setEquippedItemTemplate(null);
                return;
            }

            // Counts the item through the client character's native inventory pointer. A count of
            // zero or less is treated as missing.
            if (InventoryManager.inventoryManager_countByItemTemplateByPtr(c.inventoryPtr, itemTemplate.id, IOBool.iotrue) <= 0)
            {
                HotkeyBar.triggerClickAnimationForSlot(slotIdx);
                ErrorMessageSystem.showCharacterErrorMessage(ErrorMessageSystem.ERROR_MSG_ID_ITEMTEMPLATE_MISSING, c, itemTemplate.name);
                setEquippedItemTemplate(null);
                return;
            }

            // Reference comparison with the equipped template; a match turns the press into
            // unequipping.
            if (itemTemplate == equippedItem)
            {
                itemTemplate = null;
                HotkeyBar.triggerDeselectAnimationForSlot(slotIdx);
            }
            else
            {
                HotkeyBar.triggerClickAnimationForSlot(slotIdx);
            }

            setEquippedItemTemplate(itemTemplate);
        }

        /// <summary>
        /// Called when a hotkey slot changes. If that slot held the equipped item, everything is
        /// deselected.
        /// </summary>
        public void hotkeyBarSlotModifiedCB( ItemTemplate modifiedSlotOriginalItemTemplate )
        {
            if (modifiedSlotOriginalItemTemplate == null) return;

            if (getEquippedItemTemplate() == modifiedSlotOriginalItemTemplate)
            {
                deselect();
            }
        }
        
        /// <summary>
        /// Clears copy-settings mode, resets build mode to snap, and for a non-null item forces
        /// equipment mode 0. setEquipmentMode(0) does not call back here, because it only unequips
        /// for nonzero modes, so the two setters cannot recurse. Each info database unlock listed
        /// on the item is triggered for the client character, and the result is synced with id 0
        /// for none.
        /// </summary>
        public void setEquippedItemTemplate(ItemTemplate itemTemplate)
        {
            setBuildModeIntoCopyWithSettingsMode(null);
            buildMode = eBuildMode.SNAPMODE;

            if (itemTemplate != null)
            {
                if (equipmentMode != 0) setEquipmentMode(0);
                equippedItem = itemTemplate;

                for (int i = 0; i < equippedItem.list_infoDbUnlocks.Count; i++)
                {
                    GameRoot.triggerInfoDbUnlock(equippedItem.list_infoDbUnlocks[i], GameRoot.getClientCharacter());
                }
            }
            else
            {
                equippedItem = null;
            }

            GameRoot.addLockstepEvent(new SaveSync_EquippedItem(GameRoot.getClientCharacter().usernameHash, equippedItem != null ? equippedItem.id : 0));
        }

        public void setBuildModeIntoCopyWithSettingsMode(BuildableObjectTemplate bot)
        {
            buildWithCopiedSettingsBOT = bot;
        }

        public BuildableObjectTemplate getCopyWithSettingsMode()
        {
            return buildWithCopiedSettingsBOT;
        }

        /// <summary>
        /// Store-only setter for event processing and loading. It triggers no unlocks and queues no
        /// sync event.
        /// </summary>
        internal void setEquippedItemTemplateFromSaveSyncEvent(ItemTemplate itemTemplate)
        {
            this.equippedItem = itemTemplate;
        }

        /// <summary>
        /// A 0 in a cell is an empty slot and returns null without a template lookup. bar and slot
        /// must be below 10, the table size.
        /// </summary>
        public ItemTemplate getItemTemplateForHotkeybarSlot(uint bar, uint slot)
        {
            if (hotkeyBar_slots[bar, slot] == 0) return null;
            return ItemTemplateManager.getItemTemplate(hotkeyBar_slots[bar, slot]);
        }
        
        /// <summary>
        /// Out-of-range values are ignored. A nonzero mode first unequips the item and runs the
        /// unlock callback. For example, setEquipmentMode(2) with a drill equipped queues one event
        /// for unequipping and another for mode 2. Icon shortcuts are refreshed every time.
        /// </summary>
        public void setEquipmentMode(int modeToSet)
        {
            if ( modeToSet < 0 || modeToSet >= EQUIPMENT_MODE_COUNT) return;

            setBuildModeIntoCopyWithSettingsMode(null);

            // Set equip item to null, when the mode is not set to default
            if (modeToSet != 0 && equippedItem != null) setEquippedItemTemplate(null);

            equipmentMode = modeToSet;
            if (modeToSet != 0) GameRoot.characterEquipmentModeChangeUnlockCallback(modeToSet);
            IconShortcutHelper.Refresh();

            GameRoot.addLockstepEvent(new SaveSync_EquipmentMode(GameRoot.getClientCharacter().usernameHash, equipmentMode));
        }

        public int getEquipmentMode() { return equipmentMode; }

        /// <summary>
        /// Same bounds as setEquipmentMode, but it only stores: no unequip, no callback and no
        /// event.
        /// </summary>
        internal void setEquipmentModeFromSaveSyncEvent(int modeToSet)
        {
            if (modeToSet < 0 || modeToSet >= EQUIPMENT_MODE_COUNT) return;
            
            this.equipmentMode = modeToSet;
        }

        public bool isAnyDemolitionModeActive()
        {
            return isRegularDemolitionModeActive() || isBulkDemolitionModeActive();
        }

        public bool isRegularDemolitionModeActive()
        {
            return equipmentMode == 2;
        }

        public bool isBulkDemolitionModeActive()
        {
            return equipmentMode == 3;
        }
        
        /// <summary>
        /// True only while the handheld button is down and the equipped item supports focus mode.
        /// The null check uses ItemTemplate's own conversion to bool.
        /// </summary>
        public bool focusMode()
        {
            if (handheld_mouseDown)
            {
                ItemTemplate itemTemplate = getEquippedItemTemplate();
                if ((bool)itemTemplate)
                {
                    return itemTemplate.supportsFocusMode;
                }
            }
            return false;
        }


        /// <summary>
        /// Adds newly seen CraftingRecipes to the list of already seen crafting recipes.
        /// </summary>
        /// <param name="recipeId"></param>
        public void markCraftingRecipeAsSeen(ulong recipeId)
        {
            // Stores locally first, then sends the event that updates saveSyncData on every peer.
            hs_seenRecipes.Add(recipeId);
            GameRoot.addLockstepEvent(new SaveSync_SeenRecipe(GameRoot.getClientCharacter().usernameHash, recipeId));
        }
    }
    

    /// <summary>
    /// Character-wide waypoint display flags, set by ToggleGlobalWaypointVisibility. Only the HUD
    /// and map flags are written to savegames.
    /// </summary>
    public bool displayPlayerWaypointsAtHud = true;
    public bool displayWaypointsAtHud = true;
    public bool displayWaypointsAtMap = true;
    /// <summary>
    /// Waypoints by id, changed by the waypoint events and restored from the save.
    /// </summary>
    public Dictionary<ulong, Waypoint> dict_waypoints = new Dictionary<ulong, Waypoint>();
    
    
    /// <summary>
    /// Skin group id to the selected skin template id. It is written by SetCharacterSkinDataEvent
    /// and by loading.
    /// </summary>
    private Dictionary<ulong, ulong> dict_selectedSkinPerSkinGroup = new Dictionary<ulong, ulong>();
    /// <summary>
    /// Skin template id to the selected color variation index. Values are stored as sent and are
    /// range-checked only where they are read.
    /// </summary>
    private Dictionary<ulong, uint> dict_selectedSkinColorPerSkin = new Dictionary<ulong, uint>();


    /// <summary>
    /// Local copy, changed at once by this client's input.
    /// </summary>
    public ClientData clientData = new ClientData();
    /// <summary>
    /// Lockstep copy, changed only by SaveSync events and loading. toSavegame reads from this copy.
    /// </summary>
    public ClientData saveSyncData = new ClientData();

    public CharacterTabletUsabilityManager tabletUsabilityManager = new CharacterTabletUsabilityManager();


    // Buffer: 256 * CubeInventorySlot size, initialized in constructor
    public nint cubeInventorySlotsBuffer = IntPtr.Zero;
    /// <summary>
    /// Size in bytes: 256 times the size of CubeInventorySlot, set in both constructors.
    /// </summary>
    public int cubeInventorySlotsBufferSize = 0;
    
    public string username = "";
    public Vector3 position = Vector3.zero;
    public float rotationY = 0;
    public float rotationX = 0;
    public int pingMS = 0;

    public ulong inventoryId = 0;
    /// <summary>
    /// Native pointer to the inventory, looked up from inventoryId in both constructors.
    /// </summary>
    public ulong inventoryPtr = 0;
    
    public HashSet<ulong> set_mutedCharacters = new HashSet<ulong>();

    public Dictionary<ulong, DynamiteEntity> dict_dynamiteEntities = new Dictionary<ulong, DynamiteEntity>();

    public int[] maxAmountCraftable = new int[1024];
    public RenderCharacter renderCharacter = null;

    /// <summary>
    /// The getter logs an error outside host mode but still returns the value. The value is
    /// UInt32.MaxValue until it is set.
    /// </summary>
    public uint ServerOnly_currentClientId
    {
        get
        {
            if (!GameRoot.IsHostMode)
            {
                Debug.LogError("ServerOnly_currentClientId is not allowed to be accessed on a non-hostmode-client!");
            }
            return serverOnly_currentClientId;
        }
        set
        {
            this.serverOnly_currentClientId = value;
        }
    }
    public uint ServerOnly_rpcId = RPCSystem.INVALID_RPC_ID;
    
    private uint serverOnly_currentClientId = UInt32.MaxValue;

    
    
    /// <summary>
    /// Creates a new character: hash from the name, spawn position, native character and inventory,
    /// slot buffer, research-based inventory size, starting items, default hotkeys, default item
    /// and drag modes, and a landing waypoint. Registration comes last, so the
    /// hasAnyCharactersCreated checks still see the state from before this character.
    /// </summary>
    public Character(string name)
    {
        this.username = name;
        usernameHash = GameRoot.generateStringHash64(name);

        // Offset passed to the spawn helpers and subtracted again for the landing waypoint.
        Vector3 centerAdjustment = new Vector3(6.5f, 0, -5.5f);
        // The first character gets the initial spawn point; later characters get the regular one.
        if (!CharacterManager.hasAnyCharactersCreated())
        {
            this.position = GameRoot.getInitialCharacterSpawnPosForXZ(centerAdjustment);
        }
        else
        {
            this.position = GameRoot.getCharacterSpawnPosForXZ(centerAdjustment);
        }

        // Starting yaw in degrees.
        this.rotationY = 315;
        // Native creation fills inventoryId by ref. It must run before the pointer lookup on the
        // next line.
        CharacterManager.characterManager_createNew(usernameHash, username, ref inventoryId);

        this.inventoryPtr = InventoryManager.inventoryManager_getInventoryPtr(inventoryId);
        
        // Unmanaged buffer for 256 inventory slots, freed only by the finalizer.
        cubeInventorySlotsBufferSize = Unsafe.SizeOf<CubeInterOp.CubeInventorySlot>() * 256;
        cubeInventorySlotsBuffer = Marshal.AllocHGlobal(cubeInventorySlotsBufferSize);

        // Sums the extra slots of every finished research with the INVENTORY_SIZE flag. For
        // example, two such entries granting 8 and 16 slots give 24.
        uint initialInventoryCapacity = 0;
        foreach (var kvp in ResearchSystem.getFinishedResearchTemplateDictionary())
        {
            if (kvp.Value.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.INVENTORY_SIZE))
            {
                initialInventoryCapacity += (uint)kvp.Value.inventorySize_additionalInventorySlots;
            }
        }

        InventoryManager.inventoryManager_enlargeInventory(inventoryId, initialInventoryCapacity);

        // Default items go here
        if (!GameRoot.IsDebugMode)
        {
            // Outside debug mode, every character starts with a mining drill and an ore vein
            // scanner.
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition(inventoryId, ItemTemplateManager.getItemTemplate("_base_mining_drill").id, 1, IOBool.iofalse);
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition(inventoryId, ItemTemplateManager.getItemTemplate("_base_ore_vein_scanner").id, 1, IOBool.iofalse);

            // Only the very first character, and only when the tutorial is skipped, gets the hub
            // and 400 each of three base materials.
            if ( !CharacterManager.hasAnyCharactersCreated() && GameRoot.getSkipTutorial() )
            {
                // Starter items for the first character when the tutorial is skipped
                ItemTemplate hubTemplate = ItemTemplateManager.getItemTemplate("_base_c3bb_hub");
                InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, hubTemplate.id, 1, IOBool.iofalse );
                
                ItemTemplate xfPlatesTemplate = ItemTemplateManager.getItemTemplate("_base_xenoferrite_plates");
                InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, xfPlatesTemplate.id, 400, IOBool.iofalse );

                ItemTemplate tRodTemplate = ItemTemplateManager.getItemTemplate("_base_technum_rods");
                InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, tRodTemplate.id, 400, IOBool.iofalse );

                ItemTemplate bPartTemplate = ItemTemplateManager.getItemTemplate("_base_building_part");
                InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, bPartTemplate.id, 400, IOBool.iofalse );
            }
        }
        else // Debug Mode - Note: Items are added in the inventory in a certain order to keep the inventory more readable in the hotkeybar gui
        {
            ItemTemplate mdTemplate = ItemTemplateManager.getItemTemplate("_base_mining_drill");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, mdTemplate.id, 1, IOBool.iofalse );

            ItemTemplate ldTemplate = ItemTemplateManager.getItemTemplate("_base_mining_laser");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, ldTemplate.id, 1, IOBool.iofalse );

            ItemTemplate beltTemplate = ItemTemplateManager.getItemTemplate("_base_conveyor_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, beltTemplate.id, 100, IOBool.iofalse );

            ItemTemplate slopeTemplate = ItemTemplateManager.getItemTemplate("_base_conveyor_slope_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, slopeTemplate.id, 50, IOBool.iofalse );

            ItemTemplate loaderT1Template = ItemTemplateManager.getItemTemplate("_base_loader_1st_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition(inventoryId, loaderT1Template.id, 20, IOBool.iofalse);

            ItemTemplate droneTemplate = ItemTemplateManager.getItemTemplate("_base_drone_miner_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, droneTemplate.id, 10, IOBool.iofalse );

            ItemTemplate assiTemplate = ItemTemplateManager.getItemTemplate("_base_assembler_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, assiTemplate.id, 10, IOBool.iofalse );

            ItemTemplate smeltTemplate = ItemTemplateManager.getItemTemplate("_base_smelter_small_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, smeltTemplate.id, 10, IOBool.iofalse );

            ItemTemplate chestTemplate = ItemTemplateManager.getItemTemplate("_base_chest");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, chestTemplate.id, 10, IOBool.iofalse );

            ItemTemplate battTemplate = ItemTemplateManager.getItemTemplate("_base_battery_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, battTemplate.id, 5, IOBool.iofalse );

            ItemTemplate pipeTemplate = ItemTemplateManager.getItemTemplate("_base_pipe");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, pipeTemplate.id, 50, IOBool.iofalse );

            ItemTemplate solarTemplate = ItemTemplateManager.getItemTemplate("_base_solar_panel_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, solarTemplate.id, 5, IOBool.iofalse );

            ItemTemplate tankTemplate = ItemTemplateManager.getItemTemplate("_base_tank_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, tankTemplate.id, 2, IOBool.iofalse );

            ItemTemplate pPoleTemplate = ItemTemplateManager.getItemTemplate("_base_power_line_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, pPoleTemplate.id, 20, IOBool.iofalse );

            ItemTemplate transformerTemplate = ItemTemplateManager.getItemTemplate("_base_transformer_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, transformerTemplate.id, 5, IOBool.iofalse );

            ItemTemplate buildingPartTemplate = ItemTemplateManager.getItemTemplate("_base_building_part");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, buildingPartTemplate.id, 600, IOBool.iofalse );

            ItemTemplate crusherTemplate = ItemTemplateManager.getItemTemplate("_base_crusher_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, crusherTemplate.id, 10, IOBool.iofalse );

            ItemTemplate biomassBurnerTemplate = ItemTemplateManager.getItemTemplate("_base_biomass_burner");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, biomassBurnerTemplate.id, 5, IOBool.iofalse );

            ItemTemplate balancerTemplate = ItemTemplateManager.getItemTemplate("_base_conveyor_balancer_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, balancerTemplate.id, 50, IOBool.iofalse );

            ItemTemplate pumpjackTemplate = ItemTemplateManager.getItemTemplate("_base_pumpjack_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, pumpjackTemplate.id, 5, IOBool.iofalse );

            ItemTemplate pylonTemplate = ItemTemplateManager.getItemTemplate("_base_power_pole_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, pylonTemplate.id, 10, IOBool.iofalse );

            ItemTemplate containerTemplate = ItemTemplateManager.getItemTemplate("_base_logistic_container_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, containerTemplate.id, 10, IOBool.iofalse );

            ItemTemplate biomassTemplate = ItemTemplateManager.getItemTemplate("_base_biomass");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, biomassTemplate.id, 200, IOBool.iofalse );

            ItemTemplate fuelTemplate = ItemTemplateManager.getItemTemplate("_base_jetpack_fuel");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, fuelTemplate.id, 200, IOBool.iofalse );

            ItemTemplate lsmeltTemplate = ItemTemplateManager.getItemTemplate("_base_smelter_i");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, lsmeltTemplate.id, 5, IOBool.iofalse );

            ItemTemplate vTemplate = ItemTemplateManager.getItemTemplate("_base_ore_vein_scanner");
            InventoryManager.inventoryManager_tryAddItemAtAnyPosition( inventoryId, vTemplate.id, 1, IOBool.iofalse );

            // In debug mode, every per-character info page that is not unlocked by default is
            // unlocked in both data copies and in the info frame.
            foreach (InfoDatabaseTemplate idt in ItemTemplateManager.getAllInfoDbTemplates().Values)
            {
                if (idt.infoPageType != InfoDatabaseTemplate.InfoPageType.PerCharacter) continue;
                
                if (!idt.isUnlockedByDefault)
                {
                    this.clientData.hs_unlockedInfoDatabaseMessages.Add( idt.id );
                    this.saveSyncData.hs_unlockedInfoDatabaseMessages.Add( idt.id );
                    InfoDatabaseFrame.setMessageUnlocked( idt );
                }
            }
        }

        // Default Hotkey bar layout
        this.clientData.hotkeyBar_slots[0, 0] = ItemTemplateManager.getItemTemplate("_base_mining_drill").id;
        // Bar 0, slot 0 holds the drill for every new character. saveSyncData gets the same id so
        // both copies start equal.
        this.saveSyncData.hotkeyBar_slots[0, 0] = this.clientData.hotkeyBar_slots[0, 0];

        // Debug mode fills the rest of bar 0. With ore vein debugging on, slot 9 gets the scanner
        // instead of the assembler.
        if (GameRoot.IsDebugMode)
        {
            this.clientData.hotkeyBar_slots[0, 1] = ItemTemplateManager.getItemTemplate("_base_mining_laser").id;
            this.saveSyncData.hotkeyBar_slots[0, 1] = this.clientData.hotkeyBar_slots[0, 1];
            this.clientData.hotkeyBar_slots[0, 2] = ItemTemplateManager.getItemTemplate("_base_building_part").id;
            this.saveSyncData.hotkeyBar_slots[0, 2] = this.clientData.hotkeyBar_slots[0, 2];
            this.clientData.hotkeyBar_slots[0, 3] = ItemTemplateManager.getItemTemplate("_base_conveyor_i").id;
            this.saveSyncData.hotkeyBar_slots[0, 3] = this.clientData.hotkeyBar_slots[0, 3];
            this.clientData.hotkeyBar_slots[0, 4] = ItemTemplateManager.getItemTemplate("_base_conveyor_slope_i").id;
            this.saveSyncData.hotkeyBar_slots[0, 4] = this.clientData.hotkeyBar_slots[0, 4];
            this.clientData.hotkeyBar_slots[0, 5] = ItemTemplateManager.getItemTemplate("_base_conveyor_balancer_i").id;
            this.saveSyncData.hotkeyBar_slots[0, 5] = this.clientData.hotkeyBar_slots[0, 5];
            this.clientData.hotkeyBar_slots[0, 6] = ItemTemplateManager.getItemTemplate("_base_loader_1st_i").id;
            this.saveSyncData.hotkeyBar_slots[0, 6] = this.clientData.hotkeyBar_slots[0, 6];
            this.clientData.hotkeyBar_slots[0, 7] = ItemTemplateManager.getItemTemplate("_base_biomass_burner").id;
            this.saveSyncData.hotkeyBar_slots[0, 7] = this.clientData.hotkeyBar_slots[0, 7];
            this.clientData.hotkeyBar_slots[0, 8] = ItemTemplateManager.getItemTemplate("_base_logistic_container_i").id;
            this.saveSyncData.hotkeyBar_slots[0, 8] = this.clientData.hotkeyBar_slots[0, 8];
            this.clientData.hotkeyBar_slots[0, 9] = ItemTemplateManager.getItemTemplate("_base_assembler_i").id;
            this.saveSyncData.hotkeyBar_slots[0, 9] = this.clientData.hotkeyBar_slots[0, 9];

            if (AppCFG.enable_ore_vein_debugging)
            {
                this.clientData.hotkeyBar_slots[0, 9] = ItemTemplateManager.getItemTemplate("_base_ore_vein_scanner").id;
                this.saveSyncData.hotkeyBar_slots[0, 9] = this.clientData.hotkeyBar_slots[0, 9];
            }
        }

        // Add item mode saveSyncData for items with a toggeable mode currently set to default
        foreach (ItemTemplate itemTemplate in ItemTemplateManager.getAllItemTemplates().Values)
        {
            // For each template with modes, the index of the first mode marked default is stored
            // in both copies; for example, modes [A, B default, C] give 1. A template with no
            // default mode gets no entry.
            if (itemTemplate.toggleableModes != null && itemTemplate.toggleableModes.Length > 0)
            {
                int idxCounter = 0;
                foreach (ItemTemplate.ItemMode iMode in itemTemplate.toggleableModes)
                {
                    if (iMode.isDefault)
                    {
                        clientData.dict_itemModes.Add(itemTemplate.id, idxCounter);
                        saveSyncData.dict_itemModes.Add(itemTemplate.id, idxCounter);
                        break;
                    }
                    
                    idxCounter++;
                }
            }
        }

        // Add drag modes for buildableObject with more than one drag mode currently set to default
        foreach (BuildableObjectTemplate botT in ItemTemplateManager.getAllBuildableObjectTemplates().Values)
        {
            // Same rule for the drag modes of buildable templates.
            if (botT.dragModes.Length > 0)
            {
                int idxCounter = 0;
                foreach (BuildableObjectTemplate.DragMode dMode in botT.dragModes)
                {
                    if (dMode.isDefault)
                    {
                        clientData.dict_dragModes.Add(botT.id, idxCounter);
                        saveSyncData.dict_dragModes.Add(botT.id, idxCounter);
                        break;
                    }

                    idxCounter++;
                }
            }
        }

        // The landing waypoint sits at position + (0, 4, 0) − centerAdjustment, rounded. For
        // example, position (100.2, 10, 200.2) gives (93.7, 14, 205.7), so the waypoint is at (94,
        // 14, 206).
        Vector3 worldPoint = new Vector3(0, 4, 0);
        worldPoint -= centerAdjustment;
        Vector3Int worldPointInt = Vector3Int.RoundToInt(position + worldPoint);
        this._generateWaypointInternal(new int[]{worldPointInt.x, worldPointInt.y, worldPointInt.z}, PoMgr._po("WAYPOINT_DROP_POD", "Landing Location"), "#BBBBBB");

        // Start with empty seen recipe lists
        this.clientData.hs_seenRecipes = new HashSet<ulong>();
        this.saveSyncData.hs_seenRecipes = new HashSet<ulong>();
        
        // Registering last keeps the first-character checks above correct.
        CharacterManager.registerNewCharacter(this);
    }

    /// <summary>
    /// Restores a character from a save. Unlike the new-character constructor, nothing is created
    /// natively. The inventory size is ensured by hash with the research total, and the pointer is
    /// looked up from the saved inventoryId.
    /// </summary>
    public Character(CubeSavegame.CharacterData data, bool isServerJoin)
    {
        this.initFromSavegame(data);

        uint initialInventoryCapacity = 0;
        foreach (var kvp in ResearchSystem.getFinishedResearchTemplateDictionary())
        {
            if (kvp.Value.flags.HasFlagNonAlloc(ResearchTemplate.ResearchTemplateFlags.INVENTORY_SIZE))
            {
                initialInventoryCapacity += (uint)kvp.Value.inventorySize_additionalInventorySlots;
            }
        }

        character_ensureInventorySize(this.usernameHash, initialInventoryCapacity);

        this.inventoryPtr = InventoryManager.inventoryManager_getInventoryPtr(this.inventoryId);
        
        this.cubeInventorySlotsBufferSize = Unsafe.SizeOf<CubeInterOp.CubeInventorySlot>() * 256;
        this.cubeInventorySlotsBuffer = Marshal.AllocHGlobal(cubeInventorySlotsBufferSize);
        
        CharacterManager.registerNewCharacter(this);
    }

    /// <summary>
    /// Frees the unmanaged slot buffer when the garbage collector finalizes the object. Both
    /// constructors allocate that buffer.
    /// </summary>
    ~Character()
    {
        Marshal.FreeHGlobal(cubeInventorySlotsBuffer);
    }

    /// <summary>
    /// Adds this character's share to the per-tick desync hash. With debug data, the same value is
    /// also recorded together with the username, and the early return keeps it from being added
    /// twice.
    /// </summary>
    public void tickUpdate(ref ulong desyncHash, DesyncDebugData.CharacterData desyncDebugData_perCharacterData)
    {
        if (desyncDebugData_perCharacterData != null)
        {
            ulong characterHash = this.getCharacterHash(desyncDebugData_perCharacterData);
            desyncDebugData_perCharacterData.characterUsername = this.username;
            desyncDebugData_perCharacterData.characterUsernameHash = this.usernameHash;
            desyncDebugData_perCharacterData.characterHash = characterHash;

            desyncHash += characterHash;
            return;
        }

        desyncHash += this.getCharacterHash(desyncDebugData_perCharacterData);
    }

    
    /// <summary>
    /// Unpacks a relayed key event: bits 0 and 1 select down or up, and bits 2 to 7 give the key
    /// id. For example, 13 (binary 1101) gives up_down 1 and key 3, a key-up of key 3. Only 0 means
    /// key-down, so 1, 2 and 3 all count as up. renderCharacter must exist.
    /// </summary>
    public void applyInputRelay(byte dataByte)
    {
        byte up_down = (byte)(dataByte & 3);
        byte keyId = (byte)((dataByte >> 2) & 63);

        if (up_down == 0)
        {// KeyDown
            renderCharacter.inputProxy.queryKeyDown( keyId );
        }
        else // KeyUp
        {
            renderCharacter.inputProxy.queryKeyUp( keyId );
        }
    }

    /// <summary>
    /// Yaw turns the body and pitch turns the fakeCam child. The values are stored even without a
    /// render body.
    /// </summary>
    public void applyRotationRelay(float eulerX, float eulerY)
    {
        this.rotationY = eulerY;
        this.rotationX = eulerX;

        if (renderCharacter != null)
        {
            renderCharacter.transform.rotation = Quaternion.Euler( 0, eulerY, 0 );
            renderCharacter.fakeCam.localRotation = Quaternion.Euler( eulerX, 0, 0 );
        }
    }

    /// <summary>
    /// Only passes the values to the render body; nothing is stored on the character.
    /// </summary>
    public void applyRotationDeltaRelay(float xrot, float yrot)
    {
        if (renderCharacter != null)
        {
            renderCharacter.xRot = xrot;
            renderCharacter.yRot = yrot;
        }
    }

    /// <summary>
    /// Stores position and yaw, then hands both to the render body, which must exist.
    /// </summary>
    public void applyPositionUpdateRelay(Vector3 pos, float eulerY)
    {
        this.position = pos;
        this.rotationY = eulerY;

        renderCharacter.processPositionUpdate(pos, eulerY);
    }

    // Waypoints
    public Dictionary<ulong, Waypoint> getWaypointDict()
    {
        return dict_waypoints;
    }
    
    public Waypoint getWaypointById(ulong id)
    {
        if (dict_waypoints.TryGetValue(id, out Waypoint returnVal))
        {
            return returnVal;
        }
        return null;
    }
    
    /// <summary>
    /// Builds a waypoint from the first three array values and adds it under its id. Dictionary.Add
    /// throws if that id is already present.
    /// </summary>
    internal Waypoint _generateWaypointInternal(int[] position, string description, string colorHexCode)
    {
        Waypoint wptn = new Waypoint(new Vector3Int(position[0], position[1], position[2]), description, colorHexCode);
        dict_waypoints.Add(wptn.id, wptn);

        return wptn;
    }

    /// <summary>
    /// Picks one of the waypoint color codes by remainder; for example, hash 23 with 10 codes picks
    /// index 3. An empty list, an empty code or a code that fails to parse gives black.
    /// </summary>
    public static Color getPlayerColorFromHash(ulong hash)
    {
        string[] colorHexCodes = WaypointFrameManager.getColorHexCodes();
        if (colorHexCodes == null || colorHexCodes.Length == 0) return Color.black;

        ulong idx = hash % (ulong)colorHexCodes.Length;

        string hcCode = colorHexCodes[idx];

        if (!String.IsNullOrEmpty(hcCode))
        {
            // Operation was successful
            if (ColorUtility.TryParseHtmlString(hcCode, out Color parsedColor))
            {
                return parsedColor;
            }
        }

        return Color.black;
    }

    /// <summary>
    /// Clamps mode into 0 to (number of modes − 1) before storing it locally; with 3 modes, 5
    /// becomes 2 and −1 becomes 0. A template with no modes stores 0. The sync event carries mode
    /// as passed, and its handler stores that value without clamping.
    /// </summary>
    public void toggleItemMode(ulong itemTemplateId, int mode)
    {
        if (!clientData.dict_itemModes.ContainsKey(itemTemplateId))
        {
            // Should not accur anymore because character default entries are getting always generated for every item template
            clientData.dict_itemModes.Add(itemTemplateId, 0);
        }

        ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(itemTemplateId);
        if (itemTemplate == null)
        {
            Debug.LogError("Invalid item template. id=" + itemTemplateId);
        }

        clientData.dict_itemModes[itemTemplateId] = Mathf.Min(Mathf.Max(itemTemplate.toggleableModes.Length-1, 0), Mathf.Max(mode, 0));

        GameRoot.addLockstepEvent(new SaveSync_ItemMode(this.usernameHash, itemTemplateId, mode));
    }

    /// <summary>
    /// Returns false with mode 0 for unknown templates and for templates with fewer than two modes.
    /// Otherwise it adds a 0 entry when none exists and returns the stored index.
    /// </summary>
    public bool getItemMode(ulong itemTemplateId, out int itemMode)
    {
        ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(itemTemplateId);

        // This fails on invalid templates or on templates with no modes
        if (itemTemplate == null || itemTemplate.toggleableModes == null || itemTemplate.toggleableModes.Length <= 1)
        {
            itemMode = 0;
            return false;
        }

        if (!clientData.dict_itemModes.ContainsKey(itemTemplateId))
        {
            clientData.dict_itemModes.Add(itemTemplateId, 0);
        }

        itemMode = clientData.dict_itemModes[itemTemplateId];
        return true;
    }

    /// <summary>
    /// Retrieves data about available or set build item drag mode.
    /// Returns false, if build item has no drag modes selectable.
    /// </summary>
    /// <param name="bot"></param>
    /// <param name="dragMode"></param>
    /// <returns></returns>
    public bool getDragMode(BuildableObjectTemplate bot, out int dragMode)
    {
        // A missing entry is created as 0 in clientData only; no sync event is sent.
        if (bot.dragModes.Length == 0)
        {
            dragMode = 0;
            return false;
        }
        else if (!clientData.dict_dragModes.ContainsKey(bot.id))
        {
            clientData.dict_dragModes.Add(bot.id, 0);
        }

        dragMode = clientData.dict_dragModes[bot.id];
        return true;
    }
    /// <summary>
    /// The desync share is just the username hash; the debug parameter is not read.
    /// </summary>
    public ulong getCharacterHash(DesyncDebugData.CharacterData desyncDebugData_perCharacterData)
    {
        return this.usernameHash;
    }

    /// <summary>
    /// Handles interactions that need an action. A beacon whose narrative trigger is not yet set
    /// sends the interaction and the trigger unlock as lockstep events; once the trigger is set,
    /// the weak-beacon message shows instead. For a train vehicle, customData01 of 1 selects the
    /// coupling at index customData02 and decouples it if coupled; an uncoupled coupling only logs.
    /// </summary>
    public void interactableObjectGenericEventCallback(ulong relatedEntityId, int interactableObjectIdx, uint filterIdx, ulong customData01, ulong customData02)
    {
        if (EntityManager.checkForEntityType(relatedEntityId, EntityManager.ENTITY_TYPE_BEACON))
        {
            if (! NarrativeSystem.checkNarrativeTrigger(NarrativeSystem.TRIGGER_CALLED_BEACON) )
            {
                GameRoot.addLockstepEvent(new BuildableObjectInteraction(GameRoot.getClientCharacter().usernameHash, relatedEntityId, interactableObjectIdx));
                GameRoot.addLockstepEvent(new NarrativeSystemUnlockTriggerEvent(GameRoot.getClientCharacter().usernameHash, NarrativeSystem.TRIGGER_CALLED_BEACON));
            }
            else
            {
                // The answering signal is weak and difident
                ErrorMessageSystem.showCharacterErrorMessage(ErrorMessageSystem.ERROR_MSG_ID_BEACON_TOO_WEAK, GameRoot.getClientCharacter(), "", "", false);
            }

            return;
        }
        else if (EntityManager.checkForEntityType(relatedEntityId, EntityManager.ENTITY_TYPE_TRAIN_VEHICLE))
        {
            // It's not possible to call this on a clientOnly entity
            TrainVehicleGO trainVehicleGo = TrainRenderSystem.getTrainVehicleById(relatedEntityId);
            if (trainVehicleGo == null)
            {
                return;
            }

            if (customData01 == 1)
            { 
                // customData02 indexes couplingsGO directly, so it must lie within that array.
                if (trainVehicleGo.couplingsGO[customData02].isCoupled)
                {
                    Debug.Log("decouple!");
                    TrainSystem.trainSystemManager_tryDecoupleTrain(trainVehicleGo.id, (uint)customData02);
                }
                else
                {
                    Debug.Log("couple!");
                }
            }

            return;
        }
    }

    /// <summary>
    /// Opens local UI or moves the local body, depending on the entity type; nothing is sent to
    /// other peers. Unknown types log a warning with the type.
    /// </summary>
    public void interactableObjectNoEventCallback(ulong relatedEntityId, int interactableObjectIdx, uint filterIdx)
    {
        if (EntityManager.checkForEntityType(relatedEntityId, EntityManager.ENTITY_TYPE_STORAGE))
        {
            InventoryFrame.viewStorageModule(relatedEntityId);
        }
        else if (EntityManager.checkForEntityType(relatedEntityId, EntityManager.ENTITY_TYPE_INGO_LOADER_EXPORT))
        {
            LoaderDataSystemControls dsc = new LoaderDataSystemControls();
            DSF_Loader.loaderEntity_modifyDSC( relatedEntityId, IOBool.iotrue, ref dsc );

            // The filter frame opens when no data cable is connected or when the filter override
            // is off. Otherwise a warning popup says the data system controls the filter.
            if ((byte)BuildableEntity.buildableEntity_hasAnyDataCableConnected(relatedEntityId) == 0 || (byte)dsc.filterOverrideEnabled == 0)
            {
                ItemFilterFrame.showFrame(relatedEntityId, ItemFilterFrame.eItemFilterFrameMode.ItemTemplateFilter, filterIdx);
            }
            else
            {
                GlobalStateManager.createPopupErrorMessage(PoMgr._po("LOADER_FILTER_DCS_CONTROLLED", "Filter is currently controlled by data system."), PopupErrorMessage.PopupErrorMessageType.Warning);
            }
        }
        else if (EntityManager.checkForEntityType(relatedEntityId, EntityManager.ENTITY_TYPE_ASSEMBLY_LINE_MULTI))
        {
            ItemFilterFrame.showFrame(relatedEntityId, ItemFilterFrame.eItemFilterFrameMode.ElementTemplateFilter, filterIdx);
        }
        else if (EntityManager.checkForEntityType(relatedEntityId, EntityManager.ENTITY_TYPE_OVERFLOW_PORT))
        {
            ItemFilterFrame.showFrame(relatedEntityId, ItemFilterFrame.eItemFilterFrameMode.IOFBFilter, filterIdx);
        }
        else if (EntityManager.checkForEntityType(relatedEntityId, EntityManager.ENTITY_TYPE_SIGN))
        {
            SignSetTextFrame.toggleFrame(relatedEntityId);
        }
        else if (EntityManager.checkForEntityType(relatedEntityId, EntityManager.ENTITY_TYPE_ELEVATOR_MAIN))
        {
            // Move the characterGO when the elevator has arrived 
            if (!BuildingManager.tryGetElevatorCabin(relatedEntityId, out ElevatorCabinGO cabinGo))
            {
                return;
            }

            RenderCharacter clientCharacter = GameRoot.getClientRenderCharacter();
            if (clientCharacter == null)
            {
                return;
            }

            // Places the local character 0.2 units above the cabin, setting both the data position
            // and the body transform.
            Vector3 tArg = cabinGo.cabinObject.transform.position + new Vector3(0, 0.2f, 0);
            clientCharacter.relatedCharacter.position = tArg;
            clientCharacter.transform.position = tArg;
            
            return;
        }
        else if (EntityManager.checkForEntityType(relatedEntityId, EntityManager.ENTITY_TYPE_TRAIN_VEHICLE))
        {
            // Nothing to open for train vehicles
        }
        else if (EntityManager.checkForEntityType(relatedEntityId, EntityManager.ENTITY_TYPE_COSMETIC_MOD_STATION))
        {
            SkinSelectionFrame.showFrame();
        }
        else
        {
            Debug.LogWarning("MISSING IMPLEMENTATION! (" + EntityManager.getTypeFromEntityId(relatedEntityId) + ")");
        }
    }

    /// <summary>
    /// Scales recipe.timeMs by 10000 and divides in fixed point by
    /// FPM_CHARACTER_RECIPE_CRAFTING_DIVISOR. The result is multiplied by 10000 minus the speed
    /// decrement percentage divided by 100, then divided by 10000 and truncated to int. The integer
    /// division happens first in that factor, so a decrement of 2000 gives 10000 − 20 = 9980. The
    /// character parameter is not read.
    /// </summary>
    public static int getCraftingTimeForRecipeInMs(Character character, CraftingRecipe recipe)
    {
        return (int)(FixedPointMath.fpm_mul_r(FixedPointMath.fpm_div(recipe.timeMs * 10000, FPM_CHARACTER_RECIPE_CRAFTING_DIVISOR), 10000 - CharacterManager.getCharacterCraftingSpeedDecrementPercentage() / 100) / 10000);
    }

    /// <summary>
    /// Returns the stored skin for the group if its template still exists, otherwise the group's
    /// default skin. A null group gives null.
    /// </summary>
    public SkinTemplate getSkinTemplateForSkinGroup(SkinGroupTemplate skinGroup)
    {
        if (skinGroup == null)
        {
            return null;
        }

        if (dict_selectedSkinPerSkinGroup.TryGetValue(skinGroup.id, out ulong skinId))
        {
            var skin = ItemTemplateManager.getSkinTemplate(skinId);
            if (skin != null)
            {
                return skin;
            }
        }

        return skinGroup.defaultSkinTemplate;
    }

    /// <summary>
    /// Returns the stored variation only when it indexes the skin's variation array. For example, a
    /// stored 4 with 3 variations gives 0.
    /// </summary>
    public uint getColorVariantForSkinTemplate(SkinTemplate skinTemplate)
    {
        if (dict_selectedSkinColorPerSkin.TryGetValue(skinTemplate.id, out uint variant))
        {
            if (skinTemplate.array_skinColorVariations.Length > variant)
                return variant;
        }

        return 0;
    }

    /// <summary>
    /// Returns the stored index with no range check, or 0 if none is stored.
    /// </summary>
    public uint getColorTintIndexForSkinTemplate(SkinTemplate skinTemplate)
    {
        if (!dict_selectedSkinColorPerSkin.TryGetValue(skinTemplate.id, out uint variant))
        {
            variant = 0u;
        }

        return variant;
    }

    /// <summary>
    /// Resolves the tint of the selected variation. A variation marked as a reference takes the
    /// tint of whatever skin is selected for the referenced group, recursively. An index beyond the
    /// array logs a warning and gives Color.clear.
    /// </summary>
    public Color getColorTintForSkinTemplate(SkinTemplate skinTemplate)
    {
        if (!dict_selectedSkinColorPerSkin.TryGetValue(skinTemplate.id, out uint variant))
        {
            variant = 0u;
        }

        if (skinTemplate.array_skinColorVariations.Length > variant)
        {
            if (skinTemplate.array_skinColorVariations[variant].isReference)
            {
                var refSkin = getSkinTemplateForSkinGroup(skinTemplate.array_skinColorVariations[variant].referencedSkinGroup);
                return getColorTintForSkinTemplate(refSkin);
            }
            else
            {
                return skinTemplate.array_skinColorVariations[variant].color;
            }
        }

        Debug.LogWarning("Character.getColorTintForSkinTemplate: reached end of method with " + skinTemplate.identifier);

        return Color.clear;
    }


    #region Option Loading / Saving

    /// <summary>
    /// Fills saveSyncData from the save, repairing old or invalid entries. It then copies
    /// saveSyncData into clientData so both start equal, and finally restores waypoints and skins.
    /// </summary>
    private void initFromSavegame( CubeSavegame.CharacterData data )
    {
        this.username = data.username;
        this.usernameHash = (ulong)data.usernameHash;
        this.lastSetPlatformId = data.lastSetPlatformId;
        this.position = new Vector3( data.pos[0], data.pos[1], data.pos[2] );
        this.rotationY = data.rotY;
        this.inventoryId = data.inventoryId;

        this.set_mutedCharacters = data.set_mutedCharacters;

        this.saveSyncData.spotlightEnabled = data.spotlightEnabled;
        this.saveSyncData.isJetpackActive = data.isJetpackActive;
        this.saveSyncData.preConsumedFuel_kj = data.preConsumedFuel_kj;
        this.saveSyncData.autoClimbMode = data.autoClimbMode;

        this.saveSyncData.hotkeyBar_currentBarIdx = data.hotkeyBar_currentBarIdx;
        // Older savegames only store a single hotkey bar
        if (data.hotkeyBar_slots.Length == Character.HOTKEYBAR_SLOT_COUNT)
        {
            // A flat array of exactly 10 entries is a single bar and goes into bar 0.
            for (uint i = 0; i < HOTKEYBAR_SLOT_COUNT; i++)
            {
                this.saveSyncData.hotkeyBar_slots[0, i] = (ulong)data.hotkeyBar_slots[i];
            }
        }
        else
        {
            for (uint i = 0; i < HOTKEYBAR_SLOT_COUNT; i++)
            {
                for (uint j = 0; j < HOTKEYBAR_SLOT_COUNT; j++)
                {
                    // Otherwise the array is read row by row: entry i*10 + j is bar i, slot j, so
                    // index 25 is bar 2, slot 5. The array must hold at least 100 entries.
                    this.saveSyncData.hotkeyBar_slots[i, j] = (ulong)data.hotkeyBar_slots[(i * HOTKEYBAR_SLOT_COUNT) + j];
                }
            }
        }

        foreach (var entry in data.dict_itemModes)
        {
            // For older savegames - just reset item modes for non existing or saved out of range modes
            int itemModeArrayLen = 0;
            ItemTemplate it = ItemTemplateManager.getItemTemplate((ulong)entry.Key);
            if (it != null)
            {
                if (it.toggleableModes != null && it.toggleableModes.Length > 0)
                {
                    // itemModeArrayLen becomes the highest valid index; with 3 modes, a saved 4 is
                    // reduced to 2. Unknown templates and templates without modes keep 0, so their
                    // entries are stored as 0 at most.
                    itemModeArrayLen = it.toggleableModes.Length - 1;
                }

                if (itemModeArrayLen < entry.Value)
                {
                    Debug.Log("Character loading invalid item mode for " + it.identifier + ", is " + entry.Value + ", resetting.");
                }
            }

            // Mathf.Min only lowers values that are too large; a negative saved value is kept.
            this.saveSyncData.dict_itemModes.Add((ulong)entry.Key, Mathf.Min(itemModeArrayLen, entry.Value));
        }

        foreach (var entry in data.dict_dragModes)
        {
            this.saveSyncData.dict_dragModes.Add( entry.Key, entry.Value );
        }

        this.saveSyncData.handheld_mouseDown = data.handheld_mouseDown;

        this.saveSyncData.miningHitState = data.miningHitState;
        this.saveSyncData.miningHitPoint.x = data.miningHitPoint[0];
        this.saveSyncData.miningHitPoint.y = data.miningHitPoint[1];
        this.saveSyncData.miningHitPoint.z = data.miningHitPoint[2];
        
        this.saveSyncData.miningHitNormal.x = data.miningHitNormal[0];
        this.saveSyncData.miningHitNormal.y = data.miningHitNormal[1];
        this.saveSyncData.miningHitNormal.z = data.miningHitNormal[2];

        this.saveSyncData.miningTargetId = (ulong)data.miningTargetId;
        this.saveSyncData.miningTargetType = (uint)data.miningTargetType;

        this.saveSyncData.toggleSprint = data.toggleSprint;
        // Id 0 means nothing is equipped. An id without a template also gives null.
        this.saveSyncData.setEquippedItemTemplateFromSaveSyncEvent( data.equippedItemTemplateId == 0 ? null : ItemTemplateManager.getItemTemplate(data.equippedItemTemplateId) );

        // An out-of-range mode is dropped by the setter, which leaves the default 0.
        this.saveSyncData.setEquipmentModeFromSaveSyncEvent(data.equipmentMode);

        // Validate unlocks and read messages, discard if invalid. This may happen due to code changes.
        foreach (var entry in data.list_unlockedInfoDbMessages)
        {
            // Unknown pages, and pages not of per-character type, are skipped with a warning. Read
            // pages further down are taken without checks.
            InfoDatabaseTemplate idt = ItemTemplateManager.getInfoDbTemplate(entry);
            if (idt == null)
            {
                Debug.LogWarning("Invalid info db message in character/data.list_unlockedInfoDbMessages, discarding!");
                continue;
            }
            if (idt.infoPageType != InfoDatabaseTemplate.InfoPageType.PerCharacter)
            {
                Debug.LogWarning("Non-PerCharacter info db message in character/data.list_unlockedInfoDbMessages, discarding!");
                continue;
            }

            this.saveSyncData.hs_unlockedInfoDatabaseMessages.Add(entry);
        }

        foreach (var entry in data.list_readInfoDbPages)
        {
            this.saveSyncData.hs_readInfoDbPages.Add(entry);
        }

        saveSyncData.colorSystemIdGenerator = data.colorSystemIdGenerator;
        saveSyncData.lastSelectedColor = data.lastSetColorToolColor;
        foreach (CubeSavegame.CharacterData.ColorEntry ce in data.list_customColors)
        {
            // Saved colors hold only r, g and b. Unity's three-argument Color constructor gives
            // the restored color full alpha.
            saveSyncData.list_colorEntries_custom.Add(new ClientData.ColorEntry(ce.id, ce.title, new Color(ce.r, ce.g, ce.b)));
        }

        this.saveSyncData.hs_seenRecipes = new HashSet<ulong>(data.list_seenRecipes);

        // Camera Tool Data
        this.saveSyncData.cameraToolData.initFromSavegame(data.cameraToolData);

        // Set rest of clientDataStuff
        this.clientData.spotlightEnabled = this.saveSyncData.spotlightEnabled;
        // clientData is copied from saveSyncData rather than from the save, so it also receives
        // the repaired values.
        this.clientData.isJetpackActive = this.saveSyncData.isJetpackActive;
        this.clientData.preConsumedFuel_kj = this.saveSyncData.preConsumedFuel_kj;
        this.clientData.autoClimbMode = this.saveSyncData.autoClimbMode;

        this.clientData.hotkeyBar_currentBarIdx = this.saveSyncData.hotkeyBar_currentBarIdx;
        for (uint i = 0; i < HOTKEYBAR_SLOT_COUNT; i++)
        {
            for (uint j = 0; j < HOTKEYBAR_SLOT_COUNT; j++)
            {
                this.clientData.hotkeyBar_slots[i, j] = this.saveSyncData.hotkeyBar_slots[i, j];
            }
        }

        foreach (var entry in this.saveSyncData.dict_itemModes)
        {
            // clientData starts empty here, so Add meets no duplicate keys.
            this.clientData.dict_itemModes.Add( entry.Key, entry.Value );
        }

        foreach (var entry in this.saveSyncData.dict_dragModes)
        {
            this.clientData.dict_dragModes.Add( entry.Key, entry.Value );
        }

        this.clientData.handheld_mouseDown = this.saveSyncData.handheld_mouseDown;

        this.clientData.miningHitState = this.saveSyncData.miningHitState;
        this.clientData.miningHitPoint = this.saveSyncData.miningHitPoint;
        this.clientData.miningHitNormal = this.saveSyncData.miningHitNormal;
        this.clientData.miningTargetId = this.saveSyncData.miningTargetId;
        this.clientData.miningTargetType = this.saveSyncData.miningTargetType;

        this.clientData.toggleSprint = this.saveSyncData.toggleSprint;
        this.clientData.setEquippedItemTemplateFromSaveSyncEvent( this.saveSyncData.getEquippedItemTemplate() );
        this.clientData.setEquipmentModeFromSaveSyncEvent( this.saveSyncData.getEquipmentMode() );

        foreach ( ulong entry in this.saveSyncData.hs_unlockedInfoDatabaseMessages )
        {
            this.clientData.hs_unlockedInfoDatabaseMessages.Add( entry );
        }

        foreach (ulong entry in this.saveSyncData.hs_readInfoDbPages)
        {
            this.clientData.hs_readInfoDbPages.Add(entry);
        }

        clientData.colorSystemIdGenerator = saveSyncData.colorSystemIdGenerator;
        clientData.lastSelectedColor = saveSyncData.lastSelectedColor;
        foreach (ClientData.ColorEntry ce in saveSyncData.list_colorEntries_custom)
        {
            // New ColorEntry objects are created, so editing one copy's entries does not change
            // the other's.
            clientData.list_colorEntries_custom.Add(new ClientData.ColorEntry(ce.id, ce.title, ce.color));
        }
        this.clientData.hs_seenRecipes = new HashSet<ulong>(this.saveSyncData.hs_seenRecipes);

        // Camera Tool Data
        this.clientData.cameraToolData.copyFrom(this.saveSyncData.cameraToolData, true);

        // Waypoint data
        this.displayWaypointsAtHud = data.waypointManagerData.displayWaypointsAtHud;
        this.displayWaypointsAtMap = data.waypointManagerData.displayWaypointsAtMap;
        foreach (CubeSavegame.CharacterData.WaypointData wptn in data.waypointManagerData.list_waypoints)
        {
            // Waypoints are keyed by their saved id, converted to ulong.
            dict_waypoints.Add((ulong)wptn.id, new Waypoint(wptn));
        }
        
        // Skins
        foreach (var entry in data.dict_selectedSkinPerSkinGroup)
            this.dict_selectedSkinPerSkinGroup.Add(entry.Key, entry.Value);

        foreach (var entry in data.dict_selectedSkinColorPerSkin)
            this.dict_selectedSkinColorPerSkin.Add(entry.Key, entry.Value);

    }

    /// <summary>
    /// Builds the savegame form from saveSyncData and the character's own fields. clientData is not
    /// saved, so local changes reach the save only through SaveSync events. isForServerJoin is not
    /// read.
    /// </summary>
    public CubeSavegame.CharacterData toSavegame( bool isForServerJoin )
    {
        CubeSavegame.CharacterData data = new CubeSavegame.CharacterData();
        data.username = this.username;
        data.usernameHash = (long)this.usernameHash;
        data.lastSetPlatformId = this.lastSetPlatformId;
        data.pos[0] = this.position.x;
        data.pos[1] = this.position.y;
        data.pos[2] = this.position.z;
        data.rotY = this.rotationY;
        data.inventoryId = this.inventoryId;

        data.set_mutedCharacters = this.set_mutedCharacters;

        data.spotlightEnabled = this.saveSyncData.spotlightEnabled;
        data.isJetpackActive = this.saveSyncData.isJetpackActive;
        data.preConsumedFuel_kj = this.saveSyncData.preConsumedFuel_kj;
        data.autoClimbMode = this.saveSyncData.autoClimbMode;

        data.hotkeyBar_currentBarIdx = this.saveSyncData.hotkeyBar_currentBarIdx;

        // Writes all ten bars row by row at index i*10 + j. initFromSavegame reads this layout
        // whenever the array length is not 10.
        for (uint i = 0; i < HOTKEYBAR_SLOT_COUNT; i++)
        {
            for (uint j = 0; j < HOTKEYBAR_SLOT_COUNT; j++)
            {
                data.hotkeyBar_slots[(i * HOTKEYBAR_SLOT_COUNT) + j] = (long)this.saveSyncData.hotkeyBar_slots[i, j];
            }
        }

        foreach (var entry in this.saveSyncData.dict_itemModes)
        {
            data.dict_itemModes.Add( (long)entry.Key, entry.Value );
        }

        foreach (var entry in this.saveSyncData.dict_dragModes)
        {
            data.dict_dragModes.Add( entry.Key, entry.Value );
        }

        data.handheld_mouseDown = this.saveSyncData.handheld_mouseDown;

        data.miningHitState = this.saveSyncData.miningHitState;
        data.miningHitPoint[0] = this.saveSyncData.miningHitPoint.x;
        data.miningHitPoint[1] = this.saveSyncData.miningHitPoint.y;
        data.miningHitPoint[2] = this.saveSyncData.miningHitPoint.z;
        
        data.miningHitNormal[0] = this.saveSyncData.miningHitNormal.x;
        data.miningHitNormal[1] = this.saveSyncData.miningHitNormal.y;
        data.miningHitNormal[2] = this.saveSyncData.miningHitNormal.z;

        data.miningTargetId = (long)this.saveSyncData.miningTargetId;
        data.miningTargetType = (int)this.saveSyncData.miningTargetType;

        data.toggleSprint = this.saveSyncData.toggleSprint;
        // Stored as the template id, with 0 for none.
        data.equippedItemTemplateId = this.saveSyncData.getEquippedItemTemplate() == null ? 0 : this.saveSyncData.getEquippedItemTemplate().id;

        data.equipmentMode = this.saveSyncData.getEquipmentMode();

        foreach (ulong entry in this.saveSyncData.hs_unlockedInfoDatabaseMessages)
        {
            data.list_unlockedInfoDbMessages.Add(entry);
        }

        foreach (ulong entry in this.saveSyncData.hs_readInfoDbPages)
        {
            data.list_readInfoDbPages.Add(entry);
        }

        data.lastSetColorToolColor = saveSyncData.lastSelectedColor;
        data.colorSystemIdGenerator = saveSyncData.colorSystemIdGenerator;
        foreach (ClientData.ColorEntry ce in saveSyncData.list_colorEntries_custom)
        {
            // Only r, g and b are written; alpha is not kept.
            data.list_customColors.Add(new CubeSavegame.CharacterData.ColorEntry(ce.id, ce.title, ce.color.r, ce.color.g, ce.color.b));
        }

        data.list_seenRecipes = new List<ulong>(this.saveSyncData.hs_seenRecipes);

        // Waypoint data
        data.waypointManagerData.displayWaypointsAtHud = displayWaypointsAtHud;
        data.waypointManagerData.displayWaypointsAtMap = displayWaypointsAtMap;
        // Each waypoint converts itself to its savegame form.
        foreach (Waypoint wptn in dict_waypoints.Values)
        {
            data.waypointManagerData.list_waypoints.Add(wptn.toSavegame());
        }

        foreach (var entry in dict_selectedSkinPerSkinGroup)
            data.dict_selectedSkinPerSkinGroup.Add(entry.Key, entry.Value);

        foreach (var entry in dict_selectedSkinColorPerSkin)
            data.dict_selectedSkinColorPerSkin.Add(entry.Key, entry.Value);

        // Camera tool data
        data.cameraToolData = this.saveSyncData.cameraToolData.toSavegame();

        return data;
    }

    #endregion
}
