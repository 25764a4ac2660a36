using System;
using System.Collections.Generic;

namespace RENMETIX.Profiling
{
	/// <summary>
	/// Names a section of code for profiling. Sections nest: each thread keeps the markers that are
	/// open, innermost last.
	/// </summary>
	public class ProfilerMarker
	{
		[ThreadStatic]
		private static List<ProfilerMarker> s_openMarkers;

		[DoNotLocalize]
		public readonly string name;

		public ProfilerMarker(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// The names of the sections open on this thread, outermost first.
		/// </summary>
		internal static string[] getOpenMarkerNames()
		{
			return s_openMarkers == null ? Array.Empty<string>() : s_openMarkers.ConvertAll(m => m.name).ToArray();
		}

		public virtual void Begin()
		{
			(s_openMarkers ??= new List<ProfilerMarker>()).Add(this);
		}

		/// <summary>
		/// Closes the innermost open section of this marker.
		/// </summary>
		public virtual void End()
		{
			int i = s_openMarkers == null ? -1 : s_openMarkers.LastIndexOf(this);
			if (i >= 0)
				s_openMarkers.RemoveAt(i);
		}

		/// <summary>
		/// Opens a section that the returned scope closes when disposed.
		/// </summary>
		public ProfilerMarkerAutoScope Auto()
		{
			Begin();
			return new ProfilerMarkerAutoScope(this);
		}

		public override string ToString()
		{
			return name;
		}
	}

	public readonly struct ProfilerMarkerAutoScope : IDisposable
	{
		private readonly ProfilerMarker m_marker;

		public ProfilerMarkerAutoScope(ProfilerMarker marker)
		{
			m_marker = marker;
		}

		public void Dispose()
		{
			m_marker?.End();
		}
	}
}
