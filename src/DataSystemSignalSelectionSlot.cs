/*
 * One clickable icon for a data signal, used in either selection frame. init sets the signal and
 * its sprite, and decides whether clicks go to DataSignalSourceSelectionFrame or
 * DataSignalSelectionFrame. Hovering shows a tooltip, with longer help text for the three special
 * signals. Disabling the slot clears any tooltip and highlight it left behind.
 */
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DataSystemSignalSelectionSlot : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler  {
	public Image uiImage_border;
	public Image uiImage_icon;
	public Image uiImage_highlight;
	
	//tooltip state
	private bool tooltipVisible = false;
	//relaySignalData
	private IDataSignal relatedSignal;
	private bool isSourceSignal;

	public void init(IDataSignal dataSignal, bool isSourceSignal = false) {
		relatedSignal = dataSignal;
		uiImage_icon.sprite = dataSignal.getSprite();
		this.isSourceSignal = isSourceSignal;
	}

	/// <summary>
	/// Used by the source frame to mark the chosen signal: true gives the highlight border, false
	/// the default grey.
	/// </summary>
	public void setSelectedState(bool newState) {
		uiImage_border.color = newState ? new Color(1f, 0.53333336f, 0f) : new Color(0.2f, 0.2f, 0.2f);
	}

	/// <summary>
	/// The sound plays on a press with any button, while a selection needs a left click.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_startCraftingAction);
    }
	public void OnPointerClick(PointerEventData eventData) {
		if (eventData.button == PointerEventData.InputButton.Left) {
			if (!isSourceSignal) {
				DataSignalSelectionFrame.onSignalClick(relatedSignal);
			}
			else {
				DataSignalSourceSelectionFrame.onSignalClick(relatedSignal);
			}
		}
	}
	
	public void OnPointerEnter(PointerEventData eventData) {
		tooltipVisible = true;
		uiImage_highlight.enabled = true;
		// Special signals are recognized by id, comparing against the hash of each special
		// identifier.
		if (relatedSignal.getDataSignalId() == DataSignalTemplate.generateStringHash("_base_each")) {
			TooltipFrame.displaySingleText(PoMgr._po("DS_TT_EACH", "{0}: With this special signal you can perform an operation on every existing (non-zero) signal. It can also be used on the output slot to output results individually. Exact behavior depends on machine, for more details check the info data base.", relatedSignal.getName()));
		}
		else if (relatedSignal.getDataSignalId() == DataSignalTemplate.generateStringHash("_base_every")) {
			TooltipFrame.displaySingleText(PoMgr._po("DS_TT_EVERY", "{0}: With this special signal you can check if a condition is true for every non-zero signal. Note: The condition isn't evaluated on signals with a value of zero, therefore certain limitations apply.", relatedSignal.getName()));
		}
		else if (relatedSignal.getDataSignalId() == DataSignalTemplate.generateStringHash("_base_any")) {
			TooltipFrame.displaySingleText(PoMgr._po("DS_TT_ANY", "{0}: With this special signal you can check if a condition is true for any non-zero signal. Note: The condition isn't evaluated on signals with a value of zero, therefore certain limitations apply.", relatedSignal.getName()));
		}
		else {
			TooltipFrame.displaySingleText(relatedSignal.getName());
		}
	}

	public void OnPointerExit(PointerEventData eventData) {
		uiImage_highlight.enabled = false;
		TooltipFrame.hideTooltip();
		tooltipVisible = false;
	}
	
	/// <summary>
	/// A slot can be deactivated while the pointer is over it, by search filtering or by closing
	/// the frame, so this clears the tooltip and highlight that OnPointerExit would otherwise
	/// remove.
	/// </summary>
	void OnDisable() {
		if (tooltipVisible) {
			TooltipFrame.hideTooltip();
			tooltipVisible = false;
		}
		if (uiImage_highlight.enabled) {
			uiImage_highlight.enabled = false;
		}
	}
}
