/*
 * Keeps a particle system's collision plane on the surface a fixed ray meets. Awake records the
 * ray from this transform's position along its up axis and parks the plane at the ray's far end.
 * Results queued through RaycastQueueManager then move the plane to the hit point, and collision
 * is on only while the ray hits.
 */
using UnityEngine;

public class RaycastEmissionSource : MonoBehaviour
{
	private static Quaternion cachedLookRotationOffsetQuaternion = Quaternion.Euler(90f, 0f, 0f);

	public ParticleSystem particleSystem;

	public LayerMask layerMask;

	public float raycastMaxDistance;

	public bool forceNoWorldRotation;

	private ParticleSystem.CollisionModule collisionModule;

	private Vector3 worldSpaceRaycastPosition;

	private Vector3 worldSpaceRaycastDirection;

	private void Awake()
	{
		if (forceNoWorldRotation)
		{
			particleSystem.transform.rotation = Quaternion.identity;
		}
		worldSpaceRaycastDirection = base.transform.up;
		collisionModule = particleSystem.collision;
		collisionModule.enabled = false;
		collisionModule.SetPlane(0, base.transform);
		worldSpaceRaycastPosition = base.transform.position;
		base.transform.position = worldSpaceRaycastPosition + worldSpaceRaycastDirection * raycastMaxDistance;
		// LookRotation aims Z along the given direction, and the 90 degree X offset turns that
		// onto the transform's up axis, which serves as the plane normal. On a hit, the surface
		// normal is used instead.
		base.transform.localRotation = Quaternion.LookRotation(-worldSpaceRaycastDirection, Vector3.up) * cachedLookRotationOffsetQuaternion;
	}

	private void Start()
	{
		RaycastQueueManager.registerRaycast(raycastCallbackHandler, worldSpaceRaycastPosition, worldSpaceRaycastDirection, raycastMaxDistance, layerMask);
	}

	public bool raycastCallbackHandler(bool hit, float distance_percent, Vector3 position, Vector3 normal)
	{
		// Returns false once this object is destroyed, so the queue drops the entry; returning
		// true keeps it queued.
		if (this)
		{
			if (hit)
			{
				base.transform.position = position;
				base.transform.localRotation = Quaternion.LookRotation(normal, Vector3.up) * cachedLookRotationOffsetQuaternion;
			}
			collisionModule.enabled = hit;
			return true;
		}
		return false;
	}
}
