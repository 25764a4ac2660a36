/*
 * Fills one requirement row in one of two ways: an item icon, a count and an "amount x name"
 * tooltip, or a time in seconds with a tooltip explaining that items are consumed concurrently.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ResearchProgressEntry : MonoBehaviour
{
	public void initItemTemplate(ItemTemplate itemTemplate, int amount)
	{
		this.uiImage_scienceItemIcon.sprite = itemTemplate.icon_64;
		this.uiText_amount.setText(amount.ToString() ?? "");
		this.tooltipTrigger.tooltipText = PoMgr._po("RESEARCH_PRORESS_ENTRY_TT", "{0} x {1}", amount, itemTemplate.name);
	}

	/// <summary>
	/// Only the text and the tooltip change here; the icon keeps the sprite it already has.
	/// </summary>
	public void initTime(int seconds)
	{
		this.uiText_amount.setText(PoMgr._po("RESEARCH_PRORESS_ENTRY_TIME", "{0}s", seconds));
		this.tooltipTrigger.tooltipText = PoMgr._po("RESEARCH_PRORESS_ENTRY_TIME_TT", "Time to process one of each required science items, each item needs to be present in a research server and then they are consumed concurrently. Use multiple research servers speed up research.");
	}

	public void destroy()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public Image uiImage_scienceItemIcon;

	public UIText uiText_amount;

	public TooltipTrigger tooltipTrigger;
}
