using System;
using UnityEngine;
using Xunit;

public class CameraToolTests
{
	[Fact]
	public void TheCameraToolSwitchesThroughItsFiveModes()
	{
		string output = PlayerProcess.Run(1000, "-quickstartdbg", out int exitCode, driver: typeof(CameraToolPlayer));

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
