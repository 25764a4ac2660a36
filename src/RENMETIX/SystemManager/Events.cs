namespace RENMETIX
{
	/// <summary>
	/// Raised each frame from the engine's Update, with the frame's delta time.
	/// </summary>
	public struct OnUpdate : IEvent
	{
		public float dt;
	}

	/// <summary>
	/// Raised each frame from the engine's LateUpdate, after every Update.
	/// </summary>
	public struct OnLateUpdate : IEvent
	{
		public float dt;
	}

	/// <summary>
	/// Raised from the engine's FixedUpdate.
	/// </summary>
	public struct OnFixedUpdate : IEvent
	{
	}

	/// <summary>
	/// Raised each frame while a game is still loading.
	/// </summary>
	public struct OnGameLoadUpdate : IEvent
	{
	}

	/// <summary>
	/// Raised once the setup has added its systems, so they can find and link to each other.
	/// </summary>
	public struct OnSystemManagerPostProcess : IEvent
	{
	}

	/// <summary>
	/// Raised after a system was added to the world, with that system.
	/// </summary>
	public struct OnSystemAddedToWorld : IEvent
	{
		public SystemManager.System system;
	}

	/// <summary>
	/// Raised when the engine draws gizmos.
	/// </summary>
	public struct OnDrawGizmos : IEvent
	{
	}

	/// <summary>
	/// Raised when the application quits.
	/// </summary>
	public struct OnApplicationQuit : IEvent
	{
	}
}
