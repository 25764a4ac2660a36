/*
 * Links a buildable object's fluid box filter control panels to its template. Panel groups are
 * index-aligned: ioFluidBoxFilterControlPanelsContainer[i] serves the template's
 * fbm_ioFluidBoxes[i], and regularFluidBoxFilterControlPanels[i] serves regular fluid box i. init
 * sets fuel restrictions once in gameplay-main mode. The two handle methods push later element
 * changes to every panel of one box and ignore indices that have no panel group.
 */
using System;
using UnityEngine;

[Serializable]
public class FluidBoxManager {
  public IOFluidBoxContainer[] ioFluidBoxFilterControlPanelsContainer = new IOFluidBoxContainer[0];
  public RegularFluidBoxContainer[] regularFluidBoxFilterControlPanels = new RegularFluidBoxContainer[0];
  public MeshFilter meshFilter_highlighterBody;

  /// <summary>
  /// Unity cannot serialize nested arrays directly, so each struct holds the panels of one fluid
  /// box.
  /// </summary>
  [Serializable]
  public struct IOFluidBoxContainer {
    public IOFluidBoxFilterControlPanel[] connectionFilterControlPanels;
  }

  [Serializable]
  public struct RegularFluidBoxContainer {
    public IOFluidBoxFilterControlPanel[] connectionFilterControlPanels;
  }

  public void init(BuildableObjectGO parentGO, int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk) {
    if (renderMode == 10) { //RENDER_MODE_GAMEPLAY_MAIN
      if (buildableObjectTemplate.hasFuelManagerElemental) { //This enables the fuel types that can be added to a singular input side IOFluidBox of a fluid box manager
        for (int i = 0; i < buildableObjectTemplate.fbm_ioFluidBoxes.Length; i++) {
          if (buildableObjectTemplate.fbm_ioFluidBoxes[i].type == BuildableObjectTemplate.IOFluidBoxData.IOFBType.FuelMgrInput) {
            // A missing or empty panel group for this box ends init entirely, so later fuel input
            // boxes are not configured either.
            if (ioFluidBoxFilterControlPanelsContainer.Length <= i || ioFluidBoxFilterControlPanelsContainer[i].connectionFilterControlPanels.Length == 0) {
              return;
            }

            // The residual restriction is set only when the template lacks residual support;
            // otherwise panels keep their own setting.
            if (!buildableObjectTemplate.fme_hasResidualSupport) {
              foreach (IOFluidBoxFilterControlPanel iofbfcp in ioFluidBoxFilterControlPanelsContainer[i].connectionFilterControlPanels) {
                iofbfcp.disallowFuelWithResidual = true;
              }
            }

            foreach (IOFluidBoxFilterControlPanel iofbfcp in ioFluidBoxFilterControlPanelsContainer[i].connectionFilterControlPanels) {
              iofbfcp.fuelTypeFlags = buildableObjectTemplate.fme_fuelFlags;
              iofbfcp.fme_lockedTemplate = buildableObjectTemplate.fme_lockedTemplate;
            }
          }
        }
      }
    }
  }

  public void handleIOFluidBoxFilterControlPanelChange(BuildableObjectTemplate bot, uint iofbIdx, ushort elementTemplateIdx) {
    if (ioFluidBoxFilterControlPanelsContainer.Length == 0) {
      return;
    }

    // The index is unsigned, so only the upper bound needs checking. The template's
    // fbm_ioFluidBoxes must also have an entry at this index.
    if (ioFluidBoxFilterControlPanelsContainer.Length <= iofbIdx) {
      return;
    }
    foreach (IOFluidBoxFilterControlPanel fbfcp in ioFluidBoxFilterControlPanelsContainer[iofbIdx].connectionFilterControlPanels) {
      // Each panel receives the new element together with the box's input direction, fixed element
      // and type, all read from the template.
      fbfcp.updatePanelIOFB(elementTemplateIdx, bot.fbm_ioFluidBoxes[iofbIdx].isInput, bot.fbm_ioFluidBoxes[iofbIdx].fixedElementTemplate, bot.fbm_ioFluidBoxes[iofbIdx].type);
    }
  }

  public void handleRegularFluidBoxFilterControlPanelChange(BuildableObjectTemplate bot, uint fbIdx, ushort elementTemplateIdx) {
    // Unsigned index, so an index past the end is the only case rejected.
    if (regularFluidBoxFilterControlPanels.Length <= fbIdx) {
      return;
    }
    foreach (IOFluidBoxFilterControlPanel fbfcp in regularFluidBoxFilterControlPanels[fbIdx].connectionFilterControlPanels) {
      fbfcp.updatePanelRegularFluidBox(elementTemplateIdx);
    }
  }
}
