/*
 * A clickable marker for one free attachment slot on a modular building preview. Setup places it
 * at the slot's preview position in the building's frame and then moves it under the building's
 * parent. Clicking it opens a context menu that lists every module the slot accepts, and choosing
 * one forwards the slot and the choice to ModularBuildingManagerFrame.
 */
using UnityEngine;

public class ModularBuildingAttachmentPointPreview : ModularBuildingPreviewBase
{
	private ModularBuildingPreview      buildingPreview;

	public void Setup(ModularBuildingPreview building_preview, MBMFData_BuildingNode buildingNode, int attatchment_index)
	{
		base.name = building_preview.name + " attachment [" + attatchment_index + "]";

		// Parented temporarily so that localPosition below is expressed in the building preview's
		// space.
		base.transform.SetParent(building_preview.transform);

		buildingPreview   = building_preview;
		attatchmentIndex  = attatchment_index;

		Vector3 attachmentPosLocal  = BuildableEntity.getWorldPositionByLocalOffset(buildingNode.bot, buildingNode.aabb, buildingNode.bot.modularBuildingConnectionNodes[attatchment_index].attachmentPointPreviewPosition, buildingNode.buildOrientationY, Quaternion.identity);
        // Subtracts half the template footprint in x and z and the box's bottom y0, matching the
        // centering that the building preview applies to itself.
        Vector3 centerOffset        = new Vector3(buildingNode.bot.size.x / 2.0f, buildingNode.aabb.y0, buildingNode.bot.size.z / 2.0f) * (-1.0f);
		base.transform.localPosition = attachmentPosLocal + centerOffset;
		base.transform.localRotation = Quaternion.identity;

		// SetParent keeps world position by default, so the marker stays where it was placed while
		// no longer being a child of the building preview.
		base.transform.SetParent(building_preview.transform.parent);
    }


    public override void onClickablePreviewClicked()
	{
		RightClickContextMenu.Clear();

		int item_index= 0;

		RightClickContextMenu.AddLabel(PoMgr._po("MODULAR_BUILDING_PREVIEW_ATTACH_STRING", "Attach:"));

		/* List available attach-ables */
		BuildableObjectTemplate.ModularBuildingConnectionNodeData[] nodeData = buildingPreview.buildingNode.bot.modularBuildingConnectionNodes[attatchmentIndex].nodeData;
		for(int n=0; n<nodeData.Length; n++)
		{
			BuildableObjectTemplate bot = ItemTemplateManager.getBuildableObjectTemplate(nodeData[n].botId);

            int temp = item_index;
            // Each item's data is its index in nodeData, which onAttachModuleCallback receives as
            // attach_id.
            RightClickContextMenu.AddItem(bot.modularBuildingModule_descriptionName, onAttachModuleCallback, temp);
            item_index++;
		}

		RightClickContextMenu.PresentContextMenu(this.gameObject, onCloseContextMenu);

		_onClickablePreviewClicked();
	}

    public override bool getInteractable()
    {
        return true;
    }

	public void onAttachModuleCallback(object data)
	{
		// Unboxes the int that AddItem was given as the item's data.
		int attach_id       = (int)data;

		ModularBuildingManagerFrame.moduleAttachmentCB(buildingPreview.buildingNode, attatchmentIndex, attach_id);

        if (ModularBuildingManagerFrame.CurrentlySelectedPreviewObject == this)
        {
            ModularBuildingManagerFrame.CurrentlySelectedPreviewObject = null;
        }
    }

	private void _deleteModule()
	{
		ModularBuildingManagerFrame.moduleDeletionCB(buildingPreview.buildingNode, attatchmentIndex);
	}

	public override Color getDefaultTintColor()
	{
		return new Color(0.6132076f, 0 , 0, 1);
	}

    public override void SetTint(Color c)
    {

		// The emission swatch is a fixed translucent red, whatever colour c is.
		Color emission_color		= Color.red;
		emission_color.a			= 0.3882353f;

		Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>();

		foreach (Renderer mr in renderers)
		{
			// Renderer.material returns a per-renderer material instance, so the tint does not
			// change other objects that share the material asset.
			mr.material.SetColor("_WireframeColour", c);
			mr.material.SetColor("_EmissionSwatch", emission_color);
		}
	}
}
