/*
 * Lockstep events that connect or disconnect two pole entities, serialized by MessagePack with
 * integer keys. Processing passes the character hash, item template and both entity ids to native
 * code. On success the matching sound plays at the character's rendered position when one exists;
 * a failed connection with error code 1 or 2 shows message 1103 naming the item template that
 * native code reported.
 */
using System.Runtime.InteropServices;
using MessagePack;

using AOT;

[MessagePackObject(false)]
public class PoleConnectionEvent : GameRoot.LockstepEvent {
	/// <summary>
	/// Integer keys fix each field's slot in the MessagePack payload; keep them stable.
	/// </summary>
	[Key(0)]
	public ulong characterHash;
    [Key(1)]
	public ulong itemTemplateId;
	[Key(2)]
	public ulong entityId1;
    [Key(3)]
	public ulong entityId2;

	[DllImport("FoundryNative")]
	public static extern IOBool poleConnectionEvent_processEvent(ulong characterHash, ulong itemTemplateId, ulong entityId1, ulong entityId2, ref int errorCode, ref ulong errorItemTemplateId);

	public PoleConnectionEvent (ulong characterHash, ulong itemTemplateId, ulong entityId1, ulong entityId2) : base() {
		this.characterHash = characterHash;
		this.itemTemplateId = itemTemplateId;
		this.entityId1 = entityId1;
		this.entityId2 = entityId2;
	}

	public override void processEvent ()
	{
		Character character = CharacterManager.getByUsernameHash (characterHash);
		// Native code may write these through the refs; they are read only when the call fails.
		int errorCode = 0;
		ulong errorItemTemplateId = 0;
		if (poleConnectionEvent_processEvent (characterHash, itemTemplateId, entityId1, entityId2, ref errorCode, ref errorItemTemplateId) == IOBool.iotrue) {
			// Characters without a render object get no sound.
			if (character.renderCharacter != null) {
				AudioManager.playSoundEffectAtPosition (ResourceDB.resourceLinker.audioClip_connectPowerline, character.renderCharacter.transform.position, 1, 15);
			}
		}
		else {
			// Codes 1 and 2 both show message 1103 with the reported item's name; any other code
			// shows nothing.
			if (errorCode == 1) {
				ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate (errorItemTemplateId);
				ErrorMessageSystem.showCharacterErrorMessage (1103, character, itemTemplate.name, "");
			}
			if (errorCode == 2) {
				ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate (errorItemTemplateId);
				ErrorMessageSystem.showCharacterErrorMessage (1103, character, itemTemplate.name, "");
			}
		}
	}
}

[MessagePackObject(false)]
public class PoleDisconnectionEvent : GameRoot.LockstepEvent {
	[Key(0)]
	public ulong characterHash;
    [Key(1)]
	public ulong itemTemplateId;
	[Key(2)]
	public ulong entityId1;
    [Key(3)]
	public ulong entityId2;

	[DllImport("FoundryNative")]
	public static extern IOBool poleDisconnectionEvent_processEvent(ulong characterHash, ulong itemTemplateId, ulong entityId1, ulong entityId2);

    [DllImport("FoundryNative")]
	public static extern IOBool poleDisconnectionEventByEntityId_processEvent(ulong characterHash, ulong itemTemplateId, ulong powerlineEntityId);

	public PoleDisconnectionEvent (ulong characterHash, ulong itemTemplateId, ulong entityId1, ulong entityId2) : base() {
		this.characterHash = characterHash;
		this.itemTemplateId = itemTemplateId;
		this.entityId1 = entityId1;
		this.entityId2 = entityId2;
	}

	public override void processEvent ()
	{
		Character character = CharacterManager.getByUsernameHash (characterHash);
		// No error code comes back here, so a failed disconnection shows no message and plays no
		// sound.
		if (poleDisconnectionEvent_processEvent (characterHash, itemTemplateId, entityId1, entityId2) == IOBool.iotrue) {
			if (character.renderCharacter != null) {
				AudioManager.playSoundEffectAtPosition (ResourceDB.resourceLinker.audioClip_disConnectPowerline, character.renderCharacter.transform.position, 1, 15);
			}
		}
	}
}
