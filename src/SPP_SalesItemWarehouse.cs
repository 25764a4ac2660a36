/*
 * Drives the screen panel of an item sales warehouse in the same way as the currency warehouse
 * panel. Each poll refreshes the panel buttons, switches containers and the inventory button when
 * the configured template id changes, rewrites the status when the reserved-area flag changes, and
 * always redraws the content slot. The click handlers open configuration and inventory for this
 * entity.
 */
using UnityEngine;
using UnityEngine.UI;

public class SPP_SalesItemWarehouse : ScreenPanelProfile_Native
{
    public GameObject container_hasItemTemplate;
    public GameObject container_hasNoItemTemplate;
    public ScreenPanel_ItemSlot itemSlot_content;

    public Button uiButton_manageInventory;
    public UIText uiText_status_configured;

    /// <summary>
    /// Caches start at their maximum so the first successful poll is always treated as a change.
    /// </summary>
    private ulong _cache_lastSetItemTemplate = ulong.MaxValue;
    private byte _cache_hasReservedArea = 255;

    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);
    }

    public override void updatePanel()
    {
        ////////////////////////
        ////GET POLLING DATA///
        //////////////////////
        SalesItemWarehousePollingUpdateData t_data = new SalesItemWarehousePollingUpdateData();
        // When the native query fails, nothing in the panel is touched for this poll.
        if (SalesItemWarehouseGO.salesItemWarehouseEntity_queryPollingData(relatedEntityId, ref t_data) == IOBool.iofalse) return;

        ////////////////////////////////////////////////////////////
        ////PANEL BUTTONS: REFRESH DATA WITH GENERIC SCREEN PANEL///
        //////////////////////////////////////////////////////////
        refreshGenericScreenPanelData(t_data.genericData);

        /////////////////////////////
        ////CHECK: ITEM TEMPLATE///
        ///////////////////////////
        if (_cache_lastSetItemTemplate != t_data.configuredItemTemplateId)
        {
            // A template id of 0 means unconfigured: the matching container shows and the
            // manage-inventory button is disabled.
            container_hasItemTemplate.gameObject.SetActive(t_data.configuredItemTemplateId != 0);
            container_hasNoItemTemplate.gameObject.SetActive(t_data.configuredItemTemplateId == 0);
            uiButton_manageInventory.interactable = t_data.configuredItemTemplateId != 0;

            _cache_lastSetItemTemplate = t_data.configuredItemTemplateId; //cache data
        }

        /////////////////////////////
        ////CHECK: RESERVED AREA///
        ///////////////////////////
        if (_cache_hasReservedArea != t_data.hasReservedArea)
        {
            // Only a value of 1 counts as a free take-off and landing area; anything else shows
            // the blocked message.
            if (t_data.hasReservedArea == 1)
            {
                uiText_status_configured.setText(PoMgr._po("SPP_WH_STATUS_OPERATIONAL", "Warehouse is operational."));
            }
            else
            {
                uiText_status_configured.setText(PoMgr._po("SPP_WH_STATUS_NO_RA", "Take off and landing paths above warehouse are blocked. The full area up to the sky needs to be empty."));
            }

            _cache_hasReservedArea = t_data.hasReservedArea; //cache data
        }

        //////////////////////
        ////STORAGE STATUS///
        ////////////////////
        itemSlot_content.slotUpdateNative(t_data.itemBuffer_content, 0, false, BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.None);
    }

    public void onClick_configure()
    {
        // Uses the same configuration frame as the currency warehouse, keyed by this entity id.
        SalesWarehouseConfigFrame.showFrame(relatedEntityId);
    }

    public void onClick_manageInventory()
    {
        InventoryFrame.viewItemBufferModule(relatedEntityId);
    }
}
