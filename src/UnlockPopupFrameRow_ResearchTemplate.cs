/*
 * One row of the unlock popup. init shows a research template's icon and name and keeps the
 * template, so hovering the row shows its tooltip through TooltipFrame and leaving the row hides
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UnlockPopupFrameRow_ResearchTemplate : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image uiImage_icon;
    public UIText uiText_name;

    private ResearchTemplate currentResearchTemplate;

    public void init(ResearchTemplate rt)
    {
        uiImage_icon.sprite = rt.icon;
        uiText_name.setText(rt.name);
        currentResearchTemplate = rt;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        TooltipFrame.displayResearchTemplate(currentResearchTemplate);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipFrame.hideTooltip(-1);
    }
}
