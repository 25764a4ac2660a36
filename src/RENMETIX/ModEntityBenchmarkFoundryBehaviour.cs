/*
 * Base component whose virtual FoundryUpdate Unity never calls by itself; the test subclass
 * overrides it to increment a counter.
 */
using UnityEngine;

namespace RENMETIX
{
	public class FoundrySimBehaviour : MonoBehaviour
	{
		public virtual void FoundryUpdate()
		{
		}
	}
}

namespace RENMETIX
{
	public class FoundryTestBehaviour : FoundrySimBehaviour
	{
		public int value;

		public int value2;

		public int value3;

		public int value4;

		public override void FoundryUpdate()
		{
			value++;
		}
	}
}
