using System.IO;
using System.IO.Compression;

namespace RENMETIX.Profiling
{
	/// <summary>
	/// Shows and saves which profiler sections are open at the moment, outermost first.
	/// </summary>
	public static class Profiler
	{
		public static void drawEditor(EditorGUI gui)
		{
			gui.Text("Open Profiler Markers:");
			using (gui.AutoIndent(1))
			{
				foreach (string name in ProfilerMarker.getOpenMarkerNames())
				{
					gui.Text(name);
				}
			}
		}

		public static ProfilerSnapshot createSnapshot()
		{
			return new ProfilerSnapshot(ProfilerMarker.getOpenMarkerNames());
		}
	}

	public sealed class ProfilerSnapshot
	{
		public readonly string[] openMarkers;

		public ProfilerSnapshot(string[] openMarkers)
		{
			this.openMarkers = openMarkers;
		}

		/// <summary>
		/// Writes the section names, one per line, gzip-compressed when asked.
		/// </summary>
		public void save(string path, bool compress)
		{
			using (Stream file = File.Create(path))
			using (Stream stream = compress ? new GZipStream(file, CompressionLevel.Optimal) : file)
			using (var writer = new StreamWriter(stream))
			{
				foreach (string name in openMarkers)
				{
					writer.WriteLine(name);
				}
			}
		}
	}
}
