/*
 * Lockstep event asking an elevator segment to move to a given height. It is serialized with
 * MessagePack under keys 0 to 2. processEvent passes the segment id and height to the native
 * library, whose call returns nothing to check.
 */
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
public class ElevatorTriggerMoveEvent : GameRoot.LockstepEvent
{
	public ElevatorTriggerMoveEvent(ulong clientCharacterHash, ulong elevatorSegmentId, int height)
	{
		this.clientCharacterHash = clientCharacterHash;
		this.elevatorSegmentId = elevatorSegmentId;
		this.height = height;
	}

	public override void processEvent()
	{
		ElevatorTriggerMoveEvent.ElevatorTriggerMoveEvent_processEvent(this.elevatorSegmentId, this.height);
	}

	[DllImport("FoundryNative")]
	public static extern void ElevatorTriggerMoveEvent_processEvent(ulong entityId, int height);

	[Key(0)]
	public ulong clientCharacterHash;

	[Key(1)]
	public ulong elevatorSegmentId;

	[Key(2)]
	public int height;
}
