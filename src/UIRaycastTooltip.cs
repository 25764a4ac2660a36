/*
 * Holds the text `UIRaycastTooltipManager` shows while this object is the topmost UI raycast hit;
 * an empty string shows nothing.
 */
using UnityEngine;

public class UIRaycastTooltip : MonoBehaviour {

	[HideInInspector]
	public string tooltipText ="";

	public void setTooltipText( string tooltipText ) {
		this.tooltipText = tooltipText;
	}
}
