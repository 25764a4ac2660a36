/*
 * Each frame, raycasts all UI under the cursor and takes the hit with the greatest depth. If that
 * object has a `UIRaycastTooltip` with non-empty text, the text is shown in a panel near the
 * cursor; otherwise the panel is hidden. `getCurrentRaycastTooltip` exposes the matched component.
 * It is reset to null at the start of each `Update`, so it is non-null only for frames that show a
 * tooltip. While the cursor is not required, the panel stays hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


public class UIRaycastTooltipManager : MonoBehaviour {

	public RectTransform	tooltipRectTransform;
	public UIText			uiTooltipText;

	public Vector2 tooltipOffset;

	private PointerEventData pointerEventData;
	private EventSystem cachedEventSystem;
	private List<RaycastResult> results = new List<RaycastResult>();


	private static UIRaycastTooltipManager singleton;


	private UIRaycastTooltip currentRaycastTooltip;



	/// <summary>
	/// Dereferences the singleton without a check, so a manager must exist.
	/// </summary>
	public static UIRaycastTooltip getCurrentRaycastTooltip() {
		return singleton.currentRaycastTooltip;
	}

	private void Awake() {
		singleton = this;
		this.cachedEventSystem = GlobalStateManager.singleton.eventSystem;
		// One `PointerEventData` and one results list are reused and reset each frame instead of
		// being allocated per raycast.
		this.pointerEventData = new PointerEventData( this.cachedEventSystem );
		this.tooltipRectTransform.gameObject.SetActive( false );
	}


	private void Update() {
		this.currentRaycastTooltip = null;
		if ( !GlobalStateManager.checkIfCursorIsRequired( false ) ) {
			this.hideTooltip();
			return;
		}

		bool valid_tooltip = false;

		this.pointerEventData.Reset();
		this.pointerEventData.position = CursorManager.mousePosition;
		this.results.Clear();

		this.cachedEventSystem.RaycastAll( this.pointerEventData, this.results );
		RaycastResult closest_result = new RaycastResult();
		// Starts below any expected depth. The strict comparison keeps the earlier result on equal
		// depths, and only this single top hit is checked for a tooltip.
		int highest_layer = -100000000;
		bool hit_something = false;

		foreach ( RaycastResult current_result in this.results ) {
			if ( highest_layer < current_result.depth ) {
				closest_result = current_result;
				highest_layer = current_result.depth;
				hit_something = true;
			}
		}

		if ( hit_something ) {
			// The component must sit on the hit object itself; a `UIRaycastTooltip` on a parent is
			// not found.
			UIRaycastTooltip uiRaycastTooltip = closest_result.gameObject.GetComponent<UIRaycastTooltip>();
			if ( uiRaycastTooltip != null && uiRaycastTooltip.tooltipText != "" ) {
				this.moveTooltipToMouse();
				this.tooltipRectTransform.gameObject.SetActive( true );
				valid_tooltip = true;
				this.uiTooltipText.setText( uiRaycastTooltip.tooltipText );
				this.currentRaycastTooltip = uiRaycastTooltip;
			}
		}

		if ( !valid_tooltip ) {
			this.tooltipRectTransform.gameObject.SetActive( false );
		}
	}


	private void hideTooltip() {
		this.tooltipRectTransform.gameObject.SetActive( false );
	}


	/// <summary>
	/// Places the panel at the cursor plus `tooltipOffset`, then flips it at screen edges. With a
	/// screen width of 1920, cursor x 1800, offset (10, -10) and width 200, x becomes 1810; since
	/// 2010 &gt; 1920, x moves to 1810 - 200 - 30 = 1580 and y gets another -10. Near the bottom, y
	/// 40 with height 100 gives 40 - 100 &lt; 0, so y becomes 40 + 100 - 10 = 130.
	/// </summary>
	private void moveTooltipToMouse() {
		Vector3 mousePosition = CursorManager.mousePosition;
		this.tooltipRectTransform.gameObject.transform.position = new Vector3( mousePosition.x + this.tooltipOffset.x, mousePosition.y + this.tooltipOffset.y, mousePosition.z );
		float width = this.getCurrentContainerWidth();
		float height = this.getCurrentContainerHeight();
		if ( this.tooltipRectTransform.gameObject.transform.position.x + width > Screen.width ) {
			this.tooltipRectTransform.gameObject.transform.position = new Vector3( ( this.tooltipRectTransform.gameObject.transform.position.x - width - 30f ), this.tooltipRectTransform.gameObject.transform.position.y + this.tooltipOffset.y, this.tooltipRectTransform.gameObject.transform.position.z );
		}
		if ( this.tooltipRectTransform.gameObject.transform.position.y - height < 0f ) {
			this.tooltipRectTransform.gameObject.transform.position = new Vector3( this.tooltipRectTransform.gameObject.transform.position.x + this.tooltipOffset.x, this.tooltipRectTransform.gameObject.transform.position.y + height + this.tooltipOffset.y, this.tooltipRectTransform.gameObject.transform.position.z );
		}
	}


	/// <summary>
	/// Uses `sizeDelta`, so the flip checks treat the panel's size as its width and height on
	/// screen.
	/// </summary>
	private float getCurrentContainerWidth() {
		return this.tooltipRectTransform.sizeDelta.x;
	}


	private float getCurrentContainerHeight() {
		return this.tooltipRectTransform.sizeDelta.y;
	}


	private void OnDestroy() {
		singleton = null;
	}
}
