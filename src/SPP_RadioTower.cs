/*
 * Shows a radio tower's state text, power satisfaction and comms button, polling by the base
 * entity of the modular building rather than by the panel's own entity. The state text and button
 * are rebuilt only when the state code or enabled flag changes, and the satisfaction readout only
 * when its percentage changes. Every cache starts at its type's maximum, so the first poll writes
 * them all. The click handlers reuse the cached base id, module id and enabled flag.
 */
using Newtonsoft.Json;
using UnityEngine.UI;

public class SPP_RadioTower : ScreenPanelProfile_Native {
	private ulong _cache_relatedBaseEntityId = ulong.MaxValue;
	private ulong _cache_pcmModuleId = ulong.MaxValue;
	/// <summary>
	/// Stays at byte.MaxValue until a poll succeeds; onClick_toggleRadioTower ignores clicks until
	/// it holds 0 or 1.
	/// </summary>
	private byte _cache_lastEnabledState = byte.MaxValue;
	private byte _cache_lastState = byte.MaxValue;
	private byte _cache_lastPowerSatisfaction = byte.MaxValue;

	public UIText uiText_state;
	public Image uiImage_powerSatisfaction;
	public UIText uiText_powerSatisfaction;
	public Button uiButton_openComms;

	int[] moduleCountArray;
	public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel){
		base.init(bgo, parentPanel);
	}

	public override void updatePanel(){
		RadioTowerPollingUpdateData data = new RadioTowerPollingUpdateData();
		if (RadioTowerBaseGO.radioTowerEntity_queryPollingData(relatedBaseEntityId, ref data) == 0) {
			return;
		}
		
		if (moduleCountArray == null) {
			// Allocated once and sized to the base template's modular building limits.
			moduleCountArray = new int[relatedBaseBOT.modularBuildingLimits.Length];
		}

		refreshGenericScreenPanelData(data.genericData);
		_cache_relatedBaseEntityId = relatedBaseEntityId;

		if (_cache_pcmModuleId != data.pgmModuleId){
			_cache_pcmModuleId = data.pgmModuleId;
		}

		// The enabled flag is part of the check because a shut-down tower shows the disabled text
		// whatever its power state is.
		if (_cache_lastState != data.state || _cache_lastEnabledState != data.genericData.isEnabled_b()){
			string s = "";
			bool openCommsButtonInteractable = false;

			if (data.genericData.isEnabled_b() == 0) {
				s = PoMgr._po("SPP_RADIO_TOWER_STATE_DISABLED", "Radio tower is shut down.");
			} else {
				switch (data.state) {
					case (byte)RadioTowerBaseBOT.State.PowerDry: {
						s = PoMgr._po("SPP_RADIO_TOWER_STATE_NO_POWER", "Current state: Radio tower is lacking power.");
						break;
					}
					case (byte)RadioTowerBaseBOT.State.PowerGood: {
						s = PoMgr._po("SPP_RADIO_TOWER_STATE_HAS_POWER", "Current state: Radio tower is operational.");
						// The comms button is interactable only in the PowerGood state.
						openCommsButtonInteractable = true;
						break;
					}
					case (byte)RadioTowerBaseBOT.State.PowerStrained: {
						s = PoMgr._po("SPP_RADIO_TOWER_STATE_STRAINED_POWER", "Current state: Power grid is too strained for radio tower to be operational.");
						break;
					}
					default:
						UnityEngine.Debug.LogWarning("MISSING IMPLEMENTATION!");
						break;
				}
			}
			
			uiText_state.setText(s);
			uiButton_openComms.interactable = openCommsButtonInteractable;
			_cache_lastState = data.state;
			_cache_lastEnabledState = data.genericData.isEnabled_b();
		}

		// A disabled tower always reads 0%; a reported 80, for example, becomes 0 before the cache
		// check.
		if (data.genericData.isEnabled_b() == 0) {
			// We're offline!
			data.powerSatisfactionPercentage = 0;
		}

		if (_cache_lastPowerSatisfaction != data.powerSatisfactionPercentage){
			uiText_powerSatisfaction.setText(PoMgr._po("PERCENTAGE", "{0}%", data.powerSatisfactionPercentage));
			// For example, 73 shows "73%" and fills the bar to 0.73; the 100f divisor keeps the
			// division in floating point.
			uiImage_powerSatisfaction.fillAmount = data.powerSatisfactionPercentage / 100f;
			_cache_lastPowerSatisfaction = data.powerSatisfactionPercentage;
		}
	}

	public void onClick_toggleRadioTower(){
		if (_cache_lastEnabledState != 0 && _cache_lastEnabledState != 1) {return;}
		if (_cache_relatedBaseEntityId == 0){return;}

		// Requests the opposite of the cached flag: a cached 0 sends true and a cached 1 sends
		// false.
		GameRoot.addLockstepEvent(new ModularBuildingSetStateEvent(
			GameRoot.getClientCharacter().usernameHash
			, _cache_relatedBaseEntityId
			, (_cache_lastEnabledState == 0 ? 1 : 0) == 1
		));
	}

	public override void onClick_togglePowerGridFrame(){
		// A module id of 0 opens nothing.
		if (_cache_pcmModuleId != 0) {
			PowerGridFrame.showFrame(_cache_pcmModuleId);
		}
	}

	public void onClick_openSkyPlatformFrame(){
		SkyPlatformFrame.showFrame();
	}
}
