/*
 * Fills a static settings row with a title and a description, each shown as written or, when its
 * POT flag is set, replaced by the translated string looked up by its 64-bit hash.
 */
using UnityEngine;

public class SettingsEntryInfoText : MonoBehaviour
{
	public UIText uiText_title;

	public UIText uiText_description;

	[Header("Configuration")]
	public string title = "";

	public bool titleIsPOT = false;

	public string description = "";

	public bool descriptionIsPOT = false;

	private void Awake()
	{
		if (!titleIsPOT)
		{
			uiText_title.setText(title);
		}
		else
		{
			uiText_title.setText(POT_texts.getString(GameRoot.generateStringHash64(title)));
		}
		if (!descriptionIsPOT)
		{
			uiText_description.setText(description);
		}
		else
		{
			uiText_description.setText(POT_texts.getString(GameRoot.generateStringHash64(description)));
		}
	}
}
