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
	public void BootstrapperStartsGlobalStateManagerInInitScene()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N")));
		var log = new List<string>();
		Application.logMessageReceived += (condition, stackTrace, type) => log.Add(condition);

		Player.Run(10);

		Assert.StartsWith("Time until GlobalStateManager.Awake()", log[0]);
		Assert.Contains("Parsing Command Line.", log);
		Assert.Contains("Loading settings file...", log);
	}
}
