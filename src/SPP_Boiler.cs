/*
 * Shows a boiler's fixed input, output and energy figures, which init writes once from the
 * template, and refreshes its two elemental slots and its fuel managers on each poll. init decides
 * from template flags which fuel managers exist, and updatePanel refreshes only those. The
 * inventory and quick-insert buttons are shown when either manager exists, and they act on this
 * entity.
 */
using RENMETIX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SPP_Boiler: ScreenPanelProfile_Native
{
    
    public UIText uiText_status;
    public ScreenPanel_ItemSlotElemental elementalSlot_iofb;
    public ScreenPanel_ItemSlotElemental elementalSlot_fb;

    public SP_FuelMgrSolid fuelMgrSolid;
    public SP_FuelMgrElemental fuelMgrElemental;

    public Button uiButton_manageInventory;
    public Button uiButton_quickInsert;

    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);

        if (this.relatedBOT.hasFuelManagerSolid)
        {
            this.fuelMgrSolid.gameObject.SetActive(true);
            this.fuelMgrSolid.init(this.uiButton_manageInventory);
        }
        else
        {
            this.fuelMgrSolid.gameObject.SetActive(false);
        }

        if (this.relatedBOT.hasFuelManagerElemental)
        {
            this.fuelMgrElemental.gameObject.SetActive(true);
            this.fuelMgrElemental.init(
                null,
                relatedBOT,
                this.relatedBOT.fme_hasResidualSupport
                );
        }
        else
        {
            this.fuelMgrElemental.gameObject.SetActive(false);
        }

        // Both buttons depend on either fuel manager being present, solid or elemental.
        this.uiButton_manageInventory.gameObject.SetActive(
                this.relatedBOT.hasFuelManagerSolid || this.relatedBOT.hasFuelManagerElemental
                );
        this.uiButton_quickInsert.gameObject.SetActive(
            this.relatedBOT.hasFuelManagerSolid || this.relatedBOT.hasFuelManagerElemental
            );

        ElementTemplate inputET = ItemTemplateManager.getElementTemplate(relatedBOT.boiler_elementTemplateIdentifier_source);
        ElementTemplate outputET = ItemTemplateManager.getElementTemplate(relatedBOT.boiler_elementTemplateIdentifier_output);

        // The input and output rates come straight from the template as per-second values. Energy
        // per tick times 60 gives the per-second requirement.
        this.uiText_status.setText(PoMgr._po("SPP_BOILER_STATUS", "Input: {0}/s {1}\nOutput: {2}/s {3}\n\nEnergy/Fuel requirement: {4}/s",
            relatedBOT.boiler_consumptionPerSecond.toLiter(2, 1, 0, true),
            inputET.name,
            relatedBOT.boiler_outputPerSecond.toLiter(2, 1, 0, true),
            outputET.name,
            (relatedBOT.boiler_energyConsumption_kjPerTick_fpm * 60L).toKiloJoule(0, 2, true)
            ));
    }

    public override void updatePanel()
    {
        BoilerPollingUpdateData queryData = new BoilerPollingUpdateData();
        // A failed query skips the whole refresh.
        if (BoilerGO.boilerEntity_queryPollingData(relatedEntityId, ref queryData) == IOBool.iofalse)
            return;


        //generic
        refreshGenericScreenPanelData(queryData.genericData);

        //custom
        elementalSlot_fb    .slotUpdateNative(queryData.fbData,     0);
        elementalSlot_iofb  .slotUpdateNative(queryData.iofbData,   0);

        //fme
        if (this.relatedBOT.hasFuelManagerSolid)
        {
            // Guarded by the same template flags that init used, so hidden managers are never
            // refreshed.
            this.fuelMgrSolid.resfreshPanel(queryData.fuelMgrSolidData, this.uiButton_manageInventory);
        }

        if (this.relatedBOT.hasFuelManagerElemental)
        {
            this.fuelMgrElemental.resfreshPanel(queryData.fuelMgrElementalData, this.uiButton_manageInventory);
        }
    }

    public void onClick_quickInsert()
    {
        // The insert runs through a lockstep event that carries the client character and this
        // entity id.
        GameRoot.addLockstepEvent(     
            new ItemQuickInsertEntityEvent(
                GameRoot.getClientCharacter(),
                this.relatedEntityId));
    }

    public void onClick_manageInventory()
    {
        InventoryFrame.viewItemBufferModule(this.relatedEntityId);
    }
}
