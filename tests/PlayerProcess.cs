using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

// the tests in this process share the engine stand-in's one player loop and the game's statics: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The player program in a process of its own, as the tests start it: the game reads its command line and its statics from the
// process. A test's driver (a component that plays a player's part) is put in place there by this assembly as its startup hook.
public static class PlayerProcess
{
	// the job that the test named for its driver, read in the player process
	public static string Job => Environment.GetEnvironmentVariable("PLAYER_TEST_JOB");

	// the run's log and errors in one stream; in a fresh persistent data folder unless one is given, and ended after timeLimit
	// seconds where one is given
	public static string Run(int frames, string gameArguments, out int exitCode, string persistentData = null, Type driver = null, string job = null, int timeLimit = 0, params (string name, string value)[] environment)
	{
		var start = new ProcessStartInfo("sh") { RedirectStandardOutput = true };
		foreach (string arg in new[] { "-c", "exec " + (timeLimit > 0 ? "timeout " + timeLimit + " " : "") + "dotnet \"$0\" " + frames + " -- " + gameArguments + " 2>&1", typeof(Player).Assembly.Location }) start.ArgumentList.Add(arg);
		start.Environment["UNITY_PERSISTENT_DATA_PATH"] = persistentData ?? Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
		if (driver != null)
		{
			start.Environment["DOTNET_STARTUP_HOOKS"] = typeof(PlayerProcess).Assembly.Location;
			start.Environment["PLAYER_TEST_DRIVER"] = driver.FullName;
			start.Environment["PLAYER_TEST_JOB"] = job;
		}
		foreach (var (name, value) in environment) start.Environment[name] = value;
		using var process = Process.Start(start);
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		exitCode = process.ExitCode;
		return output;
	}
}

// loaded by the player program as its startup hook, before its Main: the test's driver, which lives through every scene
internal class StartupHook
{
	public static void Initialize()
	{
		string driver = Environment.GetEnvironmentVariable("PLAYER_TEST_DRIVER");
		if (driver == null) return;
		Type type = typeof(StartupHook).Assembly.GetType(driver);
		var go = new GameObject(type.Name);
		UnityEngine.Object.DontDestroyOnLoad(go);
		go.AddComponent(type);
	}
}
