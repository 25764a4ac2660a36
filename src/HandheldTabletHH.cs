/*
 * Drives the tablet handheld's screen for the local player's character. Each update reads the
 * equipment mode and, when it changes, switches the material and the visible container. In tablet
 * mode it then copies text, warnings, the signal grid and the data-memory, data-processor and
 * data-compare panels from the character's tabletUsabilityManager into UI elements.
 * currentlySetMode is the shared state: setTabletMode writes it and then calls initMode, which
 * reads it to fill the demolition hint texts. The signal grid keeps its spawned entries in
 * list_signalEntries and is rebuilt only when a hash of the signal data changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using RENMETIX;

public class HandheldTabletHH : HandheldGameObject
{
    /// <summary>
    /// Indexed by mode minus one, so mode 1 uses element 0; it needs an entry for every mode that
    /// setTabletMode receives.
    /// </summary>
    public Material[] materialsByMode = new Material[0];
    /// <summary>
    /// Uses the same indexing as materialsByMode; setTabletMode leaves exactly one of these active
    /// and hides the rest.
    /// </summary>
    public GameObject[] containersByMode = new GameObject[0];

    public UIText uiText_analyzer;
    public UIText uiText_quickActions;
    public UIText uiText_lastCopiedConfig;
    public GameObject warningFrame;
    public UIText uiText_warningText;

    public MeshRenderer meshRenderer;

    // demolition container
    public UIText uiText_demolish;
    public UIText uiText_bulkDemolish;

    // signal grid
    public GameObject container_signalsGrid;

    // data memory
    public GameObject container_dataMemoryGrid;
    public Image uiImage_dataMemory_input;
    public Image uiImage_dataMemory_output;
    public Image uiImage_dataMemory_reset;

    // signal grid(extra)
    public GameObject signalsGrid_extraIndicator;

    // data processor
    public GameObject container_dataProcessorGrid;
    public UIText uiText_datProcessorOperator;
    public DataSystemSlot_Tablet uiDataSlot_dataProcessor_inputLeft;
    public DataSystemSlot_Tablet uiDataSlot_dataProcessor_inputRight;
    public DataSystemSlot_Tablet uiDataSlot_dataProcessor_output;
    // data processor grid - condition portion
    public GameObject container_dataProcessorGrid_conditionContainer;
    public UIText uiText_datProcessorOperator_noConditionText;
    public DataSystemSlot_Tablet uiDataSlot_dataProcessor_sleepLeft;
    public DataSystemSlot_Tablet uiDataSlot_dataProcessor_sleepRight;
    public UIText uiText_dataProcessorOperator_sleep;

    // data evaluator (better known as data compare)
    public GameObject container_dataCompareGrid;
    public DataSystemSlot_Tablet uiDataSlot_dataCompare_inputLeft;
    public UIText uiText_dataCompareOperator;
    public DataSystemSlot_Tablet uiDataSlot_dataCompare_inputRight;
    public DataSystemSlot_Tablet uiDataSlot_dataCompare_output;
    public UIText uiText_dataCompareType;
    public DataSystemSlot_Tablet uiDataSlot_dataCompare_outputValue;

    void Awake()
    {
        // Starts hidden; the update shows it only while the warning string is non-empty.
        warningFrame.SetActive(false);
    }

    /// <summary>
    /// Starts at long.MaxValue so that the first computed hash, such as 0 for an empty signal
    /// array, differs and forces the grid to be built.
    /// </summary>
    long previousSignalHash = long.MaxValue;
    /// <summary>
    /// Holds the entries spawned for the current hash; every rebuild destroys and refills it.
    /// </summary>
    List<SignalGridEntry> list_signalEntries = new List<SignalGridEntry>();

    /// <summary>
    /// 0 means no mode has been applied yet. The update never passes 0 to setTabletMode, so this
    /// stays 0 until the character reports a mode.
    /// </summary>
    int currentlySetMode = 0;
    public const int TABLET_MODE_TABLET = 1;
    public const int TABLET_MODE_DEMOLISH = 2;
    public const int TABLET_MODE_BULK_DEMOLISH = 3;

    public override void _updateBehavoir()
    {
        // Only the local player's character updates the tablet screen; for any other character
        // nothing below runs.
        if (!relatedCharacter.sessionOnly_isClientCharacter) return;

        // detect mode changes
        int equipMode = (relatedCharacter.sessionOnly_isClientCharacter ? relatedCharacter.clientData : relatedCharacter.saveSyncData).getEquipmentMode();
        // A reported mode of 0 is ignored, so the last applied mode and its visuals stay in place.
        if (equipMode != 0 && currentlySetMode != equipMode)
        {
            setTabletMode(equipMode);
        }

        // Demolition modes keep the static text set by initMode; only tablet mode refreshes its
        // panels every update.
        if (currentlySetMode == TABLET_MODE_TABLET)
        {
            uiText_analyzer.setText(relatedCharacter.tabletUsabilityManager.getAnalyzerTargetString());
            uiText_quickActions.setText(relatedCharacter.tabletUsabilityManager.getQuickActionsString());
            uiText_lastCopiedConfig.setText(relatedCharacter.tabletUsabilityManager.getLastCopiedConfigText());
            string warningString = relatedCharacter.tabletUsabilityManager.getWarningString();
            // An empty string hides the warning frame; any other text is written and the frame is
            // shown.
            if (warningString != "")
            {
                uiText_warningText.setText(warningString);
                warningFrame.SetActive(true);
            } else
            {
                warningFrame.SetActive(false);
            }

            CharacterTabletUsabilityManager.SignalGridHelper[] uiSignalData = relatedCharacter.tabletUsabilityManager.getUISignalData();
            bool hasHiddenData = relatedCharacter.tabletUsabilityManager.getUISignalData_hasHiddenData();

            // hash signals to see if update is needewd
            long myHash = 0;
            // The sum covers every entry, including nonzero entries after a zero-signal one that
            // the build loop never reaches, so a change anywhere in the array triggers a rebuild.
            for(int i = 0; i < uiSignalData.Length; i++)
            {
                // The index term uses i + 1, so every entry's signalIdx changes the hash.
                myHash += uiSignalData[i].signal * (i + 178934266) + uiSignalData[i].signalIdx * (93491059 * (i + 1));
            }
            // Rebuilding destroys and instantiates objects, so it runs only on a hash change and
            // not on every update.
            if (previousSignalHash != myHash)
            {
                foreach(var entry in list_signalEntries) Destroy(entry.gameObject);
                list_signalEntries.Clear();

                for (int i = 0; i < uiSignalData.Length; i++)
                {
                    // Signals are read as packed at the front. Building stops at the first zero,
                    // so nonzero entries after it are not shown.
                    if (uiSignalData[i].signal == 0) break; // no signal, just break

                    // Instantiated under the grid container with instantiateInWorldSpace set to
                    // false, so each entry uses the grid's local space and is appended as its last
                    // child.
                    SignalGridEntry newEntry = Instantiate(ResourceDB.ui_tabletSignalGridEntry, container_signalsGrid.transform, false).GetComponent<SignalGridEntry>();
                    newEntry.init(uiSignalData[i].signalIdx, uiSignalData[i].signal);

                    list_signalEntries.Add(newEntry);
                }

                // The new entries were appended after the indicator, so it is moved back to the
                // end to stay after all of them.
                signalsGrid_extraIndicator.transform.SetAsLastSibling();
                signalsGrid_extraIndicator.SetActive(hasHiddenData);

                previousSignalHash = myHash;
            }


            // data memory
            var dataMemoryHelper = relatedCharacter.tabletUsabilityManager.getDataMemoryHelper();
            // The panel is hidden whenever the target is not a data memory, and its sprites are
            // then left untouched.
            container_dataMemoryGrid.SetActive(dataMemoryHelper.targetIsDataMemory);
            if (dataMemoryHelper.targetIsDataMemory)
            {
                // int.MaxValue marks an unset signal and shows the no-filter sprite. Any other
                // value is shifted down by 2000000001 to a running index, so 2000000001 maps to
                // index 0. The output and reset slots follow the same rule.
                if (dataMemoryHelper.signalIdx_input == int.MaxValue)
                {
                    uiImage_dataMemory_input.sprite = ResourceDB.resourceLinker.sprite_noFilterSet256;
                } else
                {
                    uiImage_dataMemory_input.sprite = GameRoot.RunningIdxTable_dataSignals_all.getDataByRunningIdx(dataMemoryHelper.signalIdx_input - 2000000001).getSprite();
                }

                if (dataMemoryHelper.signalIdx_output == int.MaxValue)
                {
                    uiImage_dataMemory_output.sprite = ResourceDB.resourceLinker.sprite_noFilterSet256;
                }
                else
                {
                    uiImage_dataMemory_output.sprite = GameRoot.RunningIdxTable_dataSignals_all.getDataByRunningIdx(dataMemoryHelper.signalIdx_output - 2000000001).getSprite();
                }

                if (dataMemoryHelper.signalIdx_reset == int.MaxValue)
                {
                    uiImage_dataMemory_reset.sprite = ResourceDB.resourceLinker.sprite_noFilterSet256;
                }
                else
                {
                    uiImage_dataMemory_reset.sprite = GameRoot.RunningIdxTable_dataSignals_all.getDataByRunningIdx(dataMemoryHelper.signalIdx_reset - 2000000001).getSprite();
                }
            }


            // data processor
            var dataProcessorHelper = relatedCharacter.tabletUsabilityManager.getDataProcessorHelper();
            // Follows the same pattern as data memory: the grid is active only for a data
            // processor target and is filled only then.
            container_dataProcessorGrid.SetActive(dataProcessorHelper.targetIsDataProcessor);
            if (dataProcessorHelper.targetIsDataProcessor)
            {
                uiText_datProcessorOperator.setText(DSF_UI_Dropdown.getStrFromOperator(dataProcessorHelper.dsOperator));

                uiDataSlot_dataProcessor_inputLeft.setData(dataProcessorHelper.slotValue_input_left);
                uiDataSlot_dataProcessor_inputRight.setData(dataProcessorHelper.slotValue_input_right);
                uiDataSlot_dataProcessor_output.setData(dataProcessorHelper.slotValue_output);

                // The condition container and the no-condition text are toggled in opposite ways,
                // so exactly one of them is visible.
                container_dataProcessorGrid_conditionContainer.SetActive(dataProcessorHelper.hasSleepEnabled);
                uiText_datProcessorOperator_noConditionText.gameObject.SetActive(!dataProcessorHelper.hasSleepEnabled);

                // The sleep slots and operator are refreshed only while sleep is enabled; while
                // hidden they keep their last values.
                if (dataProcessorHelper.hasSleepEnabled)
                {
                    uiDataSlot_dataProcessor_sleepLeft.setData(dataProcessorHelper.slotValue_sleep_left);
                    uiDataSlot_dataProcessor_sleepRight.setData(dataProcessorHelper.slotValue_sleep_right);

                    uiText_dataProcessorOperator_sleep.setText(DSF_UI_Dropdown.getStrFromOperator(dataProcessorHelper.dsSleepOperator));
                }
            }

            // data comparison
            var dataEvaluatorHelper = relatedCharacter.tabletUsabilityManager.getDataEvaluatorHelper();
            container_dataCompareGrid.SetActive(dataEvaluatorHelper.targetIsDataEvaluator);
            if (dataEvaluatorHelper.targetIsDataEvaluator)
            {
                uiDataSlot_dataCompare_inputLeft.setData(dataEvaluatorHelper.slotValue_input_left);
                uiText_dataCompareOperator.setText(DSF_UI_Dropdown.getStrFromOperator(dataEvaluatorHelper.dsOperator));
                uiDataSlot_dataCompare_inputRight.setData(dataEvaluatorHelper.slotValue_input_right);
                uiDataSlot_dataCompare_output.setData(dataEvaluatorHelper.slotValue_output);

                uiText_dataCompareType.setText(DSF_UI_Dropdown.getStrFromOutputType(dataEvaluatorHelper.outputType));
                // The extra output-value slot applies only to output type 0. For any other type it
                // is hidden and not refreshed.
                uiDataSlot_dataCompare_outputValue.gameObject.SetActive(dataEvaluatorHelper.outputType == 0);
                if (dataEvaluatorHelper.outputType == 0)
                {
                    uiDataSlot_dataCompare_outputValue.setData(dataEvaluatorHelper.outputValue);
                }
            }

        }
    }

    public override Vector3 GetMeshSize()
    {
        // Returns the size of the shared mesh's bounds in mesh-local space, so the transform's
        // scale is not included.
        return meshRenderer.GetComponent<MeshFilter>().sharedMesh.bounds.size;
    }

    public void initMode()
    {
        // Only the two demolition modes have hint text; tablet mode and any other value leave both
        // texts unchanged.
        if (currentlySetMode == TABLET_MODE_DEMOLISH)
        {
            // The {0} and {1} placeholders take hotkey strings. The bulk branch swaps which action
            // fills each one, so the first line always names the key that leaves the current mode.
            uiText_demolish.setText(PoMgr._po("HANDHELD_TABLET_MODE_DEMOLISH", "[{0}] Disable demolition mode\n[{1}] Switch to bulk demolish", GameRoot.getHotkeyStringFromAction("Demolish"), GameRoot.getHotkeyStringFromAction("BulkDemolish")));
        } else if (currentlySetMode == TABLET_MODE_BULK_DEMOLISH)
        {
            uiText_bulkDemolish.setText(PoMgr._po("HANDHELD_TABLET_MODE_BULK_DEMOLISH", "[{0}] Disable bulk demolish\n[{1}] Switch to regular demolition mode", GameRoot.getHotkeyStringFromAction("BulkDemolish"), GameRoot.getHotkeyStringFromAction("Demolish")));
        }
    }

    public void setTabletMode(int characterEquipmentMode)
    {
        // Precondition: characterEquipmentMode is at least 1 and no larger than either array's
        // length, because it is used minus one as an index; for example, mode 2 selects element 1.
        meshRenderer.sharedMaterial = materialsByMode[characterEquipmentMode - 1];
        // Every container is hidden first, so only the one for the new mode is left active.
        foreach (var renderer in containersByMode)
        {
            renderer.SetActive(false);
        }
        containersByMode[characterEquipmentMode - 1].SetActive(true);

        // This must be stored before initMode runs, because initMode branches on currentlySetMode.
        currentlySetMode = characterEquipmentMode;
        initMode();
    }
}
