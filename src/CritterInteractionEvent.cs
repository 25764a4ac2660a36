/*
 * Lockstep event that forwards one critter interaction, a timer and a numeric type, to native
 * code, but only when the character hash resolves to a known character; otherwise it logs a
 * warning and does nothing.
 */
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;

[MessagePackObject(false)]
public class CritterInteractionEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong critterEntityId;

	/// <summary>
	/// tickTimer and interactionType reach native code unchanged; the interaction frame sends 120
	/// with type 0 while it is open and 300 with type 1 for petting.
	/// </summary>
	[Key(2)]
	public int tickTimer;

	[Key(3)]
	public int interactionType;

	[DllImport("FoundryNative")]
	public static extern void critterInteractionEvent_process(ulong characterHash, ulong critterEntityId, int tickTimer, int interactionType);

	public CritterInteractionEvent(ulong characterHash, ulong critterEntityId, int tickTimer, int interactionType)
	{
		this.characterHash = characterHash;
		this.critterEntityId = critterEntityId;
		this.tickTimer = tickTimer;
		this.interactionType = interactionType;
	}

	public override void processEvent()
	{
		if (CharacterManager.getByUsernameHash(characterHash) != null)
		{
			critterInteractionEvent_process(characterHash, critterEntityId, tickTimer, interactionType);
			return;
		}
		Debug.LogWarning("CritterInteractionEvent: missing character hash \"" + characterHash + "\"");
	}
}
