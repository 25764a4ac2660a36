/*
 * When a RenderCharacter enters the trigger, it gets the pad's force vector, rotated into the
 * pad's current orientation, as an external jump force.
 */
using UnityEngine;

public class BouncePadGO : BuildableObjectGO
{
	public Vector3 force;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, UnityEngine.Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
	}

	public void OnTriggerEnter(Collider other)
	{
		RenderCharacter component = other.GetComponent<RenderCharacter>();
		// Colliders without a RenderCharacter are ignored.
		if ((bool)component)
		{
			component.setExternalJumpForce(base.transform.rotation * force);
		}
	}
}
