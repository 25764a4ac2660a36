/*
 * Edits one settings value through a text field, either as a free string or, for IntRange, as an
 * integer held within intRange_low..intRange_high. Awake loads the stored value and the optional
 * translated tooltip. onValueChange_validate corrects integer input as it is typed and flags the
 * settings frame as changed, and applyData writes the field back to the settings data when the
 * frame applies its changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingsEntry_Text : MonoBehaviour
{
	public enum TextType
	{
		Default,
		IntRange
	}

	public UIText uiText_header;

	public UIInputField uiInput_text;

	public UIText uiText_errorMsg;

	public UnityEngine.UI.Image uiImage_tooltip;

	public TooltipTrigger tooltipTrigger;

	[Header("Configuration")]
	public string description = "";

	public bool descriptionIsPOT;

	[Multiline]
	public string tooltipText = "";

	public bool tooltipIsPOT;

	public string settingsIdentifier = "";

	public bool allowEmpty = false;

	public bool disableInGameState = false;

	public TextType textType = TextType.Default;

	public int intRange_low = 0;

	public int intRange_high = 0;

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
		if (textType == TextType.Default)
		{
			uiInput_text.tmp_inputField.text = GlobalStateManager.getSettingsData().getStringValueForIdentifier(settingsIdentifier);
		}
		else if (textType == TextType.IntRange)
		{
			uiInput_text.tmp_inputField.text = GlobalStateManager.getSettingsData().getIntValueForIdentifier(settingsIdentifier).ToString() ?? "";
		}
		else
		{
			Debug.LogError("MISSING IMPLEMENTATION!");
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
		uiText_errorMsg.gameObject.SetActive(false);
		uiInput_text.tmp_inputField.interactable = true;
		if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game && disableInGameState)
		{
			uiText_errorMsg.gameObject.SetActive(true);
			uiInput_text.tmp_inputField.interactable = false;
		}
		awakeDone = true;
	}

	public void applyData()
	{
		if (!awakeDone)
		{
			return;
		}
		if (textType == TextType.Default)
		{
			// An empty string is not stored unless allowEmpty is set; returning here also skips
			// the log line below.
			if (allowEmpty || !(uiInput_text.tmp_inputField.text == ""))
			{
				GlobalStateManager.getSettingsData().setStringValueForIdentifier(settingsIdentifier, uiInput_text.tmp_inputField.text);
			}
			else
			{
				return;
			}
		}
		else if (textType == TextType.IntRange)
		{
			GlobalStateManager.getSettingsData().setIntValueForIdentifier(settingsIdentifier, getValidIntValue());
		}
		else
		{
			Debug.LogError("MISSING IMPLEMENTATION!");
		}
		Debug.Log("Set settings \"" + settingsIdentifier + "\" to (int/text) \"" + uiInput_text.tmp_inputField.text + "\"");
	}

	public void onValueChange_validate()
	{
		if (textType == TextType.IntRange)
		{
			int validIntValue = getValidIntValue();
			// The field is rewritten only when its text differs, so an already valid value is not
			// assigned again. Clearing the field in IntRange mode immediately turns it into
			// intRange_low.
			if (uiInput_text.tmp_inputField.text != (validIntValue.ToString() ?? ""))
			{
				uiInput_text.tmp_inputField.text = validIntValue.ToString() ?? "";
			}
		}
		// Validation runs even before Awake finishes, but only edits made after setup mark the
		// frame as changed.
		if (awakeDone)
		{
			SettingsFrame.markUnchanged();
		}
	}

	/// <summary>
	/// Empty text and text that fails to parse both fall back to intRange_low before clamping. With
	/// a range of 1 to 16, "40" gives 16 and "abc" gives 1.
	/// </summary>
	private int getValidIntValue()
	{
		if (uiInput_text.tmp_inputField.text == "")
		{
			return intRange_low;
		}
		int val = intRange_low;
		try
		{
			val = Convert.ToInt32(uiInput_text.tmp_inputField.text);
		}
		catch
		{
		}
		return Math.Max(Math.Min(val, intRange_high), intRange_low);
	}

	public bool _isIntRange()
	{
		return textType == TextType.IntRange;
	}
}
