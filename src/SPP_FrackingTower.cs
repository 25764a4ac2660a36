/*
 * Drives the fracking tower's screen panel. Each updatePanel call queries the tower's polling data
 * by relatedEntityId and gives up for that frame if the query returns 0. It then refreshes only
 * the texts and elements whose source value differs from a cached copy. A disabled tower shows a
 * module overview built from the base entity's module counts. An enabled tower shows its status,
 * its elemental slot and a utilization bar. The enabled state cached at the end of each update is
 * what lets onClick_toggleFrackingTower send the opposite state as a lockstep event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CubeInterOp;
using Object = UnityEngine.Object;

public class SPP_FrackingTower : ScreenPanelProfile_Native {
	public GameObject container_enabled;
	public GameObject container_disabled;
	public UIText uiText_moduleOverview;
	public ScreenPanel_ItemSlotElemental elementalSlot;
	public UIText uiText_status;
	public UIText uiText_noIOFBconnected;
	public Button uiButton_strutManagement;
	public UIText uiText_frackingStatus;
	public UIText uiText_frackingUtilization;
	public Image uiImage_utilization;

	/// <summary>
	/// Each cache starts at a value the polled data is not expected to hold, so the first
	/// successful update writes every text. _cache_lastState stays at byte.MaxValue until then,
	/// which keeps the toggle button inert.
	/// </summary>
	private byte _cache_lastState = byte.MaxValue;
	private byte _cache_status = byte.MaxValue;
	private byte _cache_hasIOFBData = byte.MaxValue;
	private byte _cache_drillState = byte.MaxValue;
	/// <summary>
	/// Starts at ulong.MaxValue and is passed as the previous hash, so the first populate call
	/// reports a change and fills the overview.
	/// </summary>
	private ulong _cache_lastHash = ulong.MaxValue;
	/// <summary>
	/// Sized to relatedBaseBOT.modularBuildingLimits on the first successful poll and then reused,
	/// so later calls allocate nothing.
	/// </summary>
	private int[] moduleCountArray = null;
	private float _cache_frackingFluidUsedLastTick = -1f;
	private ulong _cache_pcmModuleId = 0;

	public override void updatePanel() {
		FrackingTowerPollingUpdateData pd = new FrackingTowerPollingUpdateData();
		// A result of 0 means no data this frame, so the caches keep their old values and the next
		// call retries.
		if (FrackingTowerBaseGO.frackingTowerEntity_queryPollingData(relatedEntityId, ref pd) == 0) {
			return;
		}
		if (moduleCountArray == null) {
			moduleCountArray = new int[relatedBaseBOT.modularBuildingLimits.Length];
		}
		refreshGenericScreenPanelData(pd.genericData);
		//====================
		//===== INFO TEXT=====
		//====================
		if (_cache_lastState != pd.genericData.isEnabled_b()) {
			// This runs only when the enabled flag changes. The per-module rate is a per-second
			// value times 60, so 0.5 per second shows as 30 per minute.
			OreVeinTemplate oreVeinTemplate = ItemTemplateManager.getOreVeinTemplateById(pd.oreVeinTemplateId);
			if (pd.genericData.isEnabled_b() == 1) {
				container_enabled.SetActive(true);
				container_disabled.SetActive(false);
				uiButton_strutManagement.gameObject.SetActive(true);
				uiText_frackingStatus.setText(PoMgr._po("SPP_FRACKING_TOWER_INFO_ENABLED", "CONSUMPTION PER MINER: {0}/MIN\nMAX THROUGHPUT:{1}/MIN\nTHROUGHPUT PER TOWER MODULE: {2}/MIN", oreVeinTemplate.requiredMiningFluid_literPerMinutePerMiner.toLiter(2), pd.maxThroughputPerMin.toLiter(2), (relatedBaseBOT.frackingTower_fluidThroughputPerTowerPerSecond * 60f).toLiter(2)));

			} else {
				container_enabled.SetActive(false);
				container_disabled.SetActive(true);
				uiButton_strutManagement.gameObject.SetActive(false);
				uiText_frackingStatus.setText(PoMgr._po("SPP_FRACKING_TOWER_INFO_DISABLED", "CONSUMPTION PER MINER: {0}/MIN\nTHROUGHPUT PER TOWER MODULE: {1}/MIN", oreVeinTemplate.requiredMiningFluid_literPerMinutePerMiner.toLiter(2), (relatedBaseBOT.frackingTower_fluidThroughputPerTowerPerSecond * 60f).toLiter(2)));

			}
		}
		//==============================
		//===== NON REACHABLE STATE=====
		//==============================
		if (pd.genericData.isEnabled_b() == 0) {
			ulong hash = 0;
			// The native call compares against the last hash and returns iotrue only when the
			// module counts changed, so the overview string is rebuilt only then.
			if (ModularEntityBaseManager.modularEntityBase_populateModuleCountArray(relatedBaseEntityId, moduleCountArray, moduleCountArray.Length, _cache_lastHash, ref hash) == IOBool.iotrue) {
				_cache_lastHash = hash;
				uiText_moduleOverview.setText(ModularEntityBaseManager.generateModuleOverviewString(relatedBaseBOT, moduleCountArray));
			}
		} else {
			// When IOFB data is present the elemental slot is shown. When it is absent the "not
			// connected" text is shown instead.
			if (_cache_hasIOFBData != pd.hasIOFBData) {
				elementalSlot.gameObject.SetActive(pd.hasIOFBData == 1);
				uiText_noIOFBconnected.gameObject.SetActive(pd.hasIOFBData != 1);
				_cache_hasIOFBData = pd.hasIOFBData;
			}
			//======================
			//===== STATUS =====
			//======================
			if (_cache_status != pd.status || _cache_drillState != pd.drillState) {
				// The text is rebuilt when either status or drillState changes, because
				// DrillingWell picks its text from drillState.
				switch ((FrackingTowerBaseGO.FrackingTowerState)pd.status) {
					case FrackingTowerBaseGO.FrackingTowerState.OK:
						uiText_status.setText(PoMgr._po("SPP_FRACKING_TOWER_ACTIVE", "Fracking operation active without issues."));
						break;
					case FrackingTowerBaseGO.FrackingTowerState.MissingPower:
						uiText_status.setText(PoMgr._po("SPP_FRACKING_TOWER_MISSING_POWER", "Insufficient power."));
						break;
					case FrackingTowerBaseGO.FrackingTowerState.InsufficientMiningFluid:
						uiText_status.setText(PoMgr._po("SPP_FRACKING_TOWER_INSUFFICIENT_MINING_FLUID", "Insufficient supply of fracking liquid."));
						break;
					case FrackingTowerBaseGO.FrackingTowerState.BuildingDisabled:
						uiText_status.setText(PoMgr._po("SPP_FRACKING_TOWER_BUILDING_DISABLED", "Enable building to start fracking operation."));
						break;
					case FrackingTowerBaseGO.FrackingTowerState.DrillingWell:
						switch ((FrackingTowerBaseGO.DrillState)pd.drillState) {
							case FrackingTowerBaseGO.DrillState.ReachedOreVein:
								uiText_status.setText(PoMgr._po("SPP_FRACKING_TOWER_REACHED_ORE_VEIN", "Well drilling complete."));
								break;
							case FrackingTowerBaseGO.DrillState.BlockedByBuildableEntity:
								uiText_status.setText(PoMgr._po("SPP_FRACKING_TOWER_BLOCKED_BY_BUILDING", "Well drilling blocked by building."));
								break;
							case FrackingTowerBaseGO.DrillState.BlockedByPowerLine:
								uiText_status.setText(PoMgr._po("SPP_FRACKING_TOWER_BLOCKED_BY_POWERLINE", "Well drilling blocked by powerline."));
								break;
							case FrackingTowerBaseGO.DrillState.BlockedByReservedArea:
								uiText_status.setText(PoMgr._po("SPP_FRACKING_TOWER_BLOCKED_BY_RESERVED_AREA", "Well drilling blocked by reserved area."));
								break;
							case FrackingTowerBaseGO.DrillState.BlockedByBuildingPart:
								uiText_status.setText(PoMgr._po("SPP_FRACKING_TOWER_BLOCKED_BY_BUILDING_PART", "Well drilling blocked by building part."));
								break;
							case FrackingTowerBaseGO.DrillState.DrillingNotStarted:
								uiText_status.setText(PoMgr._po("SPP_FRACKING_TOWER_DRILLING_NOT_STARTED", "Well drilling not yet started, preparing..."));
								break;
							case FrackingTowerBaseGO.DrillState.DrillingActive:
								uiText_status.setText(PoMgr._po("SPP_FRACKING_TOWER_DRILLING_ACTIVE", "Well drilling underway."));
								break;
							default:
								Debug.LogError("SPP_FrackingTower.cs: missing drill state implementation!");
								break;
						}
						break;
					default:
						Debug.LogError("SPP_FrackingTower.cs: missing state implementation!");
						break;
				}
				// Both caches are written after the switch, so an unknown state logs its error
				// once per change rather than every frame.
				_cache_status = pd.status;
				_cache_drillState = pd.drillState;
			}
			// The slot is fed every frame while enabled, and its own values are not cached here.
			elementalSlot.slotUpdateNative(pd.iofbData);
		}
		if (!Mathf.Approximately(_cache_frackingFluidUsedLastTick, pd.usedMiningFluidLastTick)) {
		{
			// The per-minute maximum is divided by 3600, which treats a minute as 3600 ticks. With
			// a maximum of 600 per minute the capacity is about 0.167 per tick, so 0.1 used gives
			// 0.6.
			float utilization = pd.usedMiningFluidLastTick / ((pd.maxThroughputPerMin / 60f) / 60f);
			utilization = Mathf.Clamp01(utilization);
			// The displayed usage is scaled back up by 3600. In that example 0.1 per tick shows as
			// 360 out of 600.
			uiText_frackingUtilization.setText(PoMgr._po("SPP_FRACKING_TOWER_UTILIZATION", "{0}/{1} liters per min", (pd.usedMiningFluidLastTick * 60f * 60f), pd.maxThroughputPerMin));
			uiImage_utilization.fillAmount = utilization;
			_cache_frackingFluidUsedLastTick = pd.usedMiningFluidLastTick;
		}
		}
		// This is written only after every branch above has compared against the previous value,
		// so the info-text block sees the old state.
		_cache_lastState = pd.genericData.isEnabled_b();
		_cache_pcmModuleId = pd.pgmModuleId;
	}

	public void onClick_toggleFrackingTower() {
		// Any value other than 0 or 1 means no successful update has happened yet.
		if (_cache_lastState != 0 && _cache_lastState != 1) { //not initialized
			return;
		}
		if (relatedBaseEntityId == 0) { //also not initialized
			return;
		}
		// Sends the inverse of the last polled state, so a disabled tower is asked to enable and
		// an enabled one to disable.
		GameRoot.addLockstepEvent(new ModularBuildingSetStateEvent(GameRoot.getClientCharacter().usernameHash, relatedBaseEntityId, _cache_lastState == 0 ? true : false));
	}

	public override void onClick_togglePowerGridFrame() {
		// A module id of 0 means no power module has been reported yet.
		if (_cache_pcmModuleId != 0) {
			PowerGridFrame.showFrame(_cache_pcmModuleId);
		}
	}

	public void onClick_openStrutManager() {
		openStrutManager(relatedBaseEntityId);
	}
}
