/*
 * Lockstep event that places one buildable for a character. processEvent checks the character,
 * item template, inventory, research unlock and native placement validity. It then removes the
 * items and constructs the entity natively. Building parts and terrain blocks also refresh the
 * visuals of every chunk touched, with a one-cell margin. Other buildables can receive pasted
 * config and data-system settings, pole bookkeeping and an immediate pole connection. Remote
 * players' builds get a local placeholder and sound; the local player's own placeholder id is
 * reused.
 */
using MessagePack;
using System.Collections.Generic;
using UnityEngine;

[MessagePackObject(false)]
public class BuildEntityEvent : GameRoot.LockstepEvent
{
	/// <summary>
	/// One set shared by every instance, reused to collect unique chunk ids. It is cleared before
	/// and after each use, so it never carries ids between calls.
	/// </summary>
	private static HashSet<ulong> hashSet_chunksToUpdate = new HashSet<ulong>();

	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong itemTemplateId;

	[Key(2)]
	public int itemMode;

	/// <summary>
	/// Build position as x, y, z, stored as an array for serialization.
	/// </summary>
	[Key(3)]
	public int[] worldBuildPos = new int[3];

	[Key(4)]
	public int orientationY;

	[Key(5)]
	public Quaternion orientationUnlocked;

	[Key(6)]
	public int requiredItems;

	[Key(7)]
	public int clientPlaceholderId;

	[Key(8)]
	public bool playSound;

	[Key(9)]
	public ulong additionalData_ulong_01;

	[Key(10)]
	public ulong additionalData_ulong_02;

	[Key(11)]
	public bool usePasteConfigSettings;

	[Key(12)]
	public ulong pasteConfigSettings_01;

	[Key(13)]
	public ulong pasteConfigSettings_02;

	/// <summary>
	/// Starts empty rather than null, so the Length checks in processEvent hold when no data was
	/// given.
	/// </summary>
	[Key(14)]
	public byte[] dcsData = new byte[0];

	/// <summary>
	/// Convenience constructor for creating events locally. A null or empty dcsData leaves the
	/// empty array; otherwise the bytes are copied, so later changes to the caller's array do not
	/// reach the event.
	/// </summary>
	public BuildEntityEvent(ulong characterHash, ulong itemTemplateId, int itemMode, Vector3Int worldBuildPosV3, int orientationY, Quaternion orientationUnlocked, int requiredItems, int clientPlaceholderId, bool playSound, ulong additionalData_ulong_01 = 0uL, ulong additionalData_ulong_02 = 0uL, bool usePasteConfigSettings = false, ulong pasteConfigSettings_01 = 0uL, ulong pasteConfigSettings_02 = 0uL, byte[] dcsData = null)
	{
		this.characterHash = characterHash;
		this.itemTemplateId = itemTemplateId;
		this.itemMode = itemMode;
		worldBuildPos[0] = worldBuildPosV3.x;
		worldBuildPos[1] = worldBuildPosV3.y;
		worldBuildPos[2] = worldBuildPosV3.z;
		this.orientationY = orientationY;
		this.orientationUnlocked = orientationUnlocked;
		this.requiredItems = requiredItems;
		this.clientPlaceholderId = clientPlaceholderId;
		this.playSound = playSound;
		this.additionalData_ulong_01 = additionalData_ulong_01;
		this.additionalData_ulong_02 = additionalData_ulong_02;
		this.usePasteConfigSettings = usePasteConfigSettings;
		this.pasteConfigSettings_01 = pasteConfigSettings_01;
		this.pasteConfigSettings_02 = pasteConfigSettings_02;
		if (dcsData != null && dcsData.Length != 0)
		{
			this.dcsData = new byte[dcsData.Length];
			System.Array.Copy(dcsData, this.dcsData, dcsData.Length);
		}
	}

	/// <summary>
	/// Used when deserializing. It copies the three coordinates into the event's own array rather
	/// than keeping the given one, and expects worldBuildPos to hold at least three elements.
	/// </summary>
	[SerializationConstructor]
	public BuildEntityEvent(ulong characterHash, ulong itemTemplateId, int itemMode, int[] worldBuildPos, int orientationY, Quaternion orientationUnlocked, int requiredItems, int clientPlaceholderId, bool playSound, ulong additionalData_ulong_01, ulong additionalData_ulong_02, bool usePasteConfigSettings, ulong pasteConfigSettings_01, ulong pasteConfigSettings_02)
	{
		this.characterHash = characterHash;
		this.itemTemplateId = itemTemplateId;
		this.itemMode = itemMode;
		this.worldBuildPos[0] = worldBuildPos[0];
		this.worldBuildPos[1] = worldBuildPos[1];
		this.worldBuildPos[2] = worldBuildPos[2];
		this.orientationY = orientationY;
		this.orientationUnlocked = orientationUnlocked;
		this.requiredItems = requiredItems;
		this.clientPlaceholderId = clientPlaceholderId;
		this.playSound = playSound;
		this.additionalData_ulong_01 = additionalData_ulong_01;
		this.additionalData_ulong_02 = additionalData_ulong_02;
		this.usePasteConfigSettings = usePasteConfigSettings;
		this.pasteConfigSettings_01 = pasteConfigSettings_01;
		this.pasteConfigSettings_02 = pasteConfigSettings_02;
	}

	public override void processEvent()
	{
		// A missing character or item template drops the event with a warning and no placeholder
		// cleanup.
		Character byUsernameHash = CharacterManager.getByUsernameHash(characterHash);
		if (byUsernameHash == null)
		{
			UnityEngine.Debug.LogWarning("BuildEntityEvent: character not found.");
			return;
		}
		ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(itemTemplateId);
		if (itemTemplate == null)
		{
			UnityEngine.Debug.LogWarning("BuildEntityEvent: itemTemplate not found.");
			return;
		}
		// When the character lacks requiredItems of this item, the client placeholder is cancelled
		// and nothing is built.
		if (InventoryManager.inventoryManager_hasItem(byUsernameHash.inventoryId, itemTemplate.id, (uint)requiredItems, IOBool.iofalse) == IOBool.iofalse)
		{
			BuildingManager.client_placeholderCancel(characterHash, clientPlaceholderId);
			return;
		}
		v3i v3i = new v3i(worldBuildPos[0], worldBuildPos[1], worldBuildPos[2]);
		BuildableObjectTemplate buildableObjectTemplate = itemTemplate.getBuildableObjectTemplate(itemMode);
		// Modules locked behind unfinished research are rejected unless debug mode is on.
		if (buildableObjectTemplate.isModularBuilding && buildableObjectTemplate.modularBuildingModule_unlockedByResearchTemplate != null && !buildableObjectTemplate.modularBuildingModule_unlockedByResearchTemplate.isResearched() && !GameRoot.IsDebugMode)
		{
			UnityEngine.Debug.LogWarning("BuildEntityEvent: trying to build module that is not yet researched, should have been prevented by ui.");
			return;
		}
		byte playerAlreadyBuilt = 0;
		// The native validation decides whether this position and orientation can be built. On
		// failure, cleanup happens only on the client that owns this character.
		if (BuildingManager.buildingManager_validateConstruction_buildableEntityWrapper(v3i, (byte)orientationY, orientationUnlocked, buildableObjectTemplate.id, ref playerAlreadyBuilt) == IOBool.iofalse)
		{
			if (byUsernameHash.sessionOnly_isClientCharacter)
			{
				BuildingManager.client_placeholderCancel(characterHash, clientPlaceholderId);
				// A pending placeholder demolition under the same id is undone as well; building
				// parts also drop their terrain-removal placeholder.
				if (BuildingManager.dict_activePlaceholderDemolitions.TryGetValue(clientPlaceholderId, out var value))
				{
					if (buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.BuildingPart)
					{
						ChunkManager.chunks_removeTerrainRemovalPlaceholder_BuildingParts(value.blockPatchPlaceholderId);
						BuildingManager.client_removePlaceholder(value.fadeOutPlaceholderId);
					}
					else
					{
						BuildingManager.client_removePlaceholder(value.fadeOutPlaceholderId);
					}
					BuildingManager.dict_activePlaceholderDemolitions.Remove(clientPlaceholderId);
				}
			}
			return;
		}
		// Items are removed only after every check has passed, so a rejected build costs nothing.
		InventoryManager.inventoryManager_tryRemoveItem(byUsernameHash.inventoryId, itemTemplate.id, (uint)requiredItems, IOBool.iofalse);
		Vector3Int vector3Int;
		// Footprint size comes from the fixed Y orientation, or from the free rotation for
		// templates that can tilt around X.
		if (!buildableObjectTemplate.canBeRotatedAroundXAxis)
		{
			BuildingManager.getWidthFromOrientation(buildableObjectTemplate.size, (BuildingManager.BuildOrientation)orientationY, out var X, out var Y, out var Z);
			vector3Int = new Vector3Int(X, Y, Z);
		}
		else
		{
			BuildingManager.getWidthFromUnlockedOrientation(buildableObjectTemplate, orientationUnlocked, out var outX, out var outY, out var outZ);
			vector3Int = new Vector3Int(outX, outY, outZ);
		}
		// Building parts and terrain blocks take a separate path: they are constructed with
		// identity rotation and refresh the surrounding chunks.
		if (buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.BuildingPart || buildableObjectTemplate.type == BuildableObjectTemplate.BuildableObjectType.TerrainBlock)
		{
			Character clientCharacter = GameRoot.getClientCharacter();
			// Only other players' builds get a placeholder and sound here; the builder already has
			// its own.
			if (clientCharacter == null || clientCharacter.usernameHash != characterHash)
			{
				BuildingManager.createPlaceholder(v3i, orientationY, orientationUnlocked, buildableObjectTemplate, vector3Int, itemMode, additionalData_ulong_01);
				if (playSound)
				{
					if (buildableObjectTemplate.audioClip_customBuildSound == null)
					{
						AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_placingObjects, new UnityEngine.Vector3((float)worldBuildPos[0], (float)worldBuildPos[1], (float)worldBuildPos[2]));
					}
					else
					{
						AudioManager.playSoundEffectAtPosition(buildableObjectTemplate.audioClip_customBuildSound, new UnityEngine.Vector3((float)worldBuildPos[0], (float)worldBuildPos[1], (float)worldBuildPos[2]));
					}
				}
			}
			BuildingManager.buildingManager_constructBuildableWrapper(new v3i(new Vector3Int(v3i.x, v3i.y, v3i.z)), buildableObjectTemplate.id, itemMode, (byte)orientationY, UnityEngine.Quaternion.identity, clientPlaceholderId, additionalData_ulong_01);
			hashSet_chunksToUpdate.Clear();
			// Each axis runs from -1 to size inclusive, adding one cell of margin on every side.
			// For a 1x1x1 part that is -1..1 on each axis, 27 cells, and the set keeps each chunk
			// id once.
			for (int i = -1; i <= vector3Int.y; i++)
			{
				for (int j = -1; j <= vector3Int.z; j++)
				{
					for (int k = -1; k <= vector3Int.x; k++)
					{
						ChunkManager.getTerrainDataForWorldCoord(new Vector3Int(v3i.x + k, v3i.y + i, v3i.z + j), out var chunk, out var _);
						hashSet_chunksToUpdate.Add(chunk.chunkId);
					}
				}
			}
			foreach (ulong item in hashSet_chunksToUpdate)
			{
				ChunkManager.flagChunkVisualsAsDirty(item, refreshMesh: true, refreshLighting: true);
			}
			hashSet_chunksToUpdate.Clear();
			return;
		}
		// Other buildables keep the client's placeholder id for the local player. For a remote
		// player on a non-dedicated instance, the id of a newly created placeholder replaces it. A
		// dedicated server creates no placeholder and passes the original id.
		int placeholderId = clientPlaceholderId;
		Character clientCharacter2 = GameRoot.getClientCharacter();
		if (clientCharacter2 == null || clientCharacter2.usernameHash != characterHash)
		{
			if (!GlobalStateManager.isDedicatedServer)
			{
				var buildPlaceholder = BuildingManager.createPlaceholder(v3i, orientationY, orientationUnlocked, buildableObjectTemplate, vector3Int, itemMode, additionalData_ulong_01);
				placeholderId = buildPlaceholder.placeholderId;
				if (playSound)
				{
					if (buildableObjectTemplate.audioClip_customBuildSound == null)
					{
						AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_placingObjects, new UnityEngine.Vector3((float)worldBuildPos[0], (float)worldBuildPos[1], (float)worldBuildPos[2]));
					}
					else
					{
						AudioManager.playSoundEffectAtPosition(buildableObjectTemplate.audioClip_customBuildSound, new UnityEngine.Vector3((float)worldBuildPos[0], (float)worldBuildPos[1], (float)worldBuildPos[2]));
					}
				}
			}
		}
		// Paste settings go to the native constructor only when usePasteConfigSettings is set.
		ulong entityId = BuildingManager.buildingManager_constructBuildableWrapper(new v3i(v3i), buildableObjectTemplate.id, itemMode, (byte)orientationY, orientationUnlocked, placeholderId, additionalData_ulong_01, usePasteConfigSettings ? IOBool.iotrue : IOBool.iofalse, pasteConfigSettings_01, pasteConfigSettings_02);
		// Data-system controls are applied only with paste settings on, non-empty data and a
		// template that has a data system manager.
		if (usePasteConfigSettings && dcsData.Length != 0 && buildableObjectTemplate.hasDataSystemManager)
		{
			SetDataSystemControlsEvent.applyDCS(entityId, buildableObjectTemplate.type, dcsData, buildableObjectTemplate.id);
		}
		// The remaining steps run only when the new entity is of type 28.
		if (!EntityManager.checkForEntityType(entityId, 28uL))
		{
			return;
		}
		// When the local player built it while holding a handheld cable tool, the new entity is
		// remembered as the last built pole.
		if (clientCharacter2 != null && clientCharacter2.usernameHash == characterHash)
		{
			ItemTemplate equippedItemTemplate = clientCharacter2.clientData.getEquippedItemTemplate();
			if (equippedItemTemplate != null && equippedItemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.HANDHELD) && equippedItemTemplate.handheldSubType.HasFlagNonAlloc(ItemTemplate.HandheldSubType.CABLE_TOOL))
			{
				byUsernameHash.clientData.lastBuiltPoleId = entityId;
			}
		}
		// When both ids are non-zero, a pole connection event is processed at once, inline, with
		// the new entity id.
		if (additionalData_ulong_01 != 0L && additionalData_ulong_02 != 0L)
		{
			new PoleConnectionEvent(byUsernameHash.usernameHash, additionalData_ulong_01, additionalData_ulong_02, entityId).processEvent();
		}
	}
}
