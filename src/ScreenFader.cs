/*
 * Fades a CanvasGroup's alpha from 0 to 1 or from 1 to 0 over a set time after an optional delay,
 * then disables itself and calls an optional callback; the static StartFade reuses or adds the
 * component.
 */
using System;
using System.Linq;
using UnityEngine;

public class ScreenFader : MonoBehaviour
{
	private float fadeTime;
	private float fadeTimeRemaining;

	private bool isFadingIn;

	private CanvasGroup canvasGroup;
	private Action onFadeCompleteCB;

	public static void StartFade(GameObject screen, float initialDelay, float fadeTime, bool isFadingIn, Action onFadeCompleteCB = null)
    {
		if(!screen.TryGetComponent(out ScreenFader fader))
        {
			fader = screen.AddComponent<ScreenFader>();
		}
		fader.StartFade(initialDelay, fadeTime, isFadingIn, onFadeCompleteCB);
    }

	private void StartFade(float initialDelay, float fadeTime, bool isFadingIn, Action onFadeCompleteCB)
    {
		if (!TryGetComponent(out canvasGroup))
		{
			canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}

		this.fadeTime = fadeTime;
		this.fadeTimeRemaining = fadeTime + initialDelay;
		this.isFadingIn = isFadingIn;
		this.onFadeCompleteCB = onFadeCompleteCB;
		enabled = true;
		if (isFadingIn)
        {
			canvasGroup.alpha = 0;
		} else
        {
			canvasGroup.alpha = 1;
		}
	}

	private void Update()
    {
		// Capping each step at 1/30 second keeps one long frame from skipping most of the fade.
		float deltaTime = Mathf.Min(Time.deltaTime, 1f / 30f);

		fadeTimeRemaining = Mathf.Max(fadeTimeRemaining - deltaTime, 0);

		// With fadeTime 0.5 and delay 0.25 the ratio starts at 1.5 and clamps to 1, so alpha stays
		// at its start value until the delay has passed.
		float alpha = Mathf.Clamp01(fadeTimeRemaining / fadeTime);
		if(isFadingIn)
        {
			alpha = 1 - alpha;
        }
		canvasGroup.alpha = alpha;

		if(fadeTimeRemaining == 0)
        {
			enabled = false;
            if (onFadeCompleteCB != null)
            {
				onFadeCompleteCB();
            }
		}
    }

    private void OnDisable()
    {
		fadeTimeRemaining = 0;
    }
}
