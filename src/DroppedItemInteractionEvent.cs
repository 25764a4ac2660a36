/*
 * Lockstep event for a click on a dropped item: it carries the clicking character's hash, the item
 * entity id and its chunk id under MessagePack keys 0 to 2, and processEvent hands all three
 * unchanged to the native library.
 */
using static FixedPointMath;
using MessagePack;
using System.Runtime.InteropServices;

[MessagePackObject()]
public class DroppedItemInteractionEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong itemId;

	[Key(2)]
	public ulong relatedChunkId;

	[DllImport("FoundryNative")]
	public static extern void DroppedItemInteractionEvent_processEvent(ulong characterHash, ulong entityId, ulong chunkId);

	public DroppedItemInteractionEvent(ulong characterHash, ulong itemId, ulong relatedChunkId)
	{
		this.characterHash = characterHash;
		this.itemId = itemId;
		this.relatedChunkId = relatedChunkId;
	}

	public override void processEvent()
	{
		DroppedItemInteractionEvent_processEvent(characterHash, itemId, relatedChunkId);
	}
}
