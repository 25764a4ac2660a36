/*
 * A UI preset asset, created from the editor's asset menu, that holds the colors, fonts, sprites
 * and pixel sizes for the interface. Beyond its stored values, it derives grid cell and inventory
 * slot sizes and builds its id hash from a prefixed identifier.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "newUIPreset", menuName = "FOUNDRY/UI Preset")]
public class UIPresetTemplate : RENMETIX.FoundryTemplate
{
	public const string idHash_prefix = "uip_";

	public string name;

	public Color color_primary;
	public Color color_secondary;

	public int iconSize;

	public int iconPresetFolder;

	public TMP_FontAsset tmp_font_regular;
	public TMP_FontAsset tmp_font_semibold;

	public TMP_FontAsset[] fontAssets;

	public Color windowBgColor;
	public Material windowMaterial;
	public Sprite windowSprite;
	public Image.Type windowSpriteImageType;

	[System.Serializable]
	public struct HeaderBarStyle
	{
		public Color backgroundColor;
	}

	public HeaderBarStyle[] headerBarStyles;
	public int headerBarHeight;
	public Sprite headerBarSprite;
	public Image.Type headerBarSpriteImageType;

	/// <summary>
	/// These defaults apply to newly created assets; values saved in an existing asset take
	/// precedence.
	/// </summary>
	public int windowContentPadding = 10;
	public int windowOutlineWidth = 4;

	public float headerBarTitleFontSize = 36;

	public int button_height = 40;
	public int button_fontSize = 20;
	public Color button_fontColor = Color.black;
	public int inputField_fontSize = 20;
	public int inputField_height = 35;

	public int uitoggle_slot_size = 64;
	public int uitoggle_text_size = 25;

	public int inventory_icon_size;
	public int inventory_slot_spacing;
	public int inventory_slot_padding;
	public int inventory_slot_text_padding_right;
	public int inventory_slot_count_fontSize;

	public int character_inventory_column_count = 8;

	[System.Serializable]
	public class ItemGridLayoutData
	{
		/// <summary>
		/// Icon plus padding on both sides, so the defaults 48 and 2 give a 52-pixel cell;
		/// gridSpacing is not included.
		/// </summary>
		public int getGridCellSize() {
			return iconSize + iconPadding * 2;
		}

		public string name = "";
		public int iconSize = 48;
		public int iconPadding = 2;
		public int gridSpacing = 2;
	}
	/// <summary>
	/// Starts as an empty array, so iterating an asset without layouts needs no null check.
	/// </summary>
	public ItemGridLayoutData[] itemGridLayouts = new ItemGridLayoutData[0];

	public int save_frame_width;
	public int save_frame_height;

	public int radialMenu_outerDiameterPx;
	public int radialMenu_deadzonePx;
	public int radialMenu_iconSizePx;
	public int radialMenu_iconCenterOffsetPx;

	public int taskSystem_frame_widthPx;

	public int chat_frameWidthPx;
	public int chat_frameHeightPx;
	public int chat_frameOffsetXPx;
	public int chat_frameOffsetYPx;

	public int progressBar_widthPx;
	public int progressBar_heightPx;

	public int infoMessage_iconSizePx;

	public int compass_sizePx;
	public int compass_coordsYOffset;
	public int compass_coordFontSize = 16;
	public int compass_heightYOffset;
	public int compass_heightFontSize = 14;

	public int mapSizePx_x = 800;
	public int mapSizePx_y = 600;

	/// <summary>
	/// Empty; the preset needs no load-time work.
	/// </summary>
	public void onLoad()
	{
	}

	public static ulong generateStringHash(string identifier)
	{
		// Prepends "uip_" before hashing, so identifier "default" is hashed as "uip_default",
		// keeping these ids apart from template kinds that use other prefixes.
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}

	public int getInventorySlotSize()
	{
		// Same rule as grid cells: icon size plus padding on each side, for example 40 + 4 * 2 =
		// 48.
		return inventory_icon_size + inventory_slot_padding * 2;
	}
}
