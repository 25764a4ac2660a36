namespace C3.Profiling
{
	/// <summary>
	/// The framework's profiler marker under its earlier namespace.
	/// </summary>
	public class ProfilerMarker : RENMETIX.Profiling.ProfilerMarker
	{
		public ProfilerMarker(string name) : base(name)
		{
		}
	}
}
