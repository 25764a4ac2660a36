/*
 * Animates a door whose top half rises while its bottom half sinks. init, only in render mode 10,
 * sets vertical clipping, offsets the colliders and, when the template has a loop clip, wraps the
 * audio source in a fader. Update runs DoorGO's shared logic and keeps the loop tied to whether
 * the door is moving.
 */
using UnityEngine;

public class DoorDoubleVerticalGO : DoorGO
{
	public GameObject doorTop;

	public GameObject doorBottom;

	public MeshRenderer meshRenderer_doorTop;

	public MeshRenderer meshRenderer_doorBottom;

	public GameObject collider_doorTop;

	public GameObject collider_doorBottom;

	public BoxCollider box_collider_doorTop;

	public BoxCollider box_collider_doorBottom;

	public float doorHeightTop;

	public float doorHeightBottom;

	public float doorTopClosedPosY;

	private AudioSourceFader asf;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
		if (renderMode == 10)
		{
			MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
			meshRenderer_doorTop.GetPropertyBlock(materialPropertyBlock);
			MaterialPropertyBlock materialPropertyBlock2 = new MaterialPropertyBlock();
			meshRenderer_doorBottom.GetPropertyBlock(materialPropertyBlock2);
			// Clipping is on axis 1, with the aabb shrunk by 0.05 on y only, since the halves move
			// vertically.
			materialPropertyBlock.SetInt("_Axis", 1);
			materialPropertyBlock2.SetInt("_Axis", 1);
			materialPropertyBlock.SetVector("_ClipMinBounds", new Vector4(aabb.x0, aabb.y0 + 0.05f, aabb.z0, 0f));
			materialPropertyBlock.SetVector("_ClipMaxBounds", new Vector4(aabb.x1, aabb.y1 - 0.05f, aabb.z1, 0f));
			meshRenderer_doorTop.SetPropertyBlock(materialPropertyBlock);
			materialPropertyBlock2.SetVector("_ClipMinBounds", new Vector4(aabb.x0, aabb.y0 + 0.05f, aabb.z0, 0f));
			materialPropertyBlock2.SetVector("_ClipMaxBounds", new Vector4(aabb.x1, aabb.y1 - 0.05f, aabb.z1, 0f));
			meshRenderer_doorBottom.SetPropertyBlock(materialPropertyBlock2);
			// Each collider's box is centred half its height away from its pivot, so scaling its y
			// by 1 minus the open fraction pulls it toward that pivot.
			collider_doorTop.transform.localPosition = new Vector3(0f, 0f - box_collider_doorTop.size.y, 0f);
			box_collider_doorTop.center = new Vector3(0f, box_collider_doorTop.size.y / 2f, 0f);
			collider_doorBottom.transform.localPosition = new Vector3(0f, box_collider_doorTop.size.y, 0f);
			box_collider_doorBottom.center = new Vector3(0f, (0f - box_collider_doorBottom.size.y) / 2f, 0f);
			if (template.door_audioClip_openClose_loop != null)
			{
				audioSource.clip = template.door_audioClip_openClose_loop;
				audioSource.loop = true;
				asf = new AudioSourceFader(audioSource, 0.5f, 0.5f);
			}
		}
	}

	private void Update()
	{
		if (renderMode != 10)
		{
			return;
		}
		base_Update(doorState);
		// Without a loop clip no fader exists, and the door moves without sound.
		if (asf == null)
		{
			return;
		}
		// While partly open the door is moving and the fader gets true; when fully open or fully
		// closed it gets false.
		if (doorOpenPercentage > 0f && doorOpenPercentage < 1f)
		{
			asf.renderUpdate(true, true);
		}
		else
		{
			asf.renderUpdate(false, true);
		}
	}

	public override void setDoorPosition(float openPercentage)
	{
		// The top rises from doorTopClosedPosY by up to doorHeightTop, and the bottom drops from 0
		// by up to doorHeightBottom. With a closed y of 1, top height 1.5, bottom height 1 and
		// half open, the top is at 1.75 and the bottom at -0.5.
		doorTop.transform.localPosition = new Vector3(doorTop.transform.localPosition.x, doorTopClosedPosY + doorHeightTop * openPercentage, doorTop.transform.localPosition.z);
		box_collider_doorTop.transform.localScale = new Vector3(box_collider_doorTop.transform.localScale.x, 1f - openPercentage, box_collider_doorTop.transform.localScale.z);
		doorBottom.transform.localPosition = new Vector3(doorBottom.transform.localPosition.x, (0f - doorHeightBottom) * openPercentage, doorBottom.transform.localPosition.z);
		box_collider_doorBottom.transform.localScale = new Vector3(box_collider_doorBottom.transform.localScale.x, 1f - openPercentage, box_collider_doorBottom.transform.localScale.z);
	}
}
