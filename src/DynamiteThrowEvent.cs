/*
 * Lockstep event for throwing one dynamite charge. processEvent resolves the thrower and template,
 * then removes one of that item from the thrower's inventory; if the removal returns 0, nothing
 * else happens. Positions and force travel as fixed-point longs scaled by 10000 and are turned
 * back into floats. Other clients that can see the starting chunk spawn a physics-driven
 * GameObject and file it under genericPlaceholderId, which DynamiteLandingEvent later uses to
 * remove it.
 */
using static FixedPointMath;
using MessagePack;
using UnityEngine;

[MessagePackObject()]
public class DynamiteThrowEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public long positionX;

	[Key(2)]
	public long positionY;

	[Key(3)]
	public long positionZ;

	[Key(4)]
	public long appliedForceX;

	[Key(5)]
	public long appliedForceY;

	[Key(6)]
	public long appliedForceZ;

	[Key(7)]
	public ulong relatedItemTemplateId;

	/// <summary>
	/// Passed through unchanged to the flying GameObject's throw setup.
	/// </summary>
	[Key(8)]
	public long characterCameraEulerAngleX;

	[Key(9)]
	public ulong genericPlaceholderId;

	public DynamiteThrowEvent(ulong characterHash, long positionX, long positionY, long positionZ, long appliedForceX, long appliedForceY, long appliedForceZ, ulong relatedItemTemplateId, long characterCameraEulerAngleX, ulong genericPlaceholderId)
	{
		this.characterHash = characterHash;
		this.positionX = positionX;
		this.positionY = positionY;
		this.positionZ = positionZ;
		this.appliedForceX = appliedForceX;
		this.appliedForceY = appliedForceY;
		this.appliedForceZ = appliedForceZ;
		this.relatedItemTemplateId = relatedItemTemplateId;
		this.characterCameraEulerAngleX = characterCameraEulerAngleX;
		this.genericPlaceholderId = genericPlaceholderId;
	}

	public override void processEvent()
	{
		Character byUsernameHash = CharacterManager.getByUsernameHash(characterHash);
		if (byUsernameHash == null)
		{
			Debug.LogWarning("DynamiteThrowEvent: missing character, hash: " + characterHash);
			return;
		}
		ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(relatedItemTemplateId);
		if (itemTemplate == null)
		{
			Debug.LogWarning("DynamiteLandingEvent: invalid itemTemplate id: " + relatedItemTemplateId);
		}
		else if (InventoryManager.inventoryManager_tryRemoveItem(byUsernameHash.inventoryId, relatedItemTemplateId, 1u, IOBool.iofalse) != 0)
		{
			Vector3 startingPosition = default(Vector3);
			startingPosition.x = positionX / 10000f;
			startingPosition.y = positionY / 10000f;
			startingPosition.z = positionZ / 10000f;
			// The chunk is looked up at the truncated start coordinates: x = 12.5 gives column 12.
			Chunk chunkByWorldCoords = ChunkManager.getChunkByWorldCoords((int)startingPosition.x, (int)startingPosition.z);
			if (chunkByWorldCoords == null)
			{
				Debug.LogWarning("DynamiteThrowEvent: could not get chunk " + (int)startingPosition.x + " " + (int)startingPosition.z);
			}
			else
			{
				Vector3 appliedForce = default(Vector3);
				appliedForce.x = appliedForceX / 10000f;
				appliedForce.y = appliedForceY / 10000f;
				appliedForce.z = appliedForceZ / 10000f;
				Character clientCharacter = GameRoot.getClientCharacter();
				// The local thrower's own client is excluded here; with no client character at
				// all, the flying object is still spawned if the chunk is visible.
				if (ChunkManager.isChunkVisible(chunkByWorldCoords.chunkId) && (clientCharacter == null || clientCharacter.usernameHash != byUsernameHash.usernameHash))
				{
					DynamiteGO dynamiteGO = DynamiteEntity.spawnDynamiteGOWithMovement(byUsernameHash, itemTemplate, startingPosition, appliedForce, characterCameraEulerAngleX);
					dynamiteGO.placeholderId = genericPlaceholderId;
					// Registering under the sent id lets the matching landing event find and
					// destroy this object.
					BuildingManager.client_insertGenericPlaceholderToDictionary(dynamiteGO.placeholderId, dynamiteGO);
				}
			}
		}
	}
}
