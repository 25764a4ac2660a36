/*
 * Runs the modal settings window as a single instance with five tabbed groups of entries. Entries
 * report edits through markUnchanged, which sets hasUnsavedChanges. Applying pushes each entry's
 * value into the shared settings data, then validates, saves and applies it; closing with pending
 * changes opens the unsaved-changes dialog instead. The reset and unsaved-changes dialogs close
 * along with this frame, and in the game state a cursor requirement is added on open and removed
 * on close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingsFrame : UIFrame
{
	/// <summary>
	/// Holds the open instance, or null. showFrame and the static helpers act on it, and OnDestroy
	/// clears it however the object gets destroyed.
	/// </summary>
	private static SettingsFrame singleton;

	public Scrollbar contentScrollbar;

	public GameObject container_gameplay;

	public GameObject container_graphics;

	public GameObject container_audio;

	public GameObject container_multiplayer;

	public GameObject container_accessibility;

	public SettingsEntryResolution seResolution;

	public SettingsEntrySTTDevice seSTTDevice;

	public SettingsEntryAdvanced[] seAdvanced;

	public SettingsEntry_Text[] seText;

	public SettingsEntry_Slider[] seSlider;

	public GameObject[] settingsToHideOnSteamVersion = new GameObject[0];

	public UIButton uiButton_reset;

	public TooltipTrigger tooltip_buttonReset;

	private bool hasUnsavedChanges = false;
	public static void Init() { }
	public static void showFrame()
	{
		if (singleton == null)
		{
			singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_settingsFrame, GlobalStateManager.getDefaultUICanvasTransform(true).transform, worldPositionStays: false).GetComponent<SettingsFrame>();
			singleton.onClick_setTab(0);
			if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game)
			{
				GlobalStateManager.addCursorRequirement();
			}
			// In the game state the reset button is disabled and its tooltip trigger enabled; in
			// other states it is the reverse.
			singleton.uiButton_reset.button.interactable = GlobalStateManager.getCurrentGameState() != GlobalStateManager.GameState.Game;
			singleton.tooltip_buttonReset.enabled = GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game;
			singleton.transform.SetAsLastSibling();
		}
	}

	public static void hideFrame(bool ignoreUnsavedChanges)
	{
		if (!(singleton == null))
		{
			// With pending edits and no override, the frame stays open and the confirmation dialog
			// decides; that dialog's save and discard buttons call back into this method.
			if (singleton.hasUnsavedChanges && !ignoreUnsavedChanges)
			{
				SettingsFrame_UnsavedChanges.showFrame();
				return;
			}
			UnityEngine.Object.Destroy(singleton.gameObject);
			singleton = null;
			if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game)
			{
				GlobalStateManager.removeCursorRequirement();
			}
			SettingsFrame_UnsavedChanges.hideFrame();
			SettingsFrame_ResetToDefaults.hideFrame();
		}
	}

	/// <summary>
	/// Records that the settings have pending edits; it does nothing while no frame is open.
	/// </summary>
	public static void markUnchanged()
	{
		if (!(singleton == null))
		{
			singleton.hasUnsavedChanges = true;
		}
	}

	private void hideAllTabs()
	{
		container_gameplay.SetActive(false);
		container_graphics.SetActive(false);
		container_audio.SetActive(false);
		container_multiplayer.SetActive(false);
		container_accessibility.SetActive(false);
		// On the Steam build, the listed objects are hidden again every time a tab is switched.
		if (AppVersion.IsSteam())
		{
			foreach (GameObject gameObject in settingsToHideOnSteamVersion)
			{
				gameObject.SetActive(false);
			}
		}
	}

	public void onClick_setTab(int id)
	{
		hideAllTabs();
		switch (id)
		{
			case 0:
				container_gameplay.SetActive(true);
				break;
			case 1:
				container_graphics.SetActive(true);
				break;
			case 2:
				container_audio.SetActive(true);
				break;
			case 3:
				container_multiplayer.SetActive(true);
				break;
			case 4:
				container_accessibility.SetActive(true);
				break;
			default:
				UnityEngine.Debug.LogWarning("MISSING IMPLEMENTATION!");
				break;
		}
		contentScrollbar.value = 1f;
	}

	public void onClick_backToMainMenu()
	{
		hideFrame(false);
	}

	public static void triggerApplySettings()
	{
		if (!(singleton == null))
		{
			singleton.onClick_apply();
		}
	}

	public void onClick_resetToDefaults()
	{
		if (!(singleton == null))
		{
			SettingsFrame_ResetToDefaults.showFrame();
		}
	}

	public static void _applyChangedSettigns()
	{
		GlobalStateManager.applyGraphicsSettings();
		GlobalStateManager.applyAudioSettings();
		GlobalStateManager.applyAudioSettings();
		if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game)
		{
			GameRoot.settingsChangedCallback();
		}
	}

	public void onClick_apply()
	{
		saveSettingChanges();
		SettingsSaveData settingsData = GlobalStateManager.getSettingsData();
		// Validation runs before the write, so the saved file holds the corrected values.
		GlobalStateManager.getSettingsData().validateAndCorrect();
		SaveManager.writeSettingsData(settingsData);
		_applyChangedSettigns();
	}

	private void saveSettingChanges()
	{
		singleton.seResolution.applyData();
		singleton.seSTTDevice.applyData();
		foreach (SettingsEntryAdvanced settingsEntryAdvanced in singleton.seAdvanced)
		{
			settingsEntryAdvanced.applyData();
		}
		foreach (SettingsEntry_Text settingsEntry_Text in singleton.seText)
		{
			settingsEntry_Text.applyData();
		}
		// Clearing the flag lets a following hideFrame(false) close the frame without prompting.
		hasUnsavedChanges = false;
	}

	public override void iec_triggerFrameClose()
	{
		hideFrame(true);
	}

	private void OnDestroy()
	{
		singleton = null;
	}

	public override bool IsModal()
	{
		return true;
	}
}
