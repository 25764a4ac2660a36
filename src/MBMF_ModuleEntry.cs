/*
 * Builds the UI entry for one module of a modular building: a title plus one attachment-point row
 * for each connection node on the module's template. Rows are kept in an array indexed like those
 * connection nodes, so attachmentPointModificationCB(i) forwards a change at point i to the
 * matching row.
 */
using UnityEngine;

public class MBMF_ModuleEntry : MonoBehaviour
{
    public UIText uiText_description;
    public GameObject container_attachmentPoints;

    private MBMFData_BuildingNode dataNode;
    private MBMF_AttachmentPointEntry[] uiAttachmentPointEntries;

    public void initForBOT(BuildableObjectTemplate bot, MBMFData_BuildingNode dataNode)
    {
        this.dataNode = dataNode;

        // Base modules take their title from the passed template's name override or parent item
        // name; every other type uses its module description name.
        if (dataNode.bot.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Base)
        {
            // Base-Module doesn't have a description so we use the BOT name or its base parent name
            uiText_description.setText(bot.hasNameOverride ? bot.nameOverride : bot.parentItemTemplate.name);

        }
        else
        {
            uiText_description.setText(bot.modularBuildingModule_descriptionName);
        }

        // The array length equals the number of connection nodes, so each valid attachment point
        // index has a row, and an index outside that range throws when a change is forwarded.
        uiAttachmentPointEntries = new MBMF_AttachmentPointEntry[dataNode.bot.modularBuildingConnectionNodes.Length];

        int i = 0;
        foreach (BuildableObjectTemplate.ModularBuildingConnectionNode connectionNode in dataNode.bot.modularBuildingConnectionNodes)
        {
            uiAttachmentPointEntries[i] = Instantiate(ResourceDB.ui_modularBuildingManagerFrame_attachmentPointEntry, container_attachmentPoints.transform, false).GetComponent<MBMF_AttachmentPointEntry>();
            // Every entry is initialized; points that are already occupied are then
            // filled by attachmentPointModificationCB on that entry.
            uiAttachmentPointEntries[i].initAsIsEmpty(dataNode, i);
            // attachmentPoints is read at the same index i as the connection node it belongs to.
            if (dataNode.attachmentPoints[i] != null)
            {
                uiAttachmentPointEntries[i].attachmentPointModificationCB();
            }

            ++i;
        }
    }

    public void attachmentPointModificationCB(int attachmentPointIdx)
    {
        uiAttachmentPointEntries[attachmentPointIdx].attachmentPointModificationCB();
    }
}
