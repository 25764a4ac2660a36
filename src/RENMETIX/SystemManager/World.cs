namespace RENMETIX
{
	/// <summary>
	/// One running world: its systems and the events that pass between them.
	/// </summary>
	public class World
	{
		public EventManager Events { get; private set; }

		public SystemManager Systems { get; private set; }

		public World()
		{
			Events = new EventManager();
			Systems = new SystemManager(this);
		}

		/// <summary>
		/// Takes every system out of the world, the last added first.
		/// </summary>
		public void Shutdown()
		{
			Systems.RemoveAll();
		}
	}
}
