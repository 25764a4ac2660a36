/*
 * Controls a broken object's pieces. When enabled, it pushes the pieces away from any character
 * that triggered a decoration event in the last three fixed steps. It then passes one renderer at
 * a time to the decoration system's OnDestroy at a steady rate, and destroys the whole object one
 * interval after the last renderer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
	public MeshRenderer[] meshRenderers;

	public Rigidbody[] rigidbodies;

	public MeshRenderer[] onEnableDespawn;

	private float despawnTime = 0.5f;

	private float timer;

	private int hideIdx;

	private void Awake()
	{
		// Spreads the renderers over 12 seconds. With 6 renderers the interval is 2 s: renderers
		// go at 2, 4, … 12 s and the object is destroyed at 14 s.
		despawnTime = 12f / (float)meshRenderers.Length;
	}

	public void Update()
	{
		timer += Time.deltaTime;
		// A loop, not a single check, so a long frame can process several renderers at once.
		// Subtracting the interval keeps the leftover time for the next step.
		while (timer >= despawnTime)
		{
			if (hideIdx >= meshRenderers.Length)
			{
				Object.Destroy(base.gameObject);
				break;
			}
			GameRoot.World.Systems.Get<DecorationSystem>().OnDestroy(meshRenderers[hideIdx].transform, pooled: false);
			hideIdx++;
			timer -= despawnTime;
		}
	}

	public void applyExplosionForce(Vector3 pos, float force, float radius)
	{
		foreach (Rigidbody rigidbody in rigidbodies)
		{
			rigidbody.AddExplosionForce(force, pos, radius);
		}
	}

	public void OnEnable()
	{
		LinkedList<Character> charactersInWorld = CharacterManager.getCharactersInWorld();
		// Counts a character only if its last decoration event happened within three fixed
		// timesteps before now.
		float time = Time.time - Time.fixedDeltaTime * 3f;
		foreach (Character item in charactersInWorld)
		{
			RenderCharacter renderCharacter = item.renderCharacter;
			if ((bool)renderCharacter && renderCharacter.lastDecorationEventTime > time)
			{
				StartCoroutine(DelayedForce(renderCharacter.lastDecorationEventPosition));
			}
		}
		if (onEnableDespawn == null)
		{
			return;
		}
		foreach (MeshRenderer meshRenderer in onEnableDespawn)
		{
			GameRoot.World.Systems.Get<DecorationSystem>().OnDestroy(meshRenderer.transform, pooled: false);
		}
	}

	private IEnumerator DelayedForce(Vector3 position)
	{
		// Waits one fixed update before applying the force. The impulse is a velocity change with
		// radius 0.75 and upward modifier 0.025, so each piece moves the same way whatever its
		// mass.
		yield return new WaitForFixedUpdate();
		float force = 15f;
		float radius = 0.75f;
		foreach (Rigidbody rigidbody in rigidbodies)
		{
			rigidbody.AddExplosionForce(force, position, radius, 0.025f, ForceMode.VelocityChange);
		}
	}
}
