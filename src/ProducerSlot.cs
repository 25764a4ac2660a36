/*
 * Displays one producer slot. init binds a fixed item template and producer entity, after which
 * the slot shows that item's icon and count. On hover it highlights itself and shows an item
 * tooltip. dragClickStart and dragClickCleanUp turn a grey overlay on and off. The click,
 * begin-drag and drag handlers do nothing; ending a drag resets DragManager.
 */
using CubeInterOp;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ProducerSlot :
	MonoBehaviour,
	IPointerClickHandler,
	IPointerEnterHandler,
	IPointerExitHandler,
	IBeginDragHandler,
	IDragHandler,
	IEndDragHandler,
	IDropHandler
{
	public Image uiImage_containingItem;
	public Image uiImage_highlight;
	public Image uiImage_greyOut;
	public Text uiText_count;

	public InventoryFrame.UISlotType type;
	public uint slotId;
	public uint currentItemCount;

	public ItemTemplate currentItemTemplate;
	public ulong producerEntityId;

	//tooltip visibility
	private bool tooltipVisible = false;


	public void init(
		InventoryFrame.UISlotType type,
		int slotIdx,
		ItemTemplate template,
		ulong producerEntityId
	)
	{
		this.type = type;
		// The index is cast to uint without a check, so callers are expected to pass a
		// non-negative index.
		this.slotId = (uint)slotIdx;

		//bind once here, since it doesn't change per object type
		this.currentItemTemplate = template;
		this.producerEntityId = producerEntityId;
		uiImage_containingItem.sprite = this.currentItemTemplate.icon;
		uiImage_containingItem.enabled = true;
		uiText_count.enabled = true;
	}


	public void dragClickStart()
	{
		uiImage_greyOut.enabled = true;
	}
	public void dragClickCleanUp()
	{
		uiImage_greyOut.enabled = false;
	}


	//IPointerEnterHandler Interface Implementation
	public void OnPointerEnter(
		PointerEventData eventData
	)
	{
		uiImage_highlight.enabled = true;

		// This check covers a slot whose template was never bound through init.
		if( this.currentItemTemplate != null)
		{
			TooltipFrame.displayItem(this.currentItemTemplate, (int)this.currentItemCount);
			tooltipVisible = true;
		}
	}

	public void OnPointerClick(
		PointerEventData eventData
	)
	{

	}

	//IPointerExitHandler Interface Implementation
	public void OnPointerExit(
		PointerEventData eventData
	)
	{
		uiImage_highlight.enabled = false;

		TooltipFrame.hideTooltip();
		tooltipVisible = false;
	}

	private void OnDisable()
	{
		uiImage_highlight.enabled = false;
		// Clears the highlight, and the tooltip if this slot opened it, so a slot disabled while
		// hovered does not leave either one showing.
		if (tooltipVisible)
		{
			TooltipFrame.hideTooltip();
			tooltipVisible = false;
		}
	}


	//IBeginDragHandler Interface Implementation
	public void OnBeginDrag(
		PointerEventData eventData
	)
	{
	}


	//IDragHandler Interface Implementation
	public void OnDrag(
		PointerEventData eventData
	)
	{
	}

	//IEndDragHandler Interface Implementation
	public void OnEndDrag(
		PointerEventData eventData
	)
	{
		// Unity sends end-drag to the object where the drag began, so a drag started from this
		// slot always resets the shared DragManager state.
		DragManager.cleanUp();
	}

	//IDropHandler Interface Implementation
	public void OnDrop(
		PointerEventData eventData
	)
	{
		//Drop handled by source
	}
}
