/*
 * A single window for setting up an assembly line start or producer entity that has nothing
 * configured yet. Init builds one entry per assembly line object template once, and each showFrame
 * only toggles them by research state. For a start entity, picking a template sends it directly.
 * For a producer, picking a template either switches to a list of that template's actions or, for
 * a painter, opens the painter frame with it. Every final choice goes out as a lockstep event
 * tagged with the client's username hash, and hideFrame then clears the current entity and closes
 * the window.
 */
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;
using MessagePack;

public class ConfigureAssemblyLineProducerFrame: UIFrame
{
    private static ConfigureAssemblyLineProducerFrame singleton;

    /// <summary>
    /// Set by _showFrame and read by cb_selectAlot to choose between the start path and the
    /// producer path.
    /// </summary>
    private Mode currentMode;

    public GameObject subContainer_notConfigured_alotEntries;

    public GameObject subContainer_notConfigured_actionEntries;


    //Internals
    private ulong currentlyVisibleEntityId;
    private BuildableObjectTemplate currentlyVisibleEntityBOT;

    /// <summary>
    /// Built once in Init and kept for the frame's lifetime.
    /// </summary>
    private List<ConfigureAssemblyLineProducerAlotEntry> list_alotEntires = new List<ConfigureAssemblyLineProducerAlotEntry>();

    /// <summary>
    /// Rebuilt on every template pick for a producer machine.
    /// </summary>
    private List<ConfigureAssemblyLineProducerActionEntry> list_actionEntries = new List<ConfigureAssemblyLineProducerActionEntry>();

    //enums
    public enum Mode
    {
        AssemblyLineProducer,
        AssemblyLineStart
    }

    public static void Init()
    {
        ConfigureAssemblyLineProducerFrame.singleton = GameObject.Instantiate(ResourceDB.ui_configureAssemblyLineProducerFrame, GlobalStateManager.getDefaultUICanvasTransform(false).transform).GetComponent<ConfigureAssemblyLineProducerFrame>();

        foreach (AssemblyLineObjectTemplate alot in ItemTemplateManager.getAllAssemblyLineObjectTemplates().Values)
        {
            ConfigureAssemblyLineProducerAlotEntry entry = GameObject.Instantiate(ResourceDB.ui_configureAssemblyLineProducerFrameAlotEnty, ConfigureAssemblyLineProducerFrame.singleton.subContainer_notConfigured_alotEntries.transform).GetComponent<ConfigureAssemblyLineProducerAlotEntry>();
            ConfigureAssemblyLineProducerFrame.singleton.list_alotEntires.Add(entry);
            entry.init(alot);
        }

        ConfigureAssemblyLineProducerFrame.singleton.gameObject.SetActive(false);
    }

    public static ulong getCurrentProducerId()
    {
        // Returns 0 when no entity is shown, since hideFrame resets it.
        return ConfigureAssemblyLineProducerFrame.singleton.currentlyVisibleEntityId;
    }

    public static BuildableObjectTemplate getCurrentProducerBOT()
    {
        return ConfigureAssemblyLineProducerFrame.singleton.currentlyVisibleEntityBOT;
    }

    public static void showFrame(Mode mode, ulong entityId, BuildableObjectTemplate buildableObjectTemplate)
    {
        ConfigureAssemblyLineProducerFrame.singleton._showFrame(mode, entityId, buildableObjectTemplate);
    }

    private void _showFrame(Mode mode, ulong entityId, BuildableObjectTemplate buildableObjectTemplate)
    {
        if (mode == Mode.AssemblyLineProducer)
        {
            AL_ProducerPollingUpdateData incomingData = new AL_ProducerPollingUpdateData();
            byte success = (byte)AL_ProducerGO.alProducerEntity_queryPollingData(entityId, ref incomingData, null, 0u, null, 0u);
            // A zero result means the entity has no polling data, so the window stays closed.
            if (success == 0)
            {
                return;
            }
            if (incomingData.actionTemplateId != 0)//0 is the default value for non-existing entries
            {
                return;//If there is already an action selected we don't need to show the GUI to select an alot
            }

        }
        else //AssemblyLineStart
        {
            AL_StartPollingUpdateData incomingData = new AL_StartPollingUpdateData();
            byte success = (byte)AL_StartGO.alStartEntity_queryPollingData(entityId, ref incomingData);
            if (success == 0)
            {
                return;
            }
            if (incomingData.alotId != 0)//0 is the default value for non-existing entries
            {
                return;//If there is already an alot selected we don't need to show the GUI to select an alot
            }
        }

        // Reached only when the queried entity has polling data and no action or template set.
        this.currentlyVisibleEntityId = entityId;
        this.currentlyVisibleEntityBOT = buildableObjectTemplate;
        this.currentMode = mode;

        if (this.gameObject.activeSelf == false)
        {
            // Research is checked on every opening, so newly researched templates appear without
            // rebuilding the list.
            foreach (ConfigureAssemblyLineProducerAlotEntry entry in this.list_alotEntires)
            {
                entry.gameObject.SetActive(entry.relatedAlot.isResearched());
            }
            this.gameObject.SetActive(true);
            GlobalStateManager.addCursorRequirement();
        }
        // Always goes back to the template step, even if the frame was already open on the action
        // list.
        this.subContainer_notConfigured_actionEntries.SetActive(false);
        this.subContainer_notConfigured_alotEntries.SetActive(true);
    }

    public static void hideFrame()
    {
        ConfigureAssemblyLineProducerFrame.singleton.currentlyVisibleEntityId = 0;
        ConfigureAssemblyLineProducerFrame.singleton.currentlyVisibleEntityBOT = null;
        if (ConfigureAssemblyLineProducerFrame.singleton.gameObject.activeSelf == true)
        {
            ConfigureAssemblyLineProducerFrame.singleton.gameObject.SetActive(false);
            GlobalStateManager.removeCursorRequirement();
        }
    }

    // callbacks from sub components
    public static void cb_selectAlot(AssemblyLineObjectTemplate alot)
    {
        if(ConfigureAssemblyLineProducerFrame.singleton.currentMode == Mode.AssemblyLineStart)
        {
            GameRoot.addLockstepEvent(new AL_StartSetAlotEvent(GameRoot.getClientCharacter().usernameHash, ConfigureAssemblyLineProducerFrame.singleton.currentlyVisibleEntityId, alot.id));
            ConfigureAssemblyLineProducerFrame.hideFrame();
            return;
        }
        else if(ConfigureAssemblyLineProducerFrame.singleton.currentMode == Mode.AssemblyLineProducer)
        {
            // The producer path keeps the window open and keeps the entity id for
            // cb_selectActionTemplate.
            if(ConfigureAssemblyLineProducerFrame.singleton.currentlyVisibleEntityBOT.al_producer_machineType == BuildableObjectTemplate.AL_ProducerMachineType.Producer)
            {
                for(int i = 0; i < ConfigureAssemblyLineProducerFrame.singleton.list_actionEntries.Count; i++)
                {
                    GameObject.Destroy(ConfigureAssemblyLineProducerFrame.singleton.list_actionEntries[i].gameObject);
                }
                ConfigureAssemblyLineProducerFrame.singleton.list_actionEntries.Clear();

                foreach(AssemblyLineProducerActionTemplate aplat in ItemTemplateManager.getAllAssemblyLineProducerActionTemplates().Values)
                {
                    // Lists only actions whose parent is the picked template; if none match, the
                    // action list is shown empty.
                    if(aplat.parentAlot == alot)
                    {
                        ConfigureAssemblyLineProducerActionEntry actionEntry = GameObject.Instantiate(ResourceDB.ui_configureAssemblyLineProducerFrameActionEntry, ConfigureAssemblyLineProducerFrame.singleton.subContainer_notConfigured_actionEntries.transform).GetComponent<ConfigureAssemblyLineProducerActionEntry>();
                        ConfigureAssemblyLineProducerFrame.singleton.list_actionEntries.Add(actionEntry);
                        actionEntry.init(aplat);
                    }
                }

                ConfigureAssemblyLineProducerFrame.singleton.subContainer_notConfigured_actionEntries.SetActive(true);
                ConfigureAssemblyLineProducerFrame.singleton.subContainer_notConfigured_alotEntries.SetActive(false);
                return;
            }
            else if(ConfigureAssemblyLineProducerFrame.singleton.currentlyVisibleEntityBOT.al_producer_machineType == BuildableObjectTemplate.AL_ProducerMachineType.Painter)
            {
                // The painter frame is opened before hideFrame, because hideFrame zeroes the
                // entity id and template read here. The painter frame runs its own query and
                // painter type check.
                ConfigureAssemblyLinePainterFrame.showFrame(ConfigureAssemblyLineProducerFrame.singleton.currentlyVisibleEntityId, ConfigureAssemblyLineProducerFrame.singleton.currentlyVisibleEntityBOT, alot);
                ConfigureAssemblyLineProducerFrame.hideFrame();
                return;
            }
            else
            {
                UnityEngine.Debug.LogError("MISSING IMPLEMENTATION!");
                return;
            }
        }

        // Reached only if currentMode holds a value outside the two enum members.
        UnityEngine.Debug.LogError("MISSING IMPLEMENTATION!");
    }

    public static void cb_selectActionTemplate(AssemblyLineProducerActionTemplate actionTemplate)
    {
        // Uses the entity id kept since the template pick; hideFrame clears it afterwards.
        GameRoot.addLockstepEvent(new AL_ProducerSetActionEvent(GameRoot.getClientCharacter().usernameHash, ConfigureAssemblyLineProducerFrame.singleton.currentlyVisibleEntityId, actionTemplate.id));
        ConfigureAssemblyLineProducerFrame.hideFrame();
    }

    // callbacks from main buttons
    public void onClick_close()
    {
        ConfigureAssemblyLineProducerFrame.hideFrame();
    }

    // Interact Events
    public override void iec_triggerFrameClose()
    {
        ConfigureAssemblyLineProducerFrame.hideFrame();
    }

    private void OnDestroy()
    {
        // Drops the static reference when the window object is destroyed.
        ConfigureAssemblyLineProducerFrame.singleton = null;
    }

    public override void applyStyle(bool isManualRefresh = false)
    {
        base.applyStyle(isManualRefresh);
    }
}
