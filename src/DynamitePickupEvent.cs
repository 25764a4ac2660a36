/*
 * Lockstep event that moves a landed charge back into a character's inventory. The charge is found
 * in its owner's dictionary, so the picker and the owner may differ; a missing owner, charge or
 * chunk only logs a warning. If the inventory cannot take one more of the item, the picker gets
 * error message 1005 and the charge stays; otherwise destroy removes it from both dictionaries and
 * the world.
 */
using MessagePack;
using UnityEngine;

[MessagePackObject()]
public class DynamitePickupEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong clientCharacterHash;

	[Key(1)]
	public ulong dynamiteOwnerCharacterHash;

	[Key(2)]
	public ulong dynamiteId;

	public DynamitePickupEvent(ulong clientCharacterHash, ulong dynamiteOwnerCharacterHash, ulong dynamiteId)
	{
		this.clientCharacterHash = clientCharacterHash;
		this.dynamiteOwnerCharacterHash = dynamiteOwnerCharacterHash;
		this.dynamiteId = dynamiteId;
	}

	public override void processEvent()
	{
		Character byUsernameHash = CharacterManager.getByUsernameHash(clientCharacterHash);
		if (byUsernameHash == null)
		{
			Debug.LogWarning("DynamitePickupEvent: missing character, hash: " + clientCharacterHash);
			return;
		}
		Character byUsernameHash2 = CharacterManager.getByUsernameHash(dynamiteOwnerCharacterHash);
		if (byUsernameHash2 == null)
		{
			Debug.LogWarning("DynamitePickupEvent: missing character, hash: " + dynamiteOwnerCharacterHash);
		}
		else if (!byUsernameHash2.dict_dynamiteEntities.TryGetValue(dynamiteId, out DynamiteEntity value))
		{
			Debug.LogWarning("DynamitePickupEvent: Dynamite not found");
		}
		else if (ChunkManager.getChunkByWorldCoords((int)(value.positionAfterLanding_fpm.x / 10000), (int)(value.positionAfterLanding_fpm.z / 10000)) == null)
		{
			Debug.LogWarning("DynamitePickupEvent: could not get chunk" + (int)(value.positionAfterLanding_fpm.x / 10000) + " " + (int)(value.positionAfterLanding_fpm.z / 10000));
		}
		else if (InventoryManager.inventoryManager_tryAddItemAtAnyPosition(byUsernameHash.inventoryId, value.relatedItemTemplate.id, 1u, IOBool.iofalse) == IOBool.iofalse)
		{
			ErrorMessageSystem.showCharacterErrorMessage(1005, byUsernameHash, "", "", false);
		}
		else
		{
			value.destroy();
		}
	}
}
