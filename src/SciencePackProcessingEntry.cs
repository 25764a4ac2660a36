/*
 * Shows a science pack's status as the number of packs still missing or, once finished, a tick
 * mark coloured in the UI preset's secondary colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SciencePackProcessingEntry : MonoBehaviour {
	public Image uiImage_sciencePack;
	public Image uiImage_tickMark;
	public UIText uiText_missingSP;

	/// <summary>
	/// -1 means no count is shown yet. The first refresh with any other value redraws, and
	/// markAsFinished sets it back to -1.
	/// </summary>
	private int lastSetMissingSciencePacks = -1;

	public void init(ItemTemplate sciencePack) {
		uiImage_sciencePack.sprite = sciencePack.icon;
		uiImage_tickMark.color = GlobalStateManager.getUIPreset().color_secondary;
		
    }

	public void refresh(int missingSciencePacks) {
		// Unchanged counts are skipped. A changed count hides the tick mark and shows the number.
		if (missingSciencePacks != lastSetMissingSciencePacks) {
			if (uiImage_tickMark.isActiveAndEnabled) { uiImage_tickMark.enabled = false; }
			uiText_missingSP.setText(missingSciencePacks.ToString());
			uiText_missingSP.gameObject.SetActive(true);

			lastSetMissingSciencePacks = missingSciencePacks;
		}
	}

	public void markAsFinished() {
		if (!uiImage_tickMark.isActiveAndEnabled) { uiImage_tickMark.enabled = true; }
		uiText_missingSP.gameObject.SetActive(false);
		lastSetMissingSciencePacks = -1;
	}
}
