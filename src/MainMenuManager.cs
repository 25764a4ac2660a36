/*
 * Runs the main menu scene. Awake localizes the button and header labels, sets up music, the
 * default UI canvas and the menu frames, and runs the auto-start unless it has already run.
 * Auto-start follows command-line or config settings to load a save, start a new world or open the
 * connect dialog; dedicated servers pick a save by name or by latest write time. Start shows
 * one-time warnings, launches the announcement and itch.io version check as coroutines, and checks
 * patch notes and disk space. Button handlers open the frame for each menu entry, and frame events
 * drive a modal blocker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RENMETIX.ModKit;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Game;
using Object = UnityEngine.Object;

public class MainMenuManager : MonoBehaviour, IUIFrameListener
{
	protected void Awake()
	{
		// Set first so the static backToMainMenu can reach this instance; OnDestroy clears it
		// again.
		singleton = this;
		// Joins major, minor and revision from the resource linker with the build revision,
		// dot-separated, and puts the result into the localized {0} slot.
		uiText_versionNumber.setText(PoMgr._po("MAIN_MENU_VERSION", "Version {0}", new object[]
		{
			ResourceDB.resourceLinker.version_major + "." + ResourceDB.resourceLinker.version_minor + "." + ResourceDB.resourceLinker.version_revision + "." + AppVersion.GetRevision()
		}));
		tmp_mainMenuBtn_singleplayer.text = PoMgr._po("MAIN_MENU_SINGLE_PLAYER", "Single Player");
		tmp_mainMenuBtn_newGame.text = PoMgr._po("MAIN_MENU_NEW_GAME", "New Game");
		tmp_mainMenuBtn_loadGame.text = PoMgr._po("MAIN_MENU_LOAD_GAME", "Load Game");
		tmp_mainMenuBtn_singleplayer_back.text = PoMgr._po("MAIN_MENU_BACK", "Back");
		tmp_mainMenuBtn_multiplayer.text = PoMgr._po("MAIN_MENU_MULTIPLAYER", "Multiplayer");
		PoMgr._po("MAIN_MENU_JOIN_SERVER", "Join Server");
		// The join and host buttons get the Steam-specific wording.
		string text2 = PoMgr._po("MAIN_MENU_JOIN_STEAM_SERVER", "Join Steam Server");
		tmp_mainMenuBtn_joinServer.text = text2;
		PoMgr._po("MAIN_MENU_HOST_SERVER", "Host Server");
		string text3 = PoMgr._po("MAIN_MENU_HOST_STEAM_SERVER", "Host Steam Server");
		tmp_mainMenuBtn_hostServer.text = text3;
		tmp_mainMenuBtn_joinDedicatedServer.text = PoMgr._po("MAIN_MENU_JOIN_DEDICATED_SERVER", "IP Direct Connect");
		tmp_mainMenuBtn_joinLANServer.text = PoMgr._po("MAIN_MENU_JOIN_LAN_SERVER", "LAN Server Browser");
		tmp_mainMenuBtn_hostLANServer.text = PoMgr._po("MAIN_MENU_HOST_LAN_SERVER", "Host LAN Server");
		tmp_mainMenuBtn_ipDirectConnectServer.text = PoMgr._po("MAIN_MENU_IP_DIRECT_CONNECT_SERVER", "IP Direct Connect");
		tmp_mainMenuBtn_multiplayer_back.text = PoMgr._po("MAIN_MENU_BACK", "Back");
		tmp_mainMenuBtn_settings.text = PoMgr._po("MAIN_MENU_SETTINGS", "Settings");
		tmp_mainMenuBtn_keybindings.text = PoMgr._po("MAIN_MENU_KEY_BINDINGS", "Key Bindings");
		tmp_mainMenuBtn_about.text = PoMgr._po("MAIN_MENU_ABOUT", "About");
		tmp_mainMenuBtn_language.text = PoMgr._po("MAIN_MENU_LANGUAGE", "Language");
		tmp_mainMenuBtn_exit.text = PoMgr._po("MAIN_MENU_EXIT_TO_DESKTOP", "Exit to Desktop");
		tmp_aboutFrame_header.text = PoMgr._po("MAIN_MENU_CREDITS", "ABOUT / CREDITS");
		uiText_pdx_accountSystem.setText(PoMgr._po("POT_MM_PDX_NOT_LOGGED_IN", "Not logged in."));
		// Demo builds on Steam hide the language selector.
		if (BuildInfo.isDemo && AppVersion.IsSteam())
		{
			button_languageSelect.gameObject.SetActive(false);
		}
		uiButton_editorQuickstart.gameObject.SetActive(false);
		worldGenTestContainer.SetActive(false);
		Application.targetFrameRate = 60;
		// Music setup: register this scene's source, prepare the manager for the new state, then
		// start the track initialMusicOffsetInSeconds (11) seconds in.
		AudioManager.registerBackgroundMusicAudioSource(audioSource_backgroundMusic);
		AudioManager.prepareAudioManagerForStateEntry();
		AudioManager.setMusicOffset(initialMusicOffsetInSeconds);
		if (isFirstMainMenuEnter)
		{
			isFirstMainMenuEnter = false;
		}
		// Makes this canvas the default parent for frames opened later, e.g. the feedback frame in
		// Update.
		GlobalStateManager.setDefaultUICanvas(uiCanvas, null);
		// Frames are initialised in Awake, before Start runs and before any click can open them.
		SettingsFrame.Init();
		LanguageFrame.Init();
		ModListFrame.Init();
		ModSettingsFrame.Init();
		aboutFrame.gameObject.SetActive(false);
		rectTransform_announcementContainer.gameObject.SetActive(false);
		// Auto-start only runs while the global flag is unset; this class never sets that flag
		// itself.
		if (!GlobalStateManager.hasRunAutoStartOnce)
		{
			doAutoStart();
		}
		// Paired with deRegisterUIFrameListener in OnDestroy.
		GlobalStateManager.registerUIFrameListener(this);
	}

	/// <summary>
	/// Picks one start path in priority order: dedicated server world, then a configured save file,
	/// then debug quick start, then a connect address, then world-gen test; with none set the menu
	/// just stays. Seed, world index and identifier are rolled first and only the new-game paths
	/// use them. A configured mapseed replaces the random seed.
	/// </summary>
	protected void doAutoStart()
	{
		ulong mapSeed = (ulong)UnityEngine.Random.Range(-2147483648, int.MaxValue);
		int worldIndex = UnityEngine.Random.Range(1, 1000000000);
		int worldIdentifier = UnityEngine.Random.Range(1, int.MaxValue);
		// Index 4821, for example, gives EditorFactory4821.
		string worldSaveName = $"EditorFactory{worldIndex}";
		if (AppCFG.mapseed.HasValue)
		{
			mapSeed = AppCFG.mapseed.Value;
		}
		if (GlobalStateManager.isDedicatedServer)
		{
			string dedicatedServerWorldFolderName = GameRoot.getDedicatedServerWorldFolderName();
			loadDedicatedWorldSave(dedicatedServerWorldFolderName, mapSeed, worldIdentifier);
		}
		else if (!string.IsNullOrWhiteSpace(AppCFG.savefile))
		{
			// A stored resumeCloudSave of 1 treats the save as a cloud save; any other value or a
			// missing key means local.
			bool flag = PlayerPrefs.GetInt("resumeCloudSave", 0) == 1;
			List<ModManager.ModCompareResult> sameAsSavegame;
			// On a true result the save is not loaded; the mod comparison frame is shown with the
			// host flag, save name and cloud flag, while the load and host frames are hidden.
			if (ModManager.compareSaveGameToModList(AppCFG.savefile, flag, true, out sameAsSavegame))
			{
				LoadGameFrame.hideFrame();
				HostServerFrame.hideFrame();
				// Either the normal or the LAN host flag makes this instance host.
				bool isHost = AppCFG.is_host || AppCFG.is_lan_host;
				ModListComparisonFrame.showFrame(sameAsSavegame, isHost, AppCFG.savefile, flag);
			}
			else
			{
				GlobalStateManager.isLANServer = AppCFG.is_lan_host;
				GlobalStateManager.loadSaveGame(AppCFG.is_host || AppCFG.is_lan_host, AppCFG.savefile, flag);
			}
		}
		else if (AppCFG.quickstartdbg)
		{
			GlobalStateManager.isLANServer = AppCFG.is_lan_host;
			GlobalStateManager.startNewGame(AppCFG.is_host || AppCFG.is_lan_host, mapSeed, worldSaveName, worldIdentifier, true);
		}
		else if (!string.IsNullOrWhiteSpace(AppCFG.connect_to))
		{
			onClick_IPDirectConnect();
		}
		else if (AppCFG.worldgentest)
		{
			GlobalStateManager.isLANServer = AppCFG.is_lan_host;
			GlobalStateManager.isWorldGenTestEnabled = true;
			GlobalStateManager.startNewGame(AppCFG.is_host || AppCFG.is_lan_host, mapSeed, worldSaveName, worldIdentifier, true);
		}
		// Runs after whichever path was taken, or none. Load distance stays 5 beyond view
		// distance, e.g. a configured 8 gives view 8 and load 13.
		if (AppCFG.default_chunk_view_distance.HasValue)
		{
			GlobalStateManager.DefaultChunkViewDistance = AppCFG.default_chunk_view_distance.Value;
			GlobalStateManager.DefaultChunkLoadDistance = GlobalStateManager.DefaultChunkViewDistance + 5;
		}
	}

	/// <summary>
	/// Maps each file directly inside the world folder to its last write time (an empty map when
	/// the folder is missing), then picks the configured save or the newest. A found save loads as
	/// host and records the world path. With none, a new world starts under the same folder name.
	/// Both branches strip savefile from the config file first.
	/// </summary>
	private void loadDedicatedWorldSave(string worldSaveName, ulong mapSeed, int worldIdentifier)
	{
		Dictionary<string, DateTime> dictionary = new Dictionary<string, DateTime>();
		string path = SaveManager.getFolderPathSavegames() + worldSaveName;
		string value = "";
		if (Directory.Exists(path))
		{
			foreach (string text in Directory.GetFiles(path))
			{
				DateTime lastWriteTime = File.GetLastWriteTime(text);
				// Removes the folder path and the following separator, e.g. folder .../WorldA and
				// file .../WorldA/auto.sav give the key auto.sav.
				dictionary.Add(text.Substring(path.Length + 1, text.Length - (path.Length + 1)), lastWriteTime);
			}
		}
		// With no configured savefile the newest file wins. Otherwise the named file is used,
		// falling back to the newest when it is absent.
		value = AppCFG.savefile == null ? loadLatestDedicatedSave(dictionary) : loadSpecificDedicatedSave(dictionary, worldSaveName);

		if (!string.IsNullOrEmpty(value))
		{
			Debug.Log("Loading existing dedicated server save file from World " + worldSaveName + ": " + value + ".");
			removeSavegameParameterFromAPPCfg();
			// The save path is relative to the savegames folder: world name, separator, file name.
			GlobalStateManager.loadSaveGame(true, worldSaveName + Path.DirectorySeparatorChar + value, false);
			GlobalStateManager.setDedicatedServerWorldPath(SaveManager.getFolderPathSavegames() + worldSaveName);
		}
		else
		{
			Debug.Log("Found no existing saves in World " + worldSaveName + ", proceeding to start a new game.");
			removeSavegameParameterFromAPPCfg();
			startNewDedicatedWorldSave(worldSaveName, mapSeed, worldIdentifier);
		}
	}

	/// <summary>
	/// Returns the key with the latest write time, or "" for an empty map. In that case
	/// FirstOrDefault yields a default pair whose Key is null. OrderByDescending is stable, so ties
	/// keep the first entry in enumeration order.
	/// </summary>
	private string loadLatestDedicatedSave(IReadOnlyDictionary<string, DateTime> foundSaves)
	{
		string result = "";
		KeyValuePair<string, DateTime> keyValuePair = foundSaves.OrderByDescending((KeyValuePair<string, DateTime> kvp) => kvp.Value).FirstOrDefault();
		if (keyValuePair.Key != null)
		{
			result = keyValuePair.Key;
		}
		return result;
	}

	/// <summary>
	/// worldName only feeds the log message.
	/// </summary>
	private string loadSpecificDedicatedSave(IReadOnlyDictionary<string, DateTime> foundSaves, string worldName)
	{
		string result = "";
		if (foundSaves.ContainsKey(AppCFG.savefile))
		{
			result = AppCFG.savefile;
		}
		if (!string.IsNullOrEmpty(result))
		{
			return result;
		}
		Debug.Log("Found no specific save called " + AppCFG.savefile + " in World " + worldName + " -> proceeding to load latest save");
		return loadLatestDedicatedSave(foundSaves);
	}

	/// <summary>
	/// Checks App.cfg first, then app.cfg, in the working directory. It rewrites the file without
	/// every line that contains the text savefile, and does nothing when neither file exists.
	/// </summary>
	private void removeSavegameParameterFromAPPCfg()
	{
		string text = null;
		if (File.Exists("App.cfg"))
		{
			text = "App.cfg";
		}
		else if (File.Exists("app.cfg"))
		{
			text = "app.cfg";
		}
		if (!string.IsNullOrEmpty(text))
		{
			File.WriteAllLines(text, (from line in File.ReadAllLines(text)
				where !line.Contains("savefile")
				select line).ToList());
		}
	}

	/// <summary>
	/// Hosts a new world under the folder name and passes false as the last argument, while the
	/// editor and debug quick starts pass true.
	/// </summary>
	private void startNewDedicatedWorldSave(string worldSaveName, ulong mapSeed, int worldIdentifier)
	{
		Debug.Log("Starting new dedicated World: " + worldSaveName);
		GlobalStateManager.startNewGame(true, mapSeed, worldSaveName, worldIdentifier, false);
		GlobalStateManager.setDedicatedServerWorldPath(SaveManager.getFolderPathSavegames() + worldSaveName);
	}

	protected void Start()
	{
		// The static flag is set even on non-experimental builds, so the warning check happens at
		// most once per run.
		if (!hasShowTestingBranchWarningOnce)
		{
			if (BuildInfo.isExperimental)
			{
				string header = PoMgr._po("TESTING_BRANCH_POPUP_HEADER", "WARNING: Testing Branch!");
				string body = PoMgr._po("TESTING_BRANCH_POPUP_DESC", "This branch is a work in progress and you will most likely encounter more bugs than in the main game.\n\nTo report an issue, press F9 or come join us on our discord. \n\nWe look forward to hearing your feedback!\n\n<color=red><b>Important Note: Once you load an existing save file, it will no longer work with the main game until this patch is released. We strongly recommend backing up your save files.</b></color>");
				MessageBox.showBox(header, body);
			}
			hasShowTestingBranchWarningOnce = true;
		}
		string mainMenuMessage = GlobalStateManager.getMainMenuMessage();
		// An empty message means nothing is pending.
		if (mainMenuMessage != "")
		{
			MessageBox.showBox(PoMgr._po("MAIN_MENU_INFORMATION", "Information"), mainMenuMessage);
		}
		// Announcements need a connection and a non-demo build; the version check only needs a
		// connection.
		if (GlobalStateManager.hasInternetConnection && !BuildInfo.isDemo)
		{
			StartCoroutine(getAnnouncement());
		}
		if (GlobalStateManager.hasInternetConnection)
		{
			StartCoroutine(doVersionCheck());
		}
		if (GlobalStateManager.showResetKeybindsWarning)
		{
			MessageBox.showBox("Keybinds reset", "Due to popular request we have made changes to our input system and made mouse buttons bindable. Unfortunately this change resets previously modified keybinds, we apologize for the inconvenience.");
		}
		CheckIfShouldDisplayPatchNotes();
		CheckFreeSpaceAvailable();
	}

	/// <summary>
	/// Debug shortcuts: LeftAlt+O starts an editor world. LeftAlt+LeftCtrl with keypad plus or
	/// minus moves both chunk distances by one, which keeps the gap between them.
	/// </summary>
	protected void Update()
	{
		if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.O))
		{
			onClick_newGame_editor();
		}
		if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.KeypadPlus))
		{
			GlobalStateManager.DefaultChunkLoadDistance++;
			GlobalStateManager.DefaultChunkViewDistance++;
			Debug.Log("Changed chunk load distance to " + GlobalStateManager.DefaultChunkViewDistance + "/" + GlobalStateManager.DefaultChunkLoadDistance);
		}
		if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			GlobalStateManager.DefaultChunkLoadDistance--;
			GlobalStateManager.DefaultChunkViewDistance--;
			Debug.Log("Changed chunk load distance to " + GlobalStateManager.DefaultChunkViewDistance + "/" + GlobalStateManager.DefaultChunkLoadDistance);
		}
		if (GlobalStateManager.getRewiredPlayer0().GetButtonDown("Toggle Feedback Frame"))
		{
			FeedbackFrame.showFrame(GlobalStateManager.getDefaultUICanvasTransform(false));
		}
		// Forwards the per-frame tick to the account widget.
		mainMenuParadoxAccount.Update();
	}

	/// <summary>
	/// Runs only on Standalone builds and skips when the revision is -1. It asks itch.io for the
	/// channel's latest version, adding the experimental suffix on experimental builds. It gives up
	/// silently on a network error, a "-" or empty body, a version that is not four integers, or
	/// any exception.
	/// </summary>
	protected IEnumerator doVersionCheck()
	{
		if (AppVersion.GetPlatform() != "Standalone")
		{
			yield break;
		}
		if (AppVersion.GetRevision() == -1)
		{
			yield break;
		}

		string uri = "https://itch.io/api/1/x/wharf/latest?game_id=373343&channel_name=windows" + (BuildInfo.isExperimental ? "-experimental" : "");

		UnityWebRequest request = UnityWebRequest.Get(uri);

		yield return request.SendWebRequest();
		if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError || request.downloadHandler.text == "-")
		{
			yield break;
		}

		string jsonString = request.downloadHandler.text;
		Debug.Log("Version Check Result: " + jsonString);
		if (jsonString.Length == 0)
		{
			yield break;
		}
		try
		{
			ItchIOVersionData data = ItchIOVersionData.CreateFromJSON(jsonString);
			{
				Debug.Log("ma: " + data.latest);
				// E.g. "x.y.z.130" splits into four parts. Only the fourth is compared: against a
				// local revision of 128, 130 shows the update box, while 128 or lower does
				// nothing.
				string[] array = data.latest.Split('.');
				if (array.Length != 4)
				{
					Debug.LogWarning("Parsing (split) version str from itch failed: " + data.latest);
					yield break;
				}
				bool hasError = false;
				// The first three parts are parsed only to validate them; their values are
				// discarded.
				array[0].tryParseInt(out hasError);
				bool hasError2 = false;
				array[1].tryParseInt(out hasError2);
				bool hasError3 = false;
				array[2].tryParseInt(out hasError3);
				bool hasError4 = false;
				int num = array[3].tryParseInt(out hasError4);
				// The non-short-circuit | combines all four error flags.
				if (hasError | hasError2 | hasError3 | hasError4)
				{
					Debug.LogWarning("Parsing (int) version str from itch failed: " + data.latest);
					yield break;
				}
				if (num > AppVersion.GetRevision())
				{
					string currentVersion = string.Concat(ResourceDB.resourceLinker.version_major, ".", ResourceDB.resourceLinker.version_minor, ".", ResourceDB.resourceLinker.version_revision, ".", AppVersion.GetRevision().ToString());
					string arg = "<b><u><color=#0099ff><link=\"https://downloads.example/foundry\">" + PoMgr._po("MAIN_MENU_DOWNLOAD_UPDATE", "Download here") + "</link></color></u></b>";
					string text = PoMgr._po("MAIN_MENU_UPDATE_ITCH_AVAILABLE", "A new version of FOUNDRY is available on itch.io, please update your game to ensure the best experience.\n\nCurrent version: {0}\nLatest version: {1}\n\nLink: {2}", currentVersion, data.latest, arg);
					if (BuildInfo.isExperimental)
					{
						text = text + "\n\n" + PoMgr._po("MAIN_MENU_EXPERIMENTAL_BRANCH", "Since you are on the experimental branch of FOUNDRY this is of special importance.");
					}
					MessageBox.showBox(PoMgr._po("MAIN_MENU_UPDATE_AVAILABLE", "Update available"), text);
				}
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Fetches plain-text announcement, from a separate file on experimental builds. On failure or
	/// a "-" body the container stays hidden. Otherwise the text is shown and the container takes
	/// the button column's height, keeping its own width.
	/// </summary>
	protected IEnumerator getAnnouncement()
	{
		UnityWebRequest request = UnityWebRequest.Get((!BuildInfo.isExperimental) ? "http://iga-foundry.example/iga.txt" : "http://iga-foundry.example/iga_exp.txt");
		yield return request.SendWebRequest();
		if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError || request.downloadHandler.text == "-")
		{
			rectTransform_announcementContainer.gameObject.SetActive(false);
			yield break;
		}
		uiText_announcement.setText(request.downloadHandler.text);
		rectTransform_announcementContainer.gameObject.SetActive(true);
		rectTransform_announcementContainer.sizeDelta = new Vector2(rectTransform_announcementContainer.sizeDelta.x, rectTransform_buttonContainer.rect.height);
	}

	public void onClick_newGame()
	{
		StartNewGameFrame.showFrame();
	}

	/// <summary>
	/// Always hosts, with a fixed seed of 1234 and a random EditorFactory name and identifier, and
	/// skips the new game frame.
	/// </summary>
	public void onClick_newGame_editor()
	{
		int worldIndex = UnityEngine.Random.Range(1, 1000000000);
		int worldIdentifier = UnityEngine.Random.Range(1, int.MaxValue);
		string worldSaveName = $"EditorFactory{worldIndex}";
		GlobalStateManager.startNewGame(true, 1234uL, worldSaveName, worldIdentifier, true);
	}

	public void onClick_loadGame()
	{
		LoadGameFrame.showFrame(1);
	}

	/// <summary>
	/// Records in analytics whether the player tried to host or to join.
	/// </summary>
	void sendTriedtoPlayMultiplayerAnalyticsEvent(bool isHost)
	{
		var eventName = "tried_to_play_mp";
		var dict = new Dictionary<string, object>
		{
			{ "is_host", isHost },
		};
		CubeAnalyticsEvent.Custom(eventName, dict);	
	}
	public void onClick_hostGame()
	{
		sendTriedtoPlayMultiplayerAnalyticsEvent(true);
		// The LAN flag is cleared before the host frame opens. When the platform user name equals
		// the default player name, the name frame is shown too.
		GlobalStateManager.isLANServer = false;
		HostServerFrame.showFrame(isLANServer: false);
		if (DistributionPlatform.Instance.GetUserName() == SettingsSaveData.getDefaultPlayerName())
		{
			SetMpNameFrame.showFrame();
		}
	}

	public void onClick_joinGame()
	{
		sendTriedtoPlayMultiplayerAnalyticsEvent(false);
		// Opens the lobby browser on the friends list and applies the same default-name check as
		// hosting.
		JoinSteamLobbyFrame.showFrame();
		JoinSteamLobbyFrame.singleton.refreshLobbyEntries(JoinSteamLobbyFrame.eLobbyList.FRIENDS);
		if (DistributionPlatform.Instance.GetUserName() == SettingsSaveData.getDefaultPlayerName())
		{
			SetMpNameFrame.showFrame();
		}
	}

	public void onClick_IPDirectConnect()
	{
		ConnectToServerFrame.showFrame();
	}

	public void onClick_hostLanServer()
	{
		sendTriedtoPlayMultiplayerAnalyticsEvent(true);
		GlobalStateManager.isLANServer = true;
		HostServerFrame.showFrame(isLANServer: true);
		if (DistributionPlatform.Instance.GetUserName() == SettingsSaveData.getDefaultPlayerName())
		{
			SetMpNameFrame.showFrame();
		}
	}

	public void onClick_joinLanServer()
	{
		// Reuses the lobby frame in LAN search mode and sends no analytics event.
		JoinSteamLobbyFrame.showFrame();
		JoinSteamLobbyFrame.setLanSearchMode();
	}

	public void onClick_joinDedicatedServer()
	{
		onClick_IPDirectConnect();
	}
	
	public void onClick_browseDedicatedServer()
	{
		JoinSteamLobbyFrame.showFrame();
		JoinSteamLobbyFrame.setDedicatedSearchMode();
	}

	public void onClick_exit()
	{
		// Quitting goes through a coroutine so the exit event can be sent first.
		StartCoroutine(shutdownApplication());
	}

	public void onClick_worldGenTest()
	{
		Convert.ToInt32(uiInput_renderDistance.text);
		GlobalStateManager.setState(GlobalStateManager.GameState.WorldGenTest);
	}

	public void onClick_settings()
	{
		SettingsFrame.showFrame();
	}

	public void onClick_keybindings()
	{
		GlobalStateManager.toggleControlMapper();
	}

	public void onClick_language()
	{
		LanguageFrame.showFrame();
	}

	public void onClick_mods()
	{
		ModListFrame.showFrame();
	}

	/// <summary>
	/// Toggles between the about frame and the media container, so after each click exactly one of
	/// them is visible.
	/// </summary>
	public void onClick_aboutFrameToggle()
	{
		if (aboutFrame.gameObject.activeSelf)
		{
			aboutFrame.gameObject.SetActive(false);
			mediaContainer.gameObject.SetActive(true);
		}
		else
		{
			aboutFrame.gameObject.SetActive(true);
			mediaContainer.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Waits on the exit event task, polling every 0.1 s of real time so a zero time scale does not
	/// stall it. It stops after roughly 3 s and quits whether or not the task finished; the result
	/// is ignored.
	/// </summary>
	private IEnumerator shutdownApplication()
	{
		Task<PDX.SDK.Contracts.Result> shutdownEventResult = FoundryParadoxWrapper.sendExitGame();
		float timeWaitedForEventResult = 0f;
		while (!shutdownEventResult.IsCompleted)
		{
			if (timeWaitedForEventResult > 3f)
			{
				break;
			}
			yield return new WaitForSecondsRealtime(0.1f);
			timeWaitedForEventResult += 0.1f;
		}
		Application.Quit();
	}

	private void CheckIfShouldDisplayPatchNotes()
	{
		// Patch notes show only when a last played changelist is recorded (not -1) and it is at
		// most 3784.
		if (SaveManager.getLastChangelistPlayed() == -1)
		{
			return;
		}
		if (SaveManager.getLastChangelistPlayed() > 3784)
		{
			return;
		}
		PatchNotesFrame.showFrame();
	}

	/// <summary>
	/// Every modal open shows the blocker. Only the first modal since the blocker was last hidden
	/// is remembered, and the blocker hides only when that same frame closes, so closing a later
	/// modal leaves it up.
	/// </summary>
	public void onUIFrameOpen(UIFrame frame)
	{
		if (frame.IsModal())
		{
			modalBlocker.Show();
			
			if (firstModalOpened == null)
			{
				firstModalOpened = frame;
			}
		}
	}

	public void onUIFrameClose(UIFrame frame)
	{
		if (frame.IsModal() && frame == firstModalOpened)
		{
			modalBlocker.Hide();
			firstModalOpened = null;
		}
	}

	/// <summary>
	/// Writes a 200 MB zero-filled file to persistent data and then deletes it. Any write failure
	/// counts as low space and shows a warning naming the 200 MB. Delete errors are ignored.
	/// </summary>
	void CheckFreeSpaceAvailable()
	{
		string filename = System.IO.Path.Combine(SaveManager.getPersistentDataPath(), "test_file.bin");
		ulong requiredDiskSpaceInMegabytes = 200uL;
		// 200 * 1024 * 1024 = 209,715,200 bytes.
		byte[] testFile = new byte[requiredDiskSpaceInMegabytes * 1024 * 1024];
		bool exceptionCaught = false;

		try
		{
			File.WriteAllBytes(filename, testFile);
		}
		catch
		{
			exceptionCaught = true;
		}

		try { File.Delete(filename); }
		catch { }

		if (exceptionCaught)
		{
			WarningFrame.ShowWarning(
				0.6f,
				0.05f,
				PoMgr._po("MAIN_MENU_LOW_DISK_SPACE", "WARNING: Low disk space"),
				PoMgr._po("MAIN_MENU_LOW_DISK_SPACE_DESCRIPTION", "Foundry requires at least {0}MB of disk space to function properly. Please free up some space before you start the game.", requiredDiskSpaceInMegabytes),
				uiCanvas.transform);
		}
	}

	void OnDestroy()
	{
		// Undoes the Awake registration, and clearing the singleton turns backToMainMenu into a
		// no-op.
		GlobalStateManager.deRegisterUIFrameListener(this);

		singleton = null;
	}
	/// <summary>
	/// The live instance, or null while no menu scene exists.
	/// </summary>
	private static MainMenuManager singleton;

	public GameObject uiCanvas;

	public InputField uiInput_renderDistance;

	public Button uiButton_editorQuickstart;

	public GameObject aboutFrame;

	public GameObject worldGenTestContainer;

	public GameObject mediaContainer;

	public RectTransform rectTransform_announcementContainer;

	public RectTransform rectTransform_buttonContainer;

	public UIText uiText_announcement;

	public UIText uiText_versionNumber;

	public AudioSource audioSource_backgroundMusic;

	public TextMeshProUGUI tmp_dataPrivacyText;

	public TextMeshProUGUI tmp_mainMenuBtn_newGame;

	public TextMeshProUGUI tmp_mainMenuBtn_loadGame;

	public TextMeshProUGUI tmp_mainMenuBtn_joinServer;

	public TextMeshProUGUI tmp_mainMenuBtn_hostServer;

	public TextMeshProUGUI tmp_mainMenuBtn_joinDedicatedServer;

	public TextMeshProUGUI tmp_mainMenuBtn_joinLANServer;

	public TextMeshProUGUI tmp_mainMenuBtn_hostLANServer;

	public TextMeshProUGUI tmp_mainMenuBtn_ipDirectConnectServer;

	public TextMeshProUGUI tmp_mainMenuBtn_settings;

	public TextMeshProUGUI tmp_mainMenuBtn_keybindings;

	public TextMeshProUGUI tmp_mainMenuBtn_about;

	public TextMeshProUGUI tmp_mainMenuBtn_language;

	public TextMeshProUGUI tmp_mainMenuBtn_exit;

	public TextMeshProUGUI tmp_mainMenuBtn_multiplayer;

	public TextMeshProUGUI tmp_mainMenuBtn_multiplayer_back;

	public TextMeshProUGUI tmp_mainMenuBtn_singleplayer;

	public TextMeshProUGUI tmp_mainMenuBtn_singleplayer_back;

	public TextMeshProUGUI tmp_aboutFrame_header;

	public GameObject button_languageSelect;

	public UIText uiText_pdx_accountSystem;

	private bool isFirstMainMenuEnter = true;

	/// <summary>
	/// Start point of the background track in seconds, applied in Awake.
	/// </summary>
	private float initialMusicOffsetInSeconds = 11f;

	public ModalBlocker modalBlocker;

	/// <summary>
	/// Not serialized, so it starts null on every load; see onUIFrameOpen.
	/// </summary>
	[NonSerialized]
	public UIFrame firstModalOpened = null;

	public MainMenuPanel mainMenuPanel;

	public MainMenuParadoxAccount mainMenuParadoxAccount;

	/// <summary>
	/// Static, so it keeps its value when the menu scene reloads within one run.
	/// </summary>
	static bool hasShowTestingBranchWarningOnce;

	/// <summary>
	/// Shape of the version-check JSON; JsonUtility fills latest from the field of the same name.
	/// </summary>
	[Serializable]
	public class ItchIOVersionData
	{
		public string latest;

		public static ItchIOVersionData CreateFromJSON(string jsonString)
		{
			return JsonUtility.FromJson<ItchIOVersionData>(jsonString);
		}
	}

	/// <summary>
	/// Static entry point that sends the panel back to its root view. It does nothing when there is
	/// no menu or no panel.
	/// </summary>
	public static void backToMainMenu()
	{
		if (singleton == null)
		{
			return;
		}
		if (singleton.mainMenuPanel == null)
		{
			return;
		}
		singleton.mainMenuPanel.backToMainMenu();
	}
}
