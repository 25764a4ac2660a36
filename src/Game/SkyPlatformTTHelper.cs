/*
 * Shows a tooltip while the pointer is over this element. On enter it builds rich text for the
 * configured type and passes it to TooltipFrame, and on exit or disable it hides the tooltip
 * again. The StorageCapacities type fetches sky platform info from SkyPlatformFrame and lists each
 * visible sales currency and each visible sales item with its base capacity multiplied by the
 * storage total.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game
{
    public class SkyPlatformTTHelper : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public enum SkyPlatformTooltipType
        {
            StorageCapacities,
        }
        public SkyPlatformTooltipType type;

        public void OnPointerEnter(PointerEventData eventData)
        {
            //get text
            string ttRetrievedString = "";

            switch (type)
            {
                case SkyPlatformTooltipType.StorageCapacities:
                    {
                        // Each of these is filled through ref by the manager call below; the
                        // capacity lines scale by spuId_storageTotal.
                        ulong previousSeasonHash = 0ul;
                        uint cycleToken = uint.MaxValue;
                        int remainingFreeItemUpgrades = 0;
                        int remainingFreeSalesCurrencyUpgrades = 0;
                        int spuId_storageTotal = 0;
                        float overallStorageMultiplier = 0f;
                        SkyPlatformFrame.skyPlatformManager_getSkyPlatformInfoData(ref previousSeasonHash, ref cycleToken, ref remainingFreeItemUpgrades, ref remainingFreeSalesCurrencyUpgrades, ref spuId_storageTotal, ref overallStorageMultiplier);

                        //curs
                        ttRetrievedString += "<font-weight=600>" + PoMgr._po("SPF_TT_CAP_CURS", "Currency Storage Capacities:") + "</font-weight>";
                        // Currencies are listed in ascending salesCurrency_sortOrderASC, and
                        // hidden ones are skipped.
                        foreach (ItemTemplate it in ItemTemplateManager.getAllSalesCurrencyTemplates().Values.OrderBy(t => t.salesCurrency_sortOrderASC))
                        {
                            if (it.salesCurrency_shouldBeVisible())
                            {
                                // The shown value is base capacity times storage total: a base of
                                // 100 with a total of 3 shows 300.
                                ttRetrievedString += "\n" + PoMgr._po("SPF_TT_CAP_ENTRY", "{0}: {1}", it.name, it.salesCurrency_skyPlatformBaseCapacity * spuId_storageTotal);
                            }
                        }

                        //items
                        ttRetrievedString += "\n\n" + "<font-weight=600>" + PoMgr._po("SPF_TT_CAP_ITEMS", "Product Storage Capacities:") + "</font-weight>";
                        // Products follow the same rule, sorted by salesItem_sortOrderASC and
                        // filtered by salesItem_shouldBeVisible.
                        foreach (ItemTemplate it in ItemTemplateManager.getAllSalesItemTemplates().Values.OrderBy(t => t.salesItem_sortOrderASC))
                        {
                            if (it.salesItem_shouldBeVisible())
                            {
                                ttRetrievedString += "\n" + PoMgr._po("SPF_TT_CAP_ENTRY", "{0}: {1}", it.name, it.salesItem_skyPlatformBaseCapacity * spuId_storageTotal);
                            }
                        }

                        break;
                    }

                default:
                    {
                        // A type without a case still reaches displaySingleText below, with an
                        // empty string.
                        Debug.LogError("MISSING IMPLEMENTATION!");
                        break;
                    }
            }

            //tell tt helper to display retrieved string
            TooltipFrame.displaySingleText(ttRetrievedString);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            TooltipFrame.hideTooltip(-1);
        }

        /// <summary>
        /// Hiding here as well means the tooltip does not stay up when the element is disabled
        /// while the pointer is over it.
        /// </summary>
        public void OnDisable()
        {
            TooltipFrame.hideTooltip(-1);
        }
    }
}
