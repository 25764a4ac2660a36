/*
 * A light building object. It exposes its serialized InteractableObjectManager through
 * IHasInteractableObjectManager, and its init override simply forwards to the base initialization.
 */
using UnityEngine;

public class LightGO : BuildableObjectGO, IHasInteractableObjectManager
{
    public InteractableObjectManager _interactableObjectManager;
    public InteractableObjectManager InteractableObjectManager => _interactableObjectManager;

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
    {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }
}
