/*
 * Initialises the interactable objects of one game object for different owners: buildable
 * entities, dropped items, and thrown or landed dynamite. Each entry point loops over the same
 * serialized list and configures only the object kinds it handles.
 */
using System;
using UnityEngine;

[Serializable]
public class InteractableObjectManager {
  public InteractableObject[] interactableObjects = new InteractableObject[0];

  public void init(BuildableObjectGO parentGO, int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk) {
    // Outside gameplay-main mode the objects are left uninitialised.
    if(renderMode == 10) { //RENDER_MODE_GAMEPLAY_MAIN
      foreach (InteractableObject io in interactableObjects) {
        io.init(relatedEntityId);
      }
    }
  }

  public void initDroppedItemGO(ulong relatedEntityId, ItemTemplate itemTemplate, int amount, ulong relatedChunkId) {
    // Runs in any render mode. Every object gets the entity id; dropped-item objects also get
    // their tooltip (item and amount) and owning chunk.
    foreach(InteractableObject io in interactableObjects) {
      io.init(relatedEntityId);
      if(io is InteractableDroppedItem) {
        ((InteractableDroppedItem) io).setTooltip(itemTemplate, amount);
        ((InteractableDroppedItem) io).relatedChunkId = relatedChunkId;
      }
    }
  }

  public void initDynamiteGO_throw(Character relatedCharacter, ItemTemplate itemTemplate, DynamiteGO parentGO) {
    // Only dynamite objects are touched, and no object's init runs. The entity id is passed as 0
    // here, and the tooltip amount is fixed at 1.
    foreach (InteractableObject io in interactableObjects) {
      if(io is InteractableDynamite) {
        ((InteractableDynamite) io).initDynamite(0, relatedCharacter, parentGO);
        ((InteractableDynamite)io).setTooltip(itemTemplate, 1);
      }
    }
  }

  public void initDynamiteGO_landed(Character relatedCharacter, ItemTemplate itemTemplate, ulong relatedEntityId, DynamiteGO parentGO) {
    foreach (InteractableObject io in interactableObjects) {
      // Same as the throw path, but with the real entity id passed in.
      if (io is InteractableDynamite) {
        ((InteractableDynamite) io).initDynamite(relatedEntityId, relatedCharacter, parentGO);
        ((InteractableDynamite) io).setTooltip(itemTemplate, 1);
      }
    }
  }

  public void cleanUp(int renderMode) {
  }
}
