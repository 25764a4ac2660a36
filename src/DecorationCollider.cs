/*
 * Moves a rigidbody proxy along with a render character and asks DecorationSystem to destroy
 * decoration it hits. Decoration can be destroyed by touching it, by lying just in front of the
 * camera, or by lying along the mining path while a handheld mining tool is held down. Start
 * detaches the object and allocates query buffers. Each FixedUpdate moves the body, then runs both
 * queries. If the rigidbody or character is gone, the object disables and destroys itself.
 */
using UnityEngine;

public class DecorationCollider : MonoBehaviour
{		
	public RenderCharacter renderCharacter;
	public Rigidbody rigidBody;

	DecorationSystem decorationSystem;
	Collider[] nearCameraColliders;
	RaycastHit[] miningRaycastHits;

	const float nearCameraOverlapOffset = 0.75f;
	const float nearCameraOverlapRadius = 0.475f;
	const float miningTargetForce = 15f;
	const float miningTargetRadius = 0.85f;

	public void Start()
	{
		// Detaching lets MovePosition drive the body without parent transforms moving it too.
		this.transform.SetParent(null);

		decorationSystem = GameRoot.World.Systems.Get<DecorationSystem>();
		// The non-alloc queries fill only these buffers, so at most 32 camera overlaps and 64
		// sweep hits are handled per step.
		nearCameraColliders = new Collider[32];
		miningRaycastHits = new RaycastHit[64];
	}

	void FixedUpdate()
	{
		if (rigidBody && renderCharacter)
		{
			rigidBody.MovePosition(renderCharacter.transform.position);
			DestroyNearCamera();
			DestroyNearMiningTarget();
		}
		else
		{
			enabled = false;
			Destroy(this.gameObject);
		}
	}

	public void OnCollisionEnter(Collision collision)
	{
		decorationSystem.OnCollisionDestroy(collision.transform);
	}

	public void DestroyNearCamera()
	{
		var fwd = renderCharacter.fakeCam.forward;
		// The downward part of the view direction is clamped and not renormalised. Looking
		// straight down, (0,-1,0) becomes (0,-0.25,0), which puts the sphere centre 0.1875 below
		// the camera rather than 0.75.
		fwd.y = Mathf.Max(-0.25f, fwd.y);

		var nearCameraCount = Physics.OverlapSphereNonAlloc(
			position: renderCharacter.fakeCam.position + fwd * nearCameraOverlapOffset,
			radius: nearCameraOverlapRadius,
			results: nearCameraColliders,
			layerMask: GlobalStaticCache.s_LayerMask_Decoration,
			queryTriggerInteraction: QueryTriggerInteraction.Ignore
		);

		for (int i = 0; i < nearCameraCount; i++)
		{
			var collider = nearCameraColliders[i];
			decorationSystem.OnCollisionDestroy(collider.transform);
		}
	}

	public void DestroyNearMiningTarget()
	{
		var client_data = this.renderCharacter.relatedCharacter.clientData;
		if (client_data.handheld_mouseDown)
		{
			var equipped_item_template = client_data.getEquippedItemTemplate();
			if (equipped_item_template != null && equipped_item_template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.HANDHELD) && equipped_item_template.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.MINING_TOOL))
			{
				var localCharacter = renderCharacter;
				var origin = localCharacter.fakeCam.position;
				var easingDirection = client_data.miningHitPoint - origin;
				// The sweep stops 0.425 short of the hit point; a hit 5 units away gives a sweep
				// length of 4.575.
				var distance = Vector3.Magnitude(easingDirection) - 0.425f;
				easingDirection = easingDirection.normalized;
				var rayCount = Physics.SphereCastNonAlloc(
					origin,
					miningTargetRadius,
					easingDirection,
					miningRaycastHits,
					distance,
					GlobalStaticCache.s_LayerMask_Decoration,
					QueryTriggerInteraction.Ignore
				);

				// Hits are sorted before counting, so the destruction cap below takes them in that
				// order.
				RaycastHelperSystem.SortRaycastBuffer(ref miningRaycastHits, rayCount);

				int count = 0;
				const int maxDestructions = 3;
				for (int j = 0; j < rayCount; j++)
				{
					var hit = miningRaycastHits[j];
					var child_rb = hit.rigidbody;
					if (child_rb)
					{
						// Only calls where OnCollisionDestroy returns true count toward the cap of
						// 3. Explosion forces are still applied to every hit rigidbody, and a
						// second push from the mining point is added while miningHitState is set.
						if (count < maxDestructions && decorationSystem.OnCollisionDestroy(child_rb.transform))
						{
							count++;
						}
						child_rb.AddExplosionForce(miningTargetForce, hit.point, miningTargetForce, 0f);
						if (client_data.miningHitState)
						{
							child_rb.AddExplosionForce(miningTargetForce, client_data.miningHitPoint, miningTargetForce, 0.025f);
						}
					}
				}
			}
		}
	}
}
