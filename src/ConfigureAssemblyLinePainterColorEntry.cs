/*
 * One clickable swatch for a single paint color variant of an assembly line part. It shows the
 * variant's preview color and sprite, uses its border as the selection mark and reports left
 * clicks to its owning part entry. While hovered, it shows a tooltip with the paint the variant
 * needs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ConfigureAssemblyLinePainterColorEntry : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
    //Internals
    public Image uiImage_color;
    public Image uiImage_border;

    public AssemblyLineObjectTemplate.ComponentColorVariant relatedColorVariant;

    private ConfigureAssemblyLinePainterObjectEntry parentObjectEntry;

    public void init(ConfigureAssemblyLinePainterObjectEntry parentObjectEntry, AssemblyLineObjectTemplate alot, AssemblyLineObjectTemplate.AssemblyLineObjectPart objectPart, AssemblyLineObjectTemplate.ComponentColorVariant colorVariant)
    {
        this.parentObjectEntry = parentObjectEntry;
        this.relatedColorVariant = colorVariant;
        this.uiImage_color.color = colorVariant.colorPreview_color;
        this.uiImage_color.sprite = colorVariant.colorPreview_sprite;
    }

    private void OnDestroy()
    {
        // Entries are destroyed when the painter frame closes or rebuilds, so hiding the tooltip
        // here keeps one shown on hover from staying on screen.
        TooltipFrame.hideTooltip(-1);
    }

    public void setSelectedState(bool state)
    {
        this.uiImage_border.enabled = state;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(eventData.button == PointerEventData.InputButton.Left)
        {
            this.parentObjectEntry.cb_colorClicked(this);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The tooltip gives the liquid amount, formatted by toLiter, and the paint element's name.
        string statInfo = PoMgr._po("ASSEMBLY_LINE_PAINTER_REQUIRES", "Requires: {0} {1}", new object[] { ExtensionMethods.toLiter(this.relatedColorVariant.amountLiquidRequired_l_fpm), this.relatedColorVariant.paintElementTemplate.name });

        TooltipFrame.displaySingleText(statInfo);
    }

    public void OnPointerExit(PointerEventData eventData) {
        TooltipFrame.hideTooltip(-1);
    }
}
