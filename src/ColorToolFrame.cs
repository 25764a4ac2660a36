/*
 * Manages a color palette frame with two modes: a selection list of fixed presets plus the client
 * character's custom colors, and a picker for creating or editing a custom color. The picker keeps
 * its hue, saturation and brightness sliders and its hex field in step; both paths update the
 * preview and nextColorToSave. Saving adds or edits the entry on the character, queues a lockstep
 * event with codes 0 to 2, rebuilds the custom rows and returns to the selection view. Row buttons
 * reach the frame through static callbacks that do nothing while it is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.UI.Extensions;

public class ColorToolFrame : UIFrame
{
    private static ColorToolFrame singleton;

    public GameObject modeContainer_colorSelection;
    public GameObject modeContainer_colorPicker;

    public GameObject container_preset;
    public GameObject container_custom;
    /// <summary>
    /// Only the custom rows are tracked, because they are rebuilt on every refresh; preset rows are
    /// created once in Awake and never touched again.
    /// </summary>
    private List<ColorToolEntry> list_entries_custom = new List<ColorToolEntry>();

    public UIText uiText_header_colorPicker;
    public Image uiImage_colorPicker_preview;
    public UIInputField uiInputField_colorPicker_name;
    public UIInputField uiInputField_colorPicker_hexCode;
    public Slider uiSlider_hue;
    public Slider uiSlider_saturation;
    public Slider uiSlider_brightness;
    public UnityEngine.UI.Extensions.Gradient gradient_saturation;
    public UnityEngine.UI.Extensions.Gradient gradient_brightness;

    /// <summary>
    /// Records whether the open picker is for a new or an edited entry; it stays -1 until the
    /// picker first opens, so saving before that does nothing but switch views.
    /// </summary>
    private int lastColorPickerMode = -1;
    /// <summary>
    /// The same object held by the character's list, so edits made to it on save take effect in
    /// place.
    /// </summary>
    private Character.ClientData.ColorEntry lastEditEntry;
    /// <summary>
    /// Always the color shown in the preview; the sliders round it to 8-bit channels, and the hex
    /// field sets it from whole bytes.
    /// </summary>
    private Color nextColorToSave = Color.white;

    public static void Init()
    {
        GameObject.Instantiate(ResourceDB.ui_colorToolFrame, GameRoot.getDefaultCanvas().transform, false);
    }

    /// <summary>
    /// Awake runs while Init instantiates the frame, so the singleton and the preset rows exist
    /// before the frame is hidden.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        ColorToolFrame.singleton = this;

        // load static preset list
        foreach(Character.ClientData.ColorEntry colorEntry in CharacterManager.getListWithColorPresets())
        {
            ColorToolEntry newEntry = GameObject.Instantiate(ResourceDB.ui_colorToolEntry, this.container_preset.transform, false).GetComponent<ColorToolEntry>();
            newEntry.init(colorEntry, true);
        }

        ColorToolFrame.singleton.gameObject.SetActive(false);
    }

    public static void showFrame()
    {
        if (ColorToolFrame.singleton.gameObject.activeSelf)
            return;

        // Without a client character the frame does not open, because custom colors and saving
        // depend on it.
        if (GameRoot.getClientCharacter() == null)
            return;
        
        ColorToolFrame.singleton.gameObject.SetActive(true);
        ColorToolFrame.singleton.modeContainer_colorSelection.SetActive(true);
        ColorToolFrame.singleton.modeContainer_colorPicker.SetActive(false);
        ColorToolFrame.singleton.refreshCustomColors();
        // Re-syncs the preview, gradients and hex text with the current slider values when the
        // frame opens.
        ColorToolFrame.singleton.onSliderUpdate();
        GlobalStateManager.addCursorRequirement();

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
    }

    public static void hideFrame()
    {
        if (!ColorToolFrame.singleton.gameObject.activeSelf)
            return;

        ColorToolFrame.singleton.gameObject.SetActive(false);
        GlobalStateManager.removeCursorRequirement();

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
    }

    private void refreshCustomColors()
    {
        Character c = GameRoot.getClientCharacter();
        if (c == null)
            return;

        // Rebuilds every custom row from the character's list instead of diffing, so each refresh
        // shows the list's current order and contents.
        foreach(ColorToolEntry ce in this.list_entries_custom)
        {
            GameObject.Destroy(ce.gameObject);
        }

        this.list_entries_custom.Clear();

        foreach(Character.ClientData.ColorEntry colorEntry in c.clientData.list_colorEntries_custom)
        {
            ColorToolEntry newEntry = GameObject.Instantiate(ResourceDB.ui_colorToolEntry, this.container_custom.transform, false).GetComponent<ColorToolEntry>();
            newEntry.init(colorEntry, false);
            this.list_entries_custom.Add(newEntry);
        }
    }

    public void onSliderUpdate()
    {
        float hue = this.uiSlider_hue.value;
        float sat = this.uiSlider_saturation.value;
        float bri = this.uiSlider_brightness.value;

        // The saturation track runs to the fully saturated hue, and the brightness track runs from
        // black to the current hue and saturation.
        this.gradient_saturation.Vertex2 = Color.HSVToRGB(hue, 1f, 1f);
        this.gradient_brightness.Vertex1 = Color.HSVToRGB(hue, sat, 0f);
        this.gradient_brightness.Vertex2 = Color.HSVToRGB(hue, sat, 1f);

        Color c = Color.HSVToRGB(hue, sat, bri);
        // Rounds each channel to an 8-bit step so the hex text matches the saved color exactly:
        // 0.5 × 255 = 127.5, which Mathf.RoundToInt turns into 128, stored as 128/255.
        c.r = Mathf.RoundToInt(c.r * 255f) / 255f;
        c.g = Mathf.RoundToInt(c.g * 255f) / 255f;
        c.b = Mathf.RoundToInt(c.b * 255f) / 255f;
        this.uiImage_colorPicker_preview.color = c;
        // Set without notify so writing the hex text does not trigger onHexColorEdit again.
        this.uiInputField_colorPicker_hexCode.tmp_inputField.SetTextWithoutNotify(ExtensionMethods.ColorToHex(c, false));

        this.nextColorToSave = c;
    }

    /// <summary>
    /// Accepts only 3 or 6 characters, so partial input while typing and a leading # are ignored;
    /// characters that are not hex digits make byte.Parse throw.
    /// </summary>
    public void onHexColorEdit()
    {
        string hexString = this.uiInputField_colorPicker_hexCode.tmp_inputField.text;
        if (string.IsNullOrEmpty(hexString))
            return;
        if (hexString.Length != 3 && hexString.Length != 6)
            return;

        if(hexString.Length == 3)
            hexString = "" + hexString[0] + hexString[0] + hexString[1] + hexString[1] + hexString[2] + hexString[2];

        byte r = byte.Parse(hexString.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hexString.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hexString.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

        Color c = new Color((float)r / 255f, (float)g / 255f, (float)b / 255f);
        float h, s, v;
        Color.RGBToHSV(c, out h, out s, out v);
        // Set without notify so the slider callbacks do not run and overwrite the exact hex color
        // with a value rebuilt from the sliders.
        this.uiSlider_hue.SetValueWithoutNotify(h);
        this.uiSlider_saturation.SetValueWithoutNotify(s);
        this.uiSlider_brightness.SetValueWithoutNotify(v);

        this.gradient_saturation.Vertex2 = Color.HSVToRGB(h, 1f, 1f);
        this.gradient_brightness.Vertex1 = Color.HSVToRGB(h, s, 0f);
        this.gradient_brightness.Vertex2 = Color.HSVToRGB(h, s, 1f);

        this.uiImage_colorPicker_preview.color = c;
        this.nextColorToSave = c;
    }

    const int COLOR_PICKER_MODE_NEW = 0;
    const int COLOR_PICKER_MODE_EDIT = 1;

    /// <summary>
    /// editEntry is required in edit mode, where its title and color are read; new mode starts at
    /// red with full saturation and brightness.
    /// </summary>
    private void startColorPicker(int mode, Character.ClientData.ColorEntry editEntry = null)
    {
        this.lastEditEntry = null;

        ColorToolFrame.singleton.modeContainer_colorSelection.SetActive(false);
        ColorToolFrame.singleton.modeContainer_colorPicker.SetActive(true);

        if (mode == COLOR_PICKER_MODE_NEW)
            this.uiText_header_colorPicker.setText(PoMgr._po("CTF_HEADER_NEW_PRESET", "New Color Preset"));
        else
            this.uiText_header_colorPicker.setText(PoMgr._po("CTF_HEADER_EDIT_PRESET", "Edit Color Preset"));

        if (mode == COLOR_PICKER_MODE_NEW)
            this.uiInputField_colorPicker_name.tmp_inputField.SetTextWithoutNotify("");
        else
            this.uiInputField_colorPicker_name.tmp_inputField.SetTextWithoutNotify(editEntry.title);

        if(mode == COLOR_PICKER_MODE_EDIT)
        {
            float h, s, v;
            Color.RGBToHSV(editEntry.color, out h, out s, out v);

            this.uiSlider_hue.value = h;
            this.uiSlider_saturation.value = s;
            this.uiSlider_brightness.value = v;

            this.onSliderUpdate();

            // Stored only in edit mode, because it was reset to null at the start and new mode
            // never sets it.
            this.lastEditEntry = editEntry;
        }
        else
        {
            this.uiSlider_hue.value = 0f;
            this.uiSlider_saturation.value = 1f;
            this.uiSlider_brightness.value = 1f;

            this.onSliderUpdate();
        }

        this.lastColorPickerMode = mode;
    }

    public void onClick_colorPicker_save()
    {
        Character c = GameRoot.getClientCharacter();

        if (this.lastColorPickerMode == COLOR_PICKER_MODE_NEW)
        {
            string saveName = this.uiInputField_colorPicker_name.tmp_inputField.text;
            if(string.IsNullOrEmpty(saveName) || saveName.Length <= 0)
            {
                GlobalStateManager.createPopupErrorMessage(PoMgr._po("CTF_MSG_ERR_NAME", "You need to enter a name."), PopupErrorMessage.PopupErrorMessageType.Warning);
                return;
            }

            // The id comes from the character's data so the add event and later edits and deletes
            // can name this entry.
            Character.ClientData.ColorEntry newEntry = new Character.ClientData.ColorEntry(c.clientData.getNewColorEntryId(), saveName, this.nextColorToSave);
            c.clientData.list_colorEntries_custom.Add(newEntry);

            GameRoot.addLockstepEvent(new Character.SaveSync_ColorToolEvent(c.usernameHash, 0, newEntry.id, newEntry.title, newEntry.color));
        }
        else if (this.lastColorPickerMode == COLOR_PICKER_MODE_EDIT)
        {
            string saveName = this.uiInputField_colorPicker_name.tmp_inputField.text;
            if (string.IsNullOrEmpty(saveName) || saveName.Length <= 0)
            {
                GlobalStateManager.createPopupErrorMessage(PoMgr._po("CTF_MSG_ERR_NAME", "You need to enter a name."), PopupErrorMessage.PopupErrorMessageType.Warning);
                return;
            }

            // Changes the shared entry object in place, so the list needs no replacement and the
            // row shows the change after the refresh below.
            this.lastEditEntry.title = saveName;
            this.lastEditEntry.color = this.nextColorToSave;

            // Code 1 carries the full new title and color so peers can overwrite their own copy by
            // id.
            GameRoot.addLockstepEvent(new Character.SaveSync_ColorToolEvent(c.usernameHash, 1, this.lastEditEntry.id, this.lastEditEntry.title, this.lastEditEntry.color));
        }

        // Reached after either save path, and also when the mode is not set; an empty name returns
        // earlier and leaves the picker open.
        ColorToolFrame.singleton.refreshCustomColors();
        ColorToolFrame.singleton.modeContainer_colorSelection.SetActive(true);
        ColorToolFrame.singleton.modeContainer_colorPicker.SetActive(false);
    }

    public static void addNewColorCB()
    {
        // Callbacks from rows are ignored unless the frame exists and is visible.
        if ((ColorToolFrame.singleton == null) || !ColorToolFrame.singleton.gameObject.activeSelf)
            return;

        ColorToolFrame.singleton.startColorPicker(ColorToolFrame.COLOR_PICKER_MODE_NEW);
    }

    public static void editColorCB(Character.ClientData.ColorEntry colorEntry)
    {
        if ((ColorToolFrame.singleton == null) || !ColorToolFrame.singleton.gameObject.activeSelf)
            return;

        ColorToolFrame.singleton.startColorPicker(ColorToolFrame.COLOR_PICKER_MODE_EDIT, colorEntry);
    }

    public static void removeColorCB(Character.ClientData.ColorEntry colorEntry)
    {
        if ((ColorToolFrame.singleton == null) || !ColorToolFrame.singleton.gameObject.activeSelf)
            return;

        Character c = GameRoot.getClientCharacter();
        // Removes the given entry from the character's list, then sends code 2 with a blank title
        // and white; only the id matters for the delete.
        c.clientData.list_colorEntries_custom.Remove(colorEntry);

        GameRoot.addLockstepEvent(new Character.SaveSync_ColorToolEvent(c.usernameHash, 2, colorEntry.id, "", Color.white));

        ColorToolFrame.singleton.refreshCustomColors();
    }

    public void onClick_closeFrame()
    {
        hideFrame();
    }

    public override void iec_triggerFrameClose()
    {
        // Escape closes the whole frame from either mode; the next showFrame reopens it in
        // selection mode.
        hideFrame();
    }
}
