/*
 * Plays a sequence of splash screens, one per container, as the caller calls frameUpdate each
 * frame until it returns true. Awake collects each container's images and makes them transparent.
 * frameUpdate then runs a state machine for the current container (0 fade in, 1 display, 2 fade
 * out, 3 skip fade), pauses between containers, and at the end fades the whole canvas group out.
 * Holding Escape or Action past SKIP_ALL_ESC_DOWN_TIMER skips all remaining screens, while a
 * shorter press skips only the current one. enterState resets the timers and alphas that all
 * states share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    public class SplashScreenManager : MonoBehaviour
    {
        /// <summary>
        /// Durations in seconds: each fade step adds or subtracts Time.deltaTime divided by one of
        /// these, so 1.5 gives a full fade over 1.5 seconds.
        /// </summary>
        public static float FADE_TIMER_SEC = 1.5f;
        public static float SHOW_TIMER_SEC = 2f;
        public static float PAUSE_TIMER_SEC = 0.66f;
        public static float SKIP_ALL_ESC_DOWN_TIMER = 0.5f;
        public static float FADE_TIMER_SKIP = 0.5f;

        public GameObject[] containers = new GameObject[0];
        public CanvasGroup canvasGroup;
        public AnimationCurve animationCurve_fade;
        public UIText uiText_escapeInfoText;

        /// <summary>
        /// Index i holds the images of containers[i], filled in Awake; its length decides when the
        /// sequence ends.
        /// </summary>
        List<UnityEngine.UI.Image>[] list_imagesPerContainer = new List<UnityEngine.UI.Image>[0];

        int currentlyPlayingIdx;
        int currentlyPlayingState;
        float fadeInAlpha;
        float displayTimer;
        /// <summary>
        /// Starts at 0.25, so the first screen waits a quarter second before it begins to fade in.
        /// </summary>
        float pauseTimer = 0.25f;
        float fadeOutAlpha = 1f;
        float skipOutAlpha = 1f;

        /// <summary>
        /// Seconds that a skip button has been held without a break; reset on release.
        /// </summary>
        float escapeKeyDownTimer;
        bool isFullSkip;
        float escapeInfoTextAlpha;
        Color escapeInfoTextColor = Color.white;

        bool showEscapeInfoText;

        public void preStartInit()
        {
            uiText_escapeInfoText.setText(PoMgr._po("SPLASH_SCREEN_ESCAPE", "Press Escape to skip.\nHold Escape to skip all."));
        }

        void Awake()
        {
            int idx = 0;
            list_imagesPerContainer = new List<UnityEngine.UI.Image>[containers.Length];

            foreach (GameObject container in containers)
            {
                list_imagesPerContainer[idx] = container.GetComponentsInChildren<UnityEngine.UI.Image>().ToList();

                //turn everything all the way transparent for later fade-in
                foreach (UnityEngine.UI.Image img in list_imagesPerContainer[idx])
                {
                    img.color = new UnityEngine.Color(1f, 1f, 1f, 0f);
                }

                // Containers are switched on only after their images are transparent, so nothing
                // flashes before the fade.
                container.gameObject.SetActive(true);
                idx += 1;
            }

            //escape text color via tmp
            escapeInfoTextColor = uiText_escapeInfoText.tmp.color;
            // Keeps the text's own RGB but starts it invisible; frameUpdate raises the alpha once
            // a skip button is pressed.
            uiText_escapeInfoText.setTextColor(new Color(escapeInfoTextColor.r, escapeInfoTextColor.g, escapeInfoTextColor.b, 0f));

            //make sure the overall canvas group is not faded
            canvasGroup.alpha = 1f;
        }

        public bool frameUpdate()
        {
            //skip all during dev or when the overrides have been set
            if (Application.isEditor || AppCFG.skip_splash_screens || GlobalStateManager.isDedicatedServer)
            {
                // Returning true tells the caller the sequence is over without anything being
                // played.
                gameObject.SetActive(false);
                return true;
            }

            // update skip timers
            if (GlobalStateManager.singleton.rewiredPlayer0.GetButton("Escape") ||
                GlobalStateManager.singleton.rewiredPlayer0.GetButton("Action"))
            {
                showEscapeInfoText = true;

                escapeKeyDownTimer += Time.deltaTime;

                // With the default 0.5, holding longer than half a second sets isFullSkip and
                // starts the skip fade; the state check stops the fade from restarting on every
                // held frame.
                if (escapeKeyDownTimer > SKIP_ALL_ESC_DOWN_TIMER)
                {
                    if (currentlyPlayingState != 3)
                    {
                        isFullSkip = true;
                        enterState(3);
                    }
                }
            }
            else
            {
                // A release after any hold skips the current screen, unless a skip fade is already
                // running, for example one started by a long hold.
                if (escapeKeyDownTimer > 0f)
                {
                    if (currentlyPlayingState != 3)
                    {
                        enterState(3);
                    }

                    escapeKeyDownTimer = 0f;
                }
            }

            //fade in escape info text
            if (showEscapeInfoText == true && escapeInfoTextAlpha < 1f)
            {
                // The factor 2 makes the hint fully visible in about half a second.
                escapeInfoTextAlpha += Time.deltaTime * 2f;
                escapeInfoTextAlpha = Mathf.Clamp01(escapeInfoTextAlpha);
                uiText_escapeInfoText.setTextColor(new Color(escapeInfoTextColor.r, escapeInfoTextColor.g, escapeInfoTextColor.b, escapeInfoTextAlpha));
            }

            //pause before state changes
            if (pauseTimer > 0f)
            {
                // During a pause no state logic runs, and the caller keeps getting false.
                pauseTimer -= Time.deltaTime;

                return false;
            }

            //all done, self destruct
            if (currentlyPlayingIdx >= list_imagesPerContainer.Length)
            {
                // The body returns on its first pass, so this works as an if: each frame lowers
                // the alpha by deltaTime / FADE_TIMER_SEC until it is approximately zero, and only
                // then does the method return true.
                while (Mathf.Approximately(canvasGroup.alpha, 0f) == false)
                {
                    canvasGroup.alpha -= Time.deltaTime / FADE_TIMER_SEC;

                    return false;
                }

                return true;
            }

            //state machine
            switch (currentlyPlayingState)
            {
                //fade in
                case 0:
                    {
                        fadeInAlpha += Time.deltaTime / FADE_TIMER_SEC;
                        fadeInAlpha = Mathf.Clamp01(fadeInAlpha);
                        // The linear progress is passed through animationCurve_fade before it
                        // becomes the image alpha.
                        applyAlpha(list_imagesPerContainer[currentlyPlayingIdx], animationCurve_fade.Evaluate(fadeInAlpha));

                        if (Mathf.Approximately(fadeInAlpha, 1f) == true)
                        {
                            enterState(1);
                        }

                        break;
                    }

                //display
                case 1:
                    {
                        displayTimer += Time.deltaTime;
                        // Display lasts SHOW_TIMER_SEC, 2 seconds by default, counted from when
                        // the fade-in completes.
                        if (displayTimer >= SHOW_TIMER_SEC)
                        {
                            enterState(2);
                        }

                        break;
                    }

                //fade out
                case 2:
                    {
                        fadeOutAlpha -= Time.deltaTime / FADE_TIMER_SEC;
                        fadeOutAlpha = Mathf.Clamp01(fadeOutAlpha);
                        applyAlpha(list_imagesPerContainer[currentlyPlayingIdx], animationCurve_fade.Evaluate(fadeOutAlpha));

                        if (Mathf.Approximately(fadeOutAlpha, 0f) == true)
                        {
                            // enterState(0) resets the alphas so the next container starts a fresh
                            // fade-in; the pause is set only if another container remains, so
                            // after the last one the end branch above takes over on the next
                            // frame.
                            enterState(0);
                            currentlyPlayingIdx += 1;

                            //more to come, pause momentarily
                            if (currentlyPlayingIdx < list_imagesPerContainer.Length)
                            {
                                pauseTimer = PAUSE_TIMER_SEC;
                            }
                        }

                        break;
                    }

                //skip
                case 3:
                    {
                        // The skip fade uses FADE_TIMER_SKIP, three times faster than a normal
                        // fade with the defaults (0.5 against 1.5 seconds).
                        skipOutAlpha -= Time.deltaTime / FADE_TIMER_SKIP;
                        skipOutAlpha = Mathf.Clamp01(skipOutAlpha);
                        applyAlpha(list_imagesPerContainer[currentlyPlayingIdx], animationCurve_fade.Evaluate(skipOutAlpha));

                        if (Mathf.Approximately(skipOutAlpha, 0f) == true)
                        {
                            enterState(0);

                            //next
                            if (isFullSkip == false)
                            {
                                currentlyPlayingIdx += 1;
                            }
                            else
                            {
                                // A full skip moves the index to the end, so the next frame goes
                                // straight to the canvas fade-out.
                                currentlyPlayingIdx = list_imagesPerContainer.Length;
                            }

                            //more to come, pause momentarily
                            if (currentlyPlayingIdx < list_imagesPerContainer.Length)
                            {
                                // Between single skips the pause is halved, to 0.33 seconds with
                                // the defaults.
                                pauseTimer = PAUSE_TIMER_SEC / 2f;
                            }
                        }

                        break;
                    }
            }

            return false;
        }

        /// <summary>
        /// Saves the fade-in progress before resetting, so a skip during fade-in starts at the
        /// alpha already reached: if the fade-in got to 0.4, the skip fade runs from 0.4 down. From
        /// any other state the skip starts at 1.
        /// </summary>
        void enterState(int state)
        {
            float prevFadeIn = fadeInAlpha;
            int prevState = currentlyPlayingState;

            resetStateData();

            currentlyPlayingState = state;

            //if this is the skip state use the previous fade in value as fade out start value
            if (prevState == 0 && state == 3)
            {
                skipOutAlpha = prevFadeIn;
            }
        }

        void resetStateData()
        {
            fadeInAlpha = 0f;
            displayTimer = 0f;

            fadeOutAlpha = 1f;
            skipOutAlpha = 1f;
        }

        /// <summary>
        /// Sets each image to white with the given alpha, clamped to 0..1 because curve output may
        /// leave that range; any other tint on the images is replaced.
        /// </summary>
        void applyAlpha(List<UnityEngine.UI.Image> list_images, float alpha)
        {
            foreach (UnityEngine.UI.Image image in list_images)
            {
                image.color = new UnityEngine.Color(1f, 1f, 1f, Mathf.Clamp01(alpha));
            }
        }
    }
}
