/*
 * Shows a reactor's screen panel with pooled fluid slots for its inputs and one output. init sizes
 * the input row from the base building's elemental input templates plus two extra slots.
 * updatePanel polls the native base entity into a fixed array of fluid box records: the first
 * entries feed the input slots in order and the next one feeds the output. The last polled enabled
 * state and power module id are cached for the two click handlers, which queue an enable or
 * disable event or open the power grid frame.
 */
using RENMETIX;
using CubeInterOp;
using UnityEngine;

public class SPP_NppReactor : ScreenPanelProfile_Native
{
    public GameObject slotContainer_input;
    public GameObject slotContainer_output;

    private ScreenPanel_ItemSlotElemental[] itemSlotsElemental_input;
    private ScreenPanel_ItemSlotElemental itemSlotsElemental_output;

    private int[] moduleCountArray;

    private int _inputSlotCount;

    public override void init(BuildableObjectGO bgo, ScreenPanelBase parentPanel)
    {
        base.init(bgo, parentPanel);

        // For example, two elemental input templates give 2 + 1 + 1 = 4 input slots, so
        // s_iofbData[0..3] feed the inputs and s_iofbData[4] feeds the output.
        this._inputSlotCount = (int)(this.relatedBaseBOT.nppReactor_input_elemental_templates.Length 
            + 1 /* electricity */
            + 1
            );
        this.itemSlotsElemental_input = new ScreenPanel_ItemSlotElemental[this._inputSlotCount];
        if (this.relatedBOT.nppReactor_input_elemental_templates != null)
        {
            for (uint i = 0; i < this._inputSlotCount; i++)
            {
                this.itemSlotsElemental_input[i] = GameRoot.getSppItemElementalSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlotElemental>();
                this.itemSlotsElemental_input[i].transform.SetParent(this.slotContainer_input.transform, false);
                this.itemSlotsElemental_input[i].applySlotStyleBasedOnRowItems(this._inputSlotCount);
            }
        }

        // The single output slot is taken from the same pool and styled as a row of one.
        this.itemSlotsElemental_output = GameRoot.getSppItemElementalSlotDoubleTextObjectPool().getObject().GetComponent<ScreenPanel_ItemSlotElemental>();
        this.itemSlotsElemental_output.transform.SetParent(this.slotContainer_output.transform, false);
        this.itemSlotsElemental_output.applySlotStyleBasedOnRowItems(1);
    }

    /// <summary>
    /// Receives the fluid box records from the native query, which is given this array's length as
    /// its capacity.
    /// </summary>
    private IOFluidBoxPollingData[] s_iofbData = new IOFluidBoxPollingData[10];

    private byte _cache_lastState = byte.MaxValue;
    private ulong _cache_pcmModuleId;

    public override unsafe void updatePanel()
    {
        NppReactorPollingUpdateData pollingData = new NppReactorPollingUpdateData();
        if (NppReactorBaseGO.nppReactorEntity_queryPollingData(this.relatedBaseEntityId, ref pollingData, this.s_iofbData, (uint)this.s_iofbData.Length) == IOBool.iotrue)
        {
            // lazy allocation save a few mega bytes memory allocation on startup
            if (this.moduleCountArray == null)
            {
                this.moduleCountArray = new int[this.relatedBaseBOT.modularBuildingLimits.Length];
            }

            this.refreshGenericScreenPanelData(pollingData.genericData);

            // Slots are refreshed only while the reactor is enabled, so a disabled reactor keeps
            // showing the last slot contents.
            if (pollingData.genericData.isEnabled())
            {
                for (int i = 0; i < this._inputSlotCount; i++)
                {
                    this.itemSlotsElemental_input[i].slotUpdateNative(this.s_iofbData[i]);
                }
                this.itemSlotsElemental_output.slotUpdateNative(this.s_iofbData[this._inputSlotCount]);
            }
            

            this._cache_lastState = pollingData.genericData.isEnabled_b();
            this._cache_pcmModuleId = pollingData.pgmModuleId;
        }
    }

    public void onClick_toggleReactor()
    {
        // The toggle acts only on a polled state of 0 or 1, so clicks before the first successful
        // poll (byte.MaxValue) do nothing; the event asks for enabled when the last state was 0
        // and for disabled otherwise.
        if (this._cache_lastState != 0 && this._cache_lastState != 1) return;
        if (this.relatedBaseEntityId == 0ul) return;
        GameRoot.addLockstepEvent(new ModularBuildingSetStateEvent(GameRoot.getClientCharacter().usernameHash, this.relatedBaseEntityId, this._cache_lastState == 0));
    }

    public override void onClick_togglePowerGridFrame()
    {
        // A module id of 0 means none was polled, so no frame opens.
        if (this._cache_pcmModuleId != 0ul)
        {
            PowerGridFrame.showFrame(this._cache_pcmModuleId);
        }
    }
}
