/*
 * Restyles one conveyor belt mesh to match a buildable template by replacing that mesh's second
 * material slot with the template's conveyor material.
 */
using System;
using UnityEngine;

[Serializable]
public class ConveyorConnectionManager {
  public MeshRenderer[] meshRenderer_conveyorBelts;

  public void setBeltConnectionType(uint beltIdx, ulong botId) {
    BuildableObjectTemplate bot = ItemTemplateManager.getBuildableObjectTemplate(botId);
    // Unity returns a copy of the materials array, so the edit takes effect only once it is
    // assigned back. The renderer at beltIdx must have at least two material slots.
    Material[] materials = meshRenderer_conveyorBelts[beltIdx].sharedMaterials;
    materials[1] = bot.conveyor_material;
    meshRenderer_conveyorBelts[beltIdx].sharedMaterials = materials;
  }
}
