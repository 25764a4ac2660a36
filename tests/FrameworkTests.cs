/*
 * Checks the world's event dispatch: handlers run in the order systems were added, a nested
 * instant trigger runs fully before the outer dispatch continues, a queued one waits for it to
 * finish, shutdown removes systems in reverse order and stops dispatch, and a handler taking two
 * events is refused.
 */
using RENMETIX;
using Xunit;

public class FrameworkTests
{
	private struct Ping : IEvent
	{
		public int n;
	}

	private class LogSystem : SystemManager.System
	{
		public static System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
		public string name;

		[SystemManager.EventHandler]
		private void handle(Ping evt)
		{
			log.Add(name + evt.n);
			if (evt.n == 1 && name == "a")
			{
				// Ping 2 is queued; ping 3 runs through every handler at once.
				World.Events.Trigger(new Ping { n = 2 }, triggerInstantly: false);
				World.Events.Trigger(new Ping { n = 3 });
			}
		}

		public override void OnRemovedFromWorld()
		{
			log.Add("-" + name);
		}
	}

	private sealed class OtherLogSystem : LogSystem
	{
	}

	private sealed class BadSystem : SystemManager.System
	{
		[SystemManager.EventHandler]
		private void handle(Ping a, Ping b)
		{
		}
	}

	[Fact]
	public void HandlersRunInAddOrderAndQueuedEventsWaitForTheDispatch()
	{
		LogSystem.log.Clear();
		var world = new World();
		world.Systems.Add(new LogSystem { name = "a" });
		world.Systems.Add(new OtherLogSystem { name = "b" });

		world.Events.Trigger(new Ping { n = 1 });
		// Trace: a1, then a's nested ping 3 (a3, b3), then b1, and only then the queued ping 2
		// (a2, b2).
		Assert.Equal(new[] { "a1", "a3", "b3", "b1", "a2", "b2" }, LogSystem.log);

		world.Shutdown();
		world.Events.Trigger(new Ping { n = 4 });
		// Ping 4 after shutdown adds nothing to the log.
		Assert.Equal(new[] { "-b", "-a" }, LogSystem.log.GetRange(6, LogSystem.log.Count - 6));
		Assert.Null(world.Systems.Get<LogSystem>());

		Assert.Throws<System.ArgumentException>(() => world.Systems.Add(new BadSystem()));
	}
}
