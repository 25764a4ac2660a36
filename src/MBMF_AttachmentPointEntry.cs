/*
 * Builds the UI row for one attachment point of a modular-building data node. initAsIsEmpty stores
 * the node and the point index, then adds one button for each connection option listed on the
 * node's template for that point. Each button passes its option index through
 * onClick_isEmpty_attachModule to ModularBuildingManagerFrame. attachmentPointModificationCB reads
 * the stored node and index, so it must run after initAsIsEmpty. It switches between the empty and
 * connected views and generates the sub-module entry when the point is occupied.
 */
using UnityEngine;

public class MBMF_AttachmentPointEntry : MonoBehaviour
{
    public GameObject container_isEmpty;
    public GameObject container_hasConnection;
    public UIText uiText_description;
    public GameObject container_isEmpty_uiButtons;
    public GameObject container_hasConnection_subModuleContainer; // Contains Sub-Module UIE

    private MBMFData_BuildingNode parentDataNode;
    /// <summary>
    /// The same index selects the template's modularBuildingConnectionNodes entry and the
    /// parentDataNode.attachmentPoints slot for this point.
    /// </summary>
    private int attachmentPointIdx;

    public void initAsIsEmpty(MBMFData_BuildingNode parentDataNode, int attachmentPointIdx)
    {
        this.parentDataNode = parentDataNode;
        this.attachmentPointIdx = attachmentPointIdx;

        uiText_description.setText("AttachmentPoint (" + attachmentPointIdx + ")");

        // Counts buttons in nodeData order, so button n attaches option n.
        int idx = 0;
        BuildableObjectTemplate bot;
        UIButton btn;
        foreach (BuildableObjectTemplate.ModularBuildingConnectionNodeData connectionNodeData in parentDataNode.bot.modularBuildingConnectionNodes[attachmentPointIdx].nodeData)
        {
            bot = ItemTemplateManager.getBuildableObjectTemplate(connectionNodeData.botId);
            btn = Instantiate(ResourceDB.ui_button, container_isEmpty_uiButtons.transform, false).GetComponent<UIButton>();
            btn.tmp_text.SetText("Attach: " + bot.modularBuildingModule_descriptionName);
            int capturedIdx = idx; // Prevent closure-capturing of our idx variable
            btn.button.onClick.AddListener(() => onClick_isEmpty_attachModule(capturedIdx));

            ++idx;
        }

        // Every row starts in the empty view; an occupied point is switched over later by
        // attachmentPointModificationCB.
        container_isEmpty.gameObject.SetActive(true);
        container_hasConnection.gameObject.SetActive(false);
    }

    public void attachmentPointModificationCB()
    {
        // Create UIE for sub-module if there is one
        if (parentDataNode.attachmentPoints[attachmentPointIdx] != null)
        {
            // The generated entry is parented under the connected container, so it only shows
            // while that container is active.
            parentDataNode.attachmentPoints[attachmentPointIdx].generateUIEntry(ResourceDB.ui_modularBuildingManagerFrame_moduleEntry, container_hasConnection_subModuleContainer.transform);

            container_isEmpty.gameObject.SetActive(false);
            container_hasConnection.gameObject.SetActive(true);
        }
        else
        {
            container_isEmpty.gameObject.SetActive(true);
            container_hasConnection.gameObject.SetActive(false);
        }
    }

    public void onClick_isEmpty_attachModule(int nodeIdx)
    {
        // nodeIdx is the position in nodeData that was captured when the button was built.
        ModularBuildingManagerFrame.moduleAttachmentCB(parentDataNode, attachmentPointIdx, nodeIdx);
    }

    public void onClick_deleteSubModule()
    {
        ModularBuildingManagerFrame.moduleDeletionCB(parentDataNode, attachmentPointIdx);
    }
}
