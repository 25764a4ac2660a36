// Stand-in for Unity.Profiling's ProfilerMarker: a named profiler sample that records nothing.
using System;

namespace Unity.Profiling
{
	public struct ProfilerMarker
	{
		public ProfilerMarker(string name)
		{
		}

		public void Begin()
		{
		}

		public void End()
		{
		}

		public AutoScope Auto()
		{
			Begin();
			return new AutoScope(this);
		}

		public struct AutoScope : IDisposable
		{
			private readonly ProfilerMarker marker;

			internal AutoScope(ProfilerMarker marker)
			{
				this.marker = marker;
			}

			public void Dispose()
			{
				marker.End();
			}
		}
	}
}
