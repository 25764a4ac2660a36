/*
 * Animates a pair of doors that slide apart sideways. init, only in render mode 10, sets up shader
 * clipping, positions the two colliders and picks the trigger sound. Update advances the shared
 * logic in DoorGO, which calls setDoorPosition, and plays the sound whenever the door switches
 * between opening and closing.
 */
using UnityEngine;

public class DoorDoubleHorizontalGO : DoorGO
{
	public GameObject doorLeft;

	public GameObject doorRight;

	public MeshRenderer meshRenderer_doorLeft;

	public MeshRenderer meshRenderer_doorRight;

	public GameObject collider_doorLeft;

	public GameObject collider_doorRight;

	public BoxCollider box_collider_doorLeft;

	public BoxCollider box_collider_doorRight;

	public float doorWidth;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
		if (renderMode == 10)
		{
			MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
			// Reading the existing block first keeps any properties already set on the renderer
			// when the block is written back.
			meshRenderer_doorLeft.GetPropertyBlock(materialPropertyBlock);
			MaterialPropertyBlock materialPropertyBlock2 = new MaterialPropertyBlock();
			meshRenderer_doorRight.GetPropertyBlock(materialPropertyBlock2);
			// Doors facing along x clip on axis 0 and all others on axis 2. The clip box is the
			// object's aabb shrunk by 0.05 on x and z only; y is not inset.
			if (buildOrientation == BuildingManager.BuildOrientation.xPos || buildOrientation == BuildingManager.BuildOrientation.xNeg)
			{
				materialPropertyBlock.SetInt("_Axis", 0);
				materialPropertyBlock2.SetInt("_Axis", 0);
			}
			else
			{
				materialPropertyBlock.SetInt("_Axis", 2);
				materialPropertyBlock2.SetInt("_Axis", 2);
			}
			materialPropertyBlock.SetVector("_ClipMinBounds", new Vector4((float)aabb.x0 + 0.05f, aabb.y0, (float)aabb.z0 + 0.05f, 0f));
			materialPropertyBlock.SetVector("_ClipMaxBounds", new Vector4((float)aabb.x1 - 0.05f, aabb.y1, (float)aabb.z1 - 0.05f, 0f));
			meshRenderer_doorLeft.SetPropertyBlock(materialPropertyBlock);
			materialPropertyBlock2.SetVector("_ClipMinBounds", new Vector4((float)aabb.x0 + 0.05f, aabb.y0, (float)aabb.z0 + 0.05f, 0f));
			materialPropertyBlock2.SetVector("_ClipMaxBounds", new Vector4((float)aabb.x1 - 0.05f, aabb.y1, (float)aabb.z1 - 0.05f, 0f));
			meshRenderer_doorRight.SetPropertyBlock(materialPropertyBlock2);
			// Each collider sits a door width from the centre, with its box centred half a width
			// back toward the middle. Scaling its x by 1 minus the open fraction in
			// setDoorPosition therefore shrinks it toward that pivot.
			collider_doorLeft.transform.localPosition = new Vector3(doorWidth, 0f, 0f);
			box_collider_doorLeft.center = new Vector3(0f - doorWidth / 2f, box_collider_doorLeft.size.y / 2f, 0f);
			collider_doorRight.transform.localPosition = new Vector3(0f - doorWidth, 0f, 0f);
			box_collider_doorRight.center = new Vector3(doorWidth / 2f, box_collider_doorLeft.size.y / 2f, 0f);
			if (template.door_audioClip_openClose_trigger != null)
			{
				audioSource.clip = template.door_audioClip_openClose_trigger;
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
		// Plays the clip once per change of direction. Because lastDoorStateSfxPlayed starts
		// false, the first opening step also plays it.
		if (currentDoorStateOpening != lastDoorStateSfxPlayed)
		{
			audioSource.Play();
			lastDoorStateSfxPlayed = currentDoorStateOpening;
		}
	}

	public override void setDoorPosition(float openPercentage)
	{
		// Each door starts one width from the centre and slides out one more width when fully
		// open. With a width of 1 at half open, left is at -1.5 and right at 1.5.
		doorLeft.transform.localPosition = new Vector3(0f - doorWidth - doorWidth * openPercentage, doorLeft.transform.localPosition.y, doorLeft.transform.localPosition.z);
		box_collider_doorLeft.transform.localScale = new Vector3(1f - openPercentage, box_collider_doorLeft.transform.localScale.y, box_collider_doorLeft.transform.localScale.z);
		doorRight.transform.localPosition = new Vector3(doorWidth + doorWidth * openPercentage, doorLeft.transform.localPosition.y, doorLeft.transform.localPosition.z);
		box_collider_doorRight.transform.localScale = new Vector3(1f - openPercentage, box_collider_doorLeft.transform.localScale.y, box_collider_doorLeft.transform.localScale.z);
	}
}
