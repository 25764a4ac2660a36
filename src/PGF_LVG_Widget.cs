/*
 * Builds the summary panel for one low-voltage energy grid, following the same init/refresh
 * pattern as the high-voltage widget. Each refresh reads per-type enabled and disabled counts,
 * per-producer output and per-type power draw from EnergySystemManager. It then writes the
 * satisfaction header and bars and reconciles the enabled-source, disabled-source and consumer
 * rows, keyed by running type index. Batteries and transformers are not listed. Any row not
 * matched again in a pass is destroyed at the end of that pass.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PGF_LVG_Widget : MonoBehaviour
{
    public GameObject container_powerSources;
    public GameObject container_powerConsumers;
    public GameObject rowContainer_powerSources;
    public GameObject rowContainer_powerConsumers;
    public UIText uiText_noConsumer;
    public UIText uiText_noEnabledPowerSources;
    public GameObject container_powerSources_disabled;
    public GameObject rowContainer_powerSources_disabled;

    public Outline outline;

    public UIText uiText_consumerSum;
    public UIText uiText_sumPowerSources;
    public PGF_IndicatorBar indicatorBar_satisfaction;
    public UIText uiText_header_satisfaction;
    public PGF_IndicatorBar indicatorBar_localPowerSources;



    /// <summary>
    /// The grid that refresh() queries again.
    /// </summary>
    [HideInInspector]
    public ulong relatedLvGridId;

    //used for GUI purpose
    [HideInInspector]
    public long lastMaxTotalOutput;

    [HideInInspector]
    public long lastTotalRequired;

    [HideInInspector]
    public long lastTotalProduced;

    Dictionary<int, PGF_PS_Row> dict_ps_rows = new Dictionary<int, PGF_PS_Row>();
    Dictionary<int, PGF_PS_Row> dict_ps_rows_disabled = new Dictionary<int, PGF_PS_Row>();

    Dictionary<int, PGF_PC_Row> dict_pc_rows = new Dictionary<int, PGF_PC_Row>();

    /// <summary>
    /// Counts per running type index are ushort here, unlike the int arrays of the high-voltage
    /// widget. powerDrawArray uses the same index, while energySourceArray is indexed by a
    /// template's producer index and has 32 entries.
    /// </summary>
    ushort[] enabledBuildingsArray = new ushort[512];
    ushort[] disabledBuildingsArray = new ushort[512];
    long[] energySourceArray = new long[32];
    long[] powerDrawArray = new long[512];
    public void init(ulong energyGridId, bool highlight)
    {
        this.relatedLvGridId = energyGridId;

        if (highlight)
            outline.effectColor = new Color(1f, 0.5f, 0f, 0.5f);

        _refresh(energyGridId);
    }



    public bool refresh()
    {
        return _refresh(relatedLvGridId);
    }

    private bool _refresh(ulong energyGridId)
    {
        // Only the count arrays are cleared; energySourceArray and powerDrawArray keep their old
        // contents until the query writes them.
        for (int i = 0; i < 512; i++)
        {
            enabledBuildingsArray[i] = 0;
            disabledBuildingsArray[i] = 0;
        }
        // Reset before the query so that no earlier produced total is carried over; it is then
        // passed by reference along with the other last* fields.
        lastTotalProduced = 0;
        long satisfaction = 0;
        
        if (EnergySystemManager.energySystem_getUIDataForEnergyGrid(energyGridId, enabledBuildingsArray, disabledBuildingsArray, energySourceArray, ref lastTotalProduced, powerDrawArray, ref lastMaxTotalOutput, ref lastTotalRequired, ref satisfaction)== 0)
            return false;

        long amountRequired = lastTotalRequired;
        // Consumption is derived rather than reported: required is scaled by satisfaction through
        // FixedPointMath.fpm_mul. The header multiplies both values by 60, and the bar divides
        // satisfaction by 10000.
        long amountConsumed = FixedPointMath.fpm_mul(lastTotalRequired, satisfaction);
        this.uiText_header_satisfaction.setText((amountConsumed * 60).toKiloWatt(0, 1, 2, true) + "/" + (amountRequired * 60).toKiloWatt(0, 1, 2, true));
        this.indicatorBar_satisfaction.setLevel((float)satisfaction / 10000);

        bool foundProducer = false;
        bool foundDisabledProducer = false;

        long localEnergyProduced = 0;
        // Queue every existing row for removal; rows matched below are taken back off the list.
        foreach (PGF_PS_Row psRow in dict_ps_rows.Values)
            _list_rowsToRemove_powerSources.Add(psRow);

        foreach (PGF_PS_Row psRow in dict_ps_rows_disabled.Values)
            _list_rowsToRemove_powerSource_disabled.Add(psRow);


        bool foundConsumer = false;
        long local_sum_power_consumed = 0;
        foreach (PGF_PC_Row psRow in dict_pc_rows.Values)
            _list_rowsToRemove_powerConsumer.Add(psRow);

        for (int i = 0; i < 512; i++)
        {
            // Unlike the high-voltage loop, this loop looks up every index and skips those with no
            // template.
            BuildableObjectTemplate bot = GameRoot.RunningIdxTable_buildableObjects_all.getDataByRunningIdx(i);
            if (bot == null)
            {
                continue;
            }

            switch (bot.powerSubType)
            {
                // Generic, transformer and battery types are skipped; every subtype without its
                // own case falls to default and is treated as a consumer.
                case BuildableObjectTemplate.BuildableObjectPowerSubType.GENERIC:
                case BuildableObjectTemplate.BuildableObjectPowerSubType.TRANSFORMER:
                case BuildableObjectTemplate.BuildableObjectPowerSubType.BATTERY:
                    //these are not shown here
                    break;

                case BuildableObjectTemplate.BuildableObjectPowerSubType.POWER_SOURCE:
                    if (enabledBuildingsArray[i] != 0)
                    {
                        foundProducer = true;

                        PGF_PS_Row psRow;
                        if (!dict_ps_rows.TryGetValue(bot._runningTypeIdx_all, out psRow))
                        {
                            GameObject newRow = GameObject.Instantiate(ResourceDB.ui_pgf_ps_row, rowContainer_powerSources.transform, false);
                            psRow = newRow.GetComponent<PGF_PS_Row>();
                            dict_ps_rows.Add(bot._runningTypeIdx_all, psRow);
                        }
                        else
                        {
                            _list_rowsToRemove_powerSources.Remove(psRow);
                        }


                        // Output is read by the template's producer index, not by i. The row gets
                        // the value scaled by 60, while the local sum stays unscaled.
                        psRow.init(bot, enabledBuildingsArray[i], energySourceArray[bot._runningTypeIdx_energyProducer] * 60, true);
                        localEnergyProduced += energySourceArray[bot._runningTypeIdx_energyProducer];
                    }
                    break;

                default:
                    if (enabledBuildingsArray[i] != 0)
                    {
                        foundConsumer = true;

                        PGF_PC_Row psRow;
                        if (!dict_pc_rows.TryGetValue(bot._runningTypeIdx_all, out psRow))
                        {
                            GameObject newRow = GameObject.Instantiate(ResourceDB.ui_pgf_pc_row, rowContainer_powerConsumers.transform, false);
                            psRow = newRow.GetComponent<PGF_PC_Row>();
                            dict_pc_rows.Add(bot._runningTypeIdx_all, psRow);
                        }
                        else
                        {
                            _list_rowsToRemove_powerConsumer.Remove(psRow);
                        }
                        // Draw is read by i; the row scales it by 60 itself, and the sum is scaled
                        // here.
                        psRow.init(bot, powerDrawArray[i], (int)enabledBuildingsArray[i]);
                        local_sum_power_consumed += powerDrawArray[i] * 60;
                    }
                    break;
            }
        }

        // Process the non supplying power building again to count
        for (int i = 0; i < 512; i++)
        {
            // A second pass handles disabled power sources only; disabled buildings of any other
            // subtype are ignored.
            if (disabledBuildingsArray[i] == 0) continue;

            BuildableObjectTemplate bot = GameRoot.RunningIdxTable_buildableObjects_all.getDataByRunningIdx(i);

            if (bot == null)
            {
                Debug.LogWarning("PGF_LVG_Widget._refresh: invalid running idx");
                continue;
            }

            if (bot.powerSubType != BuildableObjectTemplate.BuildableObjectPowerSubType.POWER_SOURCE) continue;

            foundDisabledProducer = true;

            PGF_PS_Row psRow;
            if (!dict_ps_rows_disabled.TryGetValue(bot._runningTypeIdx_all, out psRow))
            {
                GameObject newRow = GameObject.Instantiate(ResourceDB.ui_pgf_ps_row, rowContainer_powerSources_disabled.transform, false);
                psRow = newRow.GetComponent<PGF_PS_Row>();
                dict_ps_rows_disabled.Add(bot._runningTypeIdx_all, psRow);
            }
            else
            {
                _list_rowsToRemove_powerSource_disabled.Remove(psRow);
            }
            psRow.init(bot, disabledBuildingsArray[i], 0, false);
        }

        // The source container shows when any source, enabled or disabled, exists. The "no enabled
        // sources" text is toggled separately below, so it can appear alongside disabled sources.
        if (foundProducer || foundDisabledProducer)
        {
            container_powerSources.SetActive(true);
        }
        else
        {
            container_powerSources.SetActive(false);
        }

        if (foundDisabledProducer)
        {
            container_powerSources_disabled.SetActive(true);
        }
        else
        {
            container_powerSources_disabled.SetActive(false);
        }

        if (foundProducer)
        {
            uiText_noEnabledPowerSources.gameObject.SetActive(false);
            uiText_sumPowerSources.setText(((long)localEnergyProduced * 60).toKiloWatt(0, 1, 2, true));

            float satis = 0f;
            // Produced over maximum output, e.g. 150 of 200 gives 0.75; the bar stays at 0 when
            // the listed sources provided nothing.
            if (localEnergyProduced > 0)
                satis = (float)lastTotalProduced / (float)lastMaxTotalOutput;

            indicatorBar_localPowerSources.setLevel(satis);
        }
        else
        {
            uiText_noEnabledPowerSources.gameObject.SetActive(true);
            uiText_sumPowerSources.setText("");
            indicatorBar_localPowerSources.setLevel(0f);
        }

        if (foundConsumer)
        {
            uiText_noConsumer.gameObject.SetActive(false);
        }
        else
        {
            uiText_noConsumer.gameObject.SetActive(true);
        }


        // Removal runs after every row has been updated, so only rows not matched in this pass are
        // destroyed. Each is removed from its dictionary by the key read from the template it
        // stored.
        foreach (PGF_PS_Row psRow in _list_rowsToRemove_powerSources)
        {
            dict_ps_rows.Remove(psRow.bot._runningTypeIdx_all);
            Destroy(psRow.gameObject);
        }
        _list_rowsToRemove_powerSources.Clear();

        foreach (PGF_PS_Row psRow in _list_rowsToRemove_powerSource_disabled)
        {
            dict_ps_rows_disabled.Remove(psRow.bot._runningTypeIdx_all);
            Destroy(psRow.gameObject);
        }
        _list_rowsToRemove_powerSource_disabled.Clear();

        foreach (PGF_PC_Row pcRow in _list_rowsToRemove_powerConsumer)
        {
            dict_pc_rows.Remove(pcRow.bot._runningTypeIdx_all);
            Destroy(pcRow.gameObject);
        }
        _list_rowsToRemove_powerConsumer.Clear();

        // This sum was already scaled by 60 in the loop.
        uiText_consumerSum.setText(local_sum_power_consumed.toKiloWatt(0, 1, 2, true));
        

        return true;
    }
    
    /// <summary>
    /// Static, so shared by all low-voltage widgets; each refresh empties these lists before
    /// returning.
    /// </summary>
    static List<PGF_PS_Row> _list_rowsToRemove_powerSources = new List<PGF_PS_Row>(512);
    static List<PGF_PS_Row> _list_rowsToRemove_powerSource_disabled = new List<PGF_PS_Row>(512);
    static List<PGF_PC_Row> _list_rowsToRemove_powerConsumer = new List<PGF_PC_Row>(512);
}
