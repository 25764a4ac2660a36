/*
 * Six tests each start the player in a process of its own through PlayerProcess.Run, naming
 * JobDriver and a job. JobDriver's LateUpdate plays that job at set frame offsets and prints "JOB:
 * " lines into the combined output, which the test then searches. The settings and language tests
 * run twice on one persistent data folder, so the second start reads what the first wrote. Each
 * test deletes its folder at the end, and the speech job waits for a loaded game instead of the
 * main menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

// The main menu's settings, language, key binding and feedback jobs, the error reporter and speech to text, each played as a
// player's clicks would in a player process of its own: this assembly is that process's startup hook, and a driver there calls
// the job's handlers once the menu (or the world) is up and prints what came of it.
public class SettingsFrameTests
{
	// the report folders that the game writes for the bug reporter go to the persistent data folder's tmp
	static string RunJob(string job, string persistentData, int frames = 600, string gameArguments = "") => PlayerProcess.Run(frames, gameArguments, out _, persistentData, typeof(JobDriver), job,
		environment: ("TMPDIR", Directory.CreateDirectory(Path.Combine(persistentData, "tmp")).FullName));

	static string NewPersistentData() => Path.Combine(Path.GetTempPath(), "settings-frame-test-" + Guid.NewGuid().ToString("N"));

	[Fact]
	public void SettingsChangedInTheFrameAreWrittenAndAppliedOnTheNextStart()
	{
		string data = NewPersistentData();
		string output = RunJob("settings", data);

		// The counts are the frame's dropdown, text and slider entries as the driver reads them on
		// opening it.
		Assert.Contains("JOB: entries: 34 dropdowns, 2 texts, 9 sliders", output);
		// values out of range are corrected by the entries: the look sensitivity slider's field and the port's text
		Assert.Contains("JOB: look sensitivity field: 100", output);
		Assert.Contains("JOB: server port field: 65535", output);
		Assert.Contains("JOB: unsaved changes prompt: True", output);
		Assert.Contains("JOB: closed: True", output);
		Assert.True(File.Exists(Path.Combine(data, "settings", "settings.cfg")));

		// A second start on the same folder, which reads the settings.cfg the first run saved.
		output = RunJob("settings-read", data);
		// The 250 typed for look sensitivity came back as 100 and the 99999 port as 65535, and
		// these are the values kept.
		Assert.Contains("JOB: master 50, name Tester, vsync 1, port 65535, look 100", output);
		// the master volume reaches the mixer in decibels
		Assert.Contains("JOB: mixer master -6.02", output);
		Directory.Delete(data, true);
	}

	[Fact]
	public void ChosenLanguageShowsOnTheNextStartWhichLogsNoError()
	{
		string data = NewPersistentData();
		string output = RunJob("language", data);

		Assert.Contains("JOB: languages: Deutsch, English", output);
		Assert.Contains("JOB: chosen: _base_de", output);

		output = RunJob("language-read", data);
		Assert.Contains("[PoMgr] Set language to Deutsch (validated).", output);
		// The main menu's button texts come out in German.
		Assert.Contains("JOB: menu: Einzelspieler, Neues Spiel", output);
		// Neither an error line nor an error report may appear on this start.
		Assert.DoesNotContain("Error: ", output);
		Assert.DoesNotContain("Submitting error report", output);
		Directory.Delete(data, true);
	}

	[Fact]
	public void ControlMapperOpensAndClosesAndEscapeIsFreeAgain()
	{
		string data = NewPersistentData();
		string output = RunJob("mapper", data);

		// The block is checked again two frames after closing, and must be lifted by then.
		Assert.Contains("JOB: opened: window True, escape blocked True", output);
		Assert.Contains("JOB: closed: window False", output);
		Assert.Contains("JOB: next frame: escape blocked False", output);
		Directory.Delete(data, true);
	}

	[Fact]
	public void FeedbackTakesItsScreenshotAndIsHandedToTheBugReporter()
	{
		string data = NewPersistentData();
		string output = RunJob("feedback", data);

		Assert.Contains("JOB: shown: True, screenshot: True", output);
		// the bug reporter's stand-in reads the report folder, checks its checksum and lists what it would send
		int report = output.IndexOf("FoundryBugReporter: report ");
		Assert.True(report >= 0, output);
		// 22 bytes is the length of "The conveyor is great." as the driver types it.
		Assert.Contains("Initial/feedback_text.txt (22 bytes)", output.Substring(report));
		Assert.Contains("Initial/feedback_thumbnail.bin", output.Substring(report));
		Assert.Contains("JOB: Feedback successfully sent., finished True", output);
		Assert.DoesNotContain("\nException: ", output);
		Directory.Delete(data, true);
	}

	[Fact]
	public void ErrorReporterSendsOneReportASession()
	{
		string data = NewPersistentData();
		string output = RunJob("errors", data);

		// The driver logs two errors in one frame; a second "Submitting error report." after the
		// first would mean a second report.
		int first = output.IndexOf("Submitting error report.");
		Assert.True(first >= 0, output);
		Assert.Contains("Error report submitted successfully.", output);
		Assert.Contains("FoundryBugReporter: report ", output);
		Assert.Equal(-1, output.IndexOf("Submitting error report.", first + 1));
		Directory.Delete(data, true);
	}

	[Fact]
	public void SpeechToTextRecordsFromTheOneMicrophone()
	{
		string data = NewPersistentData();
		// Started with -quickstartdbg, as the speech job waits for game init to be done rather
		// than for the main menu.
		string output = RunJob("speech", data, 560, "-quickstartdbg");

		Assert.Contains("JOB: speech to text shown: True, device Default microphone", output);
		Assert.Contains("JOB: recording: True", output);
		// silence as long as the recording lasted, at the recorder's 16 kHz
		Assert.Matches("JOB: recorded [1-9][0-9]* samples at 16000", output);
		Directory.Delete(data, true);
	}
}

// the tests' driver in the player process: plays the job that the test names
public class JobDriver : MonoBehaviour
{
	/// <summary>
	/// The job, read from the environment when the component is created in the player process.
	/// </summary>
	string job = PlayerProcess.Job;
	/// <summary>
	/// The frame count the job's offsets count from; -1 until it has begun.
	/// </summary>
	int start = -1;
	/// <summary>
	/// The audio mixer's private parameter table, fetched once by reflection so the volume it holds
	/// can be printed.
	/// </summary>
	Dictionary<string, float> mixer;

	static void Say(string line) => Console.WriteLine("JOB: " + line);

	static bool escapeBlocked() => (bool)typeof(GlobalStateManager).GetField("escapeBlockedBecauseOfControlMapper", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GlobalStateManager.singleton);

	void LateUpdate()
	{
		// The speech job keeps its own timing, because it begins in the game, not at the main
		// menu.
		if (job == "speech")
		{
			speech();
			return;
		}
		// Offsets start 30 frames after the main menu is first found: if it is found at frame 100,
		// start is 130 and "settings2" runs at frame 132.
		if (start < 0 && FindObjectOfType<MainMenuManager>() != null) start = Time.frameCount + 30;
		if (start < 0 || Time.frameCount < start) return;
		int frame = Time.frameCount - start;
		mixer ??= (Dictionary<string, float>)typeof(UnityEngine.Audio.AudioMixer).GetField("parameters", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(FindObjectOfType<AudioManager>().audioMixer);
		SettingsSaveData settings = GlobalStateManager.getSettingsData();
		// Job name and offset joined into one string pick the step, as "mapper" + 2 gives
		// "mapper2"; offsets with no case do nothing.
		switch (job + frame)
		{
			case "settings0":
				SettingsFrame.showFrame();
				var settingsFrame = FindObjectOfType<SettingsFrame>();
				Say("entries: " + settingsFrame.seAdvanced.Length + " dropdowns, " + settingsFrame.seText.Length + " texts, " + settingsFrame.seSlider.Length + " sliders");
				foreach (SettingsEntry_Slider slider in settingsFrame.seSlider)
					if (slider.settingsIdentifier == "audio_master_volume")
					{
						// Each value is set on the control and then the entry's own change handler
						// is called, as a player's edit would.
						slider.uiSlider.value = 50;
						slider.onValueChange_slider();
					}
					else if (slider.settingsIdentifier == "look_sense")
					{
						// 250 is above the slider's range; the field is printed after the handler
						// to show the value it was corrected to.
						slider.uiInput_value.tmp_inputField.text = "250";
						slider.onValueChange_inputField();
						Say("look sensitivity field: " + slider.uiInput_value.tmp_inputField.text);
					}
				foreach (SettingsEntry_Text text in settingsFrame.seText)
				{
					// The name entry gets Tester and every other text entry 99999, which for the
					// port is past 65535.
					text.uiInput_text.tmp_inputField.text = text.settingsIdentifier == "mp_name" ? "Tester" : "99999";
					text.onValueChange_validate();
					if (text.settingsIdentifier == "mp_server_port") Say("server port field: " + text.uiInput_text.tmp_inputField.text);
				}
				SettingsEntryAdvanced vsync = Array.Find(settingsFrame.seAdvanced, entry => entry.settingsIdentifier == "vsync");
				vsync.uiDropdown.value = 1;
				vsync.cb_onValueChanged();
				// Closing with changes pending brings up the unsaved changes prompt, whose save
				// writes settings.cfg.
				SettingsFrame.hideFrame(false);
				Say("unsaved changes prompt: " + (FindObjectOfType<SettingsFrame_UnsavedChanges>() != null));
				FindObjectOfType<SettingsFrame_UnsavedChanges>().onClick_save();
				break;
			case "settings2":
				Say("closed: " + (FindObjectOfType<SettingsFrame>() == null));
				break;
			case "settings-read0":
				Say("master " + settings.audio_master + ", name " + settings.mp_name + ", vsync " + settings.vsyncCount + ", port " + settings.host_port + ", look " + settings.look_sense);
				Say("mixer master " + mixer["MasterVolume"].ToString("0.00"));
				break;
			case "language0":
				LanguageFrame.showFrame();
				var languageFrame = FindObjectOfType<LanguageFrame>();
				var options = languageFrame.uiDropdown_language.tmp_dropdown.options;
				Say("languages: " + string.Join(", ", options.ConvertAll(option => option.text)));
				// The dropdown is moved to Deutsch, its handler told of the new index, and then
				// Apply pressed.
				languageFrame.uiDropdown_language.tmp_dropdown.value = options.FindIndex(option => option.text == "Deutsch");
				languageFrame.onValueChange_newLanguageSelected(languageFrame.uiDropdown_language.tmp_dropdown.value);
				languageFrame.onClick_apply();
				Say("chosen: " + settings.language);
				break;
			case "language-read0":
				var menu = FindObjectOfType<MainMenuManager>();
				Say("menu: " + menu.tmp_mainMenuBtn_singleplayer.text + ", " + menu.tmp_mainMenuBtn_newGame.text);
				break;
			case "mapper0":
				FindObjectOfType<MainMenuManager>().onClick_keybindings();
				Say("opened: window " + GlobalStateManager.singleton.controlMapperCanvas.gameObject.activeSelf + ", escape blocked " + escapeBlocked());
				break;
			case "mapper2":
				// as Escape closes it while the mapper blocks it
				GlobalStateManager.singleton.controlMapper.Toggle();
				Say("closed: window " + GlobalStateManager.singleton.controlMapperCanvas.gameObject.activeSelf);
				break;
			case "mapper4":
				Say("next frame: escape blocked " + escapeBlocked());
				break;
			case "feedback0":
				// The feedback frame is opened on the default UI canvas; it is checked and sent at
				// offset 5 and its result read at offset 15.
				FeedbackFrame.showFrame(GlobalStateManager.getDefaultUICanvasTransform(false));
				break;
			case "feedback5":
				var feedbackFrame = FindObjectOfType<FeedbackFrame>();
				Say("shown: " + (feedbackFrame.GetComponent<CanvasGroup>().alpha == 1) + ", screenshot: " + (feedbackFrame.uiImage_screenshot.sprite != null));
				feedbackFrame.inputField_feedbackText.tmp_inputField.text = "The conveyor is great.";
				feedbackFrame.onClick_mainFrame_sendFeedback();
				break;
			case "feedback15":
				feedbackFrame = FindObjectOfType<FeedbackFrame>();
				Say(feedbackFrame.uiText_sendingState.tmp.text + ", finished " + feedbackFrame.uiButton_finished.gameObject.activeSelf);
				break;
			case "errors0":
				// Two errors in one frame, of which the test expects only one report.
				Debug.LogError("A first error of the session");
				Debug.LogError("A second error of the session");
				break;
		}
	}

	void speech()
	{
		// Until the job begins, speech to text is turned on in the settings each frame, once
		// GlobalStateManager and its settings exist.
		if (start < 0 && GlobalStateManager.singleton && GlobalStateManager.getSettingsData() != null) GlobalStateManager.getSettingsData().enable_stt = 1;
		var frame = FindObjectOfType<Game.SpeechToTextFrame>();
		// The job begins on the first frame where the speech frame exists and game init is done.
		if (start < 0 && frame && GameRoot.IsGameInitDone)
		{
			start = Time.frameCount;
			Say("speech to text shown: " + frame.uiImage_background.gameObject.activeSelf + ", device " + frame.record.SelectedMicDevice);
			// The stop handler is added before recording starts so the recorded chunk is printed.
			frame.record.OnRecordStop += chunk => Say("recorded " + chunk.Data.Length + " samples at " + chunk.Frequency);
			SpeechToTextSystem.startRecording();
			Say("recording: " + frame.record.IsRecording);
		}
		// Recording is stopped 60 frames after the start; start > 0 keeps this from firing at
		// frame 59 while start is still -1.
		if (start > 0 && Time.frameCount == start + 60) SpeechToTextSystem.stopRecording();
	}
}
