/*
 * Confirmation dialog kept as one static instance: showFrame creates it on top of the default UI
 * canvas and records the mode, hideFrame destroys it, and exit quits to desktop only for mode 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoExitFrame : UIFrame {
	/// <summary>
	/// The modes of showFrame; only MenuToDesktop quits.
	/// </summary>
	public enum DemoExitFrameType {
		MenuToDesktop = 0,
	}

	private static DemoExitFrame singleton;

    private int frameMode;

	public override void Awake() {
		singleton = this;
		base.Awake();
	}

	public static void showFrame(int mode) {
		// A second showFrame while open does nothing, so the cursor requirement is added once per
		// shown dialog.
		if (singleton != null) return;

		GlobalStateManager.addCursorRequirement();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);

		singleton = GameObject.Instantiate(ResourceDB.ui_demoExitFrame, GlobalStateManager.getDefaultUICanvasTransform(true)).GetComponent<DemoExitFrame>();
		// The last sibling is drawn last, keeping the dialog above the other UI under the same
		// parent.
		singleton.transform.SetAsLastSibling();
        singleton.frameMode = mode;
    }

	public static void hideFrame() {
		if (singleton == null) return;

		GlobalStateManager.removeCursorRequirement();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);

		GameObject.Destroy(singleton.gameObject);
		singleton = null;
	}

	public void onClick_exit() {
        // Hidden before exiting so the cursor requirement and instance are released; other modes
        // only close.
        hideFrame();
        if (frameMode == 0) GameRoot.triggerGameExit(GameExitDestination.Desktop);
    }

	public void onClick_close() {
		hideFrame();
	}

	public override void iec_triggerFrameClose()
	{
		hideFrame();
	}
}
