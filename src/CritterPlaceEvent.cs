/*
 * Lockstep event carrying a request to place a critter: the character, critter template, item
 * template and position. It is serialized with integer MessagePack keys, and processEvent passes
 * the four values unchanged to native code. A second native function takes a position and critter
 * template and returns a numeric code.
 */
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
public class CritterPlaceEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong critterTemplateId;

	[Key(2)]
	public ulong itemTemplateId;

	/// <summary>
	/// Key 3 holds the position; it is passed by value to both native functions.
	/// </summary>
	[Key(3)]
	public v3i pos;

	[DllImport("FoundryNative")]
	public static extern uint critterManager_validateTryPlaceCritter(v3i pos, ulong critterTemplateId);

	[DllImport("FoundryNative")]
	public static extern void critterPlaceEvent_process(ulong characterHash, ulong critterTemplateId, ulong itemTemplateId, v3i pos);

	public CritterPlaceEvent(ulong characterHash, ulong critterTemplateId, ulong itemTemplateId, v3i pos)
	{
		this.characterHash = characterHash;
		this.critterTemplateId = critterTemplateId;
		this.itemTemplateId = itemTemplateId;
		this.pos = pos;
	}

	public override void processEvent()
	{
		critterPlaceEvent_process(characterHash, critterTemplateId, itemTemplateId, pos);
	}
}
