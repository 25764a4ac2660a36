using System.Diagnostics;

namespace RENMETIX.Profiling
{
	/// <summary>
	/// A profiler marker that also adds up the time spent in its sections, and reports it as its
	/// name followed by the milliseconds.
	/// </summary>
	public sealed class Timer : ProfilerMarker
	{
		private readonly Stopwatch m_stopwatch = new Stopwatch();

		public Timer(string name) : base(name)
		{
		}

		public override void Begin()
		{
			base.Begin();
			m_stopwatch.Start();
		}

		public override void End()
		{
			m_stopwatch.Stop();
			base.End();
		}

		public void Start()
		{
			Begin();
		}

		public void Stop()
		{
			End();
		}

		public override string ToString()
		{
			return name + m_stopwatch.Elapsed.TotalMilliseconds.ToString("0.000") + " ms";
		}
	}
}
