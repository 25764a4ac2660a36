/*
 * One tooltip row made of an icon, text and a background. `setData` fills all three and sizes the
 * row from one pixel height, and `destroy` removes the row's whole GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipImageTextEntry : MonoBehaviour {
	public Image uiImage_icon;
	public LayoutElement layoutElement_icon;
	public LayoutElement layoutElement_text;
	public UIText uiText_recipeText;
	public Image uiImage_background;


	public void setData( Sprite icon, string content, Color backgroundColor, int pixelHeight, int fontSize ) {
		this.uiImage_icon.sprite = icon;
		this.uiText_recipeText.tmp.fontSize = fontSize;
		this.uiText_recipeText.setText( content );
		this.uiImage_background.color = backgroundColor;
		// The icon is square at `pixelHeight`, and the text's minimum and preferred heights match
		// it. For example, 24 gives a 24x24 icon and a row at least 24 pixels tall.
		this.layoutElement_icon.preferredHeight = pixelHeight;
		this.layoutElement_icon.preferredWidth = pixelHeight;
		this.layoutElement_text.minHeight = pixelHeight;
		this.layoutElement_text.preferredHeight = pixelHeight;
	}


	public void destroy() {
		GameObject.Destroy( this.gameObject );
	}
}
