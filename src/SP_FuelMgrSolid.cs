/*
 * Drives the solid fuel section of a screen panel. init saves the default colors of an optional
 * extra button, and resfreshPanel takes each poll's data and that button. Each refresh updates the
 * fuel and residual item slots. When the fuel count or pregenerated energy changed, it redraws the
 * progress bar and picks a label: fuel with a count, low fuel while items are gone but energy
 * remains, or missing fuel when both are zero. Only the missing state flashes, at most once per
 * second. The residual slot shows only when it holds items or the current fuel can leave residue.
 */
using UnityEngine;
using UnityEngine.UI;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using System;

public class SP_FuelMgrSolid : MonoBehaviour {
    public ScreenPanel_ItemSlot itemSlot_fuel;
    public ScreenPanel_ItemSlot itemSlot_fuel_residual;

    public Image uiImage_progressBarFuel;
    public Image uiImage_progressBarFuelBG;

    public UIText uiText_fuelBar;
    public UIText uiText_residualSlotHeader; //Optional

    private uint _cache_lastSetFuelCount = UInt32.MaxValue;
    private long _cache_fuelMgr_pregeneratedPower = Int64.MinValue;
    /// <summary>
    /// 1 marks the missing-fuel state that drives the flashing below, and 0 any other state.
    /// Byte.MaxValue means no state has been chosen yet.
    /// </summary>
    private byte _cache_fuelStateIsEmpty = Byte.MaxValue;
    private bool _cache_fuelStateEmptyLastColorRed = true;

    private float _cache_fuelStateEmptyLastTime = 0f;

    private bool useExtraFlashButton;
    private ColorBlock cbDefaultButton;

    public void init(Button uiButton_extraFlashingBtn) {
        // A null button turns off all button recoloring. The colors saved here are what the
        // flashing restores.
        useExtraFlashButton = uiButton_extraFlashingBtn != null;
        if(useExtraFlashButton) {
            cbDefaultButton = uiButton_extraFlashingBtn.colors;
        }
    }

    public void resfreshPanel(FuelMgrSolidPollingUpdateData queryData, Button uiButton_extraFlashingBtn) {
        //Set item slot data
        itemSlot_fuel.slotUpdateNative(queryData.itemBufferSlot_fuel, 0d, 
            false, BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.Fuel);
        itemSlot_fuel_residual.slotUpdateNative(queryData.itemBufferSlot_residual, 0d, false, BuildableObjectTemplate.ItemBufferUIRow.ItemBufferUISlot.ItemBufferUIFlavorType.Residual);

        //Update progress bar as well as status text to reflect when we're out of fuel.
        if(_cache_lastSetFuelCount != queryData.itemBufferSlot_fuel.itemCount || _cache_fuelMgr_pregeneratedPower != queryData.fuelMgr_pregeneratedPower) {
            if(queryData.fuelMgr_pregeneratedPower > 0) {
                // The fill is remaining pregenerated energy over the last burnt item's energy;
                // e.g. 300 of 1200 gives 0.25. With nothing pregenerated the bar is zeroed instead
                // of dividing.
                uiImage_progressBarFuel.fillAmount = (float)queryData.fuelMgr_pregeneratedPower / (float)queryData.fuelMgr_lastBurntItemKJ;
            } else {
                uiImage_progressBarFuel.fillAmount = 0;
            }

            // Computed before the caches are overwritten below, so it still tells whether the item
            // count changed on this refresh.
            bool fuelMgrBarFuelChanged = !(_cache_lastSetFuelCount == queryData.itemBufferSlot_fuel.itemCount);

            if(queryData.itemBufferSlot_fuel.itemCount > 0) {
                // Already inside a changed block, but the label shows the count. It is therefore
                // rewritten only when the count itself changed, not on energy-only changes.
                if(_cache_lastSetFuelCount != queryData.itemBufferSlot_fuel.itemCount) {
                    uiText_fuelBar.setText(PoMgr._po("SPP_FUEL_MANAGER_FUEL", "FUEL ({0})", new object[] { queryData.itemBufferSlot_fuel.itemCount }));
                    _cache_fuelStateIsEmpty = 0;

                    //Reset fuel missing flashing if necessary
                    if(useExtraFlashButton) {
                        uiButton_extraFlashingBtn.colors = cbDefaultButton;
                    }
                    uiImage_progressBarFuelBG.color = Color.white;
                }
                
            } else {
                // With no items left, zero pregenerated energy means missing fuel. Nonzero energy
                // means the last item is still burning, which counts as low fuel.
                if(queryData.fuelMgr_pregeneratedPower == 0) {
                    if(_cache_fuelMgr_pregeneratedPower != queryData.fuelMgr_pregeneratedPower || fuelMgrBarFuelChanged) {
                        uiText_fuelBar.setText(PoMgr._po("SPP_FUEL_MANAGER_MISSING_FUEL", "MISSING FUEL"));
                        _cache_fuelStateIsEmpty = 1;
                        // The next flash toggle therefore turns white first.
                        _cache_fuelStateEmptyLastColorRed = true;
                    }
                } else {
                    if(_cache_fuelMgr_pregeneratedPower != queryData.fuelMgr_pregeneratedPower || fuelMgrBarFuelChanged) {
                        uiText_fuelBar.setText(PoMgr._po("SPP_FUEL_MANAGER_LOW_FUEL", "LOW FUEL"));
                        _cache_fuelStateIsEmpty = 0;

                        //Reset fuel missing flashing if necessary
                        if(useExtraFlashButton) {
                            uiButton_extraFlashingBtn.colors = cbDefaultButton;
                        }
                        uiImage_progressBarFuelBG.color = Color.white;
                    }
                }
            }

            _cache_lastSetFuelCount = queryData.itemBufferSlot_fuel.itemCount;
            _cache_fuelMgr_pregeneratedPower = queryData.fuelMgr_pregeneratedPower;
        }

        // Only the missing state flashes, and the low state stays still. Red last switches to
        // white, otherwise to orange (RGB 255, 128, 0); the flag then flips.
        if(_cache_fuelStateIsEmpty == 1 && (Time.time - _cache_fuelStateEmptyLastTime > 1f)) {
            if(_cache_fuelStateEmptyLastColorRed) {
                uiImage_progressBarFuelBG.color = Color.white;
                if(useExtraFlashButton) {
                    uiButton_extraFlashingBtn.colors = cbDefaultButton;
                }
            } else {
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


        //Determining whether or not we need to show the fuel residual panel. It must be displayed if either an item is contained in it, or if the fuel template defines the possibility for fuel residuals to be there in the first place.
        bool containsResiduals = false;
        // The residual slot is shown if it holds at least one item of a real template;
        // UInt16.MaxValue means no template.
        if(queryData.itemBufferSlot_residual.itemTemplateIdx != UInt16.MaxValue) {
            if(queryData.itemBufferSlot_residual.itemCount > 0) {
                containsResiduals = true;
            }
        }

        if(!containsResiduals) {
            if(queryData.itemBufferSlot_fuel.itemTemplateIdx != UInt16.MaxValue) {
                //It doesn't contain any residue items; check if the current fuel item has the possibility to drop residue items
                if(GameRoot.RunningIdxTable_itemTemplates_all.getDataByRunningIdx(queryData.itemBufferSlot_fuel.itemTemplateIdx).burnable_residualItemTemplate != null) {
                    containsResiduals = true;
                }
            }
        }

        itemSlot_fuel_residual.gameObject.SetActive(containsResiduals);
        // The header is optional, so it is toggled only when assigned.
        if(uiText_residualSlotHeader != null) {
            uiText_residualSlotHeader.gameObject.SetActive(containsResiduals);
        }
    }
}
