/*
 * Renders one mining drone's row in a screen panel. init sets the one-based drone label and the
 * miner template used for the charge math. updateDroneEntry redraws the status text and the item
 * slot from polled data. Each part keeps its own cache of the polled fields and redraws only when
 * one of them changes.
 */
using UnityEngine;
using TMPro;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine.UI;
using static UnityEngine.UI.Image;
using System;

public class SP_DroneEntry : MonoBehaviour {
    public UIText uiText_droneName;
    public UIText uiText_droneStatus;

    public ScreenPanel_ItemSlot itemSlot;

    private BuildableObjectTemplate minerBOT;

    private byte _cache_operationState = Byte.MaxValue;
    private byte _cache_currentlyNoPathAvailable = Byte.MaxValue;
    private long _cache_storedCharge_fpm = Int64.MaxValue;
    /// <summary>
    /// Starts one below UInt16.MaxValue, the no-item marker used below, so a first update with an
    /// empty drone still clears the slot.
    /// </summary>
    private ushort _cache_itemRunningIdx = UInt16.MaxValue - 1;
    private ushort _cache_itemCount = UInt16.MaxValue;

    public void init(int droneIdx, BuildableObjectTemplate minerBOT) {
        // droneIdx is zero-based and the label adds 1, so index 0 shows as drone 1.
        uiText_droneName.setText(PoMgr._po("SPP_DRONE_INDEX", "DRONE NO. {0}", new object[] { droneIdx + 1 }));
        this.minerBOT = minerBOT;
    }
    public void updateDroneEntry(DronePollingUpdateData queryData) {
        // Stored charge is part of the check so the charging percentage keeps updating while
        // docked.
        if (_cache_operationState != queryData.operationState || _cache_currentlyNoPathAvailable != queryData.currentlyNoPathAvailable || _cache_storedCharge_fpm != queryData.storedCharge_fpm) {
            // State 0 is docked, 1 heading to ore, 2 mining and 3 returning to dock. Any other
            // value logs an error and shows a fallback text.
            switch (queryData.operationState) {
                case 0: {
                    if(queryData.currentlyNoPathAvailable == 1) {
                        uiText_droneStatus.setText(PoMgr._po("SPP_DRONE_NO_PATH_AVAILABLE", "Status: Docked / No ore in range!"));
                    } else {
                        //Note: Keep charging info in sync with updates in C# drone charging formula.
                        float chargePercentage = (float)queryData.storedCharge_fpm / (float)minerBOT.droneMiner_droneCharge_fpm;
                        uiText_droneStatus.setText(PoMgr._po("SPP_DRONE_CHARGING", "Status: Docked / Charging: {0}%", new object[] { Mathf.FloorToInt(chargePercentage * 100f) }));
                    }
                } break;
                case 2: {
                    uiText_droneStatus.setText(PoMgr._po("SPP_DRONE_MINING", "Status: Mining"));
                } break;
                case 3: {
                    uiText_droneStatus.setText(PoMgr._po("SPP_DRONE_ON_ROUTE_TO_DOCKING", "Status: On route to docking station."));
                } break;
                case 1: {
                    uiText_droneStatus.setText(PoMgr._po("SPP_DRONE_ON_ROUTE_TO_ORE", "Status: On route to ore."));
                } break;
                default:
                    Debug.LogError("SP_DroneEntry.updateDroneEntry: Missing drone operating state implementation!");
                    uiText_droneStatus.setText("err");
                    break;
            }

            _cache_operationState = queryData.operationState;
            _cache_currentlyNoPathAvailable = queryData.currentlyNoPathAvailable;
            _cache_storedCharge_fpm = queryData.storedCharge_fpm;
        }

        if(_cache_itemRunningIdx != queryData.itemRunningIdx || _cache_itemCount != queryData.itemCount) {
            // UInt16.MaxValue means no item, so a null template is passed. The slot is filled
            // manually with no lock, no rate and a count-based display.
            itemSlot._slotUpdateManual(template: queryData.itemRunningIdx == UInt16.MaxValue ? null : GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(queryData.itemRunningIdx),
                itemCount: queryData.itemCount, lockedTemplate: null,
                categoryLock: CubeInventory.CategoryLock.None, itemsPerMinute: 0d, isPercentageBased: false);

            _cache_itemRunningIdx = queryData.itemRunningIdx;
            _cache_itemCount = queryData.itemCount;
        }
    }
}
