/*
 * Provides the dialog for editing the text on a sign entity. The frame is created once, kept
 * hidden, and toggled per entity. Opening loads the sign's text and size settings into the fields,
 * and confirming sends them as a lockstep event and closes the frame. The entity id, template and
 * cursor requirement are held only while the frame is open, and closeFrame releases them.
 */
using System;
using RENMETIX;
using UnityEngine;

public class SignSetTextFrame : UIFrame
{
	private static SignSetTextFrame singleton;

	public UIInputField inputField_signText;

	public UIInputField inputField_textSizeMin;

	public UIInputField inputField_textSizeMax;

	public UIToggle uiToggle_autoTextSize;

	public GameObject container_autoTextSize;

	public UIText uiText_minTextSize;

	public UIText uiText_maxTextSize;

	private ulong currentEntityId;

	private BuildableObjectTemplate currentBoT;

	public static void Init()
	{
		// Must run before toggleFrame, which uses the instance without checking it.
		singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_signSetTextFrame, GlobalStateManager.getDefaultUICanvasTransform(false)).GetComponent<SignSetTextFrame>();
		singleton.gameObject.SetActive(false);
	}

	public static void toggleFrame(ulong relatedEntityId)
	{
		if (!singleton.gameObject.activeSelf)
		{
			BuildableEntity.BuildableEntityGeneralData outData = default(BuildableEntity.BuildableEntityGeneralData);
			// A zero result ends the call without opening the frame.
			if (BuildingManager.buildingManager_getBuildableEntityGeneralData(relatedEntityId, ref outData) == 0)
			{
				return;
			}
			BuildableObjectTemplate buildableObjectTemplate = ItemTemplateManager.getBuildableObjectTemplate(outData.buildableObjectTemplateId);
			if (!(buildableObjectTemplate == (BuildableObjectTemplate)null))
			{
				singleton.currentBoT = buildableObjectTemplate;
				singleton.currentEntityId = relatedEntityId;
				singleton.uiText_minTextSize.setText(PoMgr._po("SIGN_SET_TEXT_MIN_SIZE", "Min Size (min. {0})", SignGO.TEXT_MIN_SIZE));
				singleton.uiText_maxTextSize.setText(PoMgr._po("SIGN_SET_TEXT_MAX_SIZE", "Max Size (max. {0})", SignGO.TEXT_MAX_SIZE));
				bool autoSize = true;
				float maxSize = 0f;
				float minSize = 0f;
				string text = SignGO.getText(relatedEntityId, ref autoSize, ref minSize, ref maxSize);
				singleton.inputField_signText.tmp_inputField.characterLimit = SignGO.TEXT_MAX_CHARACTERS;
				singleton.uiToggle_autoTextSize.toggle.isOn = autoSize;
				singleton.container_autoTextSize.SetActive(!autoSize);
				singleton.inputField_textSizeMax.tmp_inputField.text = maxSize.ToString() ?? "";
				singleton.inputField_textSizeMin.tmp_inputField.text = minSize.ToString() ?? "";
				singleton.gameObject.SetActive(true);
				if (string.IsNullOrEmpty(text))
				{
					singleton.inputField_signText.tmp_inputField.text = "";
				}
				else
				{
					singleton.inputField_signText.tmp_inputField.text = text;
				}
				// Focuses the text field and puts the caret after the existing text, so typing
				// continues it.
				singleton.inputField_signText.tmp_inputField.ActivateInputField();
				singleton.inputField_signText.tmp_inputField.MoveTextEnd(shift: false);
				GlobalStateManager.addCursorRequirement();
				AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
			}
		}
		else
		{
			singleton.closeFrame();
		}
	}

	public void onValueChange_autoTextSize()
	{
		singleton.container_autoTextSize.SetActive(!singleton.uiToggle_autoTextSize.toggle.isOn);
	}

	public void onValueChange_signText()
	{
		// Vertical tabs become newlines, and every newline after the third is removed: a, b, c, d,
		// e on separate lines become four lines, the last reading de. Stepping i and num back
		// rechecks the character that moves into the removed position.
		singleton.inputField_signText.tmp_inputField.text = singleton.inputField_signText.tmp_inputField.text.Replace('\u000b', '\n');
		int num = 0;
		for (int i = 0; i < singleton.inputField_signText.tmp_inputField.text.Length; i++)
		{
			if (singleton.inputField_signText.tmp_inputField.text[i] == '\n')
			{
				num++;
				if (num > 3)
				{
					string text = singleton.inputField_signText.tmp_inputField.text.Substring(0, i);
					string text2 = singleton.inputField_signText.tmp_inputField.text.Substring(i + 1, singleton.inputField_signText.tmp_inputField.text.Length - (i + 1));
					singleton.inputField_signText.tmp_inputField.text = text + text2;
					i--;
					num--;
				}
			}
		}
	}

	/// <summary>
	/// Acts only while the frame is visible, so the cursor requirement added on open is removed
	/// exactly once.
	/// </summary>
	private void closeFrame()
	{
		if (singleton.gameObject.activeSelf)
		{
			singleton.gameObject.SetActive(false);
			singleton.currentBoT = null;
			singleton.currentEntityId = 0uL;
			GlobalStateManager.removeCursorRequirement();
			AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
		}
	}

	public override void iec_triggerFrameClose()
	{
		closeFrame();
	}

	public void onClick_close()
	{
		closeFrame();
	}

	public void onClick_setSignText()
	{
		Character clientCharacter = GameRoot.getClientCharacter();
		if (clientCharacter == null || currentEntityId == 0 || currentBoT == (BuildableObjectTemplate)null)
		{
			return;
		}
		string text = inputField_signText.tmp_inputField.text;
		// Text longer than the sign allows is cut to SignGO.TEXT_MAX_CHARACTERS before sending.
		if (inputField_signText.tmp_inputField.text.Length > SignGO.TEXT_MAX_CHARACTERS)
		{
			text = text.Substring(0, SignGO.TEXT_MAX_CHARACTERS);
		}
		// Each size falls back to 5 or 31 when its field fails to parse, and is otherwise clamped
		// to that range: a min of 2 becomes 5, and a max of "abc" stays 31.
		float minSize = 5f;
		float maxSize = 31f;
		bool anyError;
		double num = inputField_textSizeMin.tmp_inputField.text.tryParseDouble(out anyError);
		if (!anyError)
		{
			minSize = Mathf.Clamp((float)num, 5f, 31f);
		}
		double num2 = inputField_textSizeMax.tmp_inputField.text.tryParseDouble(out anyError);
		if (!anyError)
		{
			maxSize = Mathf.Clamp((float)num2, 5f, 31f);
		}
		// The size arguments go to the event in the order max, then min.
		GameRoot.addLockstepEvent(new SignSetTextEvent(clientCharacter.usernameHash, currentEntityId, text, uiToggle_autoTextSize.toggle.isOn, maxSize, minSize));
		closeFrame();
	}
}
