/*
 * Animates a loading indicator. Update turns the circle image clockwise at 90 degrees per second
 * and swaps the blinking and non-blinking character images every half second. init places and
 * sizes the indicator and starts on the non-blinking image; destroy removes the whole GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingIcon : MonoBehaviour {
	public Image uiImage_character_noBlinking;
	public Image uiImage_character_blinking;
	public Image uiImage_rotatingCircle;
	public RectTransform rectTransform_loadingIcon;

	// Internal State
	private float timerBlinking = 0f;


	public void init(Vector3 pos, Vector2 size, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot) {
		uiImage_character_noBlinking.gameObject.SetActive(true);
		uiImage_character_blinking.gameObject.SetActive(false);

		rectTransform_loadingIcon.anchoredPosition = pos;
		rectTransform_loadingIcon.sizeDelta = size;
		rectTransform_loadingIcon.anchorMin = anchorMin;
		rectTransform_loadingIcon.anchorMax = anchorMax;
		rectTransform_loadingIcon.pivot = pivot;
	}
	
	void Update()
	{
		// Rotate the spinning circle around her
		uiImage_rotatingCircle.transform.Rotate(new Vector3(0, 0, -90f) * Time.deltaTime,Space.Self);
		
		// Blink every 0.5 seconds
		if (timerBlinking >= 0.5f)
		{
			// The non-blinking image's active state decides which way to swap, and each swap
			// leaves exactly one of the two images active.
			if (uiImage_character_noBlinking.isActiveAndEnabled)
			{
				uiImage_character_noBlinking.gameObject.SetActive(false);
				uiImage_character_blinking.gameObject.SetActive(true);
			} else
			{
				uiImage_character_noBlinking.gameObject.SetActive(true);
				uiImage_character_blinking.gameObject.SetActive(false);
			}
			// Reset to zero instead of subtracting 0.5, so any time beyond the half second from a
			// long frame is dropped.
			timerBlinking = 0f;
		}

		// Increment timer
		timerBlinking += Time.deltaTime;
	}

	public void destroy()
	{
		Destroy(gameObject);
	}
}
