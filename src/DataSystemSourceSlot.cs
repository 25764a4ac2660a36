/*
 * Clickable slot showing a signal and the value it outputs. setData stores the owning frame,
 * signal and value, then draws the icon and a shortened number. Left click opens the source
 * selection frame for that owner. Hovering shows the signal's name and value, or a "None" tooltip
 * when no signal is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DataSystemSourceSlot : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
	public Image uiImage_icon;
	public Image uiImage_highlight;
	public UIText uiText_value;
   
	[System.NonSerialized] public IDataSignal relatedSignal = null;
	[System.NonSerialized] public int relatedSignalValue = 0;

	private DSF_Base relatedParent;

	private bool tooltipVisible;
	private bool isNumberShortened = false;

	/// <summary>
	/// Must run before any click, since OnPointerClick passes relatedParent to the selection frame.
	/// </summary>
	public void setData(DSF_Base parent, IDataSignal dataSignal, int signalValue)
	{
		relatedParent = parent;
		relatedSignal = dataSignal;
		relatedSignalValue = signalValue;

		isNumberShortened = Mathf.Abs(signalValue) >= 1000;

		if (dataSignal != null)
		{
			uiImage_icon.sprite = dataSignal.getSprite();
			uiImage_icon.enabled = true;
        }
		else
		{
			uiImage_icon.enabled = false;
		}

		// A zero value shows no text, so a signal set to 0 displays only its icon.
		if (signalValue != 0)
		{
			uiText_value.setText(signalValue.toShortenedNumber());
        }
		else
		{
			uiText_value.setText("");
		}
	}

	/// <summary>
	/// Plays a sound on any button press, before OnPointerClick decides whether to act.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_startCraftingAction);
    }

    public void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			//click
			DataSignalSourceSelectionFrame.showFrame(relatedParent, this);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		tooltipVisible = true;

        uiImage_highlight.enabled = true;

		if (relatedSignal != null)
		{
            TooltipFrame.displaySingleText(PoMgr._po("DATA_SYSTEM_OUTPUT_CONFIGURED", "{0}: {1}", relatedSignal.getName(), relatedSignalValue));
        }
		else
		{
			TooltipFrame.displaySingleText(PoMgr._po("DATA_SYSTEM_OUTPUT_UNCONFIGURED", "None"));
		}
    }

	public void OnPointerExit(PointerEventData eventData)
	{
		uiImage_highlight.enabled = false;
		TooltipFrame.hideTooltip();

		tooltipVisible = false;
	}

    /// <summary>
    /// Hides the tooltip and the highlight when the slot is disabled while hovered, so neither
    /// remains visible.
    /// </summary>
    void OnDisable()
    {
        if (tooltipVisible)
        {
            TooltipFrame.hideTooltip();

            tooltipVisible = false;
        }

		if (uiImage_highlight.enabled)
		{
			uiImage_highlight.enabled = false;
		}
    }
}
