/*
 * Drives one shared context menu. `Awake` stores the instance as the static singleton, moves the
 * button and label templates out of their container and hides the menu. Callers position and show
 * it with `PresentContextMenu`, then fill it with `AddItem` and `AddLabel`. `Close` hides it, runs
 * the optional close callback and destroys the added rows. `LateUpdate` turns a click, alternate
 * click or Escape into `pendingClose` and closes on the next frame, ignoring the click release
 * that opened the menu. Every static method except `IsOpen` and `Close` dereferences the singleton
 * without a check, so an instance must exist.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class RightClickContextMenu : MonoBehaviour, IPointerExitHandler {

	public delegate void CloseContextMenu( object data );
	public delegate void RightClickAction( object data );


	public UIButton buttonTemplate;

	public UIText labelTemplate;

	public Vector3 offset = new Vector3( -2f, -2f, 0f );


	public bool closeOnPointerExit = false;


	protected CloseContextMenu onCloseContextMenu;


	protected GameObject relatedGameobject;
	protected Transform  contextContainer;


	protected bool pendingClose;
	protected bool cachedPrimaryMousePress;


	private static RightClickContextMenu singleton;


	public void Awake() {
		singleton = this;

		this.buttonTemplate.gameObject.SetActive( false );
		this.labelTemplate.gameObject.SetActive( false );

		// The templates' original parent becomes the row container. Moving the templates out of it
		// keeps `Clear`, which destroys every child of that container, from destroying them.
		this.contextContainer = this.buttonTemplate.transform.parent;

		this.buttonTemplate.transform.SetParent( this.transform );
		this.labelTemplate.transform.SetParent( this.transform );

		// The menu starts hidden; `IsOpen` reports false until `PresentContextMenu` activates it.
		this.gameObject.SetActive( false );
	}


	public void OnPointerExit( PointerEventData data ) {
		if ( this.closeOnPointerExit )
			RightClickContextMenu.Close( null );
	}


	public static bool IsOpen() {
		return singleton && singleton.gameObject.activeSelf;
	}


	public static void Clear() {
		singleton.pendingClose = false;
		Transform container = singleton.contextContainer;

		// Destroy removes the rows at the end of the frame, so rows added later in the same frame
		// sit after them.
		if ( container )
			foreach ( Transform child in container )
				Destroy( child.gameObject );
	}


	public static void Close( object data ) {
		if ( IsOpen() ) {

			// Deactivating first makes `IsOpen` false inside the callback, so a `Close` call made
			// from the callback returns at once.
			singleton.gameObject.SetActive( false );

			// The callback runs only while a related GameObject is set and not destroyed. It is
			// cleared either way, so it fires at most once per presentation.
			if ( singleton.onCloseContextMenu != null ) {
				if ( singleton.relatedGameobject != null ) {
					singleton.onCloseContextMenu( data );
				}
				singleton.onCloseContextMenu = null;
			}

			Clear();
		}
	}


	/// <summary>
	/// Clones the button template as the last row. A click runs `callback` with `data` and then
	/// closes the menu, passing the same `data` to the close callback. Passing `interactable` false
	/// adds a disabled row.
	/// </summary>
	public static UIButton AddItem( string button_label, RightClickAction callback, object data, bool interactable = true ) {

		UIButton button = Instantiate<UIButton>( singleton.buttonTemplate, singleton.contextContainer );
		button.button.interactable = interactable;

		button.tmp_text.text = button_label;
		button.transform.SetAsLastSibling();

		button.button.onClick.AddListener( () => OnContextButtonClicked( button, callback, data ) );
		button.gameObject.SetActive( true );

		return button;
	}


	public static UIText AddLabel( string label ) {

		UIText uiText = Instantiate<UIText>( singleton.labelTemplate, singleton.contextContainer );

		uiText.setText( label );
		uiText.transform.SetAsLastSibling();
		uiText.gameObject.SetActive( true );

		return uiText;
	}


	public void LateUpdate() {
		// Closes when a close was flagged on an earlier frame, when the cursor is hidden, or when
		// the related object is no longer active in the hierarchy.
		if ( this.pendingClose || !CursorManager.singleton.visible || ( this.relatedGameobject != null && !this.relatedGameobject.activeInHierarchy ) ) {
			RightClickContextMenu.Close( null );
		} else {
			// If the "mouse up" is still present from the activation input, then we need to wait until it's released before
			// closing the menu from another mouse press.
			bool primaryClick = GlobalStateManager.getUIActionUp();
			if ( this.cachedPrimaryMousePress ) {
				// Check for click release
				if ( !primaryClick )
					this.cachedPrimaryMousePress = false;
				else 
					primaryClick = false;
			}

			// Only sets the flag; the first branch performs the close on the next `LateUpdate`.
			if ( GlobalStateManager.getUIAlternateActionDown() || primaryClick || GlobalStateManager.getRewiredPlayer0().GetButtonUp( "Escape" ) ) {
				this.pendingClose = true;
			}
		}

	}


	/// <summary>
	/// Places the menu at the cursor plus `offset` and brings it to the front. Any callback left
	/// from a still-open menu is replaced without being called. Existing rows are not cleared here;
	/// `Close` clears them.
	/// </summary>
	public static void PresentContextMenu( GameObject relatedGameobject, CloseContextMenu on_close_context_menu_cb = null ) {
		RectTransform rect = singleton.transform as RectTransform;

		rect.position = CursorManager.mousePosition + singleton.offset;

		singleton.relatedGameobject = relatedGameobject;
		singleton.pendingClose = false;

		singleton.gameObject.SetActive( true );
		singleton.onCloseContextMenu = on_close_context_menu_cb;

		rect.SetAsLastSibling();
		// Records whether the UI action release is present this frame, so `LateUpdate` ignores it
		// until it is gone.
		singleton.cachedPrimaryMousePress = GlobalStateManager.getUIActionUp();
	}


	public static void OnContextButtonClicked( UIButton caller, RightClickAction callback, object data ) {
		callback( data );
		Close( data );
	}


	/// <summary>
	/// Clearing the singleton makes `IsOpen` return false after this menu is destroyed.
	/// </summary>
	public void OnDestroy() {
		singleton = null;
	}
}
