using UnityEngine;
using UnityEngine.UI;

public class SPP_BiomassBurner : ScreenPanelProfile_Native
{
	public UIText uiText_data;

	public SP_FuelMgrSolid fuelMgrSolid;
	public SP_FuelMgrElemental fuelMgrElemental;

	public Button uiButton_manageInventory;
	public Button uiButton_quickInsert;

	private long _cache_distributedPowerPerTick = long.MaxValue;

	public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
	{
		base.init(bgo, parentPanel);

		// Which fuel managers and buttons are shown is fixed once at init from the template;
		// updatePanel relies on the same flags.
		fuelMgrSolid.gameObject.SetActive(relatedBOT.hasFuelManagerSolid);
		fuelMgrElemental.gameObject.SetActive(relatedBOT.hasFuelManagerElemental);

		uiButton_manageInventory.gameObject.SetActive(relatedBOT.hasFuelManagerSolid);
		uiButton_quickInsert.gameObject.SetActive(relatedBOT.hasFuelManagerSolid);
	}

	public override void updatePanel()
	{
		LvgGeneratorPollingUpdateData pollingData = new LvgGeneratorPollingUpdateData();

		// Native call to get the most current dynamic data for this Entity.
		if (BiomassBurnerGO.lvgGeneratorEntity_queryPollingData(relatedEntityId, ref pollingData) == IOBool.iofalse)
		{
			return;
		}

		// Refresh the CommonUI data.
		refreshGenericScreenPanelData(pollingData.genericData);

		// Only the current output changes between polls; the max output and efficiency lines come
		// from the template and are rebuilt with it.
		if (
			_cache_distributedPowerPerTick != pollingData.distributedPowerPerTick
		)
		{
			// Update text.
			string text = PoMgr._po("SPP_BIOMASS_BURNER_MAX_OUTPUT", "MAX OUTPUT: {0}", relatedBOT.lvgGenerator_transmissionRate_kjPerS_fpm.toKiloWatt(0, 1, 2)) + "\n";
			// The per-tick power is multiplied by 60 to show it per second.
			text += PoMgr._po("SPP_BIOMASS_BURNER_CURRENT_OUTPUT", "CURRENT OUTPUT: {0}", (pollingData.distributedPowerPerTick * 60).toKiloWatt(0, 1, 2)) + "\n";
			text += PoMgr._po("SPP_BIOMASS_BURNER_EFFICIENCY", "MACHINE EFFICIENCY: {0}%", (relatedBOT.lvgGenerator_efficiency_fpm * 100).toFPM(0));

			uiText_data.setText(text);

			_cache_distributedPowerPerTick = pollingData.distributedPowerPerTick;
		}

		// Fuel managers.
		if (relatedBOT.hasFuelManagerSolid)
		{
			// Passing null means the fuel manager gets no inventory button to drive here.
			fuelMgrSolid.resfreshPanel(pollingData.fuelMgrSolidData, null);
		}

		// Fuel managers.
		if (relatedBOT.hasFuelManagerElemental)
		{
			fuelMgrElemental.resfreshPanel(pollingData.fuelMgrElementalData, null);
		}
	}

	// Unity Event (UI) that was attached via editor to the Button of this prefab.
	public void onClick_manageInventory()
	{
		InventoryFrame.viewItemBufferModule(relatedEntityId);
	}

	// Unity Event (UI) that was attached via editor to the Button of this prefab.
	public void onClick_quickInsert()
	{
		GameRoot.addLockstepEvent(new ItemQuickInsertEntityEvent(GameRoot.getClientCharacter(), relatedEntityId));
	}
}
