/*
 * A row showing a science pack icon and a count. setEntry binds pack and count, then adjustCount
 * updates only the number.
 */
using UnityEngine;
using UnityEngine.UI;

public class SciencePackCountEntry : MonoBehaviour {
	public Image uiImage_icon;
	public UIText uiText_count;
	public ItemTemplate sciencePack;

    public void setEntry(ItemTemplate itemTemplate, uint count) {
		sciencePack = itemTemplate;
		uiImage_icon.sprite = itemTemplate.icon;
		uiText_count.setText(count.ToString());
	}

	public void adjustCount(uint count) {
		uiText_count.setText(count.ToString());
	}
}
