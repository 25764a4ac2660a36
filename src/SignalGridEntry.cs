/*
 * Shows one signal in a grid as its icon and a shortened count. A signal index with no data only
 * logs a warning, leaving the icon unchanged while the count is still set.
 */
using RENMETIX;
using UnityEngine;
using UnityEngine.UI;

public class SignalGridEntry : MonoBehaviour
{
	public Image uiImage_icon;

	public UIText uiText_number;

	public void init(int signalIdx, int signal)
	{
		IDataSignal dataByRunningIdx = GameRoot.RunningIdxTable_dataSignals_all.getDataByRunningIdx(signalIdx);
		if (dataByRunningIdx != null)
		{
			uiImage_icon.sprite = dataByRunningIdx.getSprite();
		}
		else
		{
			Debug.LogWarning("SignalGridEntry.init: invalid signal idx:" + signalIdx);
		}
		uiText_number.setText(signal.toShortenedNumber());
	}
}
