/*
 * Lists one world's saves as entries, newest first, and shows the world header, the map seed and
 * play time, and a button that loads the most recent save. init destroys the entries from any
 * earlier call, then builds new ones only for saves whose file still exists on disk. The details
 * come from the header of the first save in the list. onClick_loadLatest relies on the worldSave
 * and frameMode that init stored, so it does nothing before init has run with a world that has
 * saves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.IO;
using RENMETIX.ModKit;

public class LoadGameContainer : MonoBehaviour {
	private readonly List<LoadGameEntry> entries = new List<LoadGameEntry>();

	public GameObject uiContainer_scrollContent;
	public UIText uiText_header;
	public UIText uiText_details;
	public UIButton uiButton_loadLatest;
	
	private WorldSave worldSave;
	/// <summary>
	/// Passed on to each entry, and compared with 0 when loading to pick the load mode.
	/// </summary>
	private int frameMode;

	void Awake() {
		uiText_header.setText("");
		uiText_details.setText("");
		uiButton_loadLatest.gameObject.SetActive(false);
	}

	public void init(int frameMode, WorldSave worldSave, LoadGameFrame relatedLoadGameFrame) {
		this.worldSave = worldSave;
		this.frameMode = frameMode;

		// The Where skips entries whose GameObject Unity has already destroyed, so Destroy is not
		// called on a dead object.
		foreach (var entry in entries.Where(entry => entry != null)) {
			Destroy(entry.gameObject);
		}
		entries.Clear();

		if (worldSave == null) return;
		if (worldSave.saves == null || worldSave.saves.Count <= 0) return;

		foreach (var save in worldSave.saves.OrderByDescending(save => save.lastWriteTime)) {
			// An entry is only created when the save file is found at save folder + world name +
			// separator + save name. Listed saves with no file are skipped.
			if (File.Exists(save.getSaveFolder() + worldSave.worldName + Path.DirectorySeparatorChar + save.savegameName)) {
				LoadGameEntry newEntry = Instantiate(ResourceDB.ui_loadGameEntry).GetComponent<LoadGameEntry>();
				newEntry.transform.SetParent(uiContainer_scrollContent.transform, false);
				newEntry.init(frameMode, worldSave.worldName, save, relatedLoadGameFrame);
				entries.Add(newEntry);
			}
		}

		// The header shows the world name up to its first underscore, so "Alpha_123" is shown as
		// "Alpha".
		uiText_header.setText(this.worldSave.worldName.Split('_')[0]);

		var details = "";
		if (entries.Count > 0) {
			var latestSave = worldSave.saves.FirstOrDefault();
			if (latestSave != null) {
				if (SaveManager.tryGetHeaderInformation(latestSave.getSaveFolder() + worldSave.worldName + Path.DirectorySeparatorChar + latestSave.savegameName, out _, out _, out _, out _, out _, out ulong timePassed, out long mapSeed)) {
					var timePlayed = TimeSpan.FromSeconds(timePassed);
					details += PoMgr._po("SAVE_INFO_MAPSEED", "Map Seed: {0}", mapSeed);
					// Hours are floored and minutes are taken modulo 60. For example, timePassed =
					// 5400 s gives TotalHours 1.5 and TotalMinutes 90, so the text reads 1h 30m.
					details += $"\n{PoMgr._po("SAVE_INFO_TIME_PLAYED", "Time played: {0}h {1}m", Mathf.FloorToInt((float)timePlayed.TotalHours), Mathf.FloorToInt((float)timePlayed.TotalMinutes) % 60)}";
                }
            }
		}
		uiText_details.setText(details);

		// The button is hidden when no save file was found, even if worldSave.saves is not empty.
		uiButton_loadLatest.gameObject.SetActive(entries.Count > 0);
    }

	public void onClick_loadLatest() {
		if (worldSave == null) return; 
		if (worldSave.saves == null || worldSave.saves.Count <= 0) return;

		var latestSave = worldSave.saves.OrderByDescending(save => save.lastWriteTime).FirstOrDefault();
		if (latestSave == null) return;

		// During a game, a dialog is opened in mode 2 instead of loading at once. Otherwise the
		// mod list is checked first.
		if (GlobalStateManager.getCurrentGameState() == GlobalStateManager.GameState.Game) {
			LoadGameDialog.createFrame(2, worldSave.worldName, latestSave);
		} else {
			// When the comparison returns true, the load and host frames close and the comparison
			// frame takes over. The save is not loaded here.
			if (ModManager.compareSaveGameToModList($"{worldSave.worldName}{Path.DirectorySeparatorChar}{latestSave.savegameName}", latestSave.isCloudSave, true, out var modComparisonResult)) {
				LoadGameFrame.hideFrame();
				HostServerFrame.hideFrame();
				ModListComparisonFrame.showFrame(modComparisonResult, frameMode == 0, $"{worldSave.worldName}{Path.DirectorySeparatorChar}{latestSave.savegameName}", latestSave.isCloudSave);
				return;
			}
			GlobalStateManager.loadSaveGame(frameMode == 0, $"{worldSave.worldName}{Path.DirectorySeparatorChar}{latestSave.savegameName}", latestSave.isCloudSave);
		}
    }
}
