/*
 * Shows a panel with one entry per construction material and per rubble item template, built once
 * in Awake. Every frame it refreshes all entries from native warehouse data for the entity chosen
 * in showFrame. Init must be called once to create the instance. Awake then registers it as the
 * singleton and hides it. showFrame and hideFrame toggle the panel, add or remove a cursor
 * requirement and play open or close sounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstructionWarehouseInventoryFrame : UIFrame
{
    /// <summary>
    /// Keyed by item template id; Dictionary.Add throws if one id appears in both the material and
    /// the rubble list.
    /// </summary>
    Dictionary<ulong, ConstructionWarehouseItemEntry> dict_itemEntries = new Dictionary<ulong, ConstructionWarehouseItemEntry>();

    static ConstructionWarehouseInventoryFrame singleton;

    public GameObject container_materials;
    public GameObject container_rubble;

    ulong relatedEntityId;

    public static void Init()
    {
        Instantiate(ResourceDB.ui_constructionWarehouseInventoryFrame, GameRoot.getDefaultCanvas().transform, false);
    }

    public override void Awake()
    {
        base.Awake();
        singleton = this;

        foreach (ItemTemplate itemTemplate in ItemTemplateManager.getAllConstructionMaterialItemTemplates().Values) {
            ConstructionWarehouseItemEntry itemEntry = Instantiate(ResourceDB.ui_constructionWarehouseInventoryEntry, container_materials.transform, false).GetComponent<ConstructionWarehouseItemEntry>();
            itemEntry.init(itemTemplate);
            dict_itemEntries.Add(itemTemplate.id, itemEntry);
        }

        foreach (ItemTemplate itemTemplate in ItemTemplateManager.getAllConstructionRubbleItemTemplates().Values) {
            ConstructionWarehouseItemEntry itemEntry = Instantiate(ResourceDB.ui_constructionWarehouseInventoryEntry, container_rubble.transform, false).GetComponent<ConstructionWarehouseItemEntry>();
            itemEntry.init(itemTemplate);
            dict_itemEntries.Add(itemTemplate.id, itemEntry);
        }

        // Starts hidden, so the first showFrame passes its activeSelf check.
        singleton.gameObject.SetActive(false);
    }

    void Update()
    {
        foreach (var kv in dict_itemEntries) {
            int currentAmount = 0;
            int maxAmount = 0;

            // The native query fills currentAmount and maxAmount by ref, and the flag argument
            // tells it whether the item is a construction material.
            ConstructionWarehouseGO.constructionWarehouseEntity_queryItemData(relatedEntityId, kv.Key, kv.Value.relatedItemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.CONSTRUCTION_MATERIAL) ? IOBool.iotrue : IOBool.iofalse, ref currentAmount, ref maxAmount);
            kv.Value.updateData(relatedEntityId, currentAmount, maxAmount);
        }
    }

    public static void showFrame(ulong relatedEntityId)
    {
        // Returns early when the panel is already open, so the cursor requirement is added once
        // per opening and removed once by hideFrame.
        if (singleton.gameObject.activeSelf == true) {
            return;
        }

        // Without a client character the panel stays closed.
        if (GameRoot.getClientCharacter() == null) {
            return;
        }

        singleton.relatedEntityId = relatedEntityId;
        singleton.gameObject.SetActive(true);
        GlobalStateManager.addCursorRequirement();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
    }

    public static void hideFrame()
    {
        if (singleton.gameObject.activeSelf == false) {
            return;
        }

        singleton.gameObject.SetActive(false);
        GlobalStateManager.removeCursorRequirement();
        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
    }

    public void onClick_closeFrame()
    {
        hideFrame();
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }
}
