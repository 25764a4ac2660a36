/*
 * Components that only log from Unity lifecycle callbacks. One logs its bool field in Awake and
 * OnEnable. Three identical classes log their type name in Awake, OnEnable and Start, so the log
 * shows the order in which Unity invokes these callbacks across components.
 */
using UnityEngine;

namespace RENMETIX
{
	public class BenchmarkDisabledTest : MonoBehaviour
	{
		public bool hasBoolBeenSet;

		private void Awake()
		{
			Dbg.Log(hasBoolBeenSet);
		}

		private void OnEnable()
		{
			Dbg.Log(hasBoolBeenSet);
		}
	}
}

namespace RENMETIX
{
	public class BenchmarkOrderCmp1 : MonoBehaviour
	{
		private void Awake()
		{
			// GetType().Name yields the concrete class name, which is what tells the three
			// identical classes apart in the log.
			Dbg.Log(GetType().Name);
		}

		private void OnEnable()
		{
			Dbg.Log(GetType().Name);
		}

		private void Start()
		{
			Dbg.Log(GetType().Name);
		}
	}
}

namespace RENMETIX
{
	public class BenchmarkOrderCmp2 : MonoBehaviour
	{
		private void Awake()
		{
			Dbg.Log(GetType().Name);
		}

		private void OnEnable()
		{
			Dbg.Log(GetType().Name);
		}

		private void Start()
		{
			Dbg.Log(GetType().Name);
		}
	}
}

namespace RENMETIX
{
	public class BenchmarkOrderCmp3 : MonoBehaviour
	{
		private void Awake()
		{
			Dbg.Log(GetType().Name);
		}

		private void OnEnable()
		{
			Dbg.Log(GetType().Name);
		}

		private void Start()
		{
			Dbg.Log(GetType().Name);
		}
	}
}
