/*
 * Buildable object view for a container that exposes its serialized interactable object manager
 * through the IHasInteractableObjectManager property; initialisation adds nothing beyond the base
 * class.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class ContainerGO : BuildableObjectGO,IHasInteractableObjectManager {
    public InteractableObjectManager _interactableObjectManager;
    public InteractableObjectManager InteractableObjectManager => _interactableObjectManager;

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
    }
}
