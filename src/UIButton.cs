/*
 * Styles a button from the global UI preset in `Awake`: minimum height unless `disableAutoHeight`
 * is set, font size, and font colour when `overrideFontColor` is set. With `useStaticPOT` the
 * label is then replaced by the string found from the hash of `potIdentifier`. `isInteractable`
 * reports the wrapped `Button`'s state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class UIButton : UIClickable {



	public LayoutElement layoutElement;

	public Button button;

	public TextMeshProUGUI tmp_text;

	public bool useStaticPOT;
	public bool overrideFontColor = true;

	public string potIdentifier = "";


	public bool disableAutoHeight = false;


	private void Awake() {
		this.applyStyle();
		if ( useStaticPOT ) {
			this.tmp_text.text = POT_texts.getString( GameRoot.generateStringHash64( this.potIdentifier ) );
		}
	}


	public void applyStyle() {
		UIPresetTemplate preset = GlobalStateManager.getUIPreset();
		// `disableAutoHeight` keeps whatever `minHeight` the layout element already has.
		if ( !this.disableAutoHeight )
			this.layoutElement.minHeight = preset.button_height;
		this.tmp_text.fontSize = ( float ) preset.button_fontSize;
		if ( this.overrideFontColor )
			tmp_text.color = preset.button_fontColor;
	}


	public bool _useStaticPOT() {
		return useStaticPOT;
	}


	public override bool isInteractable() {
		return button.IsInteractable();
	}
}
