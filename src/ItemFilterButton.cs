/*
 * Drives one icon button in the item filter picker. It is bound to either an item template (type
 * 0) or an element template (type 1). On hover it shows that template's name as a tooltip, and on
 * click it passes the choice to ItemFilterFrame's static handlers. A button flagged
 * isNoFilterButton stands for clearing the filter, so its tooltip text comes from a localized
 * string rather than from a template.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ItemFilterButton :
	MonoBehaviour,
	IPointerClickHandler,
	IPointerEnterHandler,
	IPointerExitHandler
{
	public Image uiImage_item;
	public Image uiImage_background;

	/// <summary>
	/// When true, clicks pass isUnsetFilter to the frame, which then sends template id 0 without
	/// reading the bound template.
	/// </summary>
	public bool isNoFilterButton;

	public int type; //0 for solid, 1 for elemental

	private ItemTemplate relatedItemTemplate;
	private ElementTemplate relatedElementTemplate;

	//tooltip visibility
	private bool tooltipVisible = false;


	private void Awake()
	{
		applyStyle();
	}

	public void initSolid( ItemTemplate itemTemplate )
	{
		type = 0;
		relatedItemTemplate = itemTemplate;
		relatedElementTemplate = null;
		uiImage_item.sprite = itemTemplate.icon;
	}

	public void initElemental( ElementTemplate elementTemplate )
	{
		type = 1;
		relatedItemTemplate = null;
		relatedElementTemplate = elementTemplate;
		uiImage_item.sprite = elementTemplate.icon;
	}

	public void setHighlightState( bool newState )
	{
		if (newState) {
			uiImage_background.sprite = ResourceDB.resourceLinker.sprite_orange_bg;
		}
		else
		{
			uiImage_background.sprite = ResourceDB.resourceLinker.sprite_ui_slot_bg;
		}
	}


	//IPointerClickHandler
	public void OnPointerClick(
		PointerEventData eventData
	)
	{
		if (type == 0) {
			ItemFilterFrame.buttonClickSolid( relatedItemTemplate, isNoFilterButton );
		}
		else if (type == 1)
		{
			ItemFilterFrame.buttonClickElemental( relatedElementTemplate, isNoFilterButton );
		}
		else
		{
			Debug.LogWarning("MISSING IMPLEMENTATION!");
		}

		// The frame hides itself after a click, so the tooltip is dropped here instead of waiting
		// for a pointer-exit.
		TooltipFrame.hideTooltip();
		tooltipVisible = false;
	}

	//IPointerEnterHandler
	public void OnPointerEnter(
		PointerEventData eventData
	)
	{
		if (!isNoFilterButton)
		{
			if (type == 0) {
				TooltipFrame.displaySingleText(relatedItemTemplate.name);
			}
			else if (type == 1)
			{
				TooltipFrame.displaySingleText(relatedElementTemplate.name);
			}
			else
			{
				Debug.LogWarning("MISSING IMPLEMENTATION!");
			}
		}
		else
		{
			TooltipFrame.displaySingleText(PoMgr._po("ITEM_FILTER_UNSET", "No Filter"));
		}

		tooltipVisible = true;
	}

	//IPointerExitHandler
	public void OnPointerExit(
		PointerEventData eventData
	)
	{
		TooltipFrame.hideTooltip();
		tooltipVisible = false;
	}

	private void OnDisable()
	{
		// Hides the tooltip only if this button showed it, so disabling all buttons when the frame
		// closes does not remove a tooltip owned by another element.
		if (tooltipVisible)
		{
			TooltipFrame.hideTooltip();
			tooltipVisible = false;
		}
	}


	public void applyStyle()
	{
		//determine size of item slot image
		UIPresetTemplate uiPreset = GlobalStateManager.getUIPreset();
		// A negative sizeDelta shrinks the icon relative to its anchors. With a padding of 4 it
		// becomes (-8, -8), so the icon is 8 units smaller than the anchor span on each axis.
		uiImage_item.GetComponent<RectTransform>().sizeDelta = new Vector2(
			-uiPreset.inventory_slot_padding*2,
			-uiPreset.inventory_slot_padding*2);
	}
}
