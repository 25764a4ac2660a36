/*
 * Read-only display of a slot value using the same encoding as DataSystemSlot. int.MaxValue shows
 * an empty constant box, values above 2000000000 show the signal's icon, and any other value is
 * printed as a constant.
 */
using UnityEngine;
using UnityEngine.UI;

public class DataSystemSlot_Tablet : MonoBehaviour
{
	public Image uiImage_icon;
	public Image uiImage_constBG;
	public UIText uiText_const;

	public void setData(int slotValue)
	{
		if (slotValue == int.MaxValue)
		{
			uiImage_icon.enabled = false;

			uiImage_constBG.enabled = true;
			uiText_const.gameObject.SetActive(false);
        }
		else if (slotValue > 2000000000)
		{
			//signal
			IDataSignal dataSignal = GameRoot.RunningIdxTable_dataSignals_all.getDataByRunningIdx(slotValue - 1 - 2000000000);

			uiImage_icon.enabled = true;

			uiImage_constBG.enabled = false;
			uiText_const.gameObject.SetActive(false);

			uiImage_icon.sprite = dataSignal.getSprite();
        }
		else
		{
			//const
			uiImage_icon.enabled = false;
            
            uiImage_constBG.enabled = true;
			uiText_const.gameObject.SetActive(true);

			uiText_const.setText(slotValue.ToString());
        }
	}
}
