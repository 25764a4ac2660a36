/*
 * Shows two indicator objects in combinations chosen by a numeric type, both labelled in `Awake`
 * with the same translated invalid-connection text. `setType` remembers the last value and returns
 * early on repeats.
 */
using TMPro;
using UnityEngine;

public class TrackErrorIndicator : MonoBehaviour {

	public GameObject indicator01;
	public GameObject indicator02;

	public TextMeshProUGUI tmp_01;
	public TextMeshProUGUI tmp_02;

	private void Awake() {
		this.tmp_01.text = PoMgr._po( "TRACK_ERROR_INVALID_CONNECTION", "INVALID\nCONNECTION" );
		this.tmp_02.text = this.tmp_01.text;
	}


	public void setType( uint type ) {
		if ( this.lastSetType == type )
			return;

		// 1 shows only the first indicator, 2 only the second, and 3 both. Any other value leaves
		// them as they were but is still recorded as the last type.
		switch ( type ) {
			case 1: 
				this.indicator01.SetActive( true );
				this.indicator02.SetActive( false );
				break;
			case 2: 
				this.indicator01.SetActive( false );
				this.indicator02.SetActive( true );
				break;
			case 3: 
				this.indicator01.SetActive( true );
				this.indicator02.SetActive( true );
				break;
		}

		this.lastSetType = type;
	}


	/// <summary>
	/// Starts at `uint.MaxValue` so that the first call with 1, 2 or 3 is not skipped.
	/// </summary>
	private uint lastSetType = uint.MaxValue;
}
