/// <summary>
/// A modal `UIFrame` whose close trigger and `Awake` are empty overrides that do not call the base
/// versions.
/// </summary>
public class UIFrameProxy : UIFrame {

	public override void iec_triggerFrameClose() {

	}


	public override bool IsModal() {
		return true;
	}


	public override void Awake() {
		
	}
}
