/*
 * Lockstep event that forwards a request to pick up a critter straight to native code. Unlike the
 * chat and interaction events, it does not first check that the character hash resolves to a
 * character.
 */
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
public class CritterPickUpEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong critterEntityId;

	[DllImport("FoundryNative")]
	public static extern void critterPickUpEvent_process(ulong characterHash, ulong critterEntityId);

	public CritterPickUpEvent(ulong characterHash, ulong critterEntityId)
	{
		this.characterHash = characterHash;
		this.critterEntityId = critterEntityId;
	}

	public override void processEvent()
	{
		critterPickUpEvent_process(characterHash, critterEntityId);
	}
}
