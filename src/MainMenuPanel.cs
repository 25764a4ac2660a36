/*
 * Switches the main menu between its root, single-player and multiplayer containers by activating
 * one and deactivating the other two.
 */
using UnityEngine;

public class MainMenuPanel : MonoBehaviour
{
	public RectTransform mainMenuContainer;

	public RectTransform singleplayContainer;

	public RectTransform multiplayerContainer;

	public GameObject modalBlocker;

	public GameObject[] disableWhenNotSteam;

	/// <summary>
	/// Also reached through the static MainMenuManager.backToMainMenu.
	/// </summary>
	public void backToMainMenu()
	{
		mainMenuContainer.gameObject.SetActive(true);
		singleplayContainer.gameObject.SetActive(false);
		multiplayerContainer.gameObject.SetActive(false);
	}

	public void toSinglePlayerSubMenu()
	{
		mainMenuContainer.gameObject.SetActive(false);
		singleplayContainer.gameObject.SetActive(true);
		multiplayerContainer.gameObject.SetActive(false);
	}

	public void toMultiplayerSubMenu()
	{
		mainMenuContainer.gameObject.SetActive(false);
		singleplayContainer.gameObject.SetActive(false);
		multiplayerContainer.gameObject.SetActive(true);
	}
}
