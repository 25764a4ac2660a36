/*
 * One selectable item or currency row in the sales warehouse frame. init binds the template once,
 * and setData points the row at an entity each time the frame opens. Clicking sends the choice as
 * a lockstep event and closes the frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SalesWarehouseConfigItemEntry : MonoBehaviour {
	public Image uiImage_icon;
	public UIText uiText_name;

	private ItemTemplate relatedItemTemplate;
	private ulong relatedEntityId;

	public void init(ItemTemplate itemTemplate) {
		relatedItemTemplate = itemTemplate;
		uiImage_icon.sprite = itemTemplate.icon;
		uiText_name.setText(itemTemplate.name);
	}

	public void setData(ulong relatedEntityId) {
		this.relatedEntityId = relatedEntityId;
	}

	public void onClick_select() {
		GameRoot.addLockstepEvent(new SalesWarehouseConfigEvent(relatedEntityId, GameRoot.getClientCharacter().usernameHash, relatedItemTemplate.id));
		SalesWarehouseConfigFrame.hideFrame();
	}
}
