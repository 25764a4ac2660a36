/*
 * Shows the jetpack HUD for the local character. Update fades the panel in while the jetpack is
 * active and out after it stops. While the panel is visible it shows total fuel in kilojoules, a
 * bar of smoothed recent fuel use and a pulsing low-fuel state, all read from the client render
 * character each frame.
 */
using UnityEngine;

public class JetPackHUD : MonoBehaviour
{
    private const float fadeSpeed = 4f;

    private static JetPackHUD singleton;

    public CanvasGroup canvasGroup;
    public UnityEngine.UI.Image uiImage_verticalProgressBar;
    public UIText uiText_totalFuel;
    private float interactionTime;

    void Awake()
    {
        JetPackHUD.singleton = this;
    }

    void Update()
    {
        RenderCharacter clientRenderCharacter = GameRoot.getClientRenderCharacter();

        // Without a render character the panel is hidden at once.
        if (!clientRenderCharacter)
        {
            canvasGroup.alpha = 0;
            return;
        }

        if (clientRenderCharacter.relatedCharacter.clientData.isJetpackActive)
        {
            // interactionTime rises at 4 per second up to overshootInteraction (2), but alpha is
            // clamped to 1. Example: starting from 0, the panel is opaque after 0.25 seconds.
            // After the jetpack stops, the value falls from 2 to 1 in 0.25 seconds at full alpha,
            // then fades out over another 0.25 seconds.
            this.interactionTime = Mathf.Min(this.interactionTime + fadeSpeed*Time.deltaTime, this.overshootInteraction);
        }
        else
        {
            this.interactionTime = Mathf.Max(0f, this.interactionTime - fadeSpeed * Time.deltaTime);
        }

        float newInteractionT = Mathf.Clamp01(this.interactionTime);

        canvasGroup.alpha = newInteractionT;

        if (newInteractionT > 0)
        {
            long totalFuelClient = clientRenderCharacter.characterJetpack.getTotalClientFuel();
            this.uiText_totalFuel.setText(PoMgr._po("JETPACK_HUD_FUEL", "Fuel: {0}", totalFuelClient.toKiloJoule()));

            uiImage_verticalProgressBar.fillAmount = clientRenderCharacter.characterJetpack.smoothedLastFuelConsumptionPerFramePercentage;
            bool isLowFuel = clientRenderCharacter.characterJetpack.isLowFuel(totalFuelClient);

            if (isLowFuel)
            {
                this.timeAtLowFuel += Time.deltaTime;
                float animationVal = lowFuelAnimation.Evaluate(Time.time);
                // Blends from full alpha toward the curve over the first 0.5 seconds of low fuel,
                // since timeAtLowFuel*2 reaches 1 at that point. The curve itself is sampled at
                // absolute game time.
                lowFuelCanvasGroup.alpha = Mathf.Lerp(1, animationVal, Mathf.Clamp01(this.timeAtLowFuel*2f));
            }
            else
            {
                // On leaving low fuel, full alpha is restored once and the timer is reset.
                if (this.timeAtLowFuel > 0f)
                {
                    lowFuelCanvasGroup.alpha = 1;
                    this.timeAtLowFuel = 0f;
                }
            }

            // The two texts are in the wrong state exactly when the active text's state equals
            // isLowFuel, so they are swapped only then.
            if (activeStateText.gameObject.activeSelf == isLowFuel)
            {
                activeStateText.gameObject.SetActive(!isLowFuel);
                lowfueldStateText.gameObject.SetActive(isLowFuel);
            }

        }
    }

    private float overshootInteraction = 2f;

    public AnimationCurve lowFuelAnimation;
    public CanvasGroup lowFuelCanvasGroup;
    public UIText activeStateText;
    public UIText lowfueldStateText;
    private float timeAtLowFuel;
}
