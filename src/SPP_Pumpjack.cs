/*
 * Shows a pumpjack's output element, operating state and fluid slot from one native poll per
 * update. The text fields are rewritten only when the element id or the state code changes, and
 * both caches start at their type's maximum so the first successful poll sets them.
 */
using UnityEngine;
using UnityEngine.UI;

public class SPP_Pumpjack : ScreenPanelProfile_Native {
	ulong _cache_lastSetOutputElementId = ulong.MaxValue;
	int _cache_currentState = int.MaxValue;
	
	public UIText uiText_output;
	public UIText uiText_drillState;
	public ScreenPanel_ItemSlotElemental elementalSlot;

	public override void updatePanel() {

		PumpjackPollingUpdateData data = new PumpjackPollingUpdateData();
		if (PumpjackGO.pumpjackEntity_queryPollingData(relatedEntityId, ref data) == 0) {
			return;
		}
			refreshGenericScreenPanelData(data.genericData);

		if (_cache_lastSetOutputElementId != data.elementTemplate_reservoirOutputId) {
			// Element id 0 means no reservoir output, shown as "None".
			if (data.elementTemplate_reservoirOutputId != 0) {
				ElementTemplate selectedELementTemplate = ItemTemplateManager.getElementTemplate(data.elementTemplate_reservoirOutputId);
				uiText_output.setText(PoMgr._po("SPP_PUMPJACK_OUTPUT", "OUTPUT: {0}", selectedELementTemplate.name));
			} else {
				uiText_output.setText(PoMgr._po("SPP_PUMPJACK_NO_OUTPUT", "OUTPUT: None"));
			}
			_cache_lastSetOutputElementId = data.elementTemplate_reservoirOutputId;
		}
		
		// State codes are 0 operational, 1 storage full, 2 reservoir empty and -1 no power. Any
		// other code keeps the old text and logs a warning, but it is still cached, so the warning
		// fires once per change.
		if (_cache_currentState != data.currentState) {
			if (data.currentState == 0) {
				uiText_drillState.setText(PoMgr._po("SPP_PUMPJACK_OPERATIONAL", "OPERATIONAL"));
			} else if (data.currentState == 1) {
				uiText_drillState.setText(PoMgr._po("SPP_PUMPJACK_STORAGE_FULL", "STORAGE FULL"));
			} else if (data.currentState == 2) {
				uiText_drillState.setText(PoMgr._po("SPP_PUMPJACK_RESERVOIR_EMPTY", "RESERVOIR EMPTY"));
			} else if (data.currentState == -1) {
				uiText_drillState.setText(PoMgr._po("SPP_PUMPJACK_NO_POWER", "NO POWER"));
			} else {
				Debug.LogWarning("MISSING IMPLEMENTATON!");
			}
			_cache_currentState = data.currentState;
		}
		
		// The fluid slot refreshes every poll with 0 as its per-minute figure, where producer
		// slots pass a recipe rate.
		elementalSlot.slotUpdateNative(
			data.ioFluidBoxPollingData
			, 0
		);
	}
}
