/*
 * A single clickable world-space button. Its label is set once in Awake: either the literal
 * buttonText, or, when buttonTextIsPOT is set, a localized string looked up by the 64-bit hash of
 * buttonText. It registers with WorldSpacePanelUpdateSystem in Awake and unregisters on destroy
 * unless the game is exiting to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InteractableTextpadSingleButton : InteractableObject, IWorldSpacePanel
{
	public string buttonText = "";
	public Color buttonTextColor = Color.white;
	public bool buttonTextIsPOT;

	public Canvas canvas;
	public Image maskImage;
	public Mask maskObject;
	public TextMeshProUGUI tmp_button;
	protected override void Awake()
	{
		base.Awake();
		this.canvas.worldCamera = GameRoot.getMainCamera();
		if (buttonTextIsPOT)
		{
			this.tmp_button.text = POT_texts.getString(GameRoot.generateStringHash64(this.buttonText));
		}
		else
		{
			this.tmp_button.text = this.buttonText;
		}
		this.tmp_button.color = this.buttonTextColor;
		GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>().RegisterPanel(this, this.canvas, this.maskObject, this.maskImage);
	}

	public void OnDestroy()
	{
		if (!GameRoot.ExitToMainMenuCalled)
		{
			GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>().UnregisterPanel(this);
		}
	}
	public void updatePanel()
	{

	}

}
