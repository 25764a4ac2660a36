/*
 * Builds the summary panel for one high-voltage pole grid. init stores the grid id, optionally
 * tints the outline, and runs the same refresh that refresh() later repeats on the stored id. Each
 * refresh asks EnergySystemManager for per-type building counts and grid totals, then updates the
 * header texts and three indicator bars. It then reconciles the consumer, battery, enabled-source
 * and disabled-source rows, keyed by the building type's running index. Rows are reused across
 * refreshes: every existing row is queued in a static removal list, rows seen again are taken back
 * out, and whatever stays queued is destroyed at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PGF_HVG_Widget : MonoBehaviour
{
    public GameObject rowContainer_powerSources;
    public GameObject rowContainer_batteries;
    public UIText uiText_noPowerSources;
    public UIText uiText_noBatteries;
    public UIText uiText_sumPowerSources;
    public UIText uiText_sumBatteries;
    public GameObject container_powerSources_disabled;
    public GameObject container_batteries_disabled;
    public GameObject rowContainer_powerSources_disabled;
    public GameObject rowContainer_batteries_disabled;

    /// <summary>
    /// Its effect color is changed only when init is called with highlight set; otherwise the
    /// prefab's color stays.
    /// </summary>
    public Outline outline;

    public UIText uiText_consumerSum;

    public GameObject container_powerConsumers;
    public GameObject rowContainer_powerConsumers;

    public PGF_IndicatorBar indicatorBar_satisfaction;
    public PGF_IndicatorBar indicatorBar_batteries;

    public UIText uiText_header_batteries;
    public UIText uiText_header_satisfaction;

    public PGF_IndicatorBar indicatorBar_powerSources;


    public RectTransform rectTransform_mainFrame;

    /// <summary>
    /// The grid that refresh() queries again; it is set once in init.
    /// </summary>
    [HideInInspector]
    public ulong relatedHvGridId;
    /// <summary>
    /// These last* and sum_* fields keep the raw totals of the latest successful refresh, without
    /// the battery adjustment used for the header; a failed query leaves them unchanged.
    /// </summary>
    [HideInInspector]
    public long lastMaxTotalOutput;
    [HideInInspector]
    public long lastTotalConsumed;
    [HideInInspector]
    public long lastTotalRequired;
    [HideInInspector]
    public long sum_battery_charge_total;
    [HideInInspector]
    public long sum_battery_capacity_total;
    [HideInInspector]
    public long sum_batteryIO;
    [HideInInspector]
    public long lastTotalProduced;

    /// <summary>
    /// Row caches keyed by BuildableObjectTemplate._runningTypeIdx_all, so each dictionary holds
    /// one row per building type; enabled and disabled power sources use separate dictionaries and
    /// separate parents.
    /// </summary>
    Dictionary<int, PGF_PS_Row> dict_ps_rows = new Dictionary<int, PGF_PS_Row>();
    Dictionary<int, PGF_BAT_Row> dict_bat_rows = new Dictionary<int, PGF_BAT_Row>();
    Dictionary<int, PGF_PS_Row> dict_ps_rows_disabled = new Dictionary<int, PGF_PS_Row>();
    Dictionary<int, PGF_PC_Row> dict_pc_rows = new Dictionary<int, PGF_PC_Row>();

    /// <summary>
    /// Scratch buffers indexed by running type index 0..511; the query fills them on every refresh
    /// and the loop below reads exactly these 512 slots.
    /// </summary>
    int[] enabledBuildingsArray = new int[512];
    int[] disabledBuildingsArray = new int[512];
    long[] stats_powerRequested = new long[512];
    long[] stats_energyProvided = new long[512];

    /// <summary>
    /// Applies the highlight before the first refresh and discards the refresh result, so a grid
    /// with no data leaves the widget in its prefab state.
    /// </summary>
    public void init(ulong poleGridId, bool highlight)
    {
        relatedHvGridId = poleGridId;

        if (highlight) 
            outline.effectColor = new Color(1f, 0.5f, 0f, 0.5f);

        _refresh(poleGridId);
    }

    /// <summary>
    /// Returns false when the energy system has no data for the stored grid; the widget then keeps
    /// showing its previous values.
    /// </summary>
    public bool refresh()
    {
        return _refresh(relatedHvGridId);
    }

    private bool _refresh(ulong poleGridId)
    {
        // Cleared every time so that no count or stat from the previous refresh can stay in any
        // slot.
        for (int i = 0; i < 512; i++)
        {
            enabledBuildingsArray[i] = 0;
            disabledBuildingsArray[i] = 0;
            stats_powerRequested[i] = 0;
            stats_energyProvided[i] = 0;
        }


        long maxPowerRequired = 0;
        long totalConsumed = 0;
        long batteryIO = 0;
        long battery_charge_total = 0;
        long battery_capacity_total = 0;
        long satisfaction = 0;
        long maxOut = 0;
        long totalProduced = 0;

        // A zero result returns before any text, bar or row is touched.
        if (EnergySystemManager.energySystem_getUIDataForPoleGrid(poleGridId, enabledBuildingsArray, disabledBuildingsArray, stats_powerRequested, stats_energyProvided, ref maxPowerRequired, ref totalConsumed, ref batteryIO, ref satisfaction, ref battery_capacity_total, ref battery_charge_total, ref maxOut, ref totalProduced)== 0)
            return false;

        long sum_powerRequired = maxPowerRequired;
        long _sum_totalConsumed = totalConsumed;
        // Positive battery IO is added to both demand and consumption, for the header only.
        // Example: required 100, consumed 80 and IO 20 give consumed 100 of required 120, each
        // multiplied by 60 before formatting. Zero or negative IO leaves the reported figures as
        // they are.
        if (batteryIO > 0)
        {
            sum_powerRequired += batteryIO;
            _sum_totalConsumed += batteryIO;
        }

        uiText_header_satisfaction.setText((_sum_totalConsumed * 60).toKiloWatt(0, 1, 2, true) + "/" + (sum_powerRequired * 60).toKiloWatt(0, 1, 2, true));
        // Satisfaction is divided by 10000 for the bar, so a value of 7500 fills three quarters of
        // it.
        indicatorBar_satisfaction.setLevel((float)satisfaction / 10000);

        // With zero capacity the bar is hidden rather than dividing by zero; otherwise the bar
        // shows charge over capacity, e.g. 250 of 1000 gives 0.25.
        if (battery_capacity_total > 0)
        {
            indicatorBar_batteries.gameObject.SetActive(true);
            indicatorBar_batteries.setLevel((float)battery_charge_total / battery_capacity_total); //battery capacity
        }
        else
        {
            indicatorBar_batteries.gameObject.SetActive(false);
            indicatorBar_batteries.setLevel(0f);
        }

        lastMaxTotalOutput = maxOut;
        lastTotalConsumed = totalConsumed;
        lastTotalRequired = maxPowerRequired;
        lastTotalProduced = totalProduced;
        sum_battery_charge_total = battery_charge_total;
        sum_battery_capacity_total = battery_capacity_total;
        sum_batteryIO = batteryIO;

        // The color is chosen by sign: one color for zero or positive IO, another for negative IO.
        // The plus sign appears only for strictly positive IO; for example, 5 is shown as +
        // followed by the formatted 300, while 0 gets no sign.
        string batteryInOutString = "<color=" + (sum_batteryIO >= 0 ? "#0099ff" : "#ff8000") + ">";
        if (sum_batteryIO > 0)
            batteryInOutString += "+";
        batteryInOutString += (sum_batteryIO * 60).toKiloWatt(0, 1, 2, true) + "</color>";

        // Localized header text, with the colored IO string as its only format argument.
        uiText_header_batteries.setText(PoMgr._po("PGF_HVG_BATTERIES", "Batteries ({0})", new object[] { batteryInOutString }));


        long local_sum_power_consumed = 0;
        long local_sum_energy_provided = 0;

        //prepare removal checks
        foreach (PGF_BAT_Row batRow in dict_bat_rows.Values)
            _list_rowsToRemove_bat.Add(batRow);

        // The static removal lists are shared by every widget instance and start empty here,
        // because each refresh clears them before returning.
        foreach (PGF_PC_Row pcRow in dict_pc_rows.Values)
            _list_rowsToRemove_pc.Add(pcRow);


        foreach (PGF_PS_Row psRow in dict_ps_rows.Values)
            _list_rowsToRemove_ps.Add(psRow);

        foreach (PGF_PS_Row psRow in dict_ps_rows_disabled.Values)
            _list_rowsToRemove_ps_disabled.Add(psRow);


        // These flags decide which "none" texts and containers are shown after the loop.
        bool foundBatteries = false;
        bool foundConsumers = false;
        bool foundProducers = false;
        bool foundDisabledProducers = false;

        for (int i = 0; i < 512; i++)
        {
            // Only types that have at least one enabled or disabled building are looked up.
            if (enabledBuildingsArray[i] != 0 || disabledBuildingsArray[i] != 0)
            {
               BuildableObjectTemplate bot = GameRoot.RunningIdxTable_buildableObjects_all.getDataByRunningIdx(i);

                // GENERIC, and any subtype without a case here, gets no row.
                switch (bot.powerSubType)
                {
                    case BuildableObjectTemplate.BuildableObjectPowerSubType.GENERIC:
                        break;

                    case BuildableObjectTemplate.BuildableObjectPowerSubType.POWER_CONSUMER:
                        // Disabled consumers are not listed anywhere in this panel.
                        if (enabledBuildingsArray[i] != 0)
                        {
                            foundConsumers = true;

                            PGF_PC_Row pcRow;
                            // Reuse the existing row for this type and take it off the removal
                            // list, or else instantiate a new row under the consumer container;
                            // each row kind below follows the same pattern.
                            if (!dict_pc_rows.TryGetValue(bot._runningTypeIdx_all, out pcRow))
                            {
                                GameObject newRow = Instantiate(ResourceDB.ui_pgf_pc_row, rowContainer_powerConsumers.transform, false);
                                pcRow = newRow.GetComponent<PGF_PC_Row>();
                                dict_pc_rows.Add(bot._runningTypeIdx_all, pcRow);
                            }
                            else
                            {
                                _list_rowsToRemove_pc.Remove(pcRow);
                            }


                            // The row scales the requested value by 60 itself. The running sum is
                            // scaled here, so uiText_consumerSum is later formatted without
                            // further scaling.
                            pcRow.init(bot, stats_powerRequested[i], (int)enabledBuildingsArray[i]);
                            local_sum_power_consumed += stats_powerRequested[i] * 60;
                        }
                        break;

                    case BuildableObjectTemplate.BuildableObjectPowerSubType.BATTERY:
                        // A battery row is made when either count is nonzero, so a type with only
                        // disabled batteries gets a row showing count 0 and zero capacity.
                        foundBatteries = true;

                        PGF_BAT_Row batRow;
                        if (!dict_bat_rows.TryGetValue(bot._runningTypeIdx_all, out batRow))
                        {
                            GameObject newRow = Instantiate(ResourceDB.ui_pgf_bat_row, rowContainer_batteries.transform, false);
                            batRow = newRow.GetComponent<PGF_BAT_Row>();
                            dict_bat_rows.Add(bot._runningTypeIdx_all, batRow);
                        }
                        else
                        {
                            _list_rowsToRemove_bat.Remove(batRow);
                        }

                        // Capacity is the per-unit capacity times the enabled count, truncated to
                        // long; for example, 500 per unit with 3 enabled gives 1500.
                        batRow.init(bot, (int)enabledBuildingsArray[i], (long)(bot.battery_capacityKJ_fpm * enabledBuildingsArray[i]));

                        break;

                    case BuildableObjectTemplate.BuildableObjectPowerSubType.POWER_SOURCE:
                       
                        if (enabledBuildingsArray[i]  > 0)
                        {
                            foundProducers = true;

                            PGF_PS_Row psRow;
                            if (!dict_ps_rows.TryGetValue(bot._runningTypeIdx_all, out psRow))
                            {
                                GameObject newRow = Instantiate(ResourceDB.ui_pgf_ps_row, rowContainer_powerSources.transform, false);
                                psRow = newRow.GetComponent<PGF_PS_Row>();
                                dict_ps_rows.Add(bot._runningTypeIdx_all, psRow);
                            }
                            else
                            {
                                _list_rowsToRemove_ps.Remove(psRow);
                            }

                            // Unlike the consumer row, the source row receives an already scaled
                            // value. The local sum stays unscaled and is multiplied by 60 when the
                            // sum text is written.
                            psRow.init(bot, (int)enabledBuildingsArray[i], stats_energyProvided[i] * 60, true);
                            local_sum_energy_provided += stats_energyProvided[i];
                        }
                       
                        if(disabledBuildingsArray[i] > 0)
                        {
                            foundDisabledProducers = true;
                            
                            PGF_PS_Row psRow;
                            if (!dict_ps_rows_disabled.TryGetValue(bot._runningTypeIdx_all, out psRow))
                            {
                                GameObject newRow = Instantiate(ResourceDB.ui_pgf_ps_row, rowContainer_powerSources_disabled.transform, false);
                                psRow = newRow.GetComponent<PGF_PS_Row>();
                                dict_ps_rows_disabled.Add(bot._runningTypeIdx_all, psRow);
                            }
                            else
                            {
                                _list_rowsToRemove_ps_disabled.Remove(psRow);
                            }

                            // Disabled sources are shown with their count and a dash in place of
                            // output.
                            psRow.init(bot, (int)disabledBuildingsArray[i], 0, false);
                        }
                        break;
                }
            }
        }

        //update Batteries List
        if (foundBatteries)
        {
            // Charge and capacity come from the grid totals, not from the rows.
            uiText_sumBatteries.setText(battery_charge_total.toKiloJoule(2, 2, "{0:0.00}", "{0:0.00}") + "/" + battery_capacity_total.toKiloJoule(0, 2, true));
            uiText_noBatteries.gameObject.SetActive(false);
        }
        else
        {
            uiText_noBatteries.gameObject.SetActive(true);
            uiText_sumBatteries.setText("");
        }
        // The disabled-battery container is always hidden.
        container_batteries_disabled.SetActive(false);

        //initiate frame removals 
        foreach (PGF_BAT_Row pcRow in _list_rowsToRemove_bat)
        {
            // Each row stored its template in init, so its dictionary key can be read back here.
            dict_bat_rows.Remove(pcRow.bot._runningTypeIdx_all);
            Destroy(pcRow.gameObject);
        }
        _list_rowsToRemove_bat.Clear();


        //consumer frame:
        if (foundConsumers)
            container_powerConsumers.SetActive(true);
        else
            container_powerConsumers.SetActive(false);

        // This sum was already scaled by 60 in the loop.
        uiText_consumerSum.setText(local_sum_power_consumed.toKiloWatt(0, 1, 2, true));

        foreach (PGF_PC_Row pcRow in _list_rowsToRemove_pc)
        {
            dict_pc_rows.Remove(pcRow.bot._runningTypeIdx_all);
            Destroy(pcRow.gameObject);
        }
        _list_rowsToRemove_pc.Clear();


        //update Production List
        if (foundProducers)
        {
            uiText_sumPowerSources.setText(((long)local_sum_energy_provided * 60).toKiloWatt(0, 1, 2, true));

            // The bar shows total produced over maximum output, e.g. 300 of 400 gives 0.75; it
            // stays at 0 when the listed sources provided nothing.
            float satis = 0f;
            if (local_sum_energy_provided > 0)
                satis = (float)lastTotalProduced / (float)lastMaxTotalOutput;

            indicatorBar_powerSources.setLevel(satis);
            uiText_noPowerSources.gameObject.SetActive(false);
        }
        else
        {
            uiText_noPowerSources.gameObject.SetActive(true);

            indicatorBar_powerSources.setLevel(0f);
            uiText_sumPowerSources.setText("");
        }

        foreach (PGF_PS_Row pcRow in _list_rowsToRemove_ps)
        {
            dict_ps_rows.Remove(pcRow.bot._runningTypeIdx_all);
            Destroy(pcRow.gameObject);
        }
        _list_rowsToRemove_ps.Clear();


        //update disabled List
        if (foundDisabledProducers)
        {
            container_powerSources_disabled.SetActive(true);
        }
        else
        {
            container_powerSources_disabled.SetActive(false);
        }

        // Rows are destroyed only after every row has been updated, so a row reused in this pass
        // is never destroyed.
        foreach (PGF_PS_Row pcRow in _list_rowsToRemove_ps_disabled)
        {
            dict_ps_rows_disabled.Remove(pcRow.bot._runningTypeIdx_all);
            Destroy(pcRow.gameObject);
        }
        _list_rowsToRemove_ps_disabled.Clear();


        return true;
    }

    /// <summary>
    /// Shared across all instances; each refresh fills and empties these lists within the same
    /// call, and the initial capacity of 512 matches the number of type slots.
    /// </summary>
    static List<PGF_BAT_Row> _list_rowsToRemove_bat = new List<PGF_BAT_Row>(512);
    static List<PGF_PC_Row> _list_rowsToRemove_pc = new List<PGF_PC_Row>(512);
    static List<PGF_PS_Row> _list_rowsToRemove_ps = new List<PGF_PS_Row>(512);
    static List<PGF_PS_Row> _list_rowsToRemove_ps_disabled = new List<PGF_PS_Row>(512);
}
