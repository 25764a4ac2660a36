/*
 * Binds an integer setting to a slider and a numeric text field that are kept in step with each
 * other. Both handlers clamp to rangeStart..rangeEnd and write to the settings data at once, so
 * this entry needs no apply step. With updateAudioOnChange, the audio settings are applied live
 * instead of the frame being flagged as changed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingsEntry_Slider : MonoBehaviour
{
	public UIText uiText_header;

	public UIInputField uiInput_value;

	public Slider uiSlider;

	public UIText uiText_errorMsg;

	public Image uiImage_sliderHandle;

	public Image uiImage_sliderFill;

	public string description = "";

	public bool descriptionIsPOT;

	public string settingsIdentifier = "";

	public int rangeStart = 0;

	public int rangeDefault = 0;

	public int rangeEnd = 0;

	public bool updateAudioOnChange = false;

	public bool disableInGameState = false;

	/// <summary>
	/// Guards both handlers until Awake has set the slider range and starting value.
	/// </summary>
	private bool awakeDone = false;

	private void Awake()
	{
		if (!descriptionIsPOT)
		{
			uiText_header.setText(description);
		}
		else
		{
			uiText_header.setText(POT_texts.getString(GameRoot.generateStringHash64(description)));
		}
		uiSlider.minValue = rangeStart;
		uiSlider.maxValue = rangeEnd;
		uiSlider.value = GlobalStateManager.getSettingsData().getIntValueForIdentifier(settingsIdentifier);
		uiInput_value.tmp_inputField.text = GlobalStateManager.getSettingsData().getIntValueForIdentifier(settingsIdentifier).ToString() ?? "";
		awakeDone = true;
		uiText_errorMsg.gameObject.SetActive(false);
		uiSlider.interactable = true;
		if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game && disableInGameState)
		{
			uiText_errorMsg.gameObject.SetActive(true);
			uiSlider.interactable = false;
		}
		uiImage_sliderHandle.color = GlobalStateManager.getUIPreset().color_primary;
		uiImage_sliderFill.color = GlobalStateManager.getUIPreset().color_primary;
	}

	public void onValueChange_slider()
	{
		if (awakeDone)
		{
			int num = (int)uiSlider.value;
			num = Mathf.Clamp(num, rangeStart, rangeEnd);
			uiInput_value.tmp_inputField.text = num.ToString() ?? "";
			GlobalStateManager.getSettingsData().setIntValueForIdentifier(settingsIdentifier, num);
			if (updateAudioOnChange)
			{
				GlobalStateManager.applyAudioSettings();
			}
			else
			{
				SettingsFrame.markUnchanged();
			}
		}
	}

	public void onValueChange_inputField()
	{
		// An empty field is ignored so the player can clear it while typing, and text that fails
		// to parse is ignored rather than replaced.
		if (!awakeDone || uiInput_value.tmp_inputField.text.Length == 0)
		{
			return;
		}
		int result = rangeDefault;
		try
		{
			result = Convert.ToInt32(uiInput_value.tmp_inputField.text);
		}
		catch
		{
			return;
		}
		// Out-of-range input is clamped and written back: with a range of 0 to 100, typing 150
		// sets the slider to 100 and rewrites the field as 100.
		int num = Mathf.Clamp(result, rangeStart, rangeEnd);
		uiSlider.value = num;
		if (num != result)
		{
			uiInput_value.tmp_inputField.text = num.ToString() ?? "";
		}
		GlobalStateManager.getSettingsData().setIntValueForIdentifier(settingsIdentifier, num);
	}
}
