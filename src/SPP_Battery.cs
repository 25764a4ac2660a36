/*
 * Shows a battery's charge percentage, capacity, stored charge and current input or output. Each
 * updatePanel polls the native entity. It rebuilds the bar and both texts only when the stored
 * charge, capacity or delta differs from the cached values.
 */
using UnityEngine;

public class SPP_Battery : ScreenPanelProfile_Native
{
	public UnityEngine.UI.Image uiImage_progressBar;
	public UIText uiText_data;
	public UIText uiText_chargeRate;


	/// <summary>
	/// These sentinel starting values make the first poll normally redraw.
	/// </summary>
	private long _cache_battery_storedCharge_kj = -100;
	private long _cache_battery_capacity_kj = -100;
	private long _cache_battery_delta_kj = long.MaxValue;

	public override void updatePanel()
	{
		BatteryPollingUpdateData pollingData = new BatteryPollingUpdateData();

		// Native call to get the most current dynamic data for this Entity.
		if (BatteryGO.batteryEntity_queryPollingData(relatedEntityId, ref pollingData) == IOBool.iofalse)
		{
			return;
		}

		// Refresh the CommonUI data.
		refreshGenericScreenPanelData(pollingData.genericData);

		if (
			_cache_battery_storedCharge_kj != pollingData.battery_storedCharge_kj ||
			_cache_battery_capacity_kj != pollingData.battery_capacity_kj ||
			_cache_battery_delta_kj != pollingData.battery_delta_kj
		)
		{
			// Update the progress bar.
			float progressFillAmount = Mathf.Clamp01((float)pollingData.battery_storedCharge_kj / (float)pollingData.battery_capacity_kj);
			// The ratio is clamped to 0–1, so 250 of 1000 kJ shows 25%, and a charge above
			// capacity still shows 100%.
			uiImage_progressBar.fillAmount = progressFillAmount;

			// Update progress of charge text.
			string t1 = PoMgr._po("SPP_BATTERY_CHARGE", "CHARGE: {0}%", Mathf.RoundToInt(progressFillAmount * 100));
			uiText_chargeRate.setText(t1);

			// Update text of capacitiy, charge and current operation delta.
			string text = PoMgr._po("SPP_BATTERY_TOTAL_CAPACITY", "TOTAL BATTERY CAPACITY: {0}", pollingData.battery_capacity_kj.toKiloJoule(0, 2)) + "\n";
			text += PoMgr._po("SPP_BATTERY_TOTAL_STORED_CHARGE", "TOTAL STORED CHARGE: {0}", pollingData.battery_storedCharge_kj.toKiloJoule(2, 2, "{0:0.00}", "{0:0.00}")) + "\n";
			// The delta is multiplied by 60 before being formatted as power.
			text += PoMgr._po("SPP_BATTERY_CURRENT_IO", "CURRENT BATTERY IO: {0}", (pollingData.battery_delta_kj * 60).toKiloWatt(0, 1, 2));

			uiText_data.setText(text);

			// The caches are written only after all the texts, so a later poll with equal values
			// skips the work.
			_cache_battery_storedCharge_kj = pollingData.battery_storedCharge_kj;
			_cache_battery_capacity_kj = pollingData.battery_capacity_kj;
			_cache_battery_delta_kj = pollingData.battery_delta_kj;
		}
	}
}
