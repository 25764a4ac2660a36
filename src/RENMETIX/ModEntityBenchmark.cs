/*
 * Benchmark component whose per-frame work is a single counter increment, reachable from Unity's
 * Update and from customUpdate.
 */
using RENMETIX.Profiling;

using MessagePack;

using Steamworks;

using UnityEngine;

namespace RENMETIX
{
	public class ModEntityBenchmarkBehaviour : MonoBehaviour, IModEntityBenchmarkInterface
	{
		public int value;

		public int value2;

		public int value3;

		public int value4;

		public void Update()
		{
			value++;
		}

		public void customUpdate()
		{
			value++;
		}
	}
}
