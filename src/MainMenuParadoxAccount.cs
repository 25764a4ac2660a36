/*
 * Shows the player's account login status in the main menu and works as a login or logout button.
 * Update writes the status text once after the account wrapper reports that startup is done,
 * guarded by dataAlreadySet. While the pointer is over the widget, it instead shows Logout or
 * Login once per hover, guarded by isMouseoverLastUpdate. Clearing dataAlreadySet on hover or
 * logout makes the status text be rebuilt the next time the pointer is not over the widget.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuParadoxAccount : MonoBehaviour
	, IPointerEnterHandler 
	, IPointerExitHandler
	, IPointerClickHandler 
{
	public UIText uiText_loginInformation;
	public Image uiImage_background;
	public Color color_default;
	public Color color_mouseover;
	public bool dataAlreadySet = false;

	private bool isMouseover;
	private bool isMouseoverLastUpdate;
	/// <summary>
	/// Decides what a click does: log out when true, otherwise open the login frame.
	/// </summary>
	private bool loggedIn;

	public void Update() {
		if (!isMouseover) {
			// Display pdx account name
			if (!dataAlreadySet && FoundryParadoxWrapper.isStartupDone()) {
				if (FoundryParadoxWrapper.isLoggedIn()) {
					string socialUsername = FoundryParadoxWrapper.getParadoxUsername();
					if (string.IsNullOrEmpty(socialUsername)) {
						uiText_loginInformation.setText(PoMgr._po("POT_MM_PDX_LOGGED_IN_WITHOUT_SOCIAL_NAME", "Logged in."));
						dataAlreadySet = true;
						loggedIn = true;
					} else {
						uiText_loginInformation.setText(PoMgr._po("POT_MM_PDX_LOGGED_IN", "Logged in as <b>{0}</b>", socialUsername));
						dataAlreadySet = true;
						loggedIn = true;
					}
				} else {
					uiText_loginInformation.setText(PoMgr._po("POT_MM_PDX_NOT_LOGGED_IN", "Not logged in."));
					dataAlreadySet = true;
					loggedIn = false;
				}
			}
		} else {
			// On mouse over
			if (!isMouseoverLastUpdate) {
				if (loggedIn) {
					uiText_loginInformation.setText(PoMgr._po("POT_MM_PDX_LOGOUT", "Logout"));
					// Cleared so the status text replaces this hover label after the pointer
					// leaves.
					dataAlreadySet = false;
					isMouseoverLastUpdate = true;
				} else {
					uiText_loginInformation.setText(PoMgr._po("POT_MM_PDX_LOGIN", "Login"));
					dataAlreadySet = false;
					isMouseoverLastUpdate = true;
				}
			}
		}
		
		refreshBgColor();
	}

	public void OnPointerEnter(PointerEventData eventData) {
		isMouseover = true;
		refreshBgColor();
	}

	public void OnPointerExit(PointerEventData eventData) {
		isMouseover = false;
		isMouseoverLastUpdate = false;
		refreshBgColor();
	}

	public void OnPointerClick(PointerEventData eventData) {
		if (loggedIn) {
			FoundryParadoxWrapper.logout(cb_onLoggedOut);
		} else {
			ParadoxLoginFrame.showFrame(this);
		}
	}

	/// <summary>
	/// Clearing dataAlreadySet makes the next Update read the login state again. Resetting
	/// isMouseover lets that refresh happen even while the pointer is still over the widget.
	/// </summary>
	private void cb_onLoggedOut() {
		isMouseover = false;
		dataAlreadySet = false;
	}

	private void refreshBgColor() {
		uiImage_background.color = isMouseover ? color_mouseover : color_default;
	}
}
