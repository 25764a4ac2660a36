/*
 * Lockstep event carrying one elevator segment id as MessagePack key 0; processing it asks the
 * native library to cancel construction mode for that segment, and the void call reports no result
 * back.
 */
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
public class ElevatorCancelConstructionEvent : GameRoot.LockstepEvent
{
	public ElevatorCancelConstructionEvent(ulong elevatorSegmentId)
	{
		this.elevatorSegmentId = elevatorSegmentId;
	}

	public override void processEvent()
	{
		ElevatorCancelConstructionEvent.elevatorSegment_tryCancelConstructionMode(this.elevatorSegmentId);
	}

	[DllImport("FoundryNative")]
	public static extern void elevatorSegment_tryCancelConstructionMode(ulong segmentId);

	[Key(0)]
	public ulong elevatorSegmentId;
}
