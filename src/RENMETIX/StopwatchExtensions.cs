using System.Diagnostics;

namespace RENMETIX
{
	public static class StopwatchExtensions
	{
		/// <summary>
		/// The elapsed time in milliseconds with its fraction, where ElapsedMilliseconds rounds down.
		/// </summary>
		public static float ElapsedMillisecondsFloat(this Stopwatch stopwatch)
		{
			return (float)stopwatch.Elapsed.TotalMilliseconds;
		}
	}
}
