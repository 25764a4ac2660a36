using UnityEngine;

//
// basic frame that shows when the game starts and the demo version is running
//
public class DemoIntroFrame : UIFrame {
	private static DemoIntroFrame singleton;

	public override void Awake() {
		singleton = this;
		// Starts hidden in full builds. singleton is still set, so showFrame can activate it
		// later.
		if (!BuildInfo.isDemo) this.gameObject.SetActive(false);
		base.Awake();
		ScreenFader.StartFade(uiContainer_content.gameObject, 0.5f, 0.2f, true);
	}

	public static void showFrame() {
		singleton.gameObject.SetActive(true);
	}

	public void onClick_close() {
		// The frame is destroyed, not hidden, so showFrame cannot bring it back afterwards.
		Destroy(gameObject);
	}

	public override void iec_triggerFrameClose() {
		Destroy(gameObject);
	}
}
