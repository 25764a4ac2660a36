/*
 * Shows `tooltipText` as a single-text tooltip while the pointer is over this element, and hides
 * it on exit or when the element is disabled while the tooltip shows. With `useStaticPOT`, `Awake`
 * replaces the text once with the string `POT_texts` returns for the 64-bit hash of
 * `potIdentifier`. Later changes to `potIdentifier` therefore have no effect.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public bool useStaticPOT;

	[Multiline]
	public string tooltipText = "";

	public string potIdentifier = "";

	private bool tooltipVisible;


	private void Awake() {
		if ( this.useStaticPOT ) {
			this.tooltipText = POT_texts.getString( GameRoot.generateStringHash64( this.potIdentifier ) );
		}
	}


	public void OnPointerEnter( PointerEventData eventData ) {
		TooltipFrame.displaySingleText( this.tooltipText );
		this.tooltipVisible = true;
	}


	public void OnPointerExit( PointerEventData eventData ) {
		TooltipFrame.hideTooltip();
		this.tooltipVisible = false;
	}

	/// <summary>
	/// Hides the tooltip only if this trigger showed it, leaving tooltips of other elements alone.
	/// </summary>
	private void OnDisable() {
		if ( this.tooltipVisible ) {
			TooltipFrame.hideTooltip();
			this.tooltipVisible = false;
		}
	}

	public bool _useStaticPOT() {
		return this.useStaticPOT;
	}
}
