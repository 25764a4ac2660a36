/*
 * Scatters a debris piece: on spawn it pushes every rigidbody outward from its own position, and
 * it destroys itself after about ten seconds.
 */
using System;
using UnityEngine;

public class DebrisWithExplosionForce : MonoBehaviour
{
	public Rigidbody[] rigidbodies;

	private float despawnTime = 10f;

	private void Awake()
	{
		// The yaw is a function of world position, so debris at the same spot gets the same
		// rotation, within 0 to 360 degrees.
		base.gameObject.transform.localEulerAngles = new Vector3(0f, Math.Abs(base.gameObject.transform.position.x * 1507480285 + base.gameObject.transform.position.y * 1507537691 + base.gameObject.transform.position.z * 4.2893489E+09f) % 360f, 0f);
		foreach (Rigidbody rigidbody in rigidbodies)
		{
			rigidbody.AddExplosionForce(100f, base.transform.position, 10f);
		}
	}

	private void Update()
	{
		if (despawnTime <= 0f)
		{
			destroy();
		}
		despawnTime -= Time.deltaTime;
	}

	public void destroy()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
