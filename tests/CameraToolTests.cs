using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class CameraToolTests
{
	// the player program in a debug world, with this assembly as its startup hook: CameraToolPlayer is added as the assembly loads
	static string RunPlayer(int frames, out int exitCode)
	{
		var start = new ProcessStartInfo("sh") { RedirectStandardOutput = true };
		foreach (string arg in new[] { "-c", "exec dotnet \"$0\" " + frames + " -- -quickstartdbg 2>&1", typeof(Player).Assembly.Location }) start.ArgumentList.Add(arg);
		start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(Path.GetTempPath(), "camera-tool-test-" + Guid.NewGuid().ToString("N"));
		start.Environment["DOTNET_STARTUP_HOOKS"] = typeof(CameraToolTests).Assembly.Location;
		start.Environment["CAMERA_TOOL_TEST"] = "1";
		using var process = Process.Start(start);
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		exitCode = process.ExitCode;
		return output;
	}

	[Fact]
	public void TheCameraToolSwitchesThroughItsFiveModes()
	{
		string output = RunPlayer(1000, out int exitCode);

		int first = output.IndexOf("CAMERATOOL: mode 1 ");
		Assert.True(first >= 0, output);
		Assert.Contains("CAMERATOOL: mode 1 camera PCT_GhostCam\n", output);
		Assert.Contains("CAMERATOOL: mode 2 camera FoundryGhostCam\n", output);
		Assert.Contains("CAMERATOOL: mode 3 camera PCT_GhostCamCircle\n", output);
		Assert.Contains("CAMERATOOL: mode 4 camera PCT_GhostCamPOI\n", output);
		Assert.Contains("CAMERATOOL: mode 0 camera none\n", output);
		Assert.DoesNotContain("\nException: ", output.Substring(first));
		Assert.Equal(0, exitCode);
	}

	[ModuleInitializer]
	internal static void AddPlayer()
	{
		if (Environment.GetEnvironmentVariable("CAMERA_TOOL_TEST") != "1") return;
		var go = new GameObject("CameraToolPlayer");
		UnityEngine.Object.DontDestroyOnLoad(go);
		go.AddComponent<CameraToolPlayer>();
	}
}

// once the character has joined, a player opens the camera tool and clicks its modes 1 to 4 and back to 0, each 30 frames apart;
// the ghost camera that each mode puts in the world is printed
public class CameraToolPlayer : MonoBehaviour
{
	static readonly int[] modes = { 1, 2, 3, 4, 0 };
	int joined, clicks;

	void LateUpdate()
	{
		if (GameRoot.getClientRenderCharacter() == null) return;
		joined++;
		if (joined == 60) CameraTool.toggleFrame();
		if (joined < 90 || clicks == modes.Length) return;
		if (joined % 30 == 0) FindObjectOfType<CameraTool>().onClick_selectCamera(modes[clicks]);
		if (joined % 30 == 10)
		{
			Component camera = (Component)FindObjectOfType<PCT_GhostCamBase>() ?? FindObjectOfType<FoundryGhostCamBase>();
			Console.WriteLine("CAMERATOOL: mode " + modes[clicks++] + " camera " + (camera ? camera.GetType().Name : "none"));
		}
	}
}
