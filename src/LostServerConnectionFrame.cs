/*
 * Shown while lockstep data stops arriving. While the frame is active it freezes the client's
 * character movement, and it hides itself once lockstep data is available again, which lets
 * OnDisable restore movement.
 */
using System;

using UnityEngine;

public class LostServerConnectionFrame : UIFrame {
	private void Update()
	{
		if (GameRoot.hasLockstepDataAvailable()) {
			gameObject.SetActive(false);
		}
	}

	public override void OnEnable() {
		base.OnEnable();

		RenderCharacter character = GameRoot.getClientRenderCharacter();
		if (character != null) {
			// A duration of Single.MaxValue seconds keeps movement blocked until OnDisable resets
			// it to zero.
			character.disableMovementForXSeconds(Single.MaxValue);
		}
	}

	public override void OnDisable() {
		base.OnDisable();

		RenderCharacter character = GameRoot.getClientRenderCharacter();
		if (character != null) {
			character.disableMovementForXSeconds(0f);
		}
	}


	public override void applyStyle(bool isManualRefresh = false) {
		base.applyStyle(isManualRefresh);

		GlobalStateManager.getUIPreset();
	}


	public override void iec_triggerFrameClose() { }
}
