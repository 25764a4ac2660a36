/*
 * A single painter configuration window. showFrame checks that the entity is a painter, builds one
 * part entry per object part of the chosen template and fills a 3D preview. Each part starts with
 * its first real color variant, recorded in a dictionary that color clicks update through
 * cb_colorChange. Confirm turns that dictionary into one lockstep paint event for the entity, then
 * hideFrame destroys the entries and clears the current ids. Init must run before any static call,
 * since every one of them goes through the singleton.
 */
using System.Collections.Generic;

using UnityEngine;
using MessagePack;

public class ConfigureAssemblyLinePainterFrame: UIFrame
{
    private static ConfigureAssemblyLinePainterFrame singleton;

    //Internals
    public GameObject container_objectPartEntries;

    public UIModelPreview uiModelPreview;

    /// <summary>
    /// Set by _showFrame; hideFrame resets it to 0 and the template fields to null.
    /// </summary>
    private ulong currentlyVisibleEntityId;
    private BuildableObjectTemplate currentlyVisibleEntityBOT;
    private AssemblyLineObjectTemplate currentlyRelatedALOT;
    private List<ConfigureAssemblyLinePainterObjectEntry> list_objectPartEntries = new List<ConfigureAssemblyLinePainterObjectEntry>();
    /// <summary>
    /// Holds the chosen variant for each part; this is what confirm sends.
    /// </summary>
    private Dictionary<AssemblyLineObjectTemplate.AssemblyLineObjectPart, AssemblyLineObjectTemplate.ComponentColorVariant> dict_colorVariantsByComponent = new Dictionary<AssemblyLineObjectTemplate.AssemblyLineObjectPart, AssemblyLineObjectTemplate.ComponentColorVariant>();
    public static void Init()
    {
        // Created once under the default UI canvas and kept hidden until showFrame.
        ConfigureAssemblyLinePainterFrame.singleton = GameObject.Instantiate(ResourceDB.ui_configureAssemblyLinePainterFrame, GlobalStateManager.getDefaultUICanvasTransform(false).transform).GetComponent<ConfigureAssemblyLinePainterFrame>();

        ConfigureAssemblyLinePainterFrame.singleton.gameObject.SetActive(false);
    }

    public static void showFrame(ulong entityId, BuildableObjectTemplate buildableObjectTemplate, AssemblyLineObjectTemplate alot)
    {
        ConfigureAssemblyLinePainterFrame.singleton._showFrame(entityId, buildableObjectTemplate, alot);
    }

    private void _showFrame(ulong entityId, BuildableObjectTemplate buildableObjectTemplate, AssemblyLineObjectTemplate alot)
    {
        AL_ProducerPollingUpdateData incomingData = new AL_ProducerPollingUpdateData();
        // A zero result means no polling data for this entity, so nothing is shown.
        byte success = (byte)AL_ProducerGO.alProducerEntity_queryPollingData(entityId, ref incomingData, null, 0u, null, 0u);
        if(success == 0)
        {
            return;
        }
        if(buildableObjectTemplate.al_producer_machineType != BuildableObjectTemplate.AL_ProducerMachineType.Painter)
        {
            return;
        }
        this.currentlyVisibleEntityId = entityId;
        this.currentlyVisibleEntityBOT = buildableObjectTemplate;
        this.currentlyRelatedALOT = alot;
        // When the frame is already open, only the ids and templates above change; the entries,
        // preview and choices stay as they are.
        if (this.gameObject.activeSelf == false)
        {
            if (this.list_objectPartEntries.Count > 0)
            {
                foreach (ConfigureAssemblyLinePainterObjectEntry entry in this.list_objectPartEntries)
                {
                    GameObject.Destroy(entry.gameObject);
                }
                this.list_objectPartEntries.Clear();
            }
            // Cleared here rather than in hideFrame, so every opening starts from fresh default
            // choices.
            this.dict_colorVariantsByComponent.Clear();

            ConfigureAssemblyLinePainterFrame.singleton.uiModelPreview.ClearContent();

            this.uiModelPreview.getContentRootTransform().rotation = Quaternion.Euler(0, 90, 0);
            foreach (AssemblyLineObjectTemplate.AssemblyLineObjectPart objectPart in alot.objectParts)
            {
                ConfigureAssemblyLinePainterObjectEntry entry = GameObject.Instantiate(ResourceDB.ui_configureAssemblyLinePainterFrame_objectPartEntry, this.container_objectPartEntries.transform).GetComponent<ConfigureAssemblyLinePainterObjectEntry>();
                entry.init(alot, objectPart);
                this.list_objectPartEntries.Add(entry);
                // Index 1 is the same variant that ConfigureAssemblyLinePainterObjectEntry.init
                // marks as selected, so the dictionary, the preview and the highlighted swatch
                // agree from the start.
                this.dict_colorVariantsByComponent.Add(objectPart, objectPart.colorVariants[1]);
                ConfigureAssemblyLinePainterFrame.singleton.uiModelPreview.AddPreview(objectPart.mesh_preview != null ? objectPart.mesh_preview : objectPart.mesh, objectPart.colorVariants[1].material); //index 1 is here on purpose to skip the NULL entry
            }

            this.gameObject.SetActive(true);
            // Paired with removeCursorRequirement in hideFrame, which runs only while the frame is
            // visible, so each opening adds one requirement and each closing removes one.
            GlobalStateManager.addCursorRequirement();
        }
    }

    public static void hideFrame()
    {
        ConfigureAssemblyLinePainterFrame.singleton.currentlyVisibleEntityId = 0;
        ConfigureAssemblyLinePainterFrame.singleton.currentlyVisibleEntityBOT = null;
        ConfigureAssemblyLinePainterFrame.singleton.currentlyRelatedALOT = null;
        // The visibility check keeps hide calls on a closed frame from removing the cursor
        // requirement a second time.
        if (ConfigureAssemblyLinePainterFrame.singleton.gameObject.activeSelf == true)
        {
            foreach (ConfigureAssemblyLinePainterObjectEntry entry in ConfigureAssemblyLinePainterFrame.singleton.list_objectPartEntries)
            {
                GameObject.Destroy(entry.gameObject);
            }
            ConfigureAssemblyLinePainterFrame.singleton.list_objectPartEntries.Clear();

            ConfigureAssemblyLinePainterFrame.singleton.gameObject.SetActive(false);
            GlobalStateManager.removeCursorRequirement();
        }
    }

    // callbacks from sub components
    public static void cb_colorChange(AssemblyLineObjectTemplate alot, AssemblyLineObjectTemplate.AssemblyLineObjectPart objectPart, AssemblyLineObjectTemplate.ComponentColorVariant colorVariant)
    {
        if (!ConfigureAssemblyLinePainterFrame.singleton.gameObject.activeSelf)
        {
            return;
        }
        // Color clicks from entries of another template are ignored.
        if (ConfigureAssemblyLinePainterFrame.singleton.currentlyRelatedALOT != alot)
        {
            return;
        }
        ConfigureAssemblyLinePainterFrame.singleton.dict_colorVariantsByComponent[objectPart] = colorVariant;
        ConfigureAssemblyLinePainterFrame.singleton.uiModelPreview.AddPreview(objectPart.mesh_preview != null ? objectPart.mesh_preview : objectPart.mesh, colorVariant.material);
    }

    // callbacks from main buttons
    public void onClick_confirm()
    {
        // The event is built before hideFrame, which nulls currentlyRelatedALOT and zeroes the
        // entity id this event needs.
        AL_ProducerSetPaintingActionEvent setPaintingEvent = new AL_ProducerSetPaintingActionEvent(GameRoot.getClientCharacter().usernameHash, ConfigureAssemblyLinePainterFrame.singleton.currentlyVisibleEntityId, this.currentlyRelatedALOT.id);
        foreach(KeyValuePair<AssemblyLineObjectTemplate.AssemblyLineObjectPart, AssemblyLineObjectTemplate.ComponentColorVariant> entry in this.dict_colorVariantsByComponent)
        {
            // Adds one pair per object part, as part id and variant id.
            setPaintingEvent.addColorVariant(entry.Key.id, entry.Value.id);
        }
        GameRoot.addLockstepEvent(setPaintingEvent);
        ConfigureAssemblyLinePainterFrame.hideFrame();
    }

    public void onClick_close()
    {
        ConfigureAssemblyLinePainterFrame.hideFrame();
    }

    // Interact Events
    public override void iec_triggerFrameClose()
    {
        ConfigureAssemblyLinePainterFrame.hideFrame();
    }

    private void OnDestroy()
    {
        ConfigureAssemblyLinePainterFrame.singleton = null;
    }

    public override void applyStyle(bool isManualRefresh = false)
    {
        base.applyStyle(isManualRefresh);
    }
}
