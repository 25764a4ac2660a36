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
		Player.Run(600);

		Assert.StartsWith("Time until GlobalStateManager.Awake()", log[0]);
		Assert.Contains("Parsing Command Line.", log);
		Assert.Contains("Loading language: _base_en", log);
		Assert.Contains("Running Splash Screen...", log);
		Assert.Contains(log, line => line.StartsWith("Applied graphic settings!"));
		Assert.Equal(GlobalStateManager.GameState.MainMenu, GlobalStateManager.getCurrentGameState());
		Assert.Empty(exceptions);
	}
}
