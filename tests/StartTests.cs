using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// the start drives the engine stand-in's one player loop, which the other tests must not share at the same time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void BootstrapperStartsTheGameThroughToTheMainMenu()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N")));
		var log = new List<string>();
		var exceptions = new List<string>();
		Application.logMessageReceived += (condition, stackTrace, type) => { log.Add(condition); if (type == LogType.Exception) exceptions.Add(condition); };

		// the splash screen and the mods' wait for the publisher's service take some seconds at 60 frames a second
		Player.Run(900);

		Assert.StartsWith("Time until GlobalStateManager.Awake()", log[0]);
		Assert.Contains("Parsing Command Line.", log);
		Assert.Contains("Loading language: _base_en", log);
		Assert.Contains("Running Splash Screen...", log);
		Assert.Contains(log, line => line.StartsWith("Applied graphic settings!"));
		Assert.Equal(GlobalStateManager.GameState.MainMenu, GlobalStateManager.getCurrentGameState());
		Assert.Empty(exceptions);
	}

	[Fact]
	public void DedicatedServerLoadsANewWorldAndTicks()
	{
		// the game reads its command line from the process, so the server runs as the player program itself, its log and errors in one stream
		var start = new System.Diagnostics.ProcessStartInfo("sh") { RedirectStandardOutput = true };
		foreach (string arg in new[] { "-c", "exec dotnet \"$0\" 1500 -- -batchmode -savefile newworld 2>&1", typeof(Player).Assembly.Location }) start.ArgumentList.Add(arg);
		start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
		using var process = System.Diagnostics.Process.Start(start);
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();

		int running = output.IndexOf("Loading (19/19): Done! Dedicated server is now running!");
		Assert.True(running >= 0, output);
		Assert.Contains("Starting new dedicated World: MyDedicatedFactory", output);
		Assert.Contains("Server listening on port", output);
		// after the world has loaded, the server ticks its frames with no exception until the frame count ends it
		Assert.DoesNotContain("\nException: ", output.Substring(running));
		Assert.Equal(0, process.ExitCode);
	}
}
