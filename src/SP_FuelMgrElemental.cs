/*
 * Drives the fluid fuel section of a screen panel. init records the default colors of an optional
 * extra button and shows or hides the residual slot. resfreshPanel takes each poll's data and the
 * same button: it updates both fluid slots and redraws the burn bar when the pregenerated or last
 * burnt energy changes. It then classifies the fuel as missing, low or sufficient and sets the
 * label when that state changes. While the state is not sufficient, it alternates the bar
 * background, and the button if given, between white and orange about once per second.
 */
using UnityEngine;
using UnityEngine.UI;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using System;

public class SP_FuelMgrElemental : MonoBehaviour {
    public ScreenPanel_ItemSlotElemental itemSlot_fuel;
    public ScreenPanel_ItemSlotElemental itemSlot_fuel_residual;

    public Image uiImage_progressBarFuel;
    public Image uiImage_progressBarFuelBG;

    public UIText uiText_fuelBar;
    public UIText uiText_residualSlotHeader; //Optional

    /// <summary>
    /// -1 matches none of the three states, so the first refresh always sets the label.
    /// </summary>
    private int _cache_currentFuelBarStyle = -1; //0: empty fuel, 1: low fuel, 2: enough fuel

    private long _cache_fuelMgr_pregeneratedPower = Int64.MinValue;
    private long _cache_fuelMgr_lastBurntItem = Int64.MinValue;

    private bool _cache_fuelStateEmptyLastColorRed = true;

    /// <summary>
    /// Time.time of the last flash toggle. Starting at 0 makes the first toggle due once more than
    /// one second of game time has passed.
    /// </summary>
    private float _cache_fuelStateEmptyLastTime = 0f;

    private bool useExtraFlashButton;
    private ColorBlock cbDefaultButton;

    public void init(Button uiButton_extraFlashingBtn, BuildableObjectTemplate bot, bool hasResidualSupport) {
        // A null button turns off all button recoloring. resfreshPanel recolors the button it is
        // given, using the default colors saved here.
        useExtraFlashButton = uiButton_extraFlashingBtn != null;
        if(useExtraFlashButton) {
            cbDefaultButton = uiButton_extraFlashingBtn.colors;
        }

        //As of 0.6.0 the residual item slot is optional. Some existing recipes might not even allow the usage of power plant shards (only designed for ion engine), so we don't require that our design has a residual slot anymore.
        itemSlot_fuel_residual.gameObject.SetActive(hasResidualSupport);
        if(uiText_residualSlotHeader != null) {
            // The header is optional, so it is toggled only when assigned.
            uiText_residualSlotHeader.gameObject.SetActive(hasResidualSupport);
        }
    }

    public void resfreshPanel(FuelMgrElementalPollingUpdateData queryData, Button uiButton_extraFlashingBtn) {
        //Refresh elemental fuel slot
        itemSlot_fuel.slotUpdateNative(queryData.inputIOFB, 0d);

        //Refresh residual fuel slot
        itemSlot_fuel_residual.slotUpdateNative(queryData.outputIOFB, 0d);

        //Refresh progress bar
        if(_cache_fuelMgr_pregeneratedPower != queryData.fuelMgr_pregeneratedPower || _cache_fuelMgr_lastBurntItem != queryData.fuelMgr_lastBurntItemKJ) {
            if(queryData.fuelMgr_pregeneratedPower > 0) {
                // The fill is remaining pregenerated energy over the energy of the last burnt
                // fuel; e.g. 300 of 1200 gives 0.25. With nothing pregenerated the bar is zeroed
                // instead of dividing.
                uiImage_progressBarFuel.fillAmount = (float)queryData.fuelMgr_pregeneratedPower / (float)queryData.fuelMgr_lastBurntItemKJ;
            } else {
                uiImage_progressBarFuel.fillAmount = 0;
            }

            _cache_fuelMgr_pregeneratedPower = queryData.fuelMgr_pregeneratedPower;
            _cache_fuelMgr_lastBurntItem = queryData.fuelMgr_lastBurntItemKJ;
        }

        int curIndicatorState = 0;
        // More than 1 l stored counts as enough fuel (state 2). An about-empty slot is missing
        // fuel (state 0) only when no pregenerated energy is left, otherwise low (state 1). Any
        // amount between empty and 1 l is also low.
        if(queryData.inputIOFB.content_l > 1f) {
            curIndicatorState = 2;
        } else {
            if(Mathf.Approximately(queryData.inputIOFB.content_l, 0f)) {
                if(queryData.fuelMgr_pregeneratedPower > 0L) {
                    curIndicatorState = 1; //Low Fuel
                } else {
                    curIndicatorState = 0; //Fuel missing
                }
            } else {
                curIndicatorState = 1; //Low Fuel
            }
        }
        // Both low and missing fuel flash, not only missing.
        bool frozenFuelState = curIndicatorState != 2;

        //Set state
        if(_cache_currentFuelBarStyle != curIndicatorState) {
            if(curIndicatorState == 0) {
                uiText_fuelBar.setText(PoMgr._po("SPP_FUEL_MANAGER_ELEMENTAL_MISSING_FUEL", "MISSING FUEL"));
                // Marking the last color as red makes the next toggle switch to white first.
                _cache_fuelStateEmptyLastColorRed = true;
                
            } else if(curIndicatorState == 1) {
                uiText_fuelBar.setText(PoMgr._po("SPP_FUEL_MANAGER_ELEMENTAL_LOW_FUEL", "LOW FUEL"));

                //Reset fuel missing flashing if necessary
                if(useExtraFlashButton) {
                    uiButton_extraFlashingBtn.colors = cbDefaultButton;
                }
                // Low fuel resets the colors here, but the flashing below still runs because
                // frozenFuelState is true for state 1.
                uiImage_progressBarFuelBG.color = Color.white;
            } else if(curIndicatorState == 2) {
                uiText_fuelBar.setText("");

                //Reset fuel missing flashing if necessary
                if(useExtraFlashButton) {
                    uiButton_extraFlashingBtn.colors = cbDefaultButton;
                }
                uiImage_progressBarFuelBG.color = Color.white;
            }
            _cache_currentFuelBarStyle = curIndicatorState;
        }

        // Toggles at most once per second. A red last color switches back to white and the default
        // button colors, otherwise to orange; the flag then flips.
        if(frozenFuelState && (Time.time - _cache_fuelStateEmptyLastTime > 1f)) {
            if(_cache_fuelStateEmptyLastColorRed) {
                uiImage_progressBarFuelBG.color = Color.white;
                if(useExtraFlashButton) {
                    uiButton_extraFlashingBtn.colors = cbDefaultButton;
                }
            } else {
                // Orange is RGB 255, 128, 0 expressed on Unity's 0..1 color scale.
                uiImage_progressBarFuelBG.color = new Color(255f / 255f, 128f / 255f, 0);

                if(useExtraFlashButton) {
                    ColorBlock cb = uiButton_extraFlashingBtn.colors;
                    cb.normalColor = new Color(255f / 255f, 128f / 255f, 0);
                    uiButton_extraFlashingBtn.colors = cb;
                }
            }
            _cache_fuelStateEmptyLastColorRed = !_cache_fuelStateEmptyLastColorRed;

            _cache_fuelStateEmptyLastTime = Time.time;
        }
    }
}
