/*
 * A single shared window for managing the resources delivered to a super building's construction
 * site. Init creates the one hidden instance. toggleFrame either shows the window for an entity,
 * building one entry per requirement of the next level, or hides it and destroys those entries.
 * While the window is visible, Update polls the site's construction data about ten times a second
 * and refreshes every entry's text. It closes the window when the query fails or the state reads
 * 4.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuperBuildingManageInventoryFrame : UIFrame
{
    // statics ---------------------------------------
    static SuperBuildingManageInventoryFrame singleton;
    // -----------------------------------------------

    public GameObject container_entries;
    ulong currentlyVisibleEntityId;
    BuildableObjectTemplate currentlyVisibleBOT;
    List<SuperBuildingManageInventoryEntry> list_entries = new List<SuperBuildingManageInventoryEntry>();
    SuperBuildingConstructionUpdateData queryData;

    float timer;

    public static void Init()
    {
        singleton = Instantiate(ResourceDB.ui_superBuildingManageInventoryFrame, GlobalStateManager.getDefaultUICanvasTransform(false)).GetComponent<SuperBuildingManageInventoryFrame>();
        singleton.gameObject.SetActive(false);
    }

    public static void toggleFrame(ulong relatedEntityId, BuildableObjectTemplate relatedBOT)
    {
        if (!singleton.gameObject.activeSelf)
        {
            singleton.showFrame(relatedEntityId, relatedBOT);
        }
        else
        {
            singleton.hideFrame();
        }
    }

    private void showFrame(ulong relatedEntityId, BuildableObjectTemplate relatedBOT)
    {
        // The activeSelf guards here and in hideFrame keep addCursorRequirement and
        // removeCursorRequirement paired one to one.
        if (gameObject.activeSelf)
        {
            return;
        }

        if (SuperBuildingConstructionSiteGO.superBuildingEntity_queryConstructionPollingData(relatedEntityId, ref queryData) == (byte)IOBool.iofalse)
        {
            return;
        }

        if (queryData.currentState == 4) // finished
        {
            return;
        }

        GlobalStateManager.addCursorRequirement();
        currentlyVisibleEntityId = relatedEntityId;
        currentlyVisibleBOT = relatedBOT;

        // queryData must be filled before this loop, because its level selects the requirement
        // list.
        foreach (BuildableObjectTemplate.SuperBuildingRequirement req in currentlyVisibleBOT.superBuilding_levels[queryData.level + 1].requirements)
        {
            SuperBuildingManageInventoryEntry entry = Instantiate(ResourceDB.ui_superBuildingManageInventoryEntry, container_entries.transform).GetComponent<SuperBuildingManageInventoryEntry>();
            entry.init(currentlyVisibleEntityId, req.itemTemplate, relatedBOT, queryData);
            entry.refreshText(relatedBOT, queryData);

            list_entries.Add(entry);
        }

        singleton.gameObject.SetActive(true);
    }

    private void hideFrame()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        singleton.gameObject.SetActive(false);
        GlobalStateManager.removeCursorRequirement();
        // Entries are destroyed rather than pooled, so each opening builds fresh ones.
        foreach (SuperBuildingManageInventoryEntry entry in list_entries)
        {
            Destroy(entry.gameObject);
        }

        list_entries.Clear();
        currentlyVisibleEntityId = 0;
        currentlyVisibleBOT = null;
    }

    private void Update()
    {
        // Polling runs once timer reaches 0.1 seconds. Update only runs while the object is
        // active, so nothing is polled while the window is hidden.
        if (timer >= 0.1f)
        {
            if (SuperBuildingConstructionSiteGO.superBuildingEntity_queryConstructionPollingData(currentlyVisibleEntityId, ref queryData) == (byte)IOBool.iofalse)
            {
                hideFrame();
            }

            // hideFrame clears list_entries, so after a close the refresh loop below has nothing
            // to update.
            if (queryData.currentState == 4) // finished
            {
                hideFrame();
            }

            foreach (SuperBuildingManageInventoryEntry entry in list_entries)
            {
                entry.refreshText(currentlyVisibleBOT, queryData);
            }

            timer = 0;
        }
        // Added after the reset, so the next poll comes once about 0.1 seconds of frame time has
        // built up again.
        timer += Time.deltaTime;
    }

    public void onClick_close()
    {
        hideFrame();
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }
}
