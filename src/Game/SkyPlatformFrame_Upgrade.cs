/*
 * Shows one upgrade as a clickable icon. init stores the template, and refreshCompletedState asks
 * SkyPlatformFrame whether the upgrade is completed or has its requirements met, then tints the
 * icon and sets the level badge and tooltip. A left click hands the template to
 * SkyPlatformFrame.onUpgradeClickCB, and setSelectedState toggles the highlight image.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game
{
    public class SkyPlatformFrame_Upgrade : MonoBehaviour, IPointerClickHandler
    {
        public Image uiImage_icon;
        public Image uiImage_selected;
        public TooltipTrigger tooltipTrigger;
        public UIText uiText_topRightText;

        /// <summary>
        /// Set only by init; refreshCompletedState and OnPointerClick dereference it, so init must
        /// run before either of them.
        /// </summary>
        [NonSerialized] public SkyPlatformUpgradeTemplate relatedSput;

        public void init(SkyPlatformUpgradeTemplate sput)
        {
            uiImage_icon.sprite = sput.icon;
            uiImage_selected.enabled = false;

            relatedSput = sput;
            refreshCompletedState();
        }

        public void refreshCompletedState()
        {
            //get endless state
            int storedEndlessLevel = 0;

            //completed?
            if (SkyPlatformFrame.skyPlatformManager_isUpgradeCompleted(relatedSput.id, ref storedEndlessLevel) == IOBool.iotrue)
            {
                // A completed upgrade that is not endless turns green, while an endless one stays
                // white even after completion.
                if (relatedSput.isEndless == false)
                {
                    uiImage_icon.color = Color.green;
                }
                else
                {
                    uiImage_icon.color = Color.white;
                }
            }
            else
            {
                //prereqs met?
                if (SkyPlatformFrame.skyPlatformManager_areUpgradeRequirementsMet(relatedSput.id) == IOBool.iotrue)
                {
                    uiImage_icon.color = Color.white;
                }
                else
                {
                    // Grey marks an upgrade that is neither completed nor has its requirements
                    // met.
                    uiImage_icon.color = Color.grey;
                }
            }

            if (relatedSput.isEndless == false)
            {
                uiText_topRightText.setText("");
                tooltipTrigger.tooltipText = relatedSput.name;
            }
            else
            {
                // storedEndlessLevel is filled through ref by the completion query, and the badge
                // shows the next level: a stored 2 shows 3, and if the query leaves it at 0 the
                // badge shows 1.
                uiText_topRightText.setText("" + (storedEndlessLevel + 1));
                tooltipTrigger.tooltipText = PoMgr._po("SPF_SPUT_HEADER_ENDLESS", "{0} ({1})", relatedSput.name, storedEndlessLevel + 1);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only the left button reacts; other mouse buttons are ignored.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                SkyPlatformFrame.onUpgradeClickCB(relatedSput);
            }
        }

        public void setSelectedState(bool newState)
        {
            uiImage_selected.enabled = newState;
        }
    }
}
