/*
 * A popup frame that ignores close requests; its override is empty.
 */
using UnityEngine;

public class SavingPopup : UIFrame
{
	public override void iec_triggerFrameClose()
	{
		
	}
}
