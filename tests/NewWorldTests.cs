using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class NewWorldTests
{
	// the player program with this assembly as its startup hook, which adds a player's clicks (NewWorldPlayer) before the program's Main runs
	static string RunPlayer(int frames, out int exitCode)
	{
		var start = new ProcessStartInfo("sh") { RedirectStandardOutput = true };
		foreach (string arg in new[] { "-c", "exec dotnet \"$0\" " + frames + " -- 2>&1", typeof(Player).Assembly.Location }) start.ArgumentList.Add(arg);
		start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(Path.GetTempPath(), "new-world-test-" + Guid.NewGuid().ToString("N"));
		start.Environment["DOTNET_STARTUP_HOOKS"] = typeof(NewWorldTests).Assembly.Location;
		start.Environment["NEW_WORLD_TEST"] = "1";
		using var process = Process.Start(start);
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		exitCode = process.ExitCode;
		return output;
	}

	[Fact]
	public void NewGameFrameStartsAWorldThatTicksWithTheCharacterJoined()
	{
		string output = RunPlayer(1500, out int exitCode);

		Assert.Contains("NEWWORLD: frame shown", output);
		// the frame replaces the empty world name, and the world ticks on with the player's render character in it
		MatchCollection ticks = Regex.Matches(output, @"NEWWORLD: world (Factory\d+) seed 1234 tick (\d+) character True render character True");
		Assert.True(ticks.Count >= 2, output);
		Assert.True(ulong.Parse(ticks[ticks.Count - 1].Groups[2].Value) > ulong.Parse(ticks[0].Groups[2].Value) + 60);
		Assert.Contains("Map Seed for next game startup: 1234", output);
		Assert.DoesNotContain("\nException: ", output.Substring(ticks[0].Index));
		Assert.Equal(0, exitCode);
	}
}

// loaded by the player program as its startup hook in the test above: a player opens the main menu's new-game frame, leaves the
// world's name empty, gives a seed and starts the game; then the world's state is printed every 200 frames
internal class StartupHook
{
	public static void Initialize()
	{
		if (Environment.GetEnvironmentVariable("NEW_WORLD_TEST") != "1") return;
		var go = new GameObject("NewWorldPlayer");
		UnityEngine.Object.DontDestroyOnLoad(go);
		go.AddComponent<NewWorldPlayer>();
	}
}

public class NewWorldPlayer : MonoBehaviour
{
	int menuFrames;
	bool started;

	void LateUpdate()
	{
		var menu = FindObjectOfType<MainMenuManager>();
		if (!started && menu != null && ++menuFrames == 30)
		{
			menu.onClick_newGame();
			var frame = FindObjectOfType<Game.StartNewGameFrame>();
			Console.WriteLine("NEWWORLD: frame shown " + (frame != null));
			frame.gameStartSettings.uiInput_worldName.tmp_inputField.text = "";
			frame.gameStartSettings.uiInput_mapSeed.tmp_inputField.text = "1234";
			frame.onClick_startGame();
			started = true;
		}
		if (started && menu == null && Time.frameCount % 200 == 0 && FindObjectOfType<GameRoot>() != null)
			Console.WriteLine("NEWWORLD: world " + GameRoot.getWorldName() + " seed " + GameRoot.getMapSeed() + " tick " + GameRoot.LastProcessedLockstepTickId
				+ " character " + (GameRoot.getClientCharacter() != null) + " render character " + (GameRoot.getClientRenderCharacter() != null));
	}
}
