/*
 * Lockstep event that moves an item between two inventory slots. On the local client the
 * constructor may run the move at once through itemMoveEvent_wrapper with mode 2 and records
 * success in lagCompDone, which travels with the event.
 */
using MessagePack;
using UnityEngine;


[MessagePackObject()]
public class ItemMoveEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong inventoryIdOrigin;

	[Key(2)]
	public uint slotIdOrigin;

	[Key(3)]
	public ulong inventoryIdTarget;

	[Key(4)]
	public uint slotIdTarget;

	[Key(5)]
	public bool lagCompDone;

	public ItemMoveEvent(Character character, ulong inventoryIdOrigin, uint slotIdOrigin, ulong inventoryIdTarget, uint slotIdTarget)
	{
		// The hash is computed from the username string rather than read from the character.
		this.characterHash = GameRoot.generateStringHash64(character.username);
		this.inventoryIdOrigin = inventoryIdOrigin;
		this.slotIdOrigin = slotIdOrigin;
		this.inventoryIdTarget = inventoryIdTarget;
		this.slotIdTarget = slotIdTarget;
		if (GameRoot.UseVisualInventory && character == GameRoot.getClientCharacter() && InventoryManager.itemMoveEvent_wrapper(inventoryIdOrigin, slotIdOrigin, inventoryIdTarget, slotIdTarget, this.characterHash, 2u) == IOBool.iotrue)
		{
			lagCompDone = true;
		}
	}

	[SerializationConstructor()]
	public ItemMoveEvent(ulong characterHash, ulong inventoryIdOrigin, uint slotIdOrigin, ulong inventoryIdTarget, uint slotIdTarget, bool lagCompDone)
	{
		this.characterHash = characterHash;
		this.inventoryIdOrigin = inventoryIdOrigin;
		this.slotIdOrigin = slotIdOrigin;
		this.inventoryIdTarget = inventoryIdTarget;
		this.slotIdTarget = slotIdTarget;
		this.lagCompDone = lagCompDone;
	}

	public override void processEvent()
	{
		// The last argument is 0 when the early move succeeded and 1 otherwise; a predicted move
		// sends lagCompDone = true and replays with 0.
		InventoryManager.itemMoveEvent_wrapper(inventoryIdOrigin, slotIdOrigin, inventoryIdTarget, slotIdTarget, characterHash, (!lagCompDone) ? 1u : 0u);
	}
}
