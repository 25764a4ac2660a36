/*
 * One editable value slot holding an int that is unset (int.MaxValue), a signal (above
 * VALID_RANGE) or a constant. Left click opens a selection frame for the owning frame, and other
 * clicks clear the slot and report the change. The owner redraws the slot through setState, which
 * shows either the constant text or the signal icon. Hovering shows a tooltip matching the current
 * value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Single slot in the data system frame
public class DataSystemSlot : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	public const int VALID_RANGE = 2000000000;
	
	public Image image_border;
	public UIText uiText_constant;
	public Image uiImage_icon;

	/// <summary>
	/// Starts unset until the owner calls setState.
	/// </summary>
	[System.NonSerialized] public int currentData = int.MaxValue;

	public bool disableConstants = false;
	public bool disableSignals = false;

	private DSF_Base parent;

	private bool tooltipVisible;

	public void init(DSF_Base parent)
	{
		this.parent = parent;
	}

	private void regenerateTooltip()
	{
		string tooltipStr = "";
		if (currentData == int.MaxValue)
		{
			tooltipStr = PoMgr._po("DSS_TT_NOT_SET", "Unset");
        }
		else if (currentData > VALID_RANGE)
		{
			// Signal values are offset running indices, for example 2000000001 maps to running
			// index 0.
			tooltipStr = PoMgr._po("DSS_TT_NOT_SIGNAL", "Signal: {0}", GameRoot.RunningIdxTable_dataSignals_all.getDataByRunningIdx(currentData - 1 - 2000000000).getName());
        }
		else
		{
			tooltipStr = PoMgr._po("DSS_TT_CONST", "Constant: {0}", currentData);
		}

		TooltipFrame.displaySingleText(tooltipStr);
    }

	public void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			//click
			DataSignalSelectionFrame.showFrame(parent, this, disableConstants, disableSignals);
        }
		else
		{
			//right-click, quick unset
			currentData = int.MaxValue;
			// Any button other than left, including middle, clears the slot. Only currentData
			// changes here; the icon and text update when the owner's refresh calls setState.
			parent.onSlotChange(this, currentData);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		tooltipVisible = true;

		image_border.color = new Color(1f, 128f/255f, 0f, 1f);

		regenerateTooltip();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		image_border.color = new Color(0.2f, 0.2f, 0.2f, 1f);
		TooltipFrame.hideTooltip();

		tooltipVisible = false;
	}

	/// <summary>
	/// Resets the border and hides the tooltip when the slot is disabled while hovered, so neither
	/// stays visible.
	/// </summary>
	void OnDisable()
	{
		if (tooltipVisible)
		{
			image_border.color = new Color(0.2f, 0.2f, 0.2f, 1f);
            TooltipFrame.hideTooltip();

            tooltipVisible = false;
        }
	}

	public void setState(int state)
	{
		currentData = state;

		if (state == int.MaxValue)
		{
			uiText_constant.tmp.enabled = false;
			uiImage_icon.enabled = false;
		}
		else if (state > VALID_RANGE)
		{
			uiText_constant.tmp.enabled = false;
			uiImage_icon.enabled = true;

			uiImage_icon.sprite = GameRoot.RunningIdxTable_dataSignals_all.getDataByRunningIdx(state - 1 - 2000000000).getSprite();
        }
		else
		{
			uiText_constant.tmp.enabled = true;
			uiImage_icon.enabled = false;

			uiText_constant.setText(state.ToString());
		}

		if (tooltipVisible)
		{
			regenerateTooltip();
		}
	}

	public IDataSignal getDataSignal()
	{
		// Returns null for unset slots and for constants.
		if (currentData > VALID_RANGE && currentData != int.MaxValue)
		{
			return GameRoot.RunningIdxTable_dataSignals_all.getDataByRunningIdx(currentData - 1 - 2000000000);
		}

		return null;
	}
}
