/*
 * Shows a sales warehouse's configuration state, its landing-path status and its content slot,
 * polled from the native entity on each update. The configured or unconfigured container switches
 * only when the configured item template id changes, where 0 means none. The status text changes
 * only when hasReservedArea changes, and the content slot is redrawn on every poll.
 */
using UnityEngine;

public class SPP_AssemblyLineSalesItemWarehouse : ScreenPanelProfile_Native
{

	public GameObject container_hasItemTemplate;
	public GameObject container_hasNoItemTemplate;
	public ScreenPanel_ItemSlot itemSlot_content;
	public UIText uiText_status_configured;

	private ulong _cache_lastSetItemTemplate = ulong.MaxValue;
	/// <summary>
	/// Starts at 0xFF so that the first poll normally sets the status text.
	/// </summary>
	private byte _cache_hasReservedArea = 0xFF;

	public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
	{
		base.init(bgo, parentPanel);
	}

	public override void updatePanel()
	{
		AL_EndConsumerPollingUpdateData pollingData = new AL_EndConsumerPollingUpdateData();

		// Native call to get the most current dynamic data for this Entity.
		if (AL_EndConsumerGO.alEndConsumer_queryPollingData(relatedEntityId, ref pollingData) == IOBool.iofalse)
		{
			return;
		}

		// Refresh the CommonUI data.
		refreshGenericScreenPanelData(pollingData.genericData);

		if (_cache_lastSetItemTemplate != pollingData.configuredItemTemplateId)
		{
			container_hasItemTemplate.gameObject.SetActive(pollingData.configuredItemTemplateId != 0);
			container_hasNoItemTemplate.gameObject.SetActive(pollingData.configuredItemTemplateId == 0);

			_cache_lastSetItemTemplate = pollingData.configuredItemTemplateId;
		}

		if (_cache_hasReservedArea != pollingData.hasReservedArea)
		{
			// Only a value of exactly 1 counts as operational; any other value shows the
			// blocked-path message.
			if (pollingData.hasReservedArea == 1)
			{
				uiText_status_configured.setText(PoMgr._po("SPP_WH_STATUS_OPERATIONAL", "Warehouse is operational."));
			}
			else
			{
				uiText_status_configured.setText(PoMgr._po("SPP_WH_STATUS_NO_RA", "Take off and landing paths above warehouse are blocked. The full area up to the sky needs to be empty."));
			}

			_cache_hasReservedArea = pollingData.hasReservedArea;
		}

		itemSlot_content.slotUpdateNative(pollingData.itemBuffer_content, 0);
	}

	public void onClick_configure()
	{
		SalesWarehouseConfigFrame.showFrame(relatedEntityId);
	}
}
