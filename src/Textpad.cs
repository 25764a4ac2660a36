/*
 * A world-space text panel. It registers with WorldSpacePanelUpdateSystem in Start, and on destroy
 * it unregisters only if it registered and the game is not exiting to the main menu. One setText
 * overload sets text, colour and an optional progress fill; the other sets text only.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;
using TMPro;

public class Textpad : MonoBehaviour, IWorldSpacePanel
{
	public Canvas canvas;

	public Image maskImage;
	public Mask maskObject;

	[UnityEngine.Serialization.FormerlySerializedAs("tmp_button")]
	public TextMeshProUGUI tmp_textpad;

	public Image uiImage_backgroundProgress;

	/// <summary>
	/// Stays false if the object is destroyed before Start runs, so OnDestroy does not unregister a
	/// panel that was never registered.
	/// </summary>
	private bool hasRegisteredPanel;

	private void Start()
	{
		this.canvas.worldCamera = GameRoot.getMainCamera();
		GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>().RegisterPanel(this, this.canvas, this.maskObject, this.maskImage);
		this.hasRegisteredPanel = true;
	}

	public void setText(string text, Color color, float backgroundProgress = 0f)
	{
		this.tmp_textpad.text = text;
		this.tmp_textpad.color = color;

		if (this.uiImage_backgroundProgress != null)
		{
			// backgroundProgress defaults to 0, so calling this overload without it empties the
			// progress fill whenever the image exists.
			this.uiImage_backgroundProgress.fillAmount = backgroundProgress;
		}
	}

	public void setText(string text)
	{
		this.tmp_textpad.text = text;
	}

	public void OnDestroy()
	{
		if (!GameRoot.ExitToMainMenuCalled && this.hasRegisteredPanel)
		{
			GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>().UnregisterPanel(this);
		}
	}
	public void updatePanel()
	{

	}
}
