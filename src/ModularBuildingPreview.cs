/*
 * Places and tracks one module of a modular building in the preview and keeps a link to its
 * MBMFData_BuildingNode. Setup works out the node's orientation and bounding box, either from its
 * own template for the root or from the parent's connection data for a child, then positions
 * itself and creates a marker for each unoccupied attachment slot. When a child finishes Setup it
 * calls OnPreviewAttached on its parent's preview, which removes the parent's marker for that
 * slot; OnDeleteAttachedModule creates one again. The context menu offers Remove only for modules
 * that have a parent.
 */
using UnityEngine;

public class ModularBuildingPreview : ModularBuildingPreviewBase
{
    [System.NonSerialized]
    public MBMFData_BuildingNode buildingNode;      // Keep reference to the actual building node, so we can do number crunching work based off of data other than what's rendered
    public enum eState
    {
        BUILT = 0,
        BUILDING,
        REMOVED,
    }

    [System.NonSerialized]
    public MBMFData_BuildingNode parentNode;

    /// <summary>
    /// One entry per attachment slot of the node; an entry is null where the slot is occupied or
    /// its marker was removed.
    /// </summary>
    private ModularBuildingAttachmentPointPreview[] attachmentPointPreviews;

    private eState buildingState;

    public void Setup(MBMFData_BuildingNode building_node, MBMFData_BuildingNode parent_node, int attatchment_index, eState building_state, Vector3 globalOffsetToCenterBuilding)
	{
		this.buildingNode           = building_node;
		this.parentNode             = parent_node;
		this.attatchmentIndex       = attatchment_index;
		this.buildingState          = building_state;


		SetupRendering(building_state);
        
		if(parentNode == null)
		{
            // The root is always laid out facing xPos with its box at the origin, and the offset
            // centers its footprint on x and z; a 4 x 2 x 6 template gives (-2, 0, -3).
            buildingNode.buildOrientationY = BuildingManager.BuildOrientation.xPos;
            buildingNode.aabb = new AABB3D(0, 0, 0, buildingNode.bot.size.x, buildingNode.bot.size.y, buildingNode.bot.size.z);
            globalOffsetToCenterBuilding = new Vector3(buildingNode.bot.size.x / 2f, 0, buildingNode.bot.size.z / 2f) * -1;
            // Stored on the node, and the same offset is used below to position this preview.
            buildingNode.globalBaseOffset = globalOffsetToCenterBuilding;
        }
		else
		{
			/* Orientation. */
			uint j = 0;
			// Finds where this node's template sits among the options of the parent's slot; that
			// index selects the offset and orientation data.
			foreach(BuildableObjectTemplate.ModularBuildingConnectionNodeData cnd in parentNode.bot.modularBuildingConnectionNodes[attatchmentIndex].nodeData)
			{
				if(cnd.botId == buildingNode.botId)
				{
					break;
				}
				j++;
			}
			BuildableObjectTemplate.OffsetAndOrientationData offsetData = parentNode.bot.modularBuildingConnectionNodes[attatchmentIndex].nodeData[j].positionData;
			Vector3Int worldPos                                         = BuildableEntity.getWorldPositionByLocalOffset(parentNode.bot, parentNode.aabb, offsetData.offset, parentNode.buildOrientationY, Quaternion.identity);
			// Orientations wrap in four 90° steps: a parent at 3 with a relative orientation of 2
			// gives (3 + 2) % 4 = 1.
			buildingNode.buildOrientationY                              = (BuildingManager.BuildOrientation)(((int)parent_node.buildOrientationY + (int)offsetData.orientation) % 4); /* Total parent buildOrientationY to figure out the building orientation of child. */

			/* Size. */
            int dx, dy, dz;
            // Gets the template's box extents for this orientation, so the box covers the
            // footprint as it is turned.
            BuildingManager.getWidthFromOrientation(buildingNode.bot, buildingNode.buildOrientationY, out dx, out dy, out dz);
            buildingNode.aabb = new AABB3D(worldPos.x, worldPos.y, worldPos.z, dx, dy, dz);
        }

		/* Center the preview */
        Vector3 centerOffset = buildingNode.aabb.getCenter();
        // Uses the box's floor rather than its middle for y, so the model stands on its base.
        centerOffset.y = buildingNode.aabb.y0;
        base.transform.localPosition = centerOffset + globalOffsetToCenterBuilding;
        // Each orientation step turns the model 90° about y.
        base.transform.localRotation = Quaternion.Euler(0f, (uint)buildingNode.buildOrientationY * 90f, 0);

        // Adds this module's box to the frame's running size for the whole preview.
        ModularBuildingManagerFrame.addToPreviewBuildingTotalSize(buildingNode.aabb, globalOffsetToCenterBuilding);

        // Removes the markers from any earlier Setup before the array is recreated.
        ClearAttachmentPointPreviews();

		/* Attachment points */
		attachmentPointPreviews = new ModularBuildingAttachmentPointPreview[building_node.attachmentPoints.Length];
		for(int i = 0; i < attachmentPointPreviews.Length; i++)
		{
			AddAttachmentPointPreview(i);
		}

        /* Let parent know it has been attached  */
        if (this.parentNode != null && parentNode.mb_preview)
        {
            // Runs after this node's own layout is done, so the parent drops its marker for the
            // slot that is now filled.
            parentNode.mb_preview.OnPreviewAttached(this, this.attatchmentIndex);
		}
	}

	public void OnDeleteAttachedModule(int attachment_index)
	{
		// Creates a marker only if the node's slot reads null at this point; otherwise the entry
		// is set to null.
		AddAttachmentPointPreview(attachment_index);
	}

	public void OnPreviewAttached(ModularBuildingPreview attachment_preview, int attatchment_index)
	{
		// Indexes out of range and an array that has not been built yet are ignored.
		if(this.attachmentPointPreviews != null && attatchment_index >= 0 && attatchment_index < this.attachmentPointPreviews.Length)
		{
			ModularBuildingAttachmentPointPreview attachment_point_preview = attachmentPointPreviews[attatchment_index];
			if(attachment_point_preview != null)
			{
				GameObject.Destroy(attachment_point_preview.gameObject);
				attachmentPointPreviews[attatchment_index] = null;
			}
		}
	}

    private void AddAttachmentPointPreview(int attachment_index)
    {
        bool attachment_point_occupied = (buildingNode.attachmentPoints[attachment_index] != null);
        if(!attachment_point_occupied)
		{
			// Created as a root object; its own Setup reparents it.
			ModularBuildingAttachmentPointPreview attachmentPointPreview = GameObject.Instantiate(ResourceDB.resourceLinker.modularBuildingAttachmentPointPreviewTemplate);
            attachmentPointPreview.Setup(this, buildingNode, attachment_index);

			attachmentPointPreviews[attachment_index] = attachmentPointPreview;
        }
		else
		{
			attachmentPointPreviews[attachment_index] = null;
		}
    }

    void SetupRendering(eState building_state)
    {
        // Every material on every child mesh renderer gets the wireframe shader, but only when one
        // is configured.
        MeshRenderer[] meshRenderers = base.gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mr in meshRenderers)
        {
            foreach (Material material in mr.materials)
            {
                /* Modular building preview wireframe used to determine if a building is able to be built. */
                if (ResourceDB.resourceLinker.wireframePreviewShader)
                    material.shader = ResourceDB.resourceLinker.wireframePreviewShader;

            }
        }
    }
    private void ClearAttachmentPointPreviews()
    {
        if (attachmentPointPreviews != null)
        {
            for (int i = 0; i < attachmentPointPreviews.Length; i++)
            {
                if (attachmentPointPreviews[i])
                {
                    Debug.Log("ClearAttachmentPointPreviews preview attachment point.");
                    GameObject.Destroy(attachmentPointPreviews[i].gameObject);
                }
            }
        }
        attachmentPointPreviews = null;
    }

    public override void onClickablePreviewClicked()
    {
        RightClickContextMenu.Clear();

        if (getInteractable())
        {
            RightClickContextMenu.AddLabel(buildingNode.bot.modularBuildingModule_descriptionName);

            RightClickContextMenu.AddItem("Remove", RemoveCallback, 0);

            RightClickContextMenu.PresentContextMenu(this.gameObject, onCloseContextMenu);
        }

        _onClickablePreviewClicked();
    }
    public override Color getDefaultTintColor()
    {
        return Color.clear;
    }
    public override bool getInteractable()
    {
        // Only modules with a parent can be selected or removed, so the root building cannot be
        // taken off through this menu.
        return parentNode != null;
    }
    public void RemoveCallback(object data)
    {
        if (data != null)
        {
            // Deletion is requested on the parent node for this module's slot, the same node and
            // slot pair the parent's marker uses.
            ModularBuildingManagerFrame.moduleDeletionCB(parentNode, this.attatchmentIndex);
        }

        if (ModularBuildingManagerFrame.CurrentlySelectedPreviewObject == this)
        {
            ModularBuildingManagerFrame.CurrentlySelectedPreviewObject = null;
        }
    }

	public void OnDestroy()
	{
		// The markers live under this preview's parent, not under this object, so they would not
		// be destroyed along with it otherwise.
		foreach(ModularBuildingAttachmentPointPreview attachmentPointPreview in this.attachmentPointPreviews)
		{
			if(attachmentPointPreview != null)
			{
				GameObject.Destroy(attachmentPointPreview.gameObject);
			}
		}
	}
	public override void SetTint(Color c)
    {

        Color emission_color = c;
        // Emission uses the same colour at half its alpha; the default clear tint gives alpha 0
        // for both.
        emission_color.a *= 0.5f;

        Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>();

        foreach (Renderer mr in renderers)
        {
            foreach(Material material in mr.materials)
            {
                material.SetColor("_WireframeColour", c);
                material.SetColor("_EmissionSwatch", emission_color);
            }
        }
    }
}
