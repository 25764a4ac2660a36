/*
 * One wedge of the radial menu: a radially filled background rotated to its start angle, an icon,
 * and optional subtext. Awake sizes the icon from the UI preset. setStyle applies rotation, fill,
 * colours and text. setHighlight switches the background between a fixed orange and the colour
 * last passed to setStyle.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadialSector : MonoBehaviour
{
	private void Awake()
	{
		UIPresetTemplate uipreset = GlobalStateManager.getUIPreset();
		this.uiImage_icon.GetComponent<RectTransform>().sizeDelta = new Vector2((float)uipreset.radialMenu_iconSizePx, (float)uipreset.radialMenu_iconSizePx);
	}

	public void setStyle(float width, float fill, Sprite icon, Vector2 iconOffset, Color bgColor, bool hasSubText, string subtext)
	{
		// width carries the sector's start angle, and the negative rotation turns the wedge
		// clockwise. For example, sector 2 of 4 is rotated by -180 degrees.
		this.uiImage_bg.transform.localRotation = Quaternion.Euler(0f, 0f, width * -1f);
		this.uiImage_bg.fillAmount = fill;
		this.uiImage_icon.sprite = icon;
		this.uiImage_bg.color = bgColor;
		// This is kept so that removing the highlight restores the sector's own colour.
		this.currentBgColor = bgColor;
		this.uiText_subText.gameObject.SetActive(hasSubText);
		if (hasSubText)
		{
			this.uiText_subText.setText(subtext);
		}
		this.uiImage_icon.GetComponent<RectTransform>().anchoredPosition = iconOffset;
	}

	public void setHighlight(bool newState)
	{
		if (this.isHighlighted == newState)
		{
			return;
		}
		this.isHighlighted = newState;
		if (this.isHighlighted)
		{
			this.uiImage_bg.color = new Color(1f, 0.5019608f, 0f, 1f);
			return;
		}
		this.uiImage_bg.color = this.currentBgColor;
	}

	public RectTransform rectTransform;

	public Image uiImage_bg;

	public Image uiImage_icon;

	private bool isHighlighted;

	public UIText uiText_subText;

	private Color currentBgColor = Color.white;
}
