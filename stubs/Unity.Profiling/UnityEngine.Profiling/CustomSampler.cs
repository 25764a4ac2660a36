// Stand-in for UnityEngine.Profiling's CustomSampler and Recorder: there is no GPU, so a recorder measures nothing.
namespace UnityEngine.Profiling
{
	public sealed class CustomSampler
	{
		private readonly Recorder recorder = new Recorder();

		public string name { get; }

		public bool isValid => true;

		public Recorder GetRecorder()
		{
			return recorder;
		}
	}

	public sealed class Recorder
	{
		public bool isValid => true;

		public long gpuElapsedNanoseconds => 0;
	}
}
