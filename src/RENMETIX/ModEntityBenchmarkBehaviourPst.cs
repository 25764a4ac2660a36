/*
 * Stops the shared timer that ModEntityBenchmarkBehaviourPre starts, so it measures the Update
 * calls Unity runs between the two components.
 */
using RENMETIX.Profiling;

using UnityEngine;

namespace RENMETIX
{
	public class ModEntityBenchmarkBehaviourPst : MonoBehaviour
	{
		public class Markers
		{
			public static Timer modEntityBenchmarkUpdate = new Timer("Mod Entity Benchmark: ");
		}

		public void Update()
		{
			ModEntityBenchmarkBehaviourPst.Markers.modEntityBenchmarkUpdate.Stop();
		}
	}
}
