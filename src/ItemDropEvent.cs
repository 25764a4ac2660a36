/*
 * Lockstep event that drops part of a stack at the dropping character's feet. The client
 * constructor snaps the position to fixed-point. For the local character's own inventory with the
 * visual inventory enabled, it also applies the drop at once through the native call with the
 * lag-compensation flag set. processEvent later applies it again, from an inventory when
 * parentEntityId is 0 and from an entity's item buffer otherwise.
 */
using static FixedPointMath;
using MessagePack;
using System.Runtime.InteropServices;
using UnityEngine;


[MessagePackObject()]
public class ItemDropEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong inventoryId;

	[Key(2)]
	public uint slotId;

	[Key(3)]
	public ulong itemTemplateId;

	[Key(4)]
	public uint amountToDrop;

	[Key(5)]
	public long fpm_posX;

	[Key(6)]
	public long fpm_posY;

	[Key(7)]
	public long fpm_posZ;

	[Key(8)]
	public ulong parentEntityId;

	[DllImport("FoundryNative")]
	public static extern void ItemDropEvent_processEvent(ulong characterHash, ulong inventoryId, uint slotId, uint amountToDrop, ulong itemTemplateId, long fpm_posX, long fpm_posY, long fpm_posZ, IOBool isLagCompensation);

	[DllImport("FoundryNative")]
	public static extern void ItemBufferDropEvent_processEvent(ulong characterHash, ulong entityId, uint slotId, uint amountToDrop, ulong itemTemplateId, long fpm_posX, long fpm_posY, long fpm_posZ);

	public ItemDropEvent(Character character, ulong inventoryId, uint slotId, ulong itemTemplateId, uint amountToDrop, ulong parentEntityId)
	{
		this.characterHash = character.usernameHash;
		this.inventoryId = inventoryId;
		this.slotId = slotId;
		this.itemTemplateId = itemTemplateId;
		this.amountToDrop = amountToDrop;
		this.parentEntityId = parentEntityId;
		// X and Z snap to the block centre: x = 12.3 gives 12 * 10000 + 5000 = 125000, i.e. 12.5;
		// Y is truncated before scaling, so 4.9 gives 40000.
		this.fpm_posX = Mathf.FloorToInt(character.position.x) * 10000L + 5000L;
		this.fpm_posY = (long)character.position.y * 10000;
		this.fpm_posZ = Mathf.FloorToInt(character.position.z) * 10000L + 5000L;
		if (GameRoot.UseVisualInventory && character == GameRoot.getClientCharacter() && parentEntityId == 0uL)
		{
			// If the visual inventory is missing only a warning is logged; the event is still
			// built and later processed.
			if (InventoryManager.inventoryManager_isVisualInventoryAvailable(character.inventoryId) == IOBool.iofalse)
			{
				Debug.LogWarning("ItemDropEvent: visual inventory is missing.");
			}
			else
			{
				ItemDropEvent_processEvent(this.characterHash, this.inventoryId, this.slotId, this.amountToDrop, this.itemTemplateId, this.fpm_posX, this.fpm_posY, this.fpm_posZ, IOBool.iotrue);
			}
		}
	}

	[SerializationConstructor()]
	public ItemDropEvent(ulong characterHash, ulong inventoryId, uint slotId, ulong itemTemplateId, uint amountToDrop, long fpm_posX, long fpm_posY, long fpm_posZ)
	{
		this.characterHash = characterHash;
		this.inventoryId = inventoryId;
		this.slotId = slotId;
		this.itemTemplateId = itemTemplateId;
		this.amountToDrop = amountToDrop;
		this.fpm_posX = fpm_posX;
		this.fpm_posY = fpm_posY;
		this.fpm_posZ = fpm_posZ;
	}

	public override void processEvent()
	{
		if (this.parentEntityId == 0uL)
		{
			// The lag-compensation flag is false here, unlike the early call in the client
			// constructor.
			ItemDropEvent_processEvent(characterHash, inventoryId, slotId, amountToDrop, itemTemplateId, fpm_posX, fpm_posY, fpm_posZ, IOBool.iofalse);
		}
		else
		{
			ItemBufferDropEvent_processEvent(characterHash, this.parentEntityId, slotId, amountToDrop, itemTemplateId, fpm_posX, fpm_posY, fpm_posZ);
		}
	}
}
