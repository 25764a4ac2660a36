/*
 * Animates a door with one sliding part. init, only in render mode 10, sets shader clipping,
 * places the collider according to build orientation and picks the trigger sound. Update runs
 * DoorGO's shared logic and plays the sound each time the door switches between opening and
 * closing.
 */
using UnityEngine;

public class DoorSingleGO : DoorGO
{
	public GameObject doorPartToMove;

	public MeshRenderer meshRenderer_doorMovingPart;

	public GameObject collider_doorPartToMove;

	public BoxCollider box_collider_doorPartToMove;

	public float doorWidth;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
		if (renderMode == 10)
		{
			MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
			meshRenderer_doorMovingPart.GetPropertyBlock(materialPropertyBlock);
			// Clipping uses axis 0 for x orientations and axis 2 otherwise, with the aabb inset by
			// 0.05 on x and z.
			if (buildOrientation == BuildingManager.BuildOrientation.xPos || buildOrientation == BuildingManager.BuildOrientation.xNeg)
			{
				materialPropertyBlock.SetInt("_Axis", 0);
			}
			else
			{
				materialPropertyBlock.SetInt("_Axis", 2);
			}
			materialPropertyBlock.SetVector("_ClipMinBounds", new Vector4((float)aabb.x0 + 0.05f, aabb.y0, (float)aabb.z0 + 0.05f, 0f));
			materialPropertyBlock.SetVector("_ClipMaxBounds", new Vector4((float)aabb.x1 - 0.05f, aabb.y1, (float)aabb.z1 - 0.05f, 0f));
			meshRenderer_doorMovingPart.SetPropertyBlock(materialPropertyBlock);
			// xPos and zPos mirror the other orientations. The pivot and box centre swap sides to
			// match the sliding direction chosen in setDoorPosition, so the collider, scaled by 1
			// minus the open fraction, shrinks toward its pivot.
			if (buildOrientation == BuildingManager.BuildOrientation.xPos || buildOrientation == BuildingManager.BuildOrientation.zPos)
			{
				collider_doorPartToMove.transform.localPosition = new Vector3(doorWidth / 2f, 0f, 0f);
				box_collider_doorPartToMove.center = new Vector3(0f - doorWidth / 2f, box_collider_doorPartToMove.size.y / 2f, 0f);
			}
			else
			{
				collider_doorPartToMove.transform.localPosition = new Vector3(0f - doorWidth / 2f, 0f, 0f);
				box_collider_doorPartToMove.center = new Vector3(doorWidth / 2f, box_collider_doorPartToMove.size.y / 2f, 0f);
			}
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
		// Plays on every change between opening and closing, including the first opening step.
		if (currentDoorStateOpening != lastDoorStateSfxPlayed)
		{
			audioSource.Play();
			lastDoorStateSfxPlayed = currentDoorStateOpening;
		}
	}

	public override void setDoorPosition(float openPercentage)
	{
		// For xPos and zPos the part slides toward negative local x, otherwise toward positive x,
		// by door width times the fraction. For example, a width of 2 at a quarter open moves it
		// 0.5.
		if (buildOrientation == BuildingManager.BuildOrientation.xPos || buildOrientation == BuildingManager.BuildOrientation.zPos)
		{
			doorPartToMove.transform.localPosition = new Vector3(doorWidth * openPercentage * -1f, doorPartToMove.transform.localPosition.y, doorPartToMove.transform.localPosition.z);
			collider_doorPartToMove.transform.localScale = new Vector3(1f - openPercentage, collider_doorPartToMove.transform.localScale.y, collider_doorPartToMove.transform.localScale.z);
		}
		else
		{
			doorPartToMove.transform.localPosition = new Vector3(doorWidth * openPercentage, doorPartToMove.transform.localPosition.y, doorPartToMove.transform.localPosition.z);
			collider_doorPartToMove.transform.localScale = new Vector3(1f - openPercentage, collider_doorPartToMove.transform.localScale.y, collider_doorPartToMove.transform.localScale.z);
		}
	}
}
