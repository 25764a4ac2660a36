/*
 * Shows a three-second autosave countdown. BeginCountdown activates the prompt and fades it in;
 * Update ticks the timer, and at zero it shows the running text and queues an autosave with the
 * game root. FadeOut shows the completion text, then fades out and deactivates. Awake stores the
 * instance as the static singleton and then hides it, so Awake must have run before BeginCountdown
 * is called through it.
 */
using UnityEngine;
using RENMETIX;
using TMPro;

public class AutosavePrompt : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI text;
    public static AutosavePrompt singleton;
    string strAutosaving;
    string strAutosavingIn;
    string strAutosaveComplete;

	void Awake () {
        singleton = this;
        GetComponent<CanvasGroup>().alpha = 0;

        strAutosaving = PoMgr._po("AUTOSAVE_RUNNING", "Autosaving...");
        strAutosavingIn = PoMgr._po("AUTOSAVE_SOON", "Autosaving in");
        strAutosaveComplete = PoMgr._po("AUTOSAVE_COMPLETE", "Autosaving Complete!");

        gameObject.SetActive(false);
    }
    float timeRemaining;

    void Update() {
        if(timeRemaining>0) {
            // Clamping to zero makes the zero branch run once, because the outer check stops all
            // later updates.
            timeRemaining = Mathf.Max(timeRemaining - Time.deltaTime, 0);
            if(timeRemaining==0) {
                text.text = strAutosaving;
                GameRoot.getSingleton().QueueAutosave();
            }
            else {
                // Rounds the remaining seconds up for display: 2.4 shows 3, and 0.1 shows 1.
                text.text = string.Format("{0} {1}...", strAutosavingIn, (int)timeRemaining + 1);
            }
        }
    }

    public void BeginCountdown() {
        gameObject.SetActive(true);
        timeRemaining = 3;
        ScreenFader.StartFade(gameObject, 0, 0.25f, true);
    }

    public void FadeOut() {
        text.text = strAutosaveComplete;
        ScreenFader.StartFade(gameObject, 0, 0.25f, false, () => {
            gameObject.SetActive(false);
        });
    }
}
