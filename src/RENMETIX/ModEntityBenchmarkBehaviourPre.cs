/*
 * Starts the shared mod entity benchmark timer from Unity's Update.
 */
using UnityEngine;

namespace RENMETIX
{
	public class ModEntityBenchmarkBehaviourPre : MonoBehaviour
	{
		public void Update()
		{
			ModEntityBenchmarkBehaviourPst.Markers.modEntityBenchmarkUpdate.Start();
		}
	}
}
