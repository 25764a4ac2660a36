/*
 * Spreads raycasts over physics steps. Callers enqueue a ray with a callback, and each FixedUpdate
 * casts at most raycastsPerFrame queued rays, hands each result to its callback and puts the entry
 * back at the end of the queue if the callback returns true. With ten entries and two per step,
 * each ray is cast again every five fixed steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaycastQueueManager : MonoBehaviour
{
	public struct tRaycastEntry
	{
		public Vector3 position;

		public Vector3 direction;

		public float maxDistance;

		public LayerMask layerMask;

		public RaycastCallbackHandler raycastCallbackHandler;
	}

	public delegate bool RaycastCallbackHandler(bool hit, float distance_percent, Vector3 position, Vector3 normal);

	/// <summary>
	/// Set in Awake. registerRaycast and Clear need it set, so they must not be called before a
	/// manager's Awake has run.
	/// </summary>
	private static RaycastQueueManager singleton;

	private int raycastsPerFrame = 2;

	private Queue<tRaycastEntry> raycastQueue = new Queue<tRaycastEntry>();

	private RaycastHit defaultRaycastHit;

	private RaycastHit[] raycastHitResults = new RaycastHit[16];

	public static void registerRaycast(RaycastCallbackHandler callback, Vector3 position, Vector3 direction, float maxDistance, LayerMask layerMask)
	{
		tRaycastEntry item = new tRaycastEntry
		{
			raycastCallbackHandler = callback,
			position = position,
			direction = direction,
			maxDistance = maxDistance,
			layerMask = layerMask
		};
		singleton.raycastQueue.Enqueue(item);
	}

	public static void Clear()
	{
		singleton.raycastQueue.Clear();
	}

	private void Awake()
	{
		singleton = this;
	}

	public void FixedUpdate()
	{
		// The count is taken before the loop so that entries re-queued in this step are not cast
		// twice in it.
		int num = Mathf.Min(raycastQueue.Count, raycastsPerFrame);
		for (int i = 0; i < num; i++)
		{
			tRaycastEntry tRaycastEntry = raycastQueue.Dequeue();
			if (tRaycastEntry.raycastCallbackHandler == null)
			{
				continue;
			}
			// At most 16 hits are collected into the reused buffer.
			int num2 = Physics.RaycastNonAlloc(tRaycastEntry.position, tRaycastEntry.direction, raycastHitResults, tRaycastEntry.maxDistance, tRaycastEntry.layerMask, QueryTriggerInteraction.Ignore);
			bool flag = num2 > 0;
			// Without a hit, the callback gets a default hit whose point and normal are zero.
			RaycastHit hit = (flag ? RaycastHelperSystem.SortedRaycastHit(raycastHitResults, num2) : defaultRaycastHit);
			if (tRaycastEntry.raycastCallbackHandler(flag, raycastHitResults[0].distance, hit.point, hit.normal))
			{
				raycastQueue.Enqueue(tRaycastEntry);
			}
		}
	}
}
