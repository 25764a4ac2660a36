/*
 * Times several ways of driving per-entity work on each late update, but only while
 * spawnEntitiesImmediately is set. In turn it reads a field from plain MonoBehaviours, reads
 * enabled sim behaviours, invokes delegates, calls a native update in the FoundryNative library
 * and makes interface calls. Each timed pass is preceded by flushCache and wrapped in its own
 * Timer. All reads add into the shared test field.
 */
using System;
using System.Runtime.InteropServices;

using RENMETIX.Profiling;

using Steamworks;

using UnityEngine;

namespace RENMETIX
{
	public class ModEntityBenchmarkSystem : SystemManager.System
	{
		/// <summary>
		/// One Timer per measured phase; Auto() scopes a measurement to a using block.
		/// </summary>
		private class Markers
		{
			public static Timer spawnNativeEntities = new Timer("Spawn Native Entities: ");

			public static Timer spawnDelegates = new Timer("Spawn Delegates: ");

			public static Timer spawnBehaviours = new Timer("Spawn Behaviours: ");

			public static Timer spawnSimBehaviours = new Timer("Spawn Sim Behaviours: ");

			public static Timer spawnInterfaceBehaviours = new Timer("Spawn Iterface Behaviours: ");

			public static Timer destroyBehaviours = new Timer("Destroy Behaviours: ");

			public static Timer spawnClass = new Timer("Spawn Class: ");

			public static Timer iterateNativeEntities = new Timer("Iterate Native Entities: ");

			public static Timer iterateDelegates = new Timer("Iterate Delegates: ");

			public static Timer iterateBehaviours = new Timer("Iterate Behaviours: ");

			public static Timer iterateInterfaceBehaviours = new Timer("Iterate Interface Behaviours: ");

			public static Timer iterateClass = new Timer("Iterate Class: ");

			public static Timer iterateClassArray = new Timer("Iterate Class Array: ");

			public static Timer iterateSimBehaviours = new Timer("Iterate SimBehaviours: ");

			public static Timer gc = new Timer("GC: ");
		}

		/// <summary>
		/// Accumulates every value read by the loops and by flushCache, so each loop body stores a
		/// result in a field.
		/// </summary>
		private int test;

		/// <summary>
		/// Native entry point, called only once GameRoot.IsGameInitDone is true.
		/// </summary>
		[DllImport("FoundryNative", EntryPoint = "BuildableObjectProfilingSystem_update")]
		public static extern void BuildableObjectProfilingSystem_update();

		[EventHandler]
		private void handle(OnLateUpdate a)
		{
			// The arrays and cacheFlush are touched only when this flag is set.
			if (!spawnEntitiesImmediately)
				return;

			// Reads through the whole cacheFlush array before each timed pass, so each pass starts
			// after touching memory unrelated to it.
			flushCache();
			using (Markers.iterateBehaviours.Auto())
			{
				foreach (ModEntityBenchmarkBehaviour behaviour in behaviourArray)
				{
					test += behaviour.value;
				}
			}

			flushCache();
			using (Markers.iterateSimBehaviours.Auto())
			{
				foreach (FoundryTestBehaviour foundrySimBehaviour in foundrySimBehaviourArray)
				{
					// Disabled sim behaviours are skipped; the plain behaviour loop above has no
					// enabled check.
					if (!foundrySimBehaviour.enabled)
						continue;

					test += foundrySimBehaviour.value;
				}
			}

			flushCache();
			using (Markers.iterateDelegates.Auto())
			{
				foreach (Action action in delegateArray)
				{
					action();
				}
			}

			flushCache();
			using (Markers.iterateNativeEntities.Auto())
			{
				if (GameRoot.IsGameInitDone)
				{
					BuildableObjectProfilingSystem_update();
				}
			}

			flushCache();
			using (Markers.iterateInterfaceBehaviours.Auto())
			{
				foreach (IModEntityBenchmarkInterface b in behaviourInterfaceArray)
				{
					b.customUpdate();
				}
			}

			using (Markers.gc.Auto()) { }
		}

		private FoundryTestBehaviour[] foundrySimBehaviourArray;

		private ModEntityBenchmarkBehaviour[] behaviourArray;

		private IModEntityBenchmarkInterface[] behaviourInterfaceArray;

		private Action[] delegateArray;

		/// <summary>
		/// Gates the whole late-update benchmark.
		/// </summary>
		private bool spawnEntitiesImmediately;

		private int[] cacheFlush;

		/// <summary>
		/// Sums every element into test.
		/// </summary>
		private void flushCache()
		{
			for (int i = 0; i < cacheFlush.Length; ++i)
			{
				test += cacheFlush[i];
			}
		}
	}
}
