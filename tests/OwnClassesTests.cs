/*
 * Checks the config parser against AppCFG's static fields, using both config-file lines and
 * command-line arguments, and checks the robot pup's private look helpers through reflection.
 * AppCFG's fields are static and outlive each test, so every config test first calls resetAppCFG
 * and only then parses.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class OwnClassesTests
{
	/// <summary>
	/// Sets every key back to false or null, which is what each parse test expects for any key its
	/// input leaves out.
	/// </summary>
	static void resetAppCFG()
	{
		AppCFG.batchmode = false;
		AppCFG.help = false;
		AppCFG.savefile = null;
		AppCFG.server_name = null;
		AppCFG.server_port = null;
		AppCFG.autosave_interval = null;
		AppCFG.mapseed = null;
		AppCFG.fog_end_distance = null;
		AppCFG.pause_server_when_empty = false;
	}

	[Fact]
	public void AppCfgFileLinesSetKeys()
	{
		resetAppCFG();
		// Spaces around the equals sign are dropped while a value's inner space stays, the blank
		// line is skipped, and the largest ulong still fits mapseed.
		string[] lines = { "server_name = My Server", "server_port=27016", "", "autosave_interval = 10", "fog_end_distance = 412.5", "pause_server_when_empty = true", "mapseed = 18446744073709551615" };
		Assert.True(ConfigParser.tryParse<AppCFG>(lines, false, null));
		Assert.Equal("My Server", AppCFG.server_name);
		Assert.Equal(27016, AppCFG.server_port);
		Assert.Equal(10, AppCFG.autosave_interval);
		Assert.Equal(412.5f, AppCFG.fog_end_distance);
		Assert.True(AppCFG.pause_server_when_empty);
		Assert.Equal(ulong.MaxValue, AppCFG.mapseed);
		Assert.False(AppCFG.batchmode);
		Assert.Null(AppCFG.savefile);
	}

	[Fact]
	public void AppCfgCommandLineFlagsAndValues()
	{
		resetAppCFG();
		// A key followed by no value, as -batchmode and -help are, reads as true, and a quoted
		// value with a space stays one argument.
		string[] args = { "/opt/game/Foundry", "-batchmode", "-savefile", "world one", "--continuelastsave", "-server_port", "3724", "-help" };
		Assert.True(ConfigParser.tryParse<AppCFG>(args, true, null));
		Assert.True(AppCFG.batchmode);
		Assert.True(AppCFG.help);
		Assert.Equal("world one", AppCFG.savefile);
		Assert.Equal(3724, AppCFG.server_port);
		Assert.Contains("-server_port", ConfigParser.getHelpText<AppCFG>());
	}

	[Fact]
	public void AppCfgRejectsBadValuesAndUnknownKeys()
	{
		resetAppCFG();
		// A value that doesn't parse fails the call and leaves the field unset.
		Assert.False(ConfigParser.tryParse<AppCFG>(new[] { "-server_port", "abc" }, true, null));
		Assert.Null(AppCFG.server_port);
		Assert.False(ConfigParser.tryParse<AppCFG>(new[] { "-server_port" }, true, null));
		Assert.False(ConfigParser.tryParse<AppCFG>(new[] { "no_such_key = 1" }, false, null));
		// An unknown key on the command line is passed over, unlike in file lines, and an explicit
		// false still sets the flag.
		Assert.True(ConfigParser.tryParse<AppCFG>(new[] { "-no_such_key", "-batchmode", "false" }, true, null));
		Assert.False(AppCFG.batchmode);
	}

	[Fact]
	public void TheRobotPupHelperLooksUpAndDownAsNamed()
	{
		var pup = new GameObject("RobotPup").AddComponent<RobotPupTest>();
		try
		{
			pup.targetDirection = Vector3.forward;
			typeof(RobotPupTest).GetMethod("lookUp5", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pup, null);
			Assert.True(pup.targetDirection.y > 0.08f, pup.targetDirection.ToString());
			pup.targetDirection = Vector3.forward;
			typeof(RobotPupTest).GetMethod("lookDown5", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pup, null);
			Assert.True(pup.targetDirection.y < -0.08f, pup.targetDirection.ToString());
		}
		finally
		{
			// Destroyed even when an assertion fails, so no pup object is left behind for the next
			// test.
			Object.DestroyImmediate(pup.gameObject);
		}
	}
}
