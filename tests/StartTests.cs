using Xunit;

public class StartTests
{
	[Fact]
	public void BootstrapperStartsTheGameThroughToTheMainMenu()
	{
		// the splash screen and the mods' wait for the publisher's service take some seconds at 60 frames a second
		string output = PlayerProcess.Run(900, "", out int exitCode);

		Assert.StartsWith("Time until GlobalStateManager.Awake()", output);
		Assert.Contains("Parsing Command Line.", output);
		Assert.Contains("Loading language: _base_en", output);
		Assert.Contains("Running Splash Screen...", output);
		Assert.Matches("Finished registering [0-9]+ assets from asset bundle:", output);
		Assert.Contains("Applied graphic settings!", output);
		// the main menu loads after the audio settings are applied, and its manager starts and runs with no exception
		Assert.Contains("Applying audio settings", output.Substring(output.IndexOf("Applied graphic settings!")));
		Assert.DoesNotContain("\nException: ", output);
		Assert.DoesNotContain("couldn't be loaded", output);
		Assert.Equal(0, exitCode);
	}

	[Fact]
	public void DedicatedServerLoadsANewWorldAndTicks()
	{
		string output = PlayerProcess.Run(1500, "-batchmode -savefile newworld", out int exitCode);

		int running = output.IndexOf("Loading (19/19): Done! Dedicated server is now running!");
		Assert.True(running >= 0, output);
		Assert.Contains("Starting new dedicated World: MyDedicatedFactory", output);
		Assert.Contains("Server listening on port", output);
		// after the world has loaded, the server ticks its frames with no exception until the frame count ends it
		Assert.DoesNotContain("\nException: ", output.Substring(running));
		Assert.Equal(0, exitCode);
	}
}
