using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CubeFactory.DayNightCycle;
using RENMETIX;
using UnityEngine;
using Utility;
using Xunit;
using Object = UnityEngine.Object;

public class DayNightTests
{
	// GameScene's cycle from the data that the host loads for it, its rotation samples turning its own lights as the host joins them
	static DayNightCycle SceneCycle()
	{
		RenderSettings.skybox = new Material((Shader)null);
		GameObject prefab = Player.LoadAssets(Path.Combine(AppContext.BaseDirectory, "Data", "Resources", "Scenes", "DayNight.yaml")).OfType<GameObject>().Single();
		var cycle = Object.Instantiate(prefab).GetComponent<DayNightCycle>();
		foreach (RotationSample sample in cycle.sunRotationSamples) sample.target = cycle.light_sun;
		foreach (RotationSample sample in cycle.moonRotationSamples) sample.target = cycle.light_moon;
		return cycle;
	}

	[Fact]
	public void AnHourLaterTheSunIsHigherAndBrighterAndTheSkyLighter()
	{
		DayNightCycle cycle = SceneCycle();
		// a tenth of a second a frame: the lights turn all the way to the samples' angle in one frame
		Time.captureDeltaTime = 0.1f;
		EngineLoop.RunFrame();
		try
		{
			DayNightCycle.updateDayNightCycle(3000, false);
			float sun = cycle.light_sun.intensity, angle = cycle.light_sun.transform.localEulerAngles.x;
			Color sky = DayNightCycle.getSkyboxColor01();
			DayNightCycle.updateDayNightCycle(3000 + 10000 / 24, false);

			Assert.True(cycle.light_sun.intensity > sun);
			// 07:12 is a tenth of the way from sunrise at 0 degrees to sunset at 180, and the sun climbs 15 degrees an hour
			Assert.Equal(18f, angle, 1);
			Assert.Equal(33f, cycle.light_sun.transform.localEulerAngles.x, 1);
			Assert.True(DayNightCycle.getSkyboxColor01().b > sky.b);
			Assert.Equal(LightShadows.Soft, cycle.light_sun.shadows);
			Assert.Equal(LightShadows.None, cycle.light_moon.shadows);
		}
		finally
		{
			Time.captureDeltaTime = 0f;
			Object.DestroyImmediate(cycle.gameObject);
		}
	}

	[Fact]
	public void TheSystemsWindowEndsWhatItBeginsInAFrameOfTheOverlay()
	{
		var world = new World();
		var binding = new DearImGuiBindingSystem();
		world.Systems.Add(binding);
		// the overlay as the binding's toggle opens it
		var imGui = new GameObject("DearImGui").AddComponent<ImGuiNET.Unity.DearImGui>();
		typeof(DearImGuiBindingSystem).GetField("imGui", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(binding, imGui);
		imGui.Layout += (Action)Delegate.CreateDelegate(typeof(Action), binding, "onImGuiLayout");
		var errors = new List<string>();
		Application.LogCallback log = (text, stack, type) => { if (type != LogType.Log) errors.Add(text); };
		Application.logMessageReceived += log;
		try
		{
			EngineLoop.RunFrame();
			EngineLoop.RunFrame();
		}
		finally
		{
			Application.logMessageReceived -= log;
			Object.DestroyImmediate(imGui.gameObject);
		}
		Assert.Empty(errors);
	}

	[Fact]
	public void APromotionalScreenshotIsWrittenAsAnImageAndTheDetailLevelRestored()
	{
		string folder = ScreenshotHelper.GetScreenshotDirectory();
		string[] before = Directory.GetFiles(folder);
		float lodBias = QualitySettings.lodBias;

		ScreenshotHelper.CapturePromotionalScreenshot(1);
		EngineLoop.RunFrame();
		EngineLoop.RunFrame();

		string shot = Assert.Single(Directory.GetFiles(folder).Except(before));
		Assert.EndsWith(".png", shot);
		Assert.Equal(lodBias, QualitySettings.lodBias);
		File.Delete(shot);
	}
}
