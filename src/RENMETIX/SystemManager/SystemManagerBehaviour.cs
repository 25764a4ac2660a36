using UnityEngine;

namespace RENMETIX
{
	/// <summary>
	/// A scene's own world: on enable it creates the world and lets the subclass add its systems,
	/// then raises the world's events from the engine's frame callbacks until it is disabled.
	/// </summary>
	public class SystemManagerBehaviour : MonoBehaviour
	{
		protected World world;

		protected virtual void SetupSystemManager(SystemManager systemManager)
		{
		}

		protected virtual void OnEnable()
		{
			world = new World();
			SetupSystemManager(world.Systems);
			world.Systems.PostProcess();
		}

		protected virtual void OnDisable()
		{
			// A subclass that skips the base OnEnable has no world.
			world?.Shutdown();
			world = null;
		}

		private void Update()
		{
			world?.Events.Trigger(new OnUpdate { dt = Time.deltaTime }, true);
		}

		private void LateUpdate()
		{
			world?.Events.Trigger(new OnLateUpdate { dt = Time.deltaTime }, true);
		}

		private void FixedUpdate()
		{
			world?.Events.Trigger(new OnFixedUpdate());
		}

		private void OnDrawGizmos()
		{
			world?.Events.Trigger(new OnDrawGizmos());
		}
	}
}
