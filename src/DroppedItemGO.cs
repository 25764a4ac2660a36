/*
 * Unity component that shows a dropped item stack. init hands the entity id, chunk id, template
 * and amount to the interactable manager and takes the mesh, material and scale from the item
 * template. refreshTooltip later rewrites the hover text when the amount changes.
 */
using static FixedPointMath;
using UnityEngine;


public class DroppedItemGO : MonoBehaviour, IHasInteractableObjectManager
{
	public MeshFilter meshFilter;

	public MeshRenderer meshRenderer;

	public InteractableObjectManager _interactableObjectManager;

	public InteractableObjectManager InteractableObjectManager => _interactableObjectManager;

	public void init(ulong relatedEntityId, ulong relatedChunkId, ItemTemplate itemTemplate, int amount)
	{
		_interactableObjectManager.initDroppedItemGO(relatedEntityId, itemTemplate, amount, relatedChunkId);
		meshFilter.sharedMesh = itemTemplate.conveyorMesh;
		meshRenderer.sharedMaterial = itemTemplate.meshMaterial;
		meshRenderer.transform.localScale = itemTemplate.meshScale;
	}

	public void refreshTooltip(ItemTemplate itemTemplate, uint amount)
	{
		foreach (InteractableObject interactableObject in _interactableObjectManager.interactableObjects)
		{
			// Every interactable under this manager must be an InteractableDroppedItem, or this
			// cast throws InvalidCastException.
			InteractableDroppedItem interactableDroppedItem = (InteractableDroppedItem)(object)interactableObject;
			interactableDroppedItem.setTooltip(itemTemplate, (int)amount);
		}
	}
}
