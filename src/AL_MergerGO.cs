/*
 * Scene-side counterpart of a native merger entity with three inputs and one output. Initializing
 * in render mode 1 adds four flat arrow sprites around the building. Each native polling tick
 * copies the entity's state into a cached struct. The gizmo view colours the three input
 * origin/target pairs and the output pair.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class AL_MergerGO : BuildableObjectGO, IHasNativePollingUpdate, IHasScreenPanelManager
{
	// DLL IMPORTS //

	[DllImport("FoundryNative", EntryPoint = "alMergerEntity_queryPollingData")]
	public static extern IOBool alMergerEntity_queryPollingData(ulong entityId, ref AL_MergerUpdateData data);

	// FIELDS //
	public ScreenPanelManager _screenPanelManager;

	/// <summary>
	/// Latest merger state written by the native query in nativePollingUpdate; it is protected so
	/// derived classes can read it.
	/// </summary>
	protected AL_MergerUpdateData queryData;

	// PROPERTIES //
	public ScreenPanelManager ScreenPanelManager => _screenPanelManager;


	// METHODS //

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
		// Arrows are added only in render mode 1; every other mode keeps just the base setup.
		if (renderMode != 1)
		{
			return;
		}
		// The parent's scale is saved and set to one while the arrows are attached, so the
		// explicit local values below are not distorted by it. Restoring it at the end makes the
		// arrows scale with the building.
		Vector3 localScale = base.transform.localScale;
		base.transform.localScale = Vector3.one;
		// Each arrow is a copy of the same +X arrow sprite, placed 2.6 units out on one side at
		// height 1. The 90 degree X rotation lays it flat, the Y rotation turns it, and the
		// negative Z scale mirrors it.
		Transform transform = Object.Instantiate(ResourceDB.sprite_arrow_xPos, base.transform, worldPositionStays: true).transform;
		transform.localPosition = new Vector3(-2.6f, 1f, 0f);
		transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		transform.localScale = new Vector3(1f, 1f, -1f);
		Transform transform2 = Object.Instantiate(ResourceDB.sprite_arrow_xPos, base.transform, worldPositionStays: true).transform;
		transform2.localPosition = new Vector3(0f, 1f, 2.6f);
		transform2.localRotation = Quaternion.Euler(90f, 90f, 0f);
		transform2.localScale = new Vector3(1f, 1f, -1f);
		Transform transform3 = Object.Instantiate(ResourceDB.sprite_arrow_xPos, base.transform, worldPositionStays: true).transform;
		transform3.localPosition = new Vector3(0f, 1f, -2.6f);
		transform3.localRotation = Quaternion.Euler(90f, 270f, 0f);
		transform3.localScale = new Vector3(1f, 1f, -1f);
		Transform transform4 = Object.Instantiate(ResourceDB.sprite_arrow_xPos, base.transform, worldPositionStays: true).transform;
		transform4.localPosition = new Vector3(2.6f, 1f, 0f);
		transform4.localRotation = Quaternion.Euler(90f, 0f, 0f);
		transform4.localScale = new Vector3(1f, 1f, -1f);
		// Restored only after all four children are attached, so they inherit the building's scale
		// from here on.
		base.transform.localScale = localScale;
	}

	public void nativePollingUpdate()
	{
		// The entity is chosen by relatedEntityId, and the result is written into queryData by
		// ref.
		alMergerEntity_queryPollingData(relatedEntityId, ref queryData);
	}

	public override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		if (!Application.isPlaying || relatedEntityId == 0L || template == null)
		{
			return;
		}
		Gizmos.color = Color.blue;
		// Colour pairs are blue/red for input 1, yellow/green for input 2, white/black for input 3
		// and magenta/cyan for the output origin/target. Each cube is shifted half a unit so it
		// sits centred on its integer cell.
		Gizmos.DrawCube(BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_merger_localOffset_inputOrigin01, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
		Gizmos.color = Color.red;
		Gizmos.DrawCube(BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_merger_localOffset_inputTarget01, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
		Gizmos.color = Color.yellow;
		Gizmos.DrawCube(BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_merger_localOffset_inputOrigin02, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
		Gizmos.color = Color.green;
		Gizmos.DrawCube(BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_merger_localOffset_inputTarget02, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
		Gizmos.color = Color.white;
		Gizmos.DrawCube(BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_merger_localOffset_inputOrigin03, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
		Gizmos.color = Color.black;
		Gizmos.DrawCube(BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_merger_localOffset_inputTarget03, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
		Gizmos.color = Color.magenta;
		Gizmos.DrawCube(BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_merger_localOffset_outputOrigin, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
		Gizmos.color = Color.cyan;
		Gizmos.DrawCube(BuildableEntity.getWorldPositionByLocalOffset(template, aabb, template.al_merger_localOffset_outputTarget, buildOrientation, base.transform.rotation) + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
	}
}
