/*
 * Shows one integer setting as a dropdown of labelled choices, with an optional translated
 * description and tooltip. Awake fills the dropdown from list_options_int and selects the entry
 * whose value equals the stored setting. cb_onValueChanged flags the settings frame as changed
 * once setup is done, and applyData later writes the chosen option's value back to the settings
 * data. The entry is locked, with its error message shown, in the game scene unless
 * showInGameScene is set.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsEntryAdvanced : MonoBehaviour
{
	public enum SettingsType
	{
		Int
	}

	public UIText uiText_description;

	public TMP_Dropdown uiDropdown;

	public UIText uiText_errorMsg;

	public Image uiImage_tooltip;

	public TooltipTrigger tooltipTrigger;

	[Header("Configuration")]
	public SettingsType type = SettingsType.Int;

	public string settingsIdentifier = "";

	public string description = "";

	public bool descriptionIsPOT;

	[Multiline]
	public string tooltipText = "";

	public bool tooltipIsPOT;

	public List<AdvancedSettingsEntry_Int> list_options_int = new List<AdvancedSettingsEntry_Int>();

	public bool optionsArePOT;

	public bool showInGameScene;

	/// <summary>
	/// Stays false until Awake finishes. Value-change callbacks raised while the dropdown is filled
	/// and preselected therefore do not count as user edits, and applyData does nothing before
	/// setup.
	/// </summary>
	private bool awakeDone = false;

	private void Awake()
	{
		uiDropdown.ClearOptions();
		if (!descriptionIsPOT)
		{
			uiText_description.setText(description);
		}
		else
		{
			uiText_description.setText(POT_texts.getString(GameRoot.generateStringHash64(description)));
		}
		if (tooltipText == "")
		{
			uiImage_tooltip.gameObject.SetActive(false);
		}
		else
		{
			uiImage_tooltip.gameObject.SetActive(true);
			if (!tooltipIsPOT)
			{
				tooltipTrigger.tooltipText = tooltipText;
			}
			else
			{
				tooltipTrigger.tooltipText = POT_texts.getString(GameRoot.generateStringHash64(tooltipText));
			}
		}
		int value = 0;
		if (type == SettingsType.Int)
		{
			int intValueForIdentifier = GlobalStateManager.getSettingsData().getIntValueForIdentifier(settingsIdentifier);
			List<string> list = new List<string>();
			int num = 0;
			foreach (AdvancedSettingsEntry_Int item in list_options_int)
			{
				if (!optionsArePOT)
				{
					list.Add(item.title);
				}
				else
				{
					list.Add(POT_texts.getString(GameRoot.generateStringHash64(item.title)));
				}
				// Matching is by option value, not position: with values 30, 60, 120 and a stored
				// 60, the dropdown starts at index 1. No match leaves index 0, and if values
				// repeat, the last match wins.
				if (item.value == intValueForIdentifier)
				{
					value = num;
				}
				num++;
			}
			uiDropdown.AddOptions(list);
		}
		else
		{
			Debug.LogWarning("MISSING IMPLEMENTATION!");
		}
		uiDropdown.value = value;
		uiDropdown.interactable = true;
		uiText_errorMsg.gameObject.SetActive(false);
		if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game && !showInGameScene)
		{
			uiText_errorMsg.gameObject.SetActive(true);
			uiDropdown.interactable = false;
		}
		awakeDone = true;
	}

	public void applyData()
	{
		if (awakeDone)
		{
			if (type == SettingsType.Int)
			{
				// The dropdown index maps straight back into list_options_int, so the displayed
				// options and that list must stay in the same order.
				GlobalStateManager.getSettingsData().setIntValueForIdentifier(settingsIdentifier, list_options_int[uiDropdown.value].value);
				Debug.Log("Set settings \"" + settingsIdentifier + "\" to (int) " + list_options_int[uiDropdown.value].value);
			}
			else
			{
				Debug.LogWarning("MISSING IMPLEMENTATION!");
			}
		}
	}

	private bool _isTypeInt()
	{
		return type == SettingsType.Int;
	}

	public void cb_onValueChanged()
	{
		if (awakeDone)
		{
			SettingsFrame.markUnchanged();
		}
	}
}
