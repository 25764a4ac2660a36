/*
 * A confirmation dialog that moves the local player's character to a spawn position. showFrame
 * creates at most one instance and adds a cursor requirement. hideFrame removes that requirement,
 * so each shown frame releases it exactly once.
 */
using UnityEngine;

public class RespawnConfirmationFrame : UIFrame {
	static RespawnConfirmationFrame singleton;

	//Interface
	public static void showFrame() {
		if (singleton != null) return;

		singleton = Instantiate(ResourceDB.ui_respawnConfirmationFrame, GlobalStateManager.getDefaultUICanvasTransform()).GetComponent<RespawnConfirmationFrame>();
		singleton.transform.SetAsLastSibling();

		GlobalStateManager.addCursorRequirement();
	}

	public static void hideFrame() {
		if (singleton == null) return;

		Destroy(singleton.gameObject);
		singleton = null;

		GlobalStateManager.removeCursorRequirement();
	}

	public void onClick_respawn() {
		Character playerCharacter = GameRoot.getClientCharacter();
		// Without a character or its render character, the frame just closes.
		if (playerCharacter == null || playerCharacter.renderCharacter == null) {
			hideFrame();
			return;
		}

		// The spawn height is found for the fixed XZ point (4.5, -3.5). The move is sent as a
		// lockstep event rather than applied directly.
		Vector3 spawnPos = GameRoot.getCharacterSpawnPosForXZ(new Vector3(4.5f, 0, -3.5f));
		GameRoot.addLockstepEvent(new Character.CharacterRelocateEvent(playerCharacter.usernameHash, spawnPos.x, spawnPos.y, spawnPos.z));
		hideFrame();
	}

	public void onClick_close() {
		hideFrame();
	}

	public override void iec_triggerFrameClose() {
		hideFrame();
	}

	public override void applyStyle(bool isManualRefresh = false) {
		base.applyStyle(isManualRefresh);

		UIPresetTemplate preset = GlobalStateManager.getUIPreset();
	}	
}
