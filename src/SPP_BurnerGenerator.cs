/*
 * Shows a burner generator's output figures and fuel managers. init shows only the fuel managers
 * the template provides, and shows the inventory and quick-insert buttons only when a solid
 * manager exists. updatePanel rebuilds the output text only when the distributed power in the poll
 * changes, and refreshes the existing fuel managers on every successful poll.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SPP_BurnerGenerator : ScreenPanelProfile_Native
{
    public UIText uiText_data;

    public SP_FuelMgrSolid fuelMgrSolid;
    public SP_FuelMgrElemental fuelMgrElemental;

    public Button uiButton_manageInventory;
    public Button uiButton_quickInsert;

    /// <summary>
    /// Starts at long.MaxValue so the first successful poll builds the text.
    /// </summary>
    private long _cache_distributedPowerPerTick = long.MaxValue;

    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);

        this.fuelMgrSolid.gameObject.SetActive(this.relatedBOT.hasFuelManagerSolid);
        if (this.relatedBOT.hasFuelManagerSolid)
        {
            this.fuelMgrSolid.init(this.uiButton_manageInventory);
        }

        this.fuelMgrElemental.gameObject.SetActive(this.relatedBOT.hasFuelManagerElemental);
        if(this.relatedBOT.hasFuelManagerElemental)
        {
            this.fuelMgrElemental.init(
                null,
                relatedBOT,
                relatedBOT.fme_hasResidualSupport
                );
        }

        this.uiButton_manageInventory.gameObject.SetActive(this.relatedBOT.hasFuelManagerSolid);
        this.uiButton_quickInsert.gameObject.SetActive(this.relatedBOT.hasFuelManagerSolid);
    }

    public override void updatePanel()
    {
        BurnerGeneratorPollingUpdateData queryData = new BurnerGeneratorPollingUpdateData();
        if (BurnerGeneratorGO.burnerGeneratorEntity_queryPollingData(this.relatedEntityId,ref queryData) == IOBool.iofalse)
            return;

        //generic
        refreshGenericScreenPanelData(queryData.genericData);

        //custom
        if (this._cache_distributedPowerPerTick != queryData.distributedPowerPerTick)
        {

            string runningString = "";
            // A locked elemental fuel adds a max intake line: the generation rate divided by the
            // fuel's energy per litre. For example, 1000 kJ/s over 50 kJ/L gives 20 L/s.
            if (this.relatedBOT.hasFuelManagerElemental && this.relatedBOT.fme_lockedTemplate != null)
            {
                runningString += PoMgr._po("SPP_BURNER_GENERATOR_OUTPUT_LOCKED_INPUT","MAX {0} INTAKE: {1}/S", 
                    this.relatedBOT.fme_lockedTemplate.name,
                    relatedBOT.burnerGenerator_powerGenertaionRate_kjPerS_fpm.fpm_div_r( this.relatedBOT.fme_lockedTemplate.fuel_fuelValueKJPerL_fpm).toLiter()
                     )+"\n";

            }

            // Distributed power per tick times 60 gives the current per-second output. Efficiency
            // times 100 is shown as a whole percent.
            runningString += PoMgr._po("SPP_BURNER_GENERATOR_OUTPUT","MAX OUTPUT: {0}\nCURRENT OUTPUT: {1}\nMACHINE EFFICIENCY: {2}%",
                this.relatedBOT.burnerGenerator_powerGenertaionRate_kjPerS_fpm.toKiloWatt(0, 1, 2, true),
                (queryData.distributedPowerPerTick * 60).toKiloWatt(0, 1, 2, true),
                (relatedBOT.burnerGenerator_efficiency_fpm * 100).toFPM(0));

            this.uiText_data.setText(runningString);
            this._cache_distributedPowerPerTick = queryData.distributedPowerPerTick;
        }

        //fuel managers
        if (this.relatedBOT.hasFuelManagerSolid)
        {
            // Both managers get null instead of the inventory button on refresh.
            this.fuelMgrSolid.resfreshPanel(queryData.fuelMgrSolidData, null);
        }

        if (this.relatedBOT.hasFuelManagerElemental)
        {
            this.fuelMgrElemental.resfreshPanel(queryData.fuelMgrElementalData, null);
        }
    }

    public void onClick_manageInventory()
    {
        InventoryFrame.viewItemBufferModule(this.relatedEntityId);
    }


    public void onClick_quickInsert()
    {
        GameRoot.addLockstepEvent(new ItemQuickInsertEntityEvent(
            GameRoot.getClientCharacter(),
            this.relatedEntityId));
    }
}
