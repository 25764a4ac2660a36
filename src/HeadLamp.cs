/*
 * Switches both lights on or off together. Every frame it sets local x and y rotation to sine
 * waves of time, ±0.6 and ±0.33 degrees, and keeps z.
 */
using System;
using UnityEngine;

public class HeadLamp : MonoBehaviour {
	public Light spotLight, fillLight;
	
	public void setHeadLamp(bool to)
	{
		spotLight.enabled = to;
		fillLight.enabled = to;
	}

	public void Update()
	{
		Vector3 our_euler = this.transform.localRotation.eulerAngles;
		our_euler.x = Mathf.Sin(Time.time * 1.25f) * this.wobbleStrength.x;
		our_euler.y = Mathf.Sin((Time.time + (float)Math.PI) * 1.2f) * this.wobbleStrength.y;
		this.transform.localRotation = Quaternion.Euler(our_euler);
	}
		
	private Vector2 wobbleStrength = new Vector2(0.6f, 0.33f);
}
