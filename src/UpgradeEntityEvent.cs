/*
 * Lockstep event carrying an upgrade request. processEvent forwards all five serialized fields
 * unchanged to the native upgrade handler; the class holds no other logic.
 */
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
public class UpgradeEntityEvent : GameRoot.LockstepEvent
{
	// DLL IMPORTS //

	[DllImport("FoundryNative", EntryPoint = "buildingManager_processUpgradeEvent")]
	public static extern void buildingManager_processUpgradeEvent(ulong characterHash, ulong itemTemplateId, int itemMode,ulong targetEntityId , long additionalData);

	// FIELDS //

	[Key(0)]
	public ulong characterHash;

	/// <summary>
	/// Key numbers fix each field's serialized position; changing them makes previously encoded
	/// events decode into the wrong fields.
	/// </summary>
	[Key(1)]
	public ulong itemTemplateId;

	[Key(2)]
	public int itemMode;

	[Key(3)]
	public ulong targetEntityId;

	[Key(4)]
	public long additionalData;
	
	public UpgradeEntityEvent(ulong characterHash, ulong itemTemplateId, int itemMode, ulong targetEntityId,long additionalData)
	{
		this.characterHash = characterHash;
		this.itemTemplateId = itemTemplateId;
		this.itemMode = itemMode;
		this.targetEntityId = targetEntityId;
		this.additionalData = additionalData;
	}

	public override void processEvent()
	{
		buildingManager_processUpgradeEvent(characterHash, itemTemplateId, itemMode, targetEntityId,additionalData);
	}
}
