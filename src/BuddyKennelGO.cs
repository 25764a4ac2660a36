/*
 * A kennel view exposing an interactable object manager; init does nothing beyond the base setup.
 */
using UnityEngine;

public class BuddyKennelGO : BuildableObjectGO, IHasInteractableObjectManager
{
	public InteractableObjectManager _interactableObjectManager;

	public InteractableObjectManager InteractableObjectManager => _interactableObjectManager;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, UnityEngine.Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
	}
}
