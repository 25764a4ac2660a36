/*
 * Drives a loading screen through a fixed number of steps. init stores the step count, shows the
 * first state text and fills in localized tips. Each advanceStep call counts one step, updates the
 * percentage text, logs the unlocalized step name and sets the bar fill. destroy also removes the
 * loadingIcon if one is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {
	public CanvasGroup foreground;
	public Image uiImage_loadingBar;
	public UIText uiText_loadingState;
	public TextMeshProUGUI uiText_loadingScreenTip_header;
	public TextMeshProUGUI uiText_loadingScreenTip_text;

	// Internal State
	private int	 stateCount;
	private int	 currentState;
	private LoadingIcon loadingIcon;
	
	public void init(int stateCount, string state)
	{
		// Denominator for both the percentage text and the bar fill, so init must run before
		// advanceStep.
		this.stateCount = stateCount;
		setText(state);

		// Set tips
		uiText_loadingScreenTip_header.text = PoMgr._po("LOADING_SCREEN_TIPS", "Tips");
		string tipTxt = "";
		tipTxt += PoMgr._po("LOADING_SCREEN_TIP_1", 
			"- Right-click on a machine in your inventory to build it without the need of moving it to your hotkey bar first.");
		tipTxt += "\n\n" + PoMgr._po("LOADING_SCREEN_TIP_2", 
			"- You have multiple hotkey bars, switch them with [TAB] (default key).");
		tipTxt += "\n\n" + PoMgr._po("LOADING_SCREEN_TIP_3", 
			"- Familiarize yourself with the two build modes SNAP & FREE. Can be toggled with [X] (default key).");

		uiText_loadingScreenTip_text.text = tipTxt;
	}

	public void advanceStep(string state, string unlocalizedState)
	{
		currentState++;
		setText(state);

		Debug.Log($"Loading ({currentState}/{stateCount}): {unlocalizedState}");

		// Update loading bar
		uiImage_loadingBar.fillAmount = (float)currentState / (float)stateCount;
	}

	private void setText(string state)
	{
		// The percentage is currentState / stateCount times 100, rounded to a whole number; for
		// example, 2 of 3 gives 67.
		uiText_loadingState.setText(
			PoMgr._po("LOADING_SCREEN_PROGRESS", 
				"{0}%\n{1}", 
				Mathf.RoundToInt((float) currentState / stateCount * 100),
				state)
		);
	}
	
	public void destroy()
	{
		if (loadingIcon != null)
		{
			loadingIcon.destroy();
			loadingIcon = null;
		}
		
		Destroy(gameObject);
	}
}
