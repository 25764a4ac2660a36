/*
 * Lets the player pick the microphone used for speech-to-text from the devices the engine reports.
 * The stored stt_device is an index into that device list. The choice is locked in the game scene,
 * and the list is replaced by a single localized placeholder when no device exists.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsEntrySTTDevice : MonoBehaviour
{
	public TMP_Dropdown uiDropdown_device;

	public UIText uiText_error;

	private List<string> list_options_devices = new List<string>();

	private bool awakeDone = false;

	private void Awake()
	{
		string[] devices = Microphone.devices;
		foreach (string item in devices)
		{
			list_options_devices.Add(item);
		}
		uiDropdown_device.ClearOptions();
		uiDropdown_device.AddOptions(list_options_devices);
		// The stored value is an index, so it selects a different microphone if the order of
		// Microphone.devices changes.
		uiDropdown_device.value = GlobalStateManager.getSettingsData().stt_device;
		uiDropdown_device.interactable = true;
		uiText_error.gameObject.SetActive(false);
		if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game)
		{
			uiDropdown_device.interactable = false;
			uiText_error.gameObject.SetActive(true);
		}
		if (list_options_devices.Count == 0)
		{
			uiDropdown_device.ClearOptions();
			uiDropdown_device.AddOptions(new List<string>
			{
				PoMgr._po("NO_STT_DEVICES_FOUND", "No devices found.")
			});
			uiDropdown_device.interactable = false;
		}
		awakeDone = true;
	}

	public void applyData()
	{
		if (awakeDone)
		{
			// Skipping here keeps the placeholder's index 0 from being stored as a device when
			// none exist.
			if (list_options_devices.Count == 0)
			{
				Debug.Log("No input devices found, skip applying STT settings.");
				return;
			}
			GlobalStateManager.getSettingsData().stt_device = uiDropdown_device.value;
			Debug.Log("Set setting STT_Device to " + Microphone.devices[uiDropdown_device.value]);
		}
	}

	public void cb_onValueChanged()
	{
		if (awakeDone)
		{
			SettingsFrame.markUnchanged();
		}
	}
}
