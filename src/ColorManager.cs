/*
 * Tints a buildable object in two ways: through its VisualSMI instanced data when one exists, and
 * through a property block on each listed mesh renderer. init applies the colour only in
 * gameplay-main mode; updateColor can be called again later to recolour.
 */
using System;
using RENMETIX;
using UnityEngine;

[Serializable]
public class ColorManager {
  public MeshRenderer[] colorMeshRenderers = new MeshRenderer[0];

  /// <summary>
  /// Integer ID used for MaterialPropertyBlock calls. TINT_COLOR_ID below is the HashId form used
  /// for VisualSMI.
  /// </summary>
  public static int TINT_COLOR_SHADER_ID = Shader.PropertyToID("_TintColor");
  public static HashId TINT_COLOR_ID = new HashId("_TintColor");

  public void init(BuildableObjectGO parentGO, int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color color) {
    if (renderMode == 10) { // RENDER_MODE_GAMEPLAY_MAIN
      updateColor(parentGO, color);
    }
  }

  public void updateColor(BuildableObjectGO bgo, Color color) {
    if (bgo.tryGetVisualSMI(out VisualSMI visualSMI)) {
      // The parameter is reassigned here, so whenever this branch runs the property blocks below
      // also receive the linear value.
      color = color.linear;
      visualSMI.SetInstancedVector4(TINT_COLOR_ID, new Vector4(color.r, color.g, color.b, color.a));
    }

    MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
    foreach (MeshRenderer meshRenderer in colorMeshRenderers) {
      // Destroyed or unassigned renderers are skipped by Unity's object truth test.
      if (meshRenderer) {
        // Clearing and then reading starts from the renderer's current overrides, so other
        // properties already set on it survive. One block is reused for every renderer.
        materialPropertyBlock.Clear();
        meshRenderer.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetColor(TINT_COLOR_SHADER_ID, color);
        meshRenderer.SetPropertyBlock(materialPropertyBlock);
      }
    }
  }

  public bool hasAnyColorableObject() {
    return colorMeshRenderers.Length != 0;
  }

  public void cleanUp(int renderMode) {
  }
}
