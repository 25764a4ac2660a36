/*
 * A list button for one assembly line object template, showing its icon, name and description. A
 * click hands the template to the producer frame's cb_selectAlot, which decides what happens next
 * based on the mode.
 */
using UnityEngine;

public class ConfigureAssemblyLineProducerAlotEntry : MonoBehaviour
{
    //Internals
    public UnityEngine.UI.Image uiImage_icon;
    public UIText uiText_header;
    public UIText uiText_description;
    [System.NonSerialized]public AssemblyLineObjectTemplate relatedAlot;

    public void init(AssemblyLineObjectTemplate alot)
    {
        this.relatedAlot = alot;
        this.uiImage_icon.sprite = alot.icon_128;
        this.uiText_header.setText(alot.name);
        this.uiText_description.setText(alot.description);
    }
    public void onClick_selectEntry()
    {
        ConfigureAssemblyLineProducerFrame.cb_selectAlot(this.relatedAlot);
    }
}
