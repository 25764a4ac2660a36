/*
 * A lockstep event recording a character's furnace interaction at a base station: which furnace,
 * whether it is the input side, and which item template. It is serialized with MessagePack keys 0
 * to 4.
 */
using System.Runtime.InteropServices;
using CubeInterOp;
using MessagePack;

[MessagePackObject(false)]
public class BaseStationFurnaceInteractionEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong baseStationEntityId;

	[Key(2)]
	public uint furnaceIdx;

	[Key(3)]
	public bool isInput;

	[Key(4)]
	public ulong itemTemplateId;

	[DllImport("FoundryNative")]
	public static extern void baseStationEntity_processFurnaceInteraction(ulong characterId, ulong entityId, uint furnaceIdx, IOBool isInput, ulong itemTemplateId);

	public BaseStationFurnaceInteractionEvent(ulong characterHash, ulong baseStationEntityId, uint furnaceIdx, bool isInput, ulong itemTemplateId)
	{
		this.characterHash = characterHash;
		this.baseStationEntityId = baseStationEntityId;
		this.furnaceIdx = furnaceIdx;
		this.isInput = isInput;
		this.itemTemplateId = itemTemplateId;
	}

	public override void processEvent()
	{
		// If no character matches the hash, the event is dropped silently and no native call is
		// made.
		if (!(CharacterManager.getByUsernameHash(characterHash) == null))
		{
			// The native call takes the character first, then the entity, and needs the bool
			// converted to IOBool.
			baseStationEntity_processFurnaceInteraction(characterHash, baseStationEntityId, furnaceIdx, isInput ? IOBool.iotrue : IOBool.iofalse, itemTemplateId);
		}
	}
}
