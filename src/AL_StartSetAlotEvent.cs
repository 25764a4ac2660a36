/*
 * A lockstep event serialized with MessagePack keys 0 to 2 that, when processed, passes the alot
 * id to the native start entity for the given character; the native call takes the entity id
 * first, then the character hash.
 */
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
public class AL_StartSetAlotEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong producerEntityId;

	[Key(2)]
	public ulong alotId;

	[DllImport("FoundryNative")]
	public static extern void alStartEntity_setAlot(ulong entityId, ulong characterId, ulong alotId);

	public AL_StartSetAlotEvent(ulong characterHash, ulong producerEntityId, ulong alotId)
	{
		this.characterHash = characterHash;
		this.producerEntityId = producerEntityId;
		this.alotId = alotId;
	}

	public override void processEvent()
	{
		alStartEntity_setAlot(producerEntityId, characterHash, alotId);
	}
}
