/*
 * Shows an assembly line start block's configured template, its power charge and its input slot.
 * Each updatePanel polls the native entity. A cached alotId decides which container is shown and
 * whether reset is enabled, and a second cache limits the name, icon and required-power text to
 * template changes. The charge bar, charge text and input slot are redrawn on every poll. The
 * buttons open the configuration frame, queue a lockstep event that sets the template to 0, or
 * open or quick-fill the inventory.
 */
using UnityEngine;
using UnityEngine.UI;

public class SPP_AL_Start : ScreenPanelProfile_Native
{
	public GameObject container_hasConfig;

	public UIText uiText_configuredAlot;
	public Image uiImage_configuredAlotIcon;
	public UIText uiText_powerProgressBar;
	public UIText uiText_powerSubtext;
	public Image uiImage_powerProgressBar;
	public ScreenPanel_ItemSlot itemSlot_input;

	public GameObject container_noConfig;

	public Button uiButton_resetConfig;

	private ulong _cache_lastSetAlotId = ulong.MaxValue;
	/// <summary>
	/// Holds the alotId that last drove the container switch, kept apart from _cache_lastSetAlotId,
	/// which gates the template text.
	/// </summary>
	private ulong _cache_lastSetAlotTemplateId_containerSubCheck = ulong.MaxValue;

	public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
	{
		base.init(bgo, parentPanel);
	}

	public override void updatePanel()
	{
		AL_StartPollingUpdateData pollingData = new AL_StartPollingUpdateData();

		// Native call to get the most current dynamic data for this Entity.
		if (AL_StartGO.alStartEntity_queryPollingData(relatedEntityId, ref pollingData) == IOBool.iofalse)
		{
			return;
		}

		// Refresh the CommonUI data.
		refreshGenericScreenPanelData(pollingData.genericData);

		if (_cache_lastSetAlotTemplateId_containerSubCheck != pollingData.alotId)
		{
			// Has alot.
			if (pollingData.alotId != 0)
			{
				container_hasConfig.gameObject.SetActive(true);
				container_noConfig.gameObject.SetActive(false);

				uiButton_resetConfig.interactable = true;
			}
			else
			{
				container_hasConfig.gameObject.SetActive(false);
				container_noConfig.gameObject.SetActive(true);

				uiButton_resetConfig.interactable = false;
			}

			_cache_lastSetAlotTemplateId_containerSubCheck = pollingData.alotId;
		}
		
		// An alotId of 0 means no template, so the lookup, texts and bar are skipped and keep
		// their last values.
		if (pollingData.alotId != 0)
		{
			AssemblyLineObjectTemplate alot = ItemTemplateManager.getAssemblyLineObjectTemplate(pollingData.alotId);

			if (_cache_lastSetAlotId != alot.id)
			{
				uiText_configuredAlot.setText(alot.name);
				uiImage_configuredAlotIcon.sprite = alot.icon_128;

				uiText_powerSubtext.setText(PoMgr._po("SPP_START_REQUIRED_POWER", "Required power per task: {0}", relatedBOT.alStart_requiredPowerPerAction_kj_fpm.toKiloJoule(0, 2)));

				_cache_lastSetAlotId = alot.id;
			}

			// The bar is full at twice the required power per task: with 500 required and 250
			// charged, it fills to 0.25.
			float newFillAmount = (float)pollingData.chargedPower / (float)(relatedBOT.alStart_requiredPowerPerAction_kj_fpm * 2);
			uiImage_powerProgressBar.fillAmount = newFillAmount;

			uiText_powerProgressBar.setText(
				pollingData.chargedPower.toKiloJoule(0, 2) + "/" +
				(relatedBOT.alStart_requiredPowerPerAction_kj_fpm * 2).toKiloJoule(0, 2)
			);
		}

		itemSlot_input.slotUpdateNative(pollingData.itemBufferSlot_input, 0);
	}

	public void onClick_configure()
	{
		ConfigureAssemblyLineProducerFrame.showFrame(ConfigureAssemblyLineProducerFrame.Mode.AssemblyLineStart, relatedEntityId, relatedBOT);
	}

	public void onClick_resetConfig()
	{
		GameRoot.addLockstepEvent(new AL_StartSetAlotEvent(GameRoot.getClientCharacter().usernameHash, relatedEntityId, 0));
	}

	public void onClick_manageInventory()
	{
		InventoryFrame.viewItemBufferModule(relatedEntityId);
	}

	public void onClick_quickInsert()
	{
		GameRoot.addLockstepEvent(new ItemQuickInsertEntityEvent(GameRoot.getClientCharacter(), relatedEntityId));
	}
}
