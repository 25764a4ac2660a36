/*
 * Renders one research as a clickable icon tile. init sets the icon, tints it and its optional
 * border by state, shows a lock in demo builds for research excluded from the demo, and builds one
 * colored marker per required science item. Pointer handlers show a name tooltip and a highlighter
 * on hover, and send left clicks to ResearchFrameManager. tooltipVisible links hover to OnDisable
 * so the tile's tooltip is closed if the tile goes away mid-hover.
 */
using System;
using System.Linq;
using RENMETIX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResearchEntry : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Can be called again on the same tile to change its state. Sprite, colors and lock icon are
	/// rewritten on each call, but science item markers are built only on the first call.
	/// </summary>
	public void init(ResearchTemplate researchTemplate, ResearchEntry.eHighlightColorState highlightColorState)
	{
		this.currentResearchTemplate = researchTemplate;
		this.uiImage_entry.sprite = researchTemplate.icon;
		switch (highlightColorState)
		{
		case ResearchEntry.eHighlightColorState.AVAILABLE:
			this.uiImage_entry.color = ResearchEntry.sAvailableIconColor;
			if (this.uiImage_optionalBorder)
			{
				this.uiImage_optionalBorder.color = ResearchEntry.sAvailableIconBackgroundColor;
			}
			break;
		case ResearchEntry.eHighlightColorState.UNAVAILABLE:
			this.uiImage_entry.color = ResearchEntry.sUnavailableIconColor;
			if (this.uiImage_optionalBorder)
			{
				this.uiImage_optionalBorder.color = ResearchEntry.sUnavailableIconBackgroundColor;
			}
			break;
		case ResearchEntry.eHighlightColorState.FINISHED:
			this.uiImage_entry.color = ResearchEntry.sFinishedIconColor;
			if (this.uiImage_optionalBorder)
			{
				this.uiImage_optionalBorder.color = ResearchEntry.sFinishedIconBackgroundColor;
			}
			break;
		default:
			Debug.LogError("ResearchEntry: Invalid highlightColorState");
			break;
		}
		if (BuildInfo.isDemo && !researchTemplate.shouldIncludeInDemo())
		{
			this.uiImage_entryLockIcon.enabled = true;
		}
		else
		{
			this.uiImage_entryLockIcon.enabled = false;
		}
		// Later init calls keep the markers already built, and a tile without a grid gets none.
		if (!this.generatedScienceItemEntries && this.gridLayoutGroup_requiredScienceItems != null)
		{
			int num = 0;
			// Keys that don't resolve to an ItemTemplate are logged and skipped, so num counts
			// only markers actually created.
			foreach (ulong num2 in researchTemplate.input.Keys)
			{
				ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(num2);
				if (itemTemplate == null)
				{
					Debug.LogError("ResearchEntry.init: invalid input key: " + num2.ToString());
				}
				else
				{
					GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.researchScienceItemRequirementEntry, this.gridLayoutGroup_requiredScienceItems.transform, false);
					RawImage component = gameObject.GetComponent<RawImage>();
					component.color = itemTemplate.sciencePack_color;
					num++;
				}
			}
			// If the markers overflow the tile width less 4 by more than half a unit, a negative
			// spacing makes the num cells span exactly that width; the two steps reduce to (width
			// - num * cell) / (num - 1). Example: cell 20, tile 64 gives width 60; num 4 needs 80,
			// so num5 = -5, num6 = 5/3 and spacing is about -6.67, since 4*20 + 3*(-6.67) = 60.
			// With no markers the test is false and spacing is left as is.
			float num3 = this.gridLayoutGroup_requiredScienceItems.cellSize.x;
			float num4 = base.GetComponent<RectTransform>().rect.width - 4f;
			if (num4 - (float)num * num3 < -0.5f)
			{
				float num5 = (num3 - num4 / (float)num) * -1f;
				float num6 = (num4 / (float)num * (float)(num - 1) + num3 - num4) / (float)(num - 1);
				num5 -= num6;
				this.gridLayoutGroup_requiredScienceItems.spacing = new Vector2(num5, 0f);
			}
			this.generatedScienceItemEntries = true;
		}
	}

	/// <summary>
	/// ResearchFrameManager sets this marker on the tile of the template open in the detail frame.
	/// </summary>
	public void setSelectedState(bool state)
	{
		this.uiImage_selectedMarker.enabled = state;
	}

	public void destroy()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Only left clicks act, and the click sound plays on each of them.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			if (this.currentResearchTemplate == null)
			{
				Debug.LogError("OnPointerClick.OnPointerClick: currentResearchTemplate is null!");
			}
			// In a tree view the first click only highlights the entry through
			// selectResearchTreeEntry. A click on the entry that is already highlighted, or any
			// click while a sub tree is shown, opens the detail frame.
			if (this.researchTreeViewItem != null)
			{
				ResearchTreeEntry researchTreeEntry = this.researchTreeViewItem.researchTreeEntry;
				if (researchTreeEntry.researchTree.currentlyHighlightedTreeEntry == researchTreeEntry || ResearchTree.IsShowingSubTree())
				{
					ResearchFrameManager.showDetailFrame(this.currentResearchTemplate);
				}
				else
				{
					ResearchFrameManager.selectResearchTreeEntry(this.currentResearchTemplate, this.researchTreeViewItem.researchTreeEntry);
				}
			}
			else
			{
				ResearchFrameManager.showDetailFrame(this.currentResearchTemplate);
			}
			AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIButtonClick);
		}
	}

	/// <summary>
	/// Endless research gets a level suffix of max(level + 1, manual count + 1); level 2 with 0
	/// manual researches gives "Name (3)".
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		string text = "";
		if (!this.currentResearchTemplate._isEndlessResearch())
		{
			text = this.currentResearchTemplate.name;
		}
		else
		{
			text = this.currentResearchTemplate.name + " (" + Mathf.Max(ResearchSystem.getEndlessResearchLevel(this.currentResearchTemplate.id) + 1, this.currentResearchTemplate.endlessResearch_amountOfManualEndlessResearches + 1).ToString() + ")";
		}
		if (BuildInfo.isDemo && !this.currentResearchTemplate.shouldIncludeInDemo())
		{
			text = text + " " + PoMgr._po("RESEARCH_LOCKED_IN_DEMO", "(Locked in demo version.)");
		}
		TooltipFrame.displaySingleText(text);
		this.tooltipVisible = true;
		if (this.uiImage_highlighter != null)
		{
			this.uiImage_highlighter.enabled = true;
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		TooltipFrame.hideTooltip(-1);
		this.tooltipVisible = false;
		if (this.uiImage_highlighter != null)
		{
			this.uiImage_highlighter.enabled = false;
		}
	}

	/// <summary>
	/// Unity calls this on deactivation and destruction, where no pointer exit arrives, so the
	/// tooltip is hidden here.
	/// </summary>
	private void OnDisable()
	{
		if (this.tooltipVisible)
		{
			TooltipFrame.hideTooltip(-1);
			this.tooltipVisible = false;
			if (this.uiImage_highlighter != null)
			{
				this.uiImage_highlighter.enabled = false;
			}
		}
	}

	public Image uiImage_entry;

	public Image uiImage_entryLockIcon;

	/// <summary>
	/// Optional; tinted only when assigned.
	/// </summary>
	public Image uiImage_optionalBorder;

	public Image uiImage_highlighter;

	public Image uiImage_selectedMarker;

	/// <summary>
	/// Optional; when null, no science item markers are built.
	/// </summary>
	public GridLayoutGroup gridLayoutGroup_requiredScienceItems;

	[NonSerialized]
	public ResearchTemplate currentResearchTemplate;

	/// <summary>
	/// When null, clicks open the detail frame directly.
	/// </summary>
	[NonSerialized]
	public ResearchTreeViewItem researchTreeViewItem;

	private bool generatedScienceItemEntries;

	private bool tooltipVisible;

	/// <summary>
	/// In this set the icon and its border share the same color for each state.
	/// </summary>
	private static Color sAvailableIconColor = new Color(0.5560471f, 0.5647059f, 0.04517647f, 0.6078432f);

	private static Color sUnavailableIconColor = new Color(0.695f, 0.1813044f, 0.1079193f, 0.5019608f);

	private static Color sFinishedIconColor = new Color(0.3292987f, 0.5660378f, 0.3665218f, 0.6078432f);

	private static Color sAvailableIconBackgroundColor = new Color(0.5560471f, 0.5647059f, 0.04517647f, 0.6078432f);

	private static Color sUnavailableIconBackgroundColor = new Color(0.695f, 0.1813044f, 0.1079193f, 0.5019608f);

	private static Color sFinishedIconBackgroundColor = new Color(0.3292987f, 0.5660378f, 0.3665218f, 0.6078432f);

	private static Color osAvailableIconBackgroundColor = new Color(0.4536111f, 0.46f, 0.03833333f);

	private static Color osUnavailableIconBackgroundColor = new Color(0.559f, 0.1432149f, 0.08777687f);

	private static Color osFinishedIconBackgroundColor = new Color(0.236325f, 0.411f, 0.2568749f);

	public enum eHighlightColorState
	{
		AVAILABLE,
		UNAVAILABLE,
		FINISHED
	}
}
