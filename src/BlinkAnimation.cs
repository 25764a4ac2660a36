/*
 * Cycles every listed image and text through the colors array, one entry each intervalSec seconds.
 * Awake applies the first color, so colors needs at least one entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkAnimation : MonoBehaviour {
	public Image[] images = new Image[] { };
	public UIText[] uiTexts = new UIText[] { };
	private int currentColorIdx;
	public float intervalSec = 2f;
	private float timerSec;
	public Color[] colors = new Color[] { };

	private void Awake() {
		foreach (var image in images) {
			image.color = colors[0];
		}
		foreach (var uiText in uiTexts) {
			uiText.tmp.color = colors[0];
		}
	}

	private void Update() {
		if (timerSec >= intervalSec) {
			currentColorIdx++;
			currentColorIdx %= colors.Length;
			foreach (var image in images) {
				image.color = colors[currentColorIdx];
			}
			foreach (var uiText in uiTexts) {
				uiText.tmp.color = colors[currentColorIdx];
			}
			// Subtracting keeps the time left over, so frame length doesn't make the interval
			// drift.
			timerSec -= intervalSec;
		}
		timerSec += Time.deltaTime;
	}
}
