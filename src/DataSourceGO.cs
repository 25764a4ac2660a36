/*
 * Mirrors a data source's on/off state in the scene. When the template's mode is 2 it moves every
 * lever among the interactable objects, and it swaps one submesh to the on or off material.
 */
using UnityEngine;

public class DataSourceGO : BuildableObjectGO, IHasInteractableObjectManager
{
	public Material material_on;

	public Material material_off;

	public MeshRenderer meshRenderer_onOff;

	public int meshRenderer_onOff_subMeshIdx;

	public InteractableObjectManager _interactableObjectManager;

	public InteractableObjectManager InteractableObjectManager => _interactableObjectManager;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
	}

	public void refreshGOs(int state)
	{
		if (template.dataSourceEntity_mode == 2)
		{
			foreach (InteractableObject interactableObject in InteractableObjectManager.interactableObjects)
			{
				// State 1 sets the lever to 0, and any other state sets it to 1.
				if (interactableObject is InteractableLever)
				{
					((InteractableLever)interactableObject).setLeverState((state == 1) ? 0f : 1f);
				}
			}
		}
		// Skipped when no renderer is assigned; sharedMaterials returns a copy, so the array is
		// assigned back.
		if (meshRenderer_onOff != null)
		{
			Material[] sharedMaterials = meshRenderer_onOff.sharedMaterials;
			sharedMaterials[meshRenderer_onOff_subMeshIdx] = ((state == 1) ? material_on : material_off);
			meshRenderer_onOff.sharedMaterials = sharedMaterials;
		}
	}
}
