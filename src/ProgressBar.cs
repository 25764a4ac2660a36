/*
 * Shows a progress bar for the current client action. While an action runs, the bar fades in and
 * fills with its progress; when none runs, it fades out and hides. Its size comes from the UI
 * preset.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using MessagePack;
using UIWidgets;

public class ProgressBar : MonoBehaviour
    {
		public RectTransform rectTransform;
		
		public Image uiImage_progressBorder;
		public Image uiImage_progressBG;
		public Image uiImage_progressBar;
		
		private static ProgressBar singleton;


		void Awake()
			{
				// The static reference points to the most recently awakened instance, and the bar
				// starts hidden.
				singleton = this;
				
				applyStyle();
				uiImage_progressBorder.gameObject.SetActive(false);
			}
		
		void Update()
            {
				refreshBarProgress();
			}
			
		
		private const float fadeSpeed = 4f; //Color Alpha change Speed in Units per second
		private float alpha = 0f;
		/// <summary>
		/// Fading in and out share one alpha, so an action that starts mid fade-out fades in from
		/// the current value; at 4 per second a full fade takes 0.25 s.
		/// </summary>
		void refreshBarProgress()
			{
				ClientAction ca = ClientActionSystem.getCurrentAction();
				if(ca == null)
					{
						if(uiImage_progressBorder.gameObject.activeSelf == true)
							{
								alpha -= fadeSpeed * Time.deltaTime;
								// The bar hides only once alpha reaches 0, and alpha is clamped
								// back to 0 before it is applied.
								if(alpha <= 0)
									{
										uiImage_progressBorder.gameObject.SetActive(false);
										alpha = 0;
									}
								uiImage_progressBorder.color	= new Color(uiImage_progressBorder.color.r, uiImage_progressBorder.color.g, uiImage_progressBorder.color.b, alpha);
								uiImage_progressBG.color		= new Color(uiImage_progressBG.color.r, uiImage_progressBG.color.g, uiImage_progressBG.color.b, alpha);
								uiImage_progressBar.color		= new Color(uiImage_progressBar.color.r, uiImage_progressBar.color.g, uiImage_progressBar.color.b, alpha);
							}
						return;
					}
				else
					{
						if(alpha < 1)
							{
								alpha = Mathf.Min(alpha + fadeSpeed * Time.deltaTime, 1);
								
								uiImage_progressBorder.color	= new Color(uiImage_progressBorder.color.r, uiImage_progressBorder.color.g, uiImage_progressBorder.color.b, alpha);
								uiImage_progressBG.color		= new Color(uiImage_progressBG.color.r, uiImage_progressBG.color.g, uiImage_progressBG.color.b, alpha);
								uiImage_progressBar.color		= new Color(uiImage_progressBar.color.r, uiImage_progressBar.color.g, uiImage_progressBar.color.b, alpha);
							}
						
						// Example: 1.5 s of a required 3 s gives a fill of 0.5.
						float barFill = ca.currentProgressSec / ca.requiredProgressSec;
						uiImage_progressBar.fillAmount = barFill;
						// Only the border object is toggled, and its active state also decides
						// whether the fade-out branch runs at all.
						if(uiImage_progressBorder.gameObject.activeSelf == false)
                            {
                                uiImage_progressBorder.gameObject.SetActive(true);
							}
					}
			}
		
		public void applyStyle()
			{
				UIPresetTemplate pst = GlobalStateManager.getUIPreset();
				rectTransform.sizeDelta	= new Vector2(pst.progressBar_widthPx, pst.progressBar_heightPx);
			}
    }
