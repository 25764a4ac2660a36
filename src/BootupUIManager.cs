/*
 * Plays a boot sequence whenever its object is enabled: the main UI is hidden, the camera vignette
 * eases from 0.725 to the intensity read at the start, and this UI's canvas group fades in,
 * flickers and fades out on curves. When done it restores the main UI and deactivates itself. Each
 * animation is a coroutine that samples an AnimationCurve against elapsed time, ending at the time
 * of the curve's last key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BootupUIManager : MonoBehaviour
{
    public UnityEngine.CanvasGroup parentCanvasGroup;
    public CanvasGroup subFlickerParentCanvasGroup;

    public UnityEngine.AnimationCurve fadeIn;

    public UnityEngine.AnimationCurve fadeOut;

    public UnityEngine.AnimationCurve flickerAnimation;


    public UnityEngine.AnimationCurve vignetteFadeOff;

    public UnityEngine.Animation animationController;

    private GameCamera gameCamera;
    private static BootupUIManager singleton;

    private void Awake()
    {
        singleton = this;
        gameCamera = GameRoot.getMainCamera().GetComponent<GameCamera>();
        parentCanvasGroup.alpha = 0;
    }

    void OnEnable()
    {
        // Stops a sequence already running, so re-enabling restarts from the beginning rather than
        // running two at once.
        base.StopAllCoroutines();
        StartCoroutine(BootupAnimation());
    }

    IEnumerator BootupAnimation()
    {
        GameRoot.getSingleton().uiCanvasGroup_Root.alpha = 0;

        //just so we got the current intensity :)
        UnityEngine.Rendering.PostProcessing.Vignette vignette = null;
        float vigFrom = 0;
        float vigTo = 0;
        // vigFrom read here becomes the end value of the vignette animation started below.
        gameCamera.GetVignette(ref vignette, ref vigFrom, ref vigTo);


        animationController.Play();
        this.StartCoroutine(VignetteAnimation(this.vignetteFadeOff, 0.725f, vigFrom));

        yield return new WaitForSeconds(2);

        StartCoroutine(CanvasGroupAlphaAnimation(parentCanvasGroup, fadeIn, false));
        // The flicker repeats with no end of its own; it stops when the object is deactivated at
        // the end of the sequence.
        StartCoroutine(CanvasGroupAlphaAnimation(subFlickerParentCanvasGroup, flickerAnimation, true));

        yield return new WaitForSeconds(7);
        StartCoroutine(CanvasGroupAlphaAnimation(parentCanvasGroup, fadeOut, false));
        // Waits the fade-out curve's length, the time of its last key, plus the end of that frame
        // before restoring the root UI.
        yield return new WaitForSeconds(fadeOut.keys[fadeOut.length - 1].time);
        yield return new WaitForEndOfFrame();
        GameRoot.getSingleton().uiCanvasGroup_Root.alpha = 1;
        gameObject.SetActive(false);
    }


    private IEnumerator VignetteAnimation(AnimationCurve curve, float start, float target)
    {
        UnityEngine.Rendering.PostProcessing.Vignette vignette = null;
        float vigFrom = start;
        float vigTo = 0;
        // The vignette reference is expected to come back filled from GetVignette, as it is used
        // directly below.
        gameCamera.GetVignette(ref vignette, ref vigFrom, ref vigTo);
        vignette.intensity.value = start;

        float showAnimationLength = curve.keys[curve.length - 1].time;


        float delayElapsed = 0;
        float startTime = Time.time;
        do
        {
            yield return new WaitForEndOfFrame();
            delayElapsed = Time.time - startTime;

            float val = delayElapsed;

            float alpha = Mathf.Clamp01(curve.Evaluate(val));


            // e.g. start 0.725, target 0.3 and a curve value of 0.5 give 0.5125.
            vignette.intensity.value = Mathf.Lerp(start, target, alpha);

        } while (delayElapsed <= showAnimationLength);
        // Sets the exact target, since the last sample in the loop can fall slightly off it.
        vignette.intensity.value = target;
    }


    private IEnumerator CanvasGroupAlphaAnimation(CanvasGroup canvasGroup, AnimationCurve curve, bool repeat)
    {
        float showAnimationLength = curve.keys[curve.length - 1].time;


        float delayElapsed = 0;
        float startTime = Time.time;
        // Applies the curve's value at time 0 at once, so the group never shows its previous alpha
        // for a frame.
        canvasGroup.alpha = curve.Evaluate(0);
        do
        {
            yield return new WaitForEndOfFrame();
            delayElapsed = Time.time - startTime;

            float val = repeat ? delayElapsed : delayElapsed;

            float alpha = curve.Evaluate(val);
            canvasGroup.alpha = alpha;



        } while (delayElapsed <= showAnimationLength || repeat);
    }


}
