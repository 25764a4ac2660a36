/*
 * Scales a GameObject uniformly along an AnimationCurve, playing it forward when fading in and
 * backward when fading out, after an optional delay, then calls an optional callback. The static
 * entry point reuses or adds the component and restarts it.
 */
using System;
using System.Linq;
using UnityEngine;

public class ScaleInAnimator : MonoBehaviour
{
	private float animationTimeRemaining;
	private float animationLength;

	private AnimationCurve animationCurve;

	private bool isFadingIn;

	private CanvasGroup canvasGroup;
	private System.Action onFadeCompleteCB;

	public static void StartAnimation(GameObject screen, float initialDelay, bool isFadingIn, AnimationCurve animationCurve, System.Action onFadeCompleteCB = null)
    {
		if(!screen.TryGetComponent(out ScaleInAnimator anim))
        {
			anim = screen.AddComponent<ScaleInAnimator>();
		}
		anim.StartAnimation(initialDelay, isFadingIn, animationCurve, onFadeCompleteCB);
    }

	private void StartAnimation(float initialDelay, bool isFadingIn, AnimationCurve animationCurve, System.Action onFadeCompleteCB)
    {
		if (!TryGetComponent(out canvasGroup))
		{
			canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}

		this.isFadingIn = isFadingIn;
		this.onFadeCompleteCB = onFadeCompleteCB;
		this.animationCurve = animationCurve;

		// The last key's time is the duration; e.g. with length 0.4 and delay 0.2 the remaining
		// time starts at 0.6, so t clamps to 1 and the scale holds its start value for the first
		// 0.2 seconds.
		animationLength = animationCurve.keys[animationCurve.length - 1].time;

		animationTimeRemaining = animationLength + initialDelay;
		enabled = true;
		if(isFadingIn)
        {
			transform.localScale = Vector3.one * animationCurve.Evaluate(0f);
		} else
        {
			transform.localScale = Vector3.one * animationCurve.Evaluate(animationLength);
		}
	}

	private void Update()
    {
		float deltaTime = Time.deltaTime;

		animationTimeRemaining = Mathf.Max(animationTimeRemaining - deltaTime, 0);

		float t = Mathf.Clamp01(animationTimeRemaining / animationLength);
        if (isFadingIn)
        {
			t = 1 - t;
		}
        transform.localScale = Vector3.one * animationCurve.Evaluate(t * animationLength);

		// Disabling before the callback lets the callback start a new animation without it being
		// switched off again.
		if(animationTimeRemaining == 0)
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
		animationTimeRemaining = 0;
    }
}
