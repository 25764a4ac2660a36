/*
 * Builds one category panel of the sky platform screen. It shows the category name and
 * instantiates one upgrade frame per template under container_upgrades, keeping each frame in
 * dict_upgrades keyed by its template id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class SkyPlatformFrame_Category : MonoBehaviour
    {
        public UIText uiText_header;
        public GameObject container_upgrades;

        public Dictionary<ulong, SkyPlatformFrame_Upgrade> dict_upgrades = new Dictionary<ulong, SkyPlatformFrame_Upgrade>();

        public void init(SkyPlatformCategoryTemplate spct)
        {
            //header
            uiText_header.setText(spct.name);

            //create upgrades
            foreach (SkyPlatformUpgradeTemplate sput in spct.list_templatesSorted)
            {
                // Frames are created in list_templatesSorted order, so the child order inside the
                // container follows that list.
                GameObject upgradeGO = UnityEngine.Object.Instantiate(ResourceDB.ui_skyPlatformFrame_upgrade, container_upgrades.transform, false);
                SkyPlatformFrame_Upgrade spu = upgradeGO.GetComponent<SkyPlatformFrame_Upgrade>();
                spu.init(sput);

                // Dictionary.Add throws on a duplicate id, so calling init twice on the same
                // instance would fail on its first upgrade.
                dict_upgrades.Add(sput.id, spu);
            }
        }
    }
}
