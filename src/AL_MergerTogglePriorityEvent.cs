/*
 * Lockstep event that toggles priority for one input lane of a merger entity, passing the
 * serialized entity id and lane index straight to the native toggle call.
 */
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
public class AL_MergerTogglePriorityEvent : GameRoot.LockstepEvent
{
	// DLL IMPORTS //

	[DllImport("FoundryNative", EntryPoint = "alMergerEntity_togglePriority")]
	public static extern void alMergerEntity_togglePriority(ulong entityId, byte laneIdx);

	// FIELDS //

	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong entityId;

	[Key(2)]
	public byte laneIdx;


	public AL_MergerTogglePriorityEvent(ulong characterHash, ulong entityId, byte laneIdx)
	{
		this.characterHash = characterHash;
		this.entityId = entityId;
		this.laneIdx = laneIdx;
	}

	public override void processEvent()
	{
		alMergerEntity_togglePriority(entityId, laneIdx);
	}
}
