// Stand-in for Unity.Jobs' IJob and JobHandle: a scheduled job runs at once on the calling thread.
namespace Unity.Jobs
{
	public interface IJob
	{
		void Execute();
	}

	public static class IJobExtensions
	{
		public static JobHandle Schedule<T>(this T jobData, JobHandle dependsOn = default) where T : struct, IJob
		{
			dependsOn.Complete();
			jobData.Execute();
			return default;
		}
	}

	public struct JobHandle
	{
		public void Complete()
		{
		}
	}
}
