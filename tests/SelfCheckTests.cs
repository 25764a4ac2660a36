/*
 * Runs every static method marked [UnitTest] in the game's assembly and fails on any error or
 * assert it logs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SelfCheckTests
{
	[Fact]
	public void GamesOwnUnitTestsPass()
	{
		var checks = typeof(UnitTestAttribute).Assembly.GetTypes()
			.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(m => m.IsDefined(typeof(UnitTestAttribute))).ToList();
		var errors = new List<string>();
		Application.LogCallback onLog = (condition, stackTrace, type) => { if (type == LogType.Error || type == LogType.Assert) errors.Add(condition); };
		Application.logMessageReceived += onLog;
		try
		{
			foreach (var check in checks)
				check.Invoke(null, null);
		}
		finally
		{
			// Removed in finally so a check that throws leaves no handler behind.
			Application.logMessageReceived -= onLog;
		}
		// At least two checks must be found, so an empty search can't pass.
		Assert.True(checks.Count >= 2);
		Assert.Empty(errors);
	}
}
