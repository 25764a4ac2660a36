// Stand-in for the engine's particle module: nothing is simulated or drawn; the modules are kept as data, Play/Stop as state.
using System;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	[Serializable]
	public struct MinMaxCurve
	{
		public float constant;

		public MinMaxCurve(float constant)
		{
			this.constant = constant;
		}

		public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
	}

	[Serializable]
	public struct MinMaxGradient
	{
		public Color color;

		public MinMaxGradient(Color color)
		{
			this.color = color;
		}

		public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
	}

	public sealed class ParticleSystem : Component
	{
		// The values of every module, shared by the module structs handed out.
		[Serializable]
		sealed class Data
		{
			public float duration = 5f;
			public MinMaxCurve startLifetime = 5f;
			public float startSizeMultiplier = 1f;
			public MinMaxGradient startColor = Color.white;
			public MinMaxCurve rateOverTime = 10f;
			public MinMaxCurve rateOverDistance = 0f;
			public bool collisionEnabled;
			public Transform[] planes = new Transform[8];
		}

		[SerializeField] Data data = new Data();
		bool playing;
		bool emitting;
		bool paused;

		public bool isPlaying => playing && !paused;
		public bool isEmitting => emitting;
		public int particleCount { get; private set; }
		public float time { get; set; }

		public MainModule main => new MainModule(data);
		public EmissionModule emission => new EmissionModule(data);
		public CollisionModule collision => new CollisionModule(data);

		ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.playing = true;
				ps.emitting = true;
				ps.paused = false;
			}
		}

		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			// particleCount is never raised here, so StopEmitting ends playing at once, where
			// Unity keeps playing until live particles die.
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.emitting = false;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
				{
					ps.particleCount = 0;
					ps.playing = false;
				}
				// Particles already out live on until they die; with none out, the system has stopped.
				else if (ps.particleCount == 0)
					ps.playing = false;
			}
		}




		public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
		{
			// Only the time moves: no particles are made and, unlike Unity, the system is not
			// paused afterwards.
			foreach (ParticleSystem ps in Systems(withChildren))
				ps.time = restart ? t : ps.time + t;
		}

		public struct MainModule
		{
			readonly Data data;

			internal MainModule(object data)
			{
				this.data = (Data)data;
			}

			public float duration { get => data.duration; set => data.duration = value; }
			public MinMaxCurve startLifetime { get => data.startLifetime; set => data.startLifetime = value; }
			public float startSizeMultiplier { get => data.startSizeMultiplier; set => data.startSizeMultiplier = value; }
			public MinMaxGradient startColor { get => data.startColor; set => data.startColor = value; }
		}

		public struct EmissionModule
		{
			readonly Data data;

			internal EmissionModule(object data)
			{
				this.data = (Data)data;
			}

			public MinMaxCurve rateOverTime { get => data.rateOverTime; set => data.rateOverTime = value; }
			public float rateOverTimeMultiplier { get => data.rateOverTime.constant; set => data.rateOverTime.constant = value; }
			public MinMaxCurve rateOverDistance { get => data.rateOverDistance; set => data.rateOverDistance = value; }
		}

		public struct CollisionModule
		{
			readonly Data data;

			internal CollisionModule(object data)
			{
				this.data = (Data)data;
			}

			public bool enabled { get => data.collisionEnabled; set => data.collisionEnabled = value; }
			public void SetPlane(int index, Transform transform) => data.planes[index] = transform;
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
