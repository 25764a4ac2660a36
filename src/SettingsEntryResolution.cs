/*
 * Drives the resolution and refresh-rate dropdowns of the settings frame. Awake labels each entry
 * of ResourceDB.list_resolutions as width x height, preselects the one equal to the stored
 * resolution, and lists the refresh rates. applyData writes only the selected resolution back to
 * the settings data.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SettingsEntryResolution : MonoBehaviour
{
	public TMP_Dropdown uiDropdown_resolution;

	public TMP_Dropdown uiDropdown_refreshRate;

	private List<string> list_options_resolutions = new List<string>();

	private List<string> list_options_refreshRates = new List<string>();

	private bool awakeDone = false;

	private void Awake()
	{
		SettingsSaveData settingsData = GlobalStateManager.getSettingsData();
		bool flag = false;
		int value = 0;
		foreach (ResourceDB.ResolutionType list_resolution in ResourceDB.list_resolutions)
		{
			List<string> list = list_options_resolutions;
			int width = list_resolution.width;
			string text = width.ToString();
			string text2 = "x";
			width = list_resolution.height;
			list.Add(text + text2 + width.ToString());
			// value counts the entries before the first match: with 1280x720 and 1920x1080 listed
			// and 1920x1080 stored, it ends at 1. Without a match it ends at the list length and
			// an error is logged.
			if (!flag)
			{
				if (settingsData.resolution_width == list_resolution.width && settingsData.resolution_height == list_resolution.height)
				{
					flag = true;
				}
				else
				{
					value++;
				}
			}
		}
		if (!flag)
		{
			Debug.LogError("SettingsEntryResolution: could not find resolution idx!");
		}
		foreach (int list_refreshRate in ResourceDB.list_refreshRates)
		{
			List<string> list2 = list_options_refreshRates;
			int num = list_refreshRate;
			list2.Add(num.ToString() ?? "");
		}
		uiDropdown_resolution.ClearOptions();
		uiDropdown_resolution.AddOptions(list_options_resolutions);
		uiDropdown_refreshRate.ClearOptions();
		uiDropdown_refreshRate.AddOptions(list_options_refreshRates);
		uiDropdown_resolution.value = value;
		uiDropdown_refreshRate.value = 0;
		awakeDone = true;
	}

	public void applyData()
	{
		if (!awakeDone)
		{
			return;
		}
		// The dropdown index is used directly into list_resolutions, which relies on the options
		// having been built from that list in the same order.
		ResourceDB.ResolutionType resolutionType = ResourceDB.list_resolutions[uiDropdown_resolution.value];
		GlobalStateManager.getSettingsData().resolution_width = resolutionType.width;
		GlobalStateManager.getSettingsData().resolution_height = resolutionType.height;
		Debug.Log("Set settings resolution to idx " + uiDropdown_resolution.value + "(" + resolutionType.width + "x" + resolutionType.height + ")");
	}

	public void cb_onValueChanged()
	{
		if (awakeDone)
		{
			SettingsFrame.markUnchanged();
		}
	}
}
