/*
 * Moves a box collider to native assembly-line item positions and stamps the frame of the last
 * move.
 */
using UnityEngine;

public class AssemblyLineColliderGO : MonoBehaviour
{
	public Collider relatedCollider;

	[HideInInspector]
	public long lastModifiedFrame;

	[HideInInspector]
	public ulong relatedAlItemId;

	public void init(AssemblyLineObjectTemplate alot, ulong relatedAlItemId)
	{
		this.relatedAlItemId = relatedAlItemId;
		// The cast throws if relatedCollider is not a BoxCollider; size and offset come from the
		// template.
		BoxCollider obj = (BoxCollider)relatedCollider;
		obj.size = alot.boxColliderSize;
		obj.transform.localPosition = alot.boxColliderOffset;
	}

	public void processQueriedData(Vector3 pos, Quaternion rot, byte errorCode)
	{
		base.transform.position = pos;
		base.transform.rotation = rot;
		// Lets callers tell which colliders were refreshed this frame.
		lastModifiedFrame = Time.frameCount;
	}
}
