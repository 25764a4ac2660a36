/*
 * Shows, on a small sprite panel, which element a fluid-box connection filters and whether that
 * connection is an input or an output. updatePanelIOFB handles I/O fluid boxes: it branches on the
 * IOFB type, and it locks the button whenever a fixed template applies. updatePanelRegularFluidBox
 * handles plain fluid boxes and shows a combined in/out icon. Both methods look up an
 * ElementTemplate by running index, treat ushort.MaxValue as "no filter set", and record what they
 * displayed in the public lastSet fields.
 */
using System;
using UnityEngine;
using Unity.Mathematics;
using UnityEngine.Events;
using PDX;
using TMPro;

public class IOFluidBoxFilterControlPanel : MonoBehaviour
{
	public SpriteRenderer spriteRenderer_iconTemplate;
	public SpriteRenderer spriteRenderer_iconIO;
	public InteractableSingleButton interactableSingleButton;

	[System.NonSerialized] public ElementTemplate lastSetElementTemplate;
	[System.NonSerialized] public bool lastSetIsInput;
	[System.NonSerialized] public BuildableObjectTemplate.IOFluidBoxData.IOFBType lastSetIofbType;
	[System.NonSerialized] public ElementTemplate lastFixedElementTemplate;
	[System.NonSerialized] public bool disallowFuelWithResidual;
	[System.NonSerialized] public bool isRegularFluidBoxPanel;
	[System.NonSerialized] public ElementTemplate.ElementTemplateFuelFlags fuelTypeFlags;

	/** Used to modify bot.iofb_fuelMgr_lockedTemplate at runtime
	 * Originally intended for FuelMixingEngine I/O, but it could be used for anything...
	 */
	[System.NonSerialized] public ElementTemplate fme_lockedTemplate;

	/// <summary>
	/// The fme_lockedTemplate override applies only to FuelMgrInput. It replaces the caller's
	/// fixedElementTemplate before anything else reads it, so the button lock,
	/// lastFixedElementTemplate and the fuel-input icon all follow the locked template.
	/// </summary>
	public void updatePanelIOFB(ushort elementTemplateIdx, bool isInput, ElementTemplate fixedElementTemplate, BuildableObjectTemplate.IOFluidBoxData.IOFBType iofbType)
	{
		if (iofbType == BuildableObjectTemplate.IOFluidBoxData.IOFBType.FuelMgrInput)
		{
			if (fme_lockedTemplate != null)
			{
				fixedElementTemplate = fme_lockedTemplate;
			}
		}
		// The button is optional. When present, it is disabled with a "cannot be changed" message
		// whenever a fixed template exists after the override, and enabled otherwise.
		if (this.interactableSingleButton != null)
		{
			if (fixedElementTemplate != null)
			{
				this.interactableSingleButton.disableInteractibility(PoMgr._po("FBF_CANNOT_BE_CHANGED", "Cannot be changed."));
			}
			else
			{
				this.interactableSingleButton.enableInteractibility();
			}
		}
		if (isInput)
		{
			this.spriteRenderer_iconIO.sprite = ResourceDB.resourceLinker.sprite_input;
		}
		else
		{
			this.spriteRenderer_iconIO.sprite = ResourceDB.resourceLinker.sprite_output;
		}
		this.lastSetIsInput = isInput;
		this.lastFixedElementTemplate = fixedElementTemplate;
		// Only the Generic branch touches lastSetElementTemplate; the FuelMgr branches leave it as
		// it was. Both early returns in this branch also skip the lastSetIofbType update at the
		// end.
		if (iofbType == BuildableObjectTemplate.IOFluidBoxData.IOFBType.Generic)
		{
			if (elementTemplateIdx == ushort.MaxValue)
			{
				this.spriteRenderer_iconTemplate.sprite = ResourceDB.resourceLinker.sprite_noFilterSet256;
				this.spriteRenderer_iconTemplate.color = ResourceDB.resourceLinker.color_red;
				this.lastSetElementTemplate = null;
				return;
			}

			ElementTemplate fromRunningIdx = GameRoot.RunningIdxTable_elementTemplates_all.getDataByRunningIdx(elementTemplateIdx);
			// An unknown index logs an error and returns. The template icon and
			// lastSetElementTemplate keep their values from the previous call.
			if (fromRunningIdx == null)
			{
				Debug.LogError("IOFluidBoxFilterControlPanel.updatePanelIOFB: invalid elementTemplate!");
				return;
			}
			this.spriteRenderer_iconTemplate.sprite = fromRunningIdx.icon_256;
			this.spriteRenderer_iconTemplate.color = Color.white;
			this.lastSetElementTemplate = fromRunningIdx;
		}
		else if (iofbType == BuildableObjectTemplate.IOFluidBoxData.IOFBType.FuelMgrInput)
		{
			if (fixedElementTemplate != null)
			{
				this.spriteRenderer_iconTemplate.sprite = fixedElementTemplate.icon_256;
				this.spriteRenderer_iconTemplate.color = Color.white;
			}
			else
			{
				this.spriteRenderer_iconTemplate.sprite = ResourceDB.resourceLinker.icon_iofbFuelMgr_input_256;
				this.spriteRenderer_iconTemplate.color = Color.white;
			}
		}
		else if (iofbType == BuildableObjectTemplate.IOFluidBoxData.IOFBType.FuelMgrOutput)
		{
			this.spriteRenderer_iconTemplate.sprite = ResourceDB.resourceLinker.icon_iofbFuelMgr_output_256;
			this.spriteRenderer_iconTemplate.color = Color.white;
		}
		this.lastSetIofbType = iofbType;
	}

	/// <summary>
	/// Sets isRegularFluidBoxPanel and never clears it. Unlike the Generic branch of
	/// updatePanelIOFB, the "no filter" sprite here is tinted white rather than red.
	/// </summary>
	public void updatePanelRegularFluidBox(ushort elementTemplateIdx)
	{
		this.isRegularFluidBoxPanel = true;
		this.spriteRenderer_iconIO.sprite = ResourceDB.resourceLinker.sprite_input_output_both;

		if (elementTemplateIdx == ushort.MaxValue)
		{
			this.spriteRenderer_iconTemplate.sprite = ResourceDB.resourceLinker.sprite_noFilterSet256;
			this.spriteRenderer_iconTemplate.color = Color.white;
			this.lastSetElementTemplate = null;
			return;
		}

		ElementTemplate fromRunningIdx = GameRoot.RunningIdxTable_elementTemplates_all.getDataByRunningIdx(elementTemplateIdx);
		if (fromRunningIdx == null)
		{
			Debug.LogError("IOFluidBoxFilterControlPanel.updatePanelRegularFluidBox: invalid elementTemplate!");
			return;
		}
		this.spriteRenderer_iconTemplate.sprite = fromRunningIdx.icon_256;
		this.spriteRenderer_iconTemplate.color = Color.white;
		this.lastSetElementTemplate = fromRunningIdx;
	}
}
