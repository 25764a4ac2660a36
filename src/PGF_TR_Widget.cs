/*
 * Shows one transformer group between a high-voltage pole grid and a low-voltage energy grid. init
 * stores both ids and fills the widget if both still validate. refresh, called from
 * PowerGridFrame.Update, also checks that the two grids are still connected and returns false
 * otherwise. _refresh asks EnergySystemManager for per-type counts of enabled and disabled
 * transformers plus capacity and demand totals. It then reconciles one PGF_TR_Row per transformer
 * item in two sections, sets the demand-to-capacity bar and shows a warning when capacity is
 * nearly used up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UIWidgets;
using TMPro;

public class PGF_TR_Widget : MonoBehaviour
{
    public GameObject container_transformers;
    public GameObject container_transformers_disabled;
    public GameObject content_disabled;

    public GameObject container_missingCapacity;
    public UIRaycastTooltip raycastTooltip_missingCapacity;
    public UIText uiText_missingCapacity;

    public UIText uiText_sum;
    public UIText uiText_noneEnabled;
    public Outline outline;
    public PGF_IndicatorBar indicatorBar_capacity;

    /// <summary>
    /// Rows are keyed by the transformer's parent item template, so a later refresh re-inits the
    /// same row object instead of creating a new one.
    /// </summary>
    private Dictionary<ItemTemplate, PGF_TR_Row> dict_tr_rows = new Dictionary<ItemTemplate, PGF_TR_Row>();
    private Dictionary<ItemTemplate, PGF_TR_Row> dict_tr_disabled_rows = new Dictionary<ItemTemplate, PGF_TR_Row>();

    public RectTransform rectTransform_mainFrame;

    /// <summary>
    /// Buffers filled by energySystem_getUIDataForTransformerGroup and indexed by a template's
    /// _runningTypeIdx_transformer; their size matches the 16 table entries the row loops walk.
    /// </summary>
    private int[] enabledTransformerArray = new int[16];
    private int[] disabledTransformerArray = new int[16];

    /// <summary>
    /// Scratch lists shared by every widget instance; _refresh fills and clears each one within a
    /// single call, so no entry carries over.
    /// </summary>
    private static List<PGF_TR_Row> _list_rowsToRemove_tr = new List<PGF_TR_Row>(16);
    private static List<PGF_TR_Row> _list_rowsToRemove_tr_disabled = new List<PGF_TR_Row>(16);

    [HideInInspector] public ulong relatedLvGridId = 0;
    [HideInInspector] public ulong relatedHvGridId = 0;

    private void Awake()
        {
            raycastTooltip_missingCapacity.setTooltipText(PoMgr._po("PGF_TR_MISSING_CAPACITY", "You need to build more transformers on the energy grid to increase the maximum transmission rate."));
        }

    public void init(ulong hvgId, ulong lvgId, bool highlight)
        {
            relatedHvGridId = hvgId;
            relatedLvGridId = lvgId;
            if(highlight == true){outline.effectColor = new Color(1, 0.5f, 0.0f, 0.5f);}

            bool validPoleGrid = EnergySystemManager.energySystem_validatePoleGridId(relatedHvGridId) == IOBool.iotrue;
            bool validEnergyGrid = EnergySystemManager.energySystem_validateEnergySystemId(relatedLvGridId) == IOBool.iotrue;
            // If either id no longer validates, the widget stays empty and the next refresh
            // returns false.
            if(validPoleGrid == false || validEnergyGrid == false){return;}
            _refresh(hvgId, lvgId);
        }

    public bool refresh()
        {
            if(EnergySystemManager.energySystem_validatePoleGridId(relatedHvGridId) != IOBool.iotrue){return false;} 
            if(EnergySystemManager.energySystem_validateEnergySystemId(relatedLvGridId) != IOBool.iotrue){return false;}
            // A false result from any of these checks makes PowerGridFrame.Update rebuild the
            // whole frame.
            if(EnergySystemManager._pgfHelper_validateHvgToLvgConnection(relatedLvGridId, relatedHvGridId) == IOBool.iofalse){return false;}
            return _refresh(relatedHvGridId, relatedLvGridId);
        }

    private bool _refresh(ulong poleGridId, ulong energyGridId)
        {
            long sumCap = 0;
            // Mark and sweep: every existing row is first marked for removal, the loop below
            // unmarks each row whose type still has a positive count, and rows left marked are
            // destroyed. Example: rows for types A and B exist, and now only A has a count, so A
            // is re-inited and B is destroyed.
            foreach(PGF_TR_Row row in dict_tr_rows.Values)
            {
                _list_rowsToRemove_tr.Add(row);
            }
            long hvgTotalCapacity = 0;
            long lvgTotalCapacity = 0;
            long totalDemand = 0;
            long totalCompensatedCapacity = 0;
            EnergySystemManager.energySystem_getUIDataForTransformerGroup(poleGridId, energyGridId, enabledTransformerArray, disabledTransformerArray, ref hvgTotalCapacity, ref lvgTotalCapacity, ref totalDemand, ref totalCompensatedCapacity);

            // With no high-voltage capacity the loop is skipped, so every enabled row stays marked
            // and is destroyed, sumCap stays 0 and the "none enabled" text is shown.
            if(hvgTotalCapacity > 0)
            {
                for(int i = 0; i < 16; i++)
                {
                    BuildableObjectTemplate rtBOT = GameRoot.RunningIdxTable_buildableObjects_transformer.table_data[i];
                    if(rtBOT == null) {continue;}
                    if(enabledTransformerArray[rtBOT._runningTypeIdx_transformer] <= 0) {continue;} 
                    PGF_TR_Row row = null;
                    if(dict_tr_rows.TryGetValue(rtBOT.parentItemTemplate, out row) == false)
                    {
                        row = GameObject.Instantiate(ResourceDB.ui_pgf_tr_row, container_transformers.transform, false).GetComponent<PGF_TR_Row>();
                        dict_tr_rows.Add(rtBOT.parentItemTemplate, row);
                    }
                    else
                    {
                        _list_rowsToRemove_tr.Remove(row);
                    }
                    row.init(rtBOT.parentItemTemplate, enabledTransformerArray[rtBOT._runningTypeIdx_transformer], true);

                    // Example: two transformers of a rate-300 type plus one of a rate-500 type
                    // give sumCap 1100.
                    sumCap += rtBOT.transformer_transmissionRate_kjPerS_fpm * enabledTransformerArray[rtBOT._runningTypeIdx_transformer];
                }
                uiText_noneEnabled.gameObject.SetActive(false);
            }
            else
            {
                uiText_noneEnabled.gameObject.SetActive(true);
            }

            foreach(PGF_TR_Row row in _list_rowsToRemove_tr)
            {
                dict_tr_rows.Remove(row.itemTemplate);
                GameObject.Destroy(row.gameObject);
            }
            _list_rowsToRemove_tr.Clear();

            // Demand is scaled by 60 here and in the fill ratio below, so the text and the bar
            // compare the same numbers.
            uiText_sum.setText((totalDemand*60).toKiloWatt(0,1,2,true) + "/" + sumCap.toKiloWatt(0,1,2,true));

            float indicatorBarFill = 0f;
            // Example: demand 30 becomes 1800 against sumCap 1200, a ratio of 1.5, which is pinned
            // to 1.1; with zero capacity the fill stays 0.
            if(sumCap > 0){indicatorBarFill = (float)(totalDemand*60) / (float)sumCap;}
            if(indicatorBarFill > 1){indicatorBarFill = 1.1f;}
            indicatorBar_capacity.setLevel(indicatorBarFill);

            // The warning shows from 99% use upward, so it covers every overloaded group.
            if(indicatorBarFill >= 0.99f)
            {
                uiText_missingCapacity.setText(PoMgr._po("PGF_TR_CAPACITY_REQUIRED", "{0} total capacity required!", new object[]{(totalCompensatedCapacity*60).toKiloWatt(0, 1, 2, true)}));
                container_missingCapacity.gameObject.SetActive(true);
            }
            else{container_missingCapacity.gameObject.SetActive(false);}



            foreach(PGF_TR_Row row in dict_tr_disabled_rows.Values)
            {
                _list_rowsToRemove_tr_disabled.Add(row);
            }

            // Disabled rows use the same sweep, gated on lvgTotalCapacity; they add nothing to
            // sumCap and show a dash.
            if(lvgTotalCapacity > 0)
            {
                for(int i = 0; i < 16; i++)
                {
                    BuildableObjectTemplate rtBOT = GameRoot.RunningIdxTable_buildableObjects_transformer.table_data[i];
                    if(rtBOT == null) {continue;}
                    if(disabledTransformerArray[rtBOT._runningTypeIdx_transformer] <= 0) {continue;} 
                    PGF_TR_Row row = null;
                    if(dict_tr_disabled_rows.TryGetValue(rtBOT.parentItemTemplate, out row) == false)
                    {
                        row = GameObject.Instantiate(ResourceDB.ui_pgf_tr_row, container_transformers_disabled.transform, false).GetComponent<PGF_TR_Row>();
                        dict_tr_disabled_rows.Add(rtBOT.parentItemTemplate, row);
                    }
                    else
                    {
                        _list_rowsToRemove_tr_disabled.Remove(row);
                    }
                    row.init(rtBOT.parentItemTemplate, disabledTransformerArray[rtBOT._runningTypeIdx_transformer], false);
                }
            }

            foreach(PGF_TR_Row row in _list_rowsToRemove_tr_disabled)
            {
                dict_tr_disabled_rows.Remove(row.itemTemplate);
                GameObject.Destroy(row.gameObject);
            }
            _list_rowsToRemove_tr_disabled.Clear();

            // The disabled section is visible only while at least one disabled row survives the
            // sweep.
            if(dict_tr_disabled_rows.Count > 0){content_disabled.SetActive(true);}
            else{content_disabled.SetActive(false);}
            return true;
        }
}
