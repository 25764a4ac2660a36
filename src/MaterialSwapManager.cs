/*
 * Switches renderer material slots between authored on, off and strained variants. The work is
 * skipped when the requested state equals the last one applied.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialSwapManager {
  public SwapEntity[] swapEntities;

  public enum SwapState : byte {
    Off = 0,
    Strained,
    On
  }
  /// <summary>
  /// Starts at Off, the enum default, so a first request for Off does nothing and leaves the
  /// authored materials in place.
  /// </summary>
  private SwapState lastSetState;

  [Serializable]
  public struct SwapEntity {
    public MeshRenderer meshRenderer;
    public MaterialCombination[] materialCombinations;

    [Serializable]
    public struct MaterialCombination {
      public Material material_on;
      public Material material_off;
      public Material material_strained;
    }
  }

  public void setMaterialStates(SwapState newState)  {
    if(lastSetState == newState) {
      return;
    }

    foreach (SwapEntity se in swapEntities) {
      Material[] mats = se.meshRenderer.sharedMaterials;
      // Combination i drives material slot i, and slots beyond the combination count keep their
      // materials. The renderer needs at least as many slots as combinations.
      for (int i = 0; i < se.materialCombinations.Length; i++) {
        if (newState == SwapState.Off) {
          mats[i] = se.materialCombinations[i].material_off;
        } else if (newState == SwapState.Strained) {
          mats[i] = se.materialCombinations[i].material_strained;
        } else {
          mats[i] = se.materialCombinations[i].material_on;
        }
      }
      // The fetched array is a copy, so assigning it back is what applies the change.
      se.meshRenderer.sharedMaterials = mats;
    }

    lastSetState = newState;
  }
}
