/*
 * Defines a scriptable asset for one info-database page: its sidebar text, paragraphs of header,
 * text or image content, unlock triggers and unlock-notification settings. onLoad checks the
 * default-unlock and notification flags against the page type, validates each unlock trigger and
 * then loads localization. onLoadPostprocess looks up each trigger's identifier as an item or
 * research template hash and adds this page to that template's list_infoDbUnlocks. That lookup can
 * only succeed once those templates are registered with ItemTemplateManager.
 */
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewInfoDbTemplate", menuName = "FOUNDRY/InfoDbTemplate")]
public class InfoDatabaseTemplate : FoundryTemplate
{
	/// <summary>
	/// Same prefix that generateStringHash prepends to the identifier before hashing.
	/// </summary>
	public const string idHash_prefix = "idb_";

	public InfoPageType infoPageType = InfoPageType.PerCharacter;

	[DoNotLocalize]
	public string category_identifier;

	[Localize("Navigation Bar Button Text")]
	public string sidebarButtonText;

	public int sortOrderDESC;

	public bool isUnlockedByDefault;

	public bool isReadByDefault;

	public InfoDbParagraph[] paragraphs;

	/// <summary>
	/// Starts as an empty array, so both loops over the triggers run zero times when none are
	/// authored.
	/// </summary>
	public InfoDbUnlockCondition[] unlockTriggers = new InfoDbUnlockCondition[0];

	public bool showNotificationOnUnlock;

	[Localize("Unlock Notification/Header")]
	public string notificationHeader = "";

	[Localize("Unlock Notification/Text")]
	public string notificationContent = "";

	public Sprite notificationIcon;

	public float notificationDelaySec;

	public float notificationTimeSec = 10f;

	/// <summary>
	/// Not saved with the asset, so it stays null until code assigns it at runtime.
	/// </summary>
	[System.NonSerialized]
	public InfoDatabaseCategoryTemplate category;

	public enum InfoPageType
	{
		Global,
		PerCharacter
	}

	/// <summary>
	/// Numbering starts at 1, so an unlockType of 0 matches no case in either switch below.
	/// </summary>
	public enum InfoPageUnlockType
	{
		EquipmentMode = 1,
		ItemEquip,
		Research
	}

	[System.Serializable]
	public class InfoDbParagraph
	{
		public enum ParagraphType
		{
			Header,
			Text,
			Image
		}

		public ParagraphType paragraphType = ParagraphType.Text;

		[Localize("Paragraph/Header")]
		public string header = "";

		[Localize("Paragraph/Text")]
		public string text = "";

		public Sprite image;

		public bool addImageText;

		public InfoDbImageTextData[] imageTextData;
	}

	[System.Serializable]
	public class InfoDbUnlockCondition
	{
		public InfoPageUnlockType unlockType;

		public int unlockData_int01;

		/// <summary>
		/// Identifier of the item or research template for ItemEquip and Research triggers;
		/// onLoadPostprocess hashes it for the lookup, and EquipmentMode ignores it.
		/// </summary>
		[DoNotLocalize]
		public string unlockData_str01 = "";

		/// <summary>
		/// Returns false when the parent page is unlocked by default or the unlock type has no
		/// case. A page-type mismatch is only logged and still returns true.
		/// </summary>
		public bool verifyUnlockConditions(InfoDatabaseTemplate parentTemplate)
		{
			if (parentTemplate.isUnlockedByDefault)
			{
				Debug.LogError("InfoDbUnlockCondition.verifyUnlockConditions (" + parentTemplate.identifier + "): bool to unlock by default is set, not allowed with unlock condition present.");
				return false;
			}
			switch (unlockType)
			{
			default:
				Debug.LogError("MISSING IMPLEMENTATION!");
				return false;
			// EquipmentMode and ItemEquip need a PerCharacter page, and Research needs a Global
			// page.
			case InfoPageUnlockType.EquipmentMode:
				if (parentTemplate.infoPageType != InfoPageType.PerCharacter)
				{
					Debug.LogError("InfoDbUnlockCondition.verifyUnlockConditions (" + parentTemplate.identifier + "): page has infoPageUnlockType == InfoPageUnlockType.EquipmentMode but is not PerCharacter!");
				}
				break;
			case InfoPageUnlockType.ItemEquip:
				if (parentTemplate.infoPageType != InfoPageType.PerCharacter)
				{
					Debug.LogError("InfoDbUnlockCondition.verifyUnlockConditions (" + parentTemplate.identifier + "): page has infoPageUnlockType == InfoPageUnlockType.ItemEquip but is not PerCharacter!");
				}
				break;
			case InfoPageUnlockType.Research:
				if (parentTemplate.infoPageType != InfoPageType.Global)
				{
					Debug.LogError("InfoDbUnlockCondition.verifyUnlockConditions (" + parentTemplate.identifier + "): page has infoPageUnlockType == InfoPageUnlockType.Research but is not Global!");
				}
				break;
			}
			return true;
		}
	}

	[System.Serializable]
	public struct InfoDbImageTextData
	{
		[Localize("Paragraph/ImageText")]
		public string text;

		public Vector2 bottomLeftAnchor;

		public Vector2 topRightAnchor;

		public Color textColor;

		public int autoSizeMax;

		public bool hasCenteredHorizontalAlignment;
	}

	/// <summary>
	/// A default-unlocked page must be Global and must not show a notification; breaking either
	/// rule is logged but loading continues.
	/// </summary>
	public void onLoad()
	{
		if (isUnlockedByDefault)
		{
			if (infoPageType != InfoPageType.Global)
			{
				Debug.LogError("InfoDatabaseTemplate.onLoad: " + base.identifier + " page has unlockedByDefault(true) but is not global!");
			}
			if (showNotificationOnUnlock)
			{
				Debug.LogError("InfoDatabaseTemplate.onLoad: " + base.identifier + " cannot be unlocked by default and also show a notification.");
			}
		}
		// The boolean result of each check is discarded, so a failed trigger is only reported in
		// the log.
		foreach (InfoDbUnlockCondition c in unlockTriggers)
		{
			c.verifyUnlockConditions(this);
		}
		PoMgr._loadLocalization(this);
	}

	public void onLoadPostprocess()
	{
		foreach (InfoDbUnlockCondition infoDbUnlockCondition in unlockTriggers)
		{
			// Known types end with continue, so the error at the end of the loop body is reached
			// only for values without a case, such as 0.
			switch (infoDbUnlockCondition.unlockType)
			{
			case InfoPageUnlockType.EquipmentMode:
				continue;
			case InfoPageUnlockType.ItemEquip:
			{
				ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(ItemTemplate.generateStringHash(infoDbUnlockCondition.unlockData_str01));
				if (itemTemplate == null)
				{
					Debug.LogError("InfoDatabaseTemplate " + base.identifier + " has invalid itemtemplate-unlock-identifier: " + infoDbUnlockCondition.unlockData_str01);
					// Returning here also skips every later trigger in the array, so those never
					// get registered.
					return;
				}
				itemTemplate.list_infoDbUnlocks.Add(this);
				continue;
			}
			case InfoPageUnlockType.Research:
			{
				ResearchTemplate researchTemplateById = ItemTemplateManager.getResearchTemplateById(ResearchTemplate.generateStringHash(infoDbUnlockCondition.unlockData_str01));
				if (researchTemplateById == null)
				{
					Debug.LogError("InfoDatabaseTemplate " + base.identifier + " has invalid research-unlock-identifier: " + infoDbUnlockCondition.unlockData_str01);
					return;
				}
				researchTemplateById.list_infoDbUnlocks.Add(this);
				continue;
			}
			}
			Debug.LogError("MISSING IMPLEMENTATION!");
		}
	}

	/// <summary>
	/// For example, identifier "foo" is hashed as "idb_foo" by GameRoot.generateStringHash64.
	/// </summary>
	public static ulong generateStringHash(string identifier)
	{
		return GameRoot.generateStringHash64("idb_" + identifier);
	}

	public bool _hasNotification()
	{
		return showNotificationOnUnlock;
	}
}
