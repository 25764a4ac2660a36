/*
 * Drives the screen panel of a dissolver, which destroys either inserted items or liquids and
 * gases depending on relatedBOT.dissolver_isElemental. init uses that flag to pick which slot and
 * status text to show, and activates only the fuel managers the object type declares. updatePanel
 * then polls native data, returns if that fails, and feeds the matching slot. It sets the progress
 * bar on every poll and rewrites the progress label only when the last destroyed index changes.
 * Fuel manager panels are refreshed under the same flags used in init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SPP_Dissolver : ScreenPanelProfile_Native
{
    public GameObject inventoryHeader;
    public ScreenPanel_ItemSlotElemental elementalSlot;
    public ScreenPanel_ItemSlot itemSlot;

    public Image uiImage_progressBar;
    public UIText uiText_progressBar;
    public UIText uiText_statusText;

    public SP_FuelMgrSolid fuelMgr_solid;
    public SP_FuelMgrElemental fuelMgr_elemental;

    /// <summary>
    /// Starts at uint.MaxValue, which differs from the UInt16.MaxValue waiting marker, so the first
    /// poll writes the label even when the machine is waiting.
    /// </summary>
    uint _cache_lastDestroyedId = uint.MaxValue;

    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);

        // Ensure correct slot is active.
        if (relatedBOT.dissolver_isElemental)
        {
            inventoryHeader.SetActive(false);
            elementalSlot.gameObject.SetActive(true);
            itemSlot.gameObject.SetActive(false);
            uiText_statusText.setText(PoMgr._po("DISSOLVER_STATUS_TXT_ELEMENTAL", "Machine will destroy any available liquid or gas at a rate of {0} per second.", (relatedBOT.dissolver_elementalConsumptionPerSecond).toLiter(2, 1, 0, true)));
        }
        else
        {
            inventoryHeader.SetActive(true);
            elementalSlot.gameObject.SetActive(false);
            itemSlot.gameObject.SetActive(true);
            // _pop picks singular or plural from the integer part of the fixed-point value divided
            // by 10000: 15000 gives 1 and the singular form, 25000 gives 2 and the plural; the
            // displayed number comes from toFPM(2).
            uiText_statusText.setText(PoMgr._pop("DISSOLVER_STATUS_TXT_SOLID", "Machine will destroy any inserted item, requiring {0} second per item.", "Machine will destroy any inserted item, requiring {0} seconds per item.", relatedBOT.dissolver_solidsPerSecond_fpm / 10000L, relatedBOT.dissolver_solidsPerSecond_fpm.toFPM(2)));
        }

        // Init fuel managers
        fuelMgr_solid.gameObject.SetActive(relatedBOT.hasFuelManagerSolid);
        fuelMgr_elemental.gameObject.SetActive(relatedBOT.hasFuelManagerElemental);
        if (relatedBOT.hasFuelManagerSolid)
        {
            // Fuel managers are initialised only when the object type has them; updatePanel
            // refreshes them under the same flags.
            fuelMgr_solid.init(null);
        }

        if (relatedBOT.hasFuelManagerElemental)
        {
            fuelMgr_elemental.init(null, relatedBOT, relatedBOT.fme_hasResidualSupport);
        }
    }

    public override void updatePanel()
    {
        DissolverPollingUpdateData pollingData = new DissolverPollingUpdateData();
        if (DissolverGO.dissolverEntity_queryPollingData(relatedEntityId, ref pollingData) == IOBool.iofalse)
        {
            return;
        }

        refreshGenericScreenPanelData(pollingData.genericData);

        if (relatedBOT.dissolver_isElemental)
        {
            // Only the slot made active in init is updated, chosen by the same isElemental flag.
            elementalSlot.slotUpdateNative(pollingData.iofbData, 0d);
        }
        else
        {
            itemSlot.slotUpdateNative(pollingData.ibData, 0d);
        }

        // Service data.
        uiImage_progressBar.fillAmount = pollingData.uiProgress;

        if (_cache_lastDestroyedId != pollingData.lastDestroyedIdx)
        {
            if (relatedBOT.dissolver_isElemental)
            {
                // UInt16.MaxValue means nothing is being dissolved; any other value is a running
                // index looked up in the element template table here and in the item template
                // table below.
                if (pollingData.lastDestroyedIdx == UInt16.MaxValue)
                    uiText_progressBar.setText(PoMgr._po("SPP_DISSOLVER_WAITING", "WAITING..."));
                else
                    uiText_progressBar.setText(PoMgr._po("SPP_DISSOLVER_DISSOLVING", "DISSOLVING {0}...", GameRoot.RunningIdxTable_elementTemplates_all.getDataByRunningIdx(pollingData.lastDestroyedIdx).name));
            }
            else
            {
                if (pollingData.lastDestroyedIdx == UInt16.MaxValue)
                    uiText_progressBar.setText(PoMgr._po("SPP_DISSOLVER_WAITING", "WAITING..."));
                else
                    uiText_progressBar.setText(PoMgr._po("SPP_DISSOLVER_DISSOLVING", "DISSOLVING {0}...", GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(pollingData.lastDestroyedIdx).name));
            }

            _cache_lastDestroyedId = pollingData.lastDestroyedIdx;
        }

        if (relatedBOT.hasFuelManagerSolid)
        {
            fuelMgr_solid.resfreshPanel(pollingData.fuelSolidData, null);
        }

        if (relatedBOT.hasFuelManagerElemental)
        {
            fuelMgr_elemental.resfreshPanel(pollingData.fuelElementalData, null);
        }
    }

    public void onClick_manageInventory()
    {
        InventoryFrame.viewItemBufferModule(relatedEntityId);
    }
}
