/*
 * Styles a tooltip container header. `applyStyle` sets the icon and, while playing with a
 * non-empty `potIdentifier`, the header text looked up by its hash. It also shows or hides the
 * spacer line, using 2 or 0 pixels of bottom padding. `Awake` applies the style once, and the
 * private button method reapplies it on demand.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class Tooltip_ContainerHeader : MonoBehaviour {

	public Image uiImage_icon;
	public UIText uiText_header;

	public Image uiImage_spacer;

	public VerticalLayoutGroup layoutGroup_global;


	public Sprite iconSprite;


	public bool showSpacerLine;


	public string potIdentifier = "";


	private void _odinInspectorButton_applyStyle() {
		this.applyStyle();
	}


	private void Awake() {
		this.applyStyle();
	}


	public void applyStyle() {
		this.uiImage_icon.sprite = this.iconSprite;
		// Outside play mode the header text is left as it is, so reapplying the style in the
		// editor only updates the icon and spacer.
		if ( this.potIdentifier.Length > 0 && Application.isPlaying ) {
			this.uiText_header.setText( POT_texts.getString( GameRoot.generateStringHash64( this.potIdentifier ) ) );
		}

		if ( this.showSpacerLine ) {
			this.uiImage_spacer.gameObject.SetActive( true );
			this.layoutGroup_global.padding.bottom = 2;
		} else {
			this.uiImage_spacer.gameObject.SetActive( false );
			this.layoutGroup_global.padding.bottom = 0;
		}
	}
}
