/*
 * One row of the color tool list: it shows a swatch and a title drawn in black or white for
 * contrast. Clicking the row selects the color and closes the frame; edit and delete hand the same
 * entry object back to ColorToolFrame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorToolEntry : MonoBehaviour
{
    public Image uiImage_preview;

    public Button button_edit;
    public Button button_delete;
    public UIText uiText_description;

    private Character.ClientData.ColorEntry relatedColorEntry;

    public void init(Character.ClientData.ColorEntry colorEntry, bool isPreset)
    {
        // Preset rows hide edit and delete, so only custom colors can be changed.
        this.button_edit.gameObject.SetActive(!isPreset);
        this.button_delete.gameObject.SetActive(!isPreset);
        this.uiImage_preview.color = colorEntry.color;
        this.uiText_description.setText(colorEntry.title);
        this.uiText_description.setTextColor(this.getReadableTextColor(colorEntry.color));

        this.relatedColorEntry = colorEntry;
    }

    public void onClick_selectColor()
    {
        Character c = GameRoot.getClientCharacter();
        if (c != null)
        {
            c.clientData.lastSelectedColor = this.relatedColorEntry.color;
            // Stores the choice locally and syncs it with event code 3 (ColorToolFrame uses 0, 1
            // and 2 for add, edit and delete). The frame closes even without a client character.
            GameRoot.addLockstepEvent(new Character.SaveSync_ColorToolEvent(c.usernameHash, 3, 0, "", this.relatedColorEntry.color));
        }

        ColorToolFrame.hideFrame();
    }

    public void onClick_edit()
    {
        ColorToolFrame.editColorCB(this.relatedColorEntry);
    }

    public void onClick_delete()
    {
        ColorToolFrame.removeColorCB(this.relatedColorEntry);
    }

    public Color getReadableTextColor(Color c)
    {
        // Relative luminance with the Rec. 709 weights: yellow (1,1,0) gives 0.9278, so the text
        // is black; pure blue gives 0.0722, so the text is white.
        double L = 0.2126 * c.r + 0.7152 * c.g + 0.0722 * c.b;
        if (L > 0.5f)
        {
            return Color.black;
        }
        return Color.white;
    }
}
