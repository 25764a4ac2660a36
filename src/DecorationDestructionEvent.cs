/*
 * Animates one decoration object shrinking away. Each Tick scales it from the scale captured on
 * its first tick, using the curve value at the elapsed time. The collider is disabled at once, or
 * after max(fixedDeltaTime, 0.25) s when deferred. Once life is exceeded, a pooled object has its
 * scale restored and is deactivated; any other object is destroyed. Tick returns false once the
 * event is finished.
 */
using UnityEngine;

public class DecorationDestructionEvent
{
	public float elapsedTime;
	public Transform transform;
	Vector3 startingScale;
	bool active = true;
	public bool pooled;

	public bool deferDisablingCollider;
	bool deactivatedCollider;

	public bool Tick(float dt, AnimationCurve curve, float life)
	{
		if (!active || transform == null)
		{
			return active;
		}

		if (elapsedTime <= 0)
		{
			startingScale = transform.localScale;
		}
		elapsedTime += dt;
		
		if (!deactivatedCollider)
		{
			if (!deferDisablingCollider || elapsedTime > Mathf.Max(Time.fixedDeltaTime, 0.25f))
			{
				var collider = transform.GetComponent<Collider>();
				if ((bool)collider)
				{
					collider.enabled = false;
				}
				deactivatedCollider = true;
			}
		}

		if (elapsedTime > life)
		{
			if (pooled)
			{
				transform.localScale = startingScale;
				transform.gameObject.SetActive(false);
			}
			else
			{
				Object.Destroy(transform.gameObject);
			}
			this.active = false;
		}
		else
		{
			var curveScale = curve.Evaluate(elapsedTime);
			transform.localScale = startingScale * curveScale;
			return true;
		}

		return active;
	}
}
