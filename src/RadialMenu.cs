/*
 * Shows a pie menu of an item's modes around the screen centre and applies the chosen mode when it
 * closes. Init creates the single instance, and the static methods all go through it. Awake builds
 * every sector up front and hides the menu. showMenu styles one sector per mode and starts a
 * scale-in. LateUpdate animates the scale and maps cursor or axis input to a highlighted sector.
 * hideMenu acts on that highlight, then starts a scale-out, after which LateUpdate deactivates the
 * object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RadialMenu : MonoBehaviour
{
	public static void Init()
	{
		singleton = UnityEngine.Object.Instantiate<GameObject>(ResourceDB.ui_radial_menu, GlobalStateManager.getDefaultUICanvasTransform(true)).GetComponent<RadialMenu>();
	}

	private void Awake()
	{
		localScale = base.transform.localScale;
		// The animation length is the time of the curve's last key.
		showAnimationLength = ResourceDB.resourceLinker.scaleInCurveUI.keys[ResourceDB.resourceLinker.scaleInCurveUI.length - 1].time;
		showing = false;
		hideAnimationLength = ResourceDB.resourceLinker.scaleInCurveUI.keys[ResourceDB.resourceLinker.scaleInCurveUI.length - 1].time;
		sectors = new RadialSector[this.maxSectors];
		sectorIcons = new Image[this.maxSectors];
		descriptions = new string[this.maxSectors];
		subTexts = new string[this.maxSectors];
		backgroundColors = new Color[this.maxSectors];
		// The referenced sector object itself serves as sector 0, so only maxSectors - 1 copies
		// are instantiated into sectorContainer.
		sectors[0] = this.sectorPrefab.GetComponent<RadialSector>();
		for (int i = 1; i < this.maxSectors; i++)
		{
			sectors[i] = UnityEngine.Object.Instantiate<GameObject>(this.sectorPrefab, this.sectorContainer.transform).GetComponent<RadialSector>();
		}
		UIPresetTemplate uipreset = GlobalStateManager.getUIPreset();
		base.GetComponent<RectTransform>().sizeDelta = new Vector2((float)uipreset.radialMenu_outerDiameterPx, (float)uipreset.radialMenu_outerDiameterPx);
		this.deadzone = uipreset.radialMenu_deadzonePx;
		// The parent's Canvas scaleFactor later converts the pixel deadzone to screen pixels.
		this.radialMenuCanvas = base.transform.parent.GetComponent<Canvas>();
		base.gameObject.SetActive(false);
	}

	public static void showMenu(ItemTemplate itemTemplate, ItemTemplate.ItemMode[] modes)
	{
		bool isConstructionMenu = false;
		// If modes is empty, num is 0 and every sector is hidden. LateUpdate then returns early
		// because visibleSectors is 0.
		int num = Mathf.Min(modes.Length, RadialMenu.singleton.maxSectors);
		for (int i = 0; i < num; i++)
		{
			RadialMenu.singleton.descriptions[i] = modes[i].name;
			RadialMenu.singleton.backgroundColors[i] = Color.white;
		}
		// A construction menu is used only when the item is buildable and its first mode is a
		// modular building module. Each sector then shows its item cost as subtext and gets a
		// reddish background if its unlocking research is not done yet. subTexts are only read
		// when this flag is set.
		if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.BUILDABLE_OBJECT) && itemTemplate.toggleableModes[0].buildableObjectTemplate != null && itemTemplate.toggleableModes[0].buildableObjectTemplate.isModularBuilding && itemTemplate.toggleableModes[0].buildableObjectTemplate.modularBuildingType == BuildableObjectTemplate.ModularBuildingType.Module)
		{
			isConstructionMenu = true;
			for (int j = 0; j < num; j++)
			{
				RadialMenu.singleton.subTexts[j] = (itemTemplate.toggleableModes[j].buildableObjectTemplate.modularBuildingModule_amountItemCost.ToString() ?? "");
				if (itemTemplate.toggleableModes[j].buildableObjectTemplate.modularBuildingModule_unlockedByResearchTemplate != null && !itemTemplate.toggleableModes[j].buildableObjectTemplate.modularBuildingModule_unlockedByResearchTemplate.isResearched(-1))
				{
					RadialMenu.singleton.backgroundColors[j] = new Color(1f, 0.5f, 0.5f);
				}
			}
		}
		// Each sector spans 360/num degrees and fills 1/num of the circle. With 4 modes that is 90
		// degrees and a fill of 0.25.
		float num2 = 360f / (float)num;
		float fill = 1f / (float)num;
		for (int k = 0; k < RadialMenu.singleton.maxSectors; k++)
		{
			if (k < num)
			{
				Vector2 iconOffset = new Vector2(0f, 0f);
				// The icon sits at the middle of its sector, with angles running clockwise from
				// the top. With 4 sectors, k = 0 gives -0 - 45 + 90 = 45 degrees, so the icon
				// lands up and to the right. The factor converts degrees to radians.
				iconOffset.x += Mathf.Cos((-num2 * (float)k - num2 / 2f + 90f) * 0.017453292f) * (float)GlobalStateManager.getUIPreset().radialMenu_iconCenterOffsetPx;
				iconOffset.y += Mathf.Sin((-num2 * (float)k - num2 / 2f + 90f) * 0.017453292f) * (float)GlobalStateManager.getUIPreset().radialMenu_iconCenterOffsetPx;
				RadialMenu.singleton.sectors[k].setStyle(num2 * (float)k, fill, modes[k].icon, iconOffset, RadialMenu.singleton.backgroundColors[k], isConstructionMenu, RadialMenu.singleton.subTexts[k]);
				RadialMenu.singleton.sectors[k].gameObject.SetActive(true);
			}
			else
			{
				RadialMenu.singleton.sectors[k].gameObject.SetActive(false);
			}
		}
		RadialMenu.singleton.visibleSectors = num;
		RadialMenu.singleton.lastShownItemTemplate = itemTemplate;
		RadialMenu.singleton.uiText_center.setText("");
		RadialMenu.singleton.lastShownTime = Time.time;
		RadialMenu.singleton.showing = true;
		RadialMenu.singleton.gameObject.SetActive(true);
		GlobalStateManager.addCursorRequirementSoft();
		// The cursor is centred and its position cached, so LateUpdate can tell whether the mouse
		// has moved since the menu opened.
		CursorManager.singleton.CenterCursor();
		RadialMenu.singleton.cachedMousePosition = CursorManager.mousePosition;
	}

	private void LateUpdate()
	{
		if (this.visibleSectors == 0)
		{
			return;
		}
		if (this.showing)
		{
			float t = Mathf.Clamp01((Time.time - this.lastShownTime) / this.showAnimationLength);
			float d = ResourceDB.resourceLinker.scaleInCurveUI.Evaluate(t);
			base.transform.localScale = this.localScale * d;
		}
		else
		{
			// Hide progress is measured from lastHideTime. Once it reaches 1 the object is
			// deactivated; until then the out curve scales down from the size captured in
			// hideMenu.
			float t2 = Mathf.Clamp01((Time.time - this.lastHideTime) / this.showAnimationLength);
			if (t2 >= 1f)
			{
				base.gameObject.SetActive(false);
			}
			else
			{
				float d2 = ResourceDB.resourceLinker.scaleOutCurveUI.Evaluate(t2);
				base.transform.localScale = this.scaleAtTimeOfClose * d2;
			}
		}
		Vector2 system = CursorManager.mousePosition;
		Vector2 vector = new Vector2((float)Screen.width / 2f, (float)Screen.height / 2f);
		Vector2 vector2 = system - vector;
		Rewired.Player rewiredPlayer = GlobalStateManager.getRewiredPlayer0();
		float scaleFactor = this.radialMenuCanvas.scaleFactor;
		// If the mouse has moved away from the cached centre, its offset from the screen centre is
		// used with the scaled deadzone. Otherwise the raw Mouse X/Y axes are used with a
		// threshold of 0.1.
		bool flag = (this.cachedMousePosition - system).sqrMagnitude > 0.05f;
		float num = flag ? ((float)this.deadzone * scaleFactor) : 0.1f;
		if (!flag)
		{
			vector2 = new Vector2(rewiredPlayer.GetAxis("Mouse X"), rewiredPlayer.GetAxis("Mouse Y"));
		}
		int num2 = -1;
		if (vector2.magnitude > num)
		{
			// The angle is turned into degrees clockwise from the top. For example, (1, 1) gives
			// atan2 = 45, then -45, then 315, then 315, and finally 360 - 315 = 45. With 4
			// sectors, 45 / 90 floors to sector 0, which matches the icon placement in showMenu.
			float num3 = Mathf.Atan2(vector2.y, vector2.x) * 57.29578f;
			num3 -= 90f;
			num3 += 360f;
			num3 %= 360f;
			num3 = (360f - num3) % 360f;
			float num4 = 360f / (float)this.visibleSectors;
			num2 = Mathf.FloorToInt(num3 / num4);
		}
		// Inside the deadzone the result is -1. Highlights and the centre text are only rewritten
		// when the result changes.
		if (this.currentlyHighlightedSector == num2)
		{
			return;
		}
		this.currentlyHighlightedSector = num2;
		for (int i = 0; i < this.visibleSectors; i++)
		{
			if (i == num2)
			{
				this.sectors[i].setHighlight(true);
			}
			else
			{
				this.sectors[i].setHighlight(false);
			}
		}
		if (num2 != -1)
		{
			this.uiText_center.setText(this.descriptions[num2]);
			return;
		}
		this.uiText_center.setText("");
	}

	public static void hideMenu(bool isErrorHide = false)
	{
		// An error hide, or having no highlight, skips the action but still closes the menu.
		if (!isErrorHide && RadialMenu.singleton.currentlyHighlightedSector != -1)
		{
			Character clientCharacter = GameRoot.getClientCharacter();
			ItemTemplate itemTemplate = RadialMenu.singleton.lastShownItemTemplate;
			if (clientCharacter != null && itemTemplate != null)
			{
				// For emote items, the highlighted mode's identifier is played. Any other item
				// toggles that mode index on the currently equipped item, and this is skipped when
				// nothing is equipped (id 0).
				if (itemTemplate.flags.HasFlagNonAlloc(ItemTemplate.ItemTemplateFlags.EMOTE))
				{
					int currentlyHighlightedSector = RadialMenu.singleton.currentlyHighlightedSector;
					if (currentlyHighlightedSector >= 0 && currentlyHighlightedSector < itemTemplate.toggleableModes.Length)
					{
						string emoteId = itemTemplate.toggleableModes[currentlyHighlightedSector].identifier;
						clientCharacter.renderCharacter.Emote(emoteId);
					}
					else
					{
						Debug.LogWarning("Invalid emote id selected: " + currentlyHighlightedSector.ToString());
					}
				}
				else
				{
					ulong id = 0UL;
					ItemTemplate itemTemplate2 = clientCharacter.clientData.getEquippedItemTemplate();
					if (itemTemplate2 != null)
					{
						id = itemTemplate2.id;
					}
					if (id != 0UL)
					{
						clientCharacter.toggleItemMode(id, RadialMenu.singleton.currentlyHighlightedSector);
					}
				}
			}
		}
		// This pairs with addCursorRequirementSoft in showMenu.
		GlobalStateManager.removeCursorRequirementSoft();
		RadialMenu.singleton.lastHideTime = Time.time;
		// Capturing the current scale lets the scale-out start from wherever the scale-in had
		// reached.
		RadialMenu.singleton.scaleAtTimeOfClose = RadialMenu.singleton.transform.localScale;
		RadialMenu.singleton.showing = false;
	}

	public static ItemTemplate getLastShownItemTemplate()
	{
		return RadialMenu.singleton.lastShownItemTemplate;
	}

	private void OnDestroy()
	{
		// After destruction, the static methods need Init to run again.
		RadialMenu.singleton = null;
	}

	/// <summary>
	/// This is read only in Awake to size the arrays, so changing it later does not resize them.
	/// </summary>
	public int maxSectors = 16;

	public GameObject sectorContainer;

	/// <summary>
	/// A value of -1 means no sector is highlighted.
	/// </summary>
	private int currentlyHighlightedSector = -1;

	private static RadialMenu singleton;

	public UIText uiText_center;

	private RadialSector[] sectors;

	private Image[] sectorIcons;

	private string[] descriptions;

	private int visibleSectors;

	private int deadzone;

	public GameObject sectorPrefab;

	private ItemTemplate lastShownItemTemplate;

	private Vector2 cachedMousePosition;

	private Vector3 localScale;

	private float lastShownTime;

	private float showAnimationLength;

	private bool showing;

	private float lastHideTime;

	private float hideAnimationLength;

	private Vector3 scaleAtTimeOfClose;

	private string[] subTexts;

	private Color[] backgroundColors;

	private Canvas radialMenuCanvas;
}
