/*
 * Draws a world-space panel that lists the most plentiful items in an entity's inventory. init
 * binds the panel to a StoragePanelSharedData and to the main camera. Each call to updatePanel
 * asks that data to refresh, and when its update counter has changed, it resizes a list of pooled
 * icon entries to the number to show and fills them. When there are more distinct items than fit,
 * the last slot goes to a "+N" text, and an empty inventory shows an "Empty" text. cleanup hands
 * the icon entries back to the shared pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoragePanelGO : PanelBase, IWorldSpacePanel
{
    /// <summary>
    /// Six slots in total; when there is overflow, five hold icons and the sixth holds the "+N"
    /// text.
    /// </summary>
    public const int MAX_VISIBLE_ITEM_COUNT = 6;

    List<StoragePanelEntry_Image> spe_images = new List<StoragePanelEntry_Image>();
    public StoragePanelEntry_Text spe_text;
    private StoragePanelSharedData storagePanelSharedData;
    /// <summary>
    /// Update counter last drawn. It starts at ulong.MaxValue, which a uint counter can't equal, so
    /// the first successful refresh always redraws.
    /// </summary>
    private ulong lastUpdatedHash = ulong.MaxValue;

    public void init(StoragePanelSharedData storagePanelSharedData)
    {
        canvas.worldCamera = GameRoot.getMainCamera();
        this.storagePanelSharedData = storagePanelSharedData;
    }

    public void cleanup()
    {
        GameObjectPool pool = GameRoot.getStoragePanelEntryObjectPool();
        foreach (StoragePanelEntry_Image el in spe_images)
        {
            el.gameObject.SetActive(false);
            pool.returnObject(el.gameObject);
        }
    }

    public void updatePanel()
    {
        // A false result means the entity's inventory couldn't be reached, and the panel keeps
        // whatever it last showed.
        if (!storagePanelSharedData.tryRefreshData(out uint currentUpdateCounter))
        {
            return;
        }
        if (lastUpdatedHash == currentUpdateCounter) // no updates available
        {
            return;
        }

        GameObjectPool gameObjectPool = GameRoot.getStoragePanelEntryObjectPool();

        List<StoragePanelSharedData.ItemCountEntry> currentItemCountList = storagePanelSharedData.getTopItemsByCount();
        int differentItemTemplateCount = storagePanelSharedData.getDifferentItemTemplateCount();

        int visibleItemCount = currentItemCountList.Count;

        // With 9 distinct templates only 5 icons are shown, which leaves room for a "+4" text;
        // with 6 or fewer, every entry of the top list (at most 6) gets an icon.
        if (differentItemTemplateCount > MAX_VISIBLE_ITEM_COUNT)
        {
            visibleItemCount = MAX_VISIBLE_ITEM_COUNT - 1;
        }

        // Extra entries are deactivated and returned to the pool before they are dropped from the
        // list, so the pool can hand them out again.
        if (spe_images.Count > visibleItemCount)
        {
            // Too many images, remove the rest
            for (int idx = visibleItemCount; idx < spe_images.Count; idx++)
            {
                StoragePanelEntry_Image window = spe_images[idx];
                window.gameObject.SetActive(false);
                gameObjectPool.returnObject(window.gameObject);
            }

            spe_images.RemoveRange(visibleItemCount, spe_images.Count - visibleItemCount);
        }
        else if (spe_images.Count < visibleItemCount)
        {
            // Not enough images, add new Ones
            for (int idx = spe_images.Count; idx < visibleItemCount; idx++)
            {
                StoragePanelEntry_Image window = gameObjectPool.getObject().GetComponent<StoragePanelEntry_Image>();
                // Pooled objects may come back with another parent and transform, so each one is
                // reattached to this canvas and reset before use.
                window.transform.SetParent(canvas.transform);

                window.transform.localScale = Vector3.one;
                window.transform.localRotation = Quaternion.identity;
                window.transform.localPosition = Vector3.zero;
                window.gameObject.SetActive(true);

                spe_images.Add(window);
            }
        }

        // Update images
        for (int idx = 0; idx < visibleItemCount; idx++)
        {
            StoragePanelSharedData.ItemCountEntry currentItemEntry = currentItemCountList[idx];
            spe_images[idx].setData(
                currentItemEntry.template,
                currentItemEntry.count
            );
        }

        if (differentItemTemplateCount > MAX_VISIBLE_ITEM_COUNT || currentItemCountList.Count == 0)
        {
            // Set + X text
            if (currentItemCountList.Count == 0)
            {
                spe_text.uiText.setText(PoMgr._po("STORAGE_PANEL_EMPTY", "Empty"));
            }
            else
            {
                // Counts the hidden templates as the distinct count minus the five icons shown,
                // e.g. 8 distinct templates give "+3".
                spe_text.uiText.setText(PoMgr._po("STORAGE_PANEL_MORE", "+{0}", differentItemTemplateCount - MAX_VISIBLE_ITEM_COUNT + 1));
            }

            spe_text.gameObject.SetActive(true);
            // New icons are appended as children after the text, so the text is moved to the end
            // to stay after them.
            spe_text.transform.SetAsLastSibling();
        }
        else
        {
            spe_text.gameObject.SetActive(false);
        }

        // Recorded only after a full redraw; the early returns leave it unchanged, so the next
        // call checks again.
        lastUpdatedHash = currentUpdateCounter;
    }
}
