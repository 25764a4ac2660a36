using RENMETIX;
using Xunit;

public class FrameworkTests
{
	private sealed class CountingSystem : SystemManager.System
	{
		public float total;

		[SystemManager.EventHandler]
		private void handle(OnUpdate evt)
		{
			total += evt.dt;
		}
	}

	[Fact]
	public void UpdateReachesSystemHandler()
	{
		var world = new World();
		world.Systems.Add(new CountingSystem());
		world.Systems.PostProcess();

		world.Events.Trigger(new OnUpdate { dt = 0.25f });

		Assert.Equal(0.25f, world.Systems.Get<CountingSystem>().total);
	}
}
