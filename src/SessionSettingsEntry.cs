/*
 * One row of the session settings screen, configured by initEntry from a SessionSettingsTemplate.
 * initEntry hides every section, then turns on the one that matches the template type. The type is
 * one of slider, int dropdown, checkbox, resource frequency and richness pair, or right-side
 * header. The UI change handlers keep the paired slider and input field in step and clamp values
 * to their range. Plain settings store their result in currentlySelectedValue and resource
 * settings store theirs in resourceData, which SessionSettingsContainer reads in getAllEntries.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SessionSettingsEntry : MonoBehaviour
{
    public UIText uiText_description;

    public TMP_Dropdown uiDropdown;

    public Slider uiSlider;

    public GameObject container_slider;

    public UIInputField uiInput_value;

    [NonSerialized]
    public SessionSettingsTemplate relatedTemplate;

    public GameObject checkmarkContainer;

    public UIToggle uiCheckmark;

    public GameObject container_ores;

    public Slider uiSlider_frequency;

    public UIInputField uiInput_frequency;

    public Slider uiSlider_richness;

    public UIInputField uiInput_richness;

    public GameObject container_tooltip;

    public Image uiImage_tooltip;

    public TooltipTrigger tooltip;

    [HideInInspector]
    public ulong relatedCategoryId;

    [HideInInspector]
    public long currentlySelectedValue;

    [HideInInspector]
    public SessionSettingsEntry.ResourceData resourceData;

    public GameObject container_headerRightSide;

    public Image img_background;

    public UIText[] array_headerRightSide;

    public void initEntry(SessionSettingsTemplate sst, ulong tbtId = 0UL, ulong oreVeinId = 0UL, ulong reservoirId = 0UL)
    {
        this.relatedTemplate = sst;
        this.uiText_description.setText(sst.title);
        this.currentlySelectedValue = sst.defaultValue_long;
        this.relatedCategoryId = sst.categoryId;
        // Hiding every section first means only the section switched on below is visible for this
        // type.
        this.hideAllCompontents();
        if (sst.description_tooltip.Length > 0)
        {
            this.tooltip.tooltipText = sst.description_tooltip;
            this.uiImage_tooltip.enabled = true;
        }
        else
        {
            this.uiImage_tooltip.enabled = false;
        }
        if (sst.type == SessionSettingsTemplate.SessionSettingsType.Slider)
        {
            this.container_slider.SetActive(true);
            // The slider range comes from the template, and the input field shows the default as
            // text.
            this.uiSlider.minValue = (float)sst.slider_rangeStart;
            this.uiSlider.maxValue = (float)sst.slider_rangeEnd;
            this.uiSlider.value = (float)sst.defaultValue_long;
            this.uiInput_value.tmp_inputField.text = sst.defaultValue_long.ToString();
            return;
        }
        if (sst.type == SessionSettingsTemplate.SessionSettingsType.Dropdown)
        {
            this.uiDropdown.gameObject.SetActive(true);
            if (sst.dropdownType == SessionSettingsTemplate.SessionSettingsDropDownType.Int)
            {
                this.uiDropdown.ClearOptions();
                List<string> options = new List<string>();
                int index = 0;
                // If no option equals the default value, the first option stays selected.
                int selectedIndex = 0;
                foreach (SessionSettingsDropdown_Int dropdownOption in sst.list_dropdownOptions_int)
                {
                    options.Add(dropdownOption.title);
                    if (dropdownOption.value == sst.defaultValue_long)
                    {
                        selectedIndex = index;
                    }
                    index++;
                }
                this.uiDropdown.AddOptions(options);
                // currentlySelectedValue keeps the default value, and once the user changes the
                // dropdown, onValueChange_dropdown stores the chosen option's value.
                this.uiDropdown.value = selectedIndex;
                return;
            }
            // Dropdown types other than Int get no options from the template; only a warning is
            // logged.
            Debug.LogWarning("SessionSettingsEntry: Missing dropdown implementation. Template: " + sst.identifier);
            return;
        }
        else if (sst.type == SessionSettingsTemplate.SessionSettingsType.Bool)
        {
            this.checkmarkContainer.SetActive(true);
            // Any nonzero default starts the checkbox ticked.
            this.uiCheckmark.toggle.isOn = (sst.defaultValue_long != 0L);
            return;
        }
        else if (sst.type == SessionSettingsTemplate.SessionSettingsType.OrePatches || sst.type == SessionSettingsTemplate.SessionSettingsType.OreVeins || sst.type == SessionSettingsTemplate.SessionSettingsType.Reservoirs)
        {
            this.container_ores.SetActive(true);
            // Resource rows use fixed ranges, 10 to 200 for frequency and 10 to 500 for richness,
            // and both start at 100 whatever the template default is.
            this.uiSlider_frequency.minValue = 10f;
            this.uiSlider_frequency.maxValue = 200f;
            this.uiSlider_frequency.value = 100f;
            this.uiInput_frequency.tmp_inputField.text = (100).ToString();
            this.uiSlider_richness.minValue = 10f;
            this.uiSlider_richness.maxValue = 500f;
            this.uiSlider_richness.value = 100f;
            this.uiInput_richness.tmp_inputField.text = (100).ToString();
            // Resource rows use tighter padding and a fixed 35x35 tooltip slot.
            HorizontalLayoutGroup layoutGroup = base.gameObject.GetComponent<HorizontalLayoutGroup>();
            layoutGroup.padding.left = 10;
            layoutGroup.padding.right = 5;
            LayoutElement tooltipLayoutElement = this.container_tooltip.GetComponent<LayoutElement>();
            tooltipLayoutElement.minWidth = 35f;
            tooltipLayoutElement.minHeight = 35f;
            tooltipLayoutElement.preferredWidth = 35f;
            tooltipLayoutElement.preferredHeight = 35f;
            // The template title is replaced with the resource's own name, taken from the
            // reservoir for reservoir rows and from the terrain type otherwise.
            if (sst.type == SessionSettingsTemplate.SessionSettingsType.Reservoirs)
            {
                ReservoirTemplate reservoirTemplate = ItemTemplateManager.getReservoirTemplate(reservoirId);
                this.uiText_description.setText(reservoirTemplate.name);
            }
            else
            {
                TerrainBlockType terrainBlockTemplate = ItemTemplateManager.getTerrainBlockTemplate(tbtId);
                this.uiText_description.setText(terrainBlockTemplate.name);
            }
            this.relatedCategoryId = sst.categoryId;
            this.resourceData.relatedTbtId = tbtId;
            this.resourceData.relatedOreVeinId = oreVeinId;
            this.resourceData.relatedReservoirId = reservoirId;
            this.resourceData.frequency = 100L;
            this.resourceData.richness = 100L;
            return;
        }
        else
        {
            if (sst.type != SessionSettingsTemplate.SessionSettingsType.HeaderRightSide)
            {
                Debug.LogWarning("SessionSettingsEntry: Missing implementation. Template: " + sst.identifier);
                return;
            }
            this.container_headerRightSide.SetActive(true);
            this.img_background.enabled = true;
            HorizontalLayoutGroup headerLayoutGroup = base.gameObject.GetComponent<HorizontalLayoutGroup>();
            headerLayoutGroup.padding.left = 5;
            headerLayoutGroup.padding.right = 5;
            LayoutElement headerTooltipLayoutElement = this.container_tooltip.GetComponent<LayoutElement>();
            headerTooltipLayoutElement.minWidth = 35f;
            headerTooltipLayoutElement.minHeight = 35f;
            headerTooltipLayoutElement.preferredWidth = 35f;
            headerTooltipLayoutElement.preferredHeight = 35f;
            // Without header texts, only the empty header section and background are shown.
            if (sst.texts_header != null)
            {
                float totalWidth = 405f;
                float spacing = this.container_headerRightSide.GetComponent<HorizontalLayoutGroup>().spacing;
                // Splits 405 units among the headers after the gaps. For example, 3 headers with a
                // spacing of 10 give (405 - 20) / 3 ≈ 128.3 each.
                float headerWidth = (totalWidth - spacing * (float)(sst.texts_header.Length - 1)) / (float)sst.texts_header.Length;
                for (int i = 0; i < sst.texts_header.Length; i++)
                {
                    // array_headerRightSide needs at least as many elements as texts_header.
                    this.array_headerRightSide[i].gameObject.SetActive(true);
                    this.array_headerRightSide[i].setText(sst.texts_header[i].header_text);
                    this.array_headerRightSide[i].tmp.alignment = sst.header_alignment;

                    this.array_headerRightSide[i].GetComponent<LayoutElement>().minWidth = headerWidth;
                    this.array_headerRightSide[i].GetComponent<LayoutElement>().preferredWidth = headerWidth;
                }
            }
            return;
        }
    }

    public void hideAllCompontents()
    {
        this.uiDropdown.gameObject.SetActive(false);
        this.container_slider.SetActive(false);
        this.checkmarkContainer.SetActive(false);
        this.container_ores.SetActive(false);
        this.container_headerRightSide.SetActive(false);
        this.img_background.enabled = false;
        // Header texts are hidden one by one because initEntry later turns on only as many as the
        // template provides.
        foreach (UIText uitext in this.array_headerRightSide)
        {
            uitext.gameObject.SetActive(false);
        }
    }

    public void onValueChange_slider()
    {
        // The float slider value is truncated to an int, then clamped to the template range before
        // it is stored and mirrored into the text field.
        int sliderValue = (int)this.uiSlider.value;
        sliderValue = Mathf.Clamp(sliderValue, this.relatedTemplate.slider_rangeStart, this.relatedTemplate.slider_rangeEnd);
        this.uiInput_value.tmp_inputField.text = sliderValue.ToString();
        this.currentlySelectedValue = (long)sliderValue;
    }

    public void onValueChange_inputField()
    {
        // An empty field is ignored, so the user can clear it while typing without the value
        // jumping.
        if (this.uiInput_value.tmp_inputField.text.Length == 0)
        {
            return;
        }
        int parsedValue;
        try
        {
            // Non-numeric or out-of-int-range text throws here and is ignored, which keeps the
            // previous value.
            parsedValue = Convert.ToInt32(this.uiInput_value.tmp_inputField.text);
        }
        catch
        {
            return;
        }
        // For example, with a range of 1 to 10, typing 25 moves the slider to 10 and rewrites the
        // text to "10".
        int clampedValue = Mathf.Clamp(parsedValue, this.relatedTemplate.slider_rangeStart, this.relatedTemplate.slider_rangeEnd);
        this.uiSlider.value = (float)clampedValue;
        // The text is rewritten only when clamping changed the number, so valid input is left as
        // typed.
        if (clampedValue != parsedValue)
        {
            this.uiInput_value.tmp_inputField.text = clampedValue.ToString();
        }
        this.currentlySelectedValue = (long)clampedValue;
    }

    public void onValueChange_dropdown()
    {
        // The dropdown index maps into list_dropdownOptions_int because initEntry added the
        // options in that list's order.
        this.currentlySelectedValue = (long)this.relatedTemplate.list_dropdownOptions_int[this.uiDropdown.value].value;
    }

    public void onValueChange_checkmark()
    {
        this.currentlySelectedValue = ((!this.uiCheckmark.toggle.isOn) ? 0L : 1L);
    }

    public void onValueChange_sliderFrequency()
    {
        // Same pattern as onValueChange_slider, but with the fixed 10 to 200 frequency range.
        int sliderValue = (int)this.uiSlider_frequency.value;
        sliderValue = Mathf.Clamp(sliderValue, 10, 200);
        this.uiInput_frequency.tmp_inputField.text = sliderValue.ToString();
        this.resourceData.frequency = (long)sliderValue;
    }

    public void onValueChange_inputFieldFrequency()
    {
        if (this.uiInput_frequency.tmp_inputField.text.Length == 0)
        {
            return;
        }
        int parsedValue;
        try
        {
            parsedValue = Convert.ToInt32(this.uiInput_frequency.tmp_inputField.text);
        }
        catch
        {
            return;
        }
        // For example, typing 5 becomes 10 and 300 becomes 200.
        int clampedValue = Mathf.Clamp(parsedValue, 10, 200);
        this.uiSlider_frequency.value = (float)clampedValue;
        if (clampedValue != parsedValue)
        {
            this.uiInput_frequency.tmp_inputField.text = clampedValue.ToString();
        }
        this.resourceData.frequency = (long)clampedValue;
    }

    public void onValueChange_sliderRichness()
    {
        // Same pattern as the frequency slider, but with the fixed 10 to 500 richness range.
        int sliderValue = (int)this.uiSlider_richness.value;
        sliderValue = Mathf.Clamp(sliderValue, 10, 500);
        this.uiInput_richness.tmp_inputField.text = sliderValue.ToString();
        this.resourceData.richness = (long)sliderValue;
    }

    public void onValueChange_inputFieldRichness()
    {
        if (this.uiInput_richness.tmp_inputField.text.Length == 0)
        {
            return;
        }
        int parsedValue;
        try
        {
            parsedValue = Convert.ToInt32(this.uiInput_richness.tmp_inputField.text);
        }
        catch
        {
            return;
        }
        // For example, typing 600 is clamped to 500, and the text is rewritten to match.
        int clampedValue = Mathf.Clamp(parsedValue, 10, 500);
        this.uiSlider_richness.value = (float)clampedValue;
        if (clampedValue != parsedValue)
        {
            this.uiInput_richness.tmp_inputField.text = clampedValue.ToString();
        }
        this.resourceData.richness = (long)clampedValue;
    }

    public void destroy()
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// Resource identity plus the chosen values. Only the id that matches the row type is read by
    /// getAllEntries.
    /// </summary>
    public struct ResourceData
    {
        public ulong relatedTbtId;

        public ulong relatedOreVeinId;

        public ulong relatedReservoirId;

        public long frequency;

        public long richness;
    }
}
