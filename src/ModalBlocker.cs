/*
 * Animates a modal backdrop by running a time value forward while opening and backward while
 * closing. That value slides a frosted overlay in from left of the screen and drives a black fade,
 * each through its own curve. Show activates the object; Hide lets it run back until it
 * deactivates itself.
 */
using UnityEngine;

public class ModalBlocker : MonoBehaviour
{
    public RectTransform frostedOverlay;
    public CanvasGroup fadeToBlack;
    public AnimationCurve fadeFromBlackAnimation;

    public AnimationCurve animateOnBlocker;

    public float openingModifier = 1;
    /// <summary>
    /// Negative so closing rewinds; at -1.55 it plays back about 1.55 times as fast as opening.
    /// </summary>
    public float closingModifier = -1.55f;
    private float animateOnBlockerLength;
    private float fadeFromBlackAnimationLength;
    private float totalLength;

    private float enableTime;

    private bool closing;

    private void OnEnable()
    {
        fadeToBlack.alpha = 0.0f;
        animateOnBlockerLength = animateOnBlocker[animateOnBlocker.length - 1].time;
        fadeFromBlackAnimationLength = fadeFromBlackAnimation[fadeFromBlackAnimation.length - 1].time;
        // Each curve's length is its last key's time; delta is clamped to the longer of the two.
        totalLength = Mathf.Max(animateOnBlockerLength, fadeFromBlackAnimationLength);
        closing = false;
    }

    float delta;

    public void Update()
    {
        float dT = Time.deltaTime;

        if(this.closing)
        {
            dT *= closingModifier;
        }
        else
        {
            dT *= openingModifier;
        }

        delta += dT;
        delta = Mathf.Clamp(delta, 0, totalLength);

        // Each curve gets its own progress, e.g. lengths 0.5 and 1.0 at delta 0.25 give 0.5 and
        // 0.25.
        float animateOnBlockerAnimationProgress = delta / animateOnBlockerLength;
        float fadeFromBlackAnimationProgress = delta / fadeFromBlackAnimationLength;

        if (this.closing &&  animateOnBlockerAnimationProgress <= 0.0f && fadeFromBlackAnimationProgress <= 0.0f)
        {
            this.gameObject.SetActive(false);
        }

        float animation = animateOnBlocker.Evaluate(animateOnBlockerAnimationProgress);

        // The extra 616 pixels place the overlay further left than a full screen width when the
        // curve value is 0.
        float x = Mathf.Lerp(-Screen.width - 616, 0, animation);

        this.frostedOverlay.anchoredPosition = new Vector2(x, this.frostedOverlay.anchoredPosition.y);
        float fade = fadeFromBlackAnimation.Evaluate(fadeFromBlackAnimationProgress);
        this.fadeToBlack.alpha = fade;

        if (this.closing && animateOnBlockerAnimationProgress <= 0.0f)
        {
            this.gameObject.SetActive(false);
        }
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        this.closing = false;
    }

    public void Hide()
    {
        this.closing = true;
    }
}
