using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One colour to pick for a waypoint, in the colour row of one edit frame mode.
/// </summary>
public class WaypointColorSelectionEntry : MonoBehaviour
{
    public Image uiImage_color;
    public GameObject highlighter;

    public int mode { get; private set; }
    public string colorHexCode { get; private set; }

    public void init(int mode, string colorHexCode)
    {
        this.mode = mode;
        this.colorHexCode = colorHexCode;
        if (uiImage_color != null && ColorUtility.TryParseHtmlString(colorHexCode, out Color color))
        {
            uiImage_color.color = color;
        }
    }

    public void toggleHighlighter(bool isHighlighted)
    {
        if (highlighter != null)
        {
            highlighter.SetActive(isHighlighted);
        }
    }

    public void onClick_select()
    {
        WaypointFrameManager.setNewColorSelection(this);
    }
}
