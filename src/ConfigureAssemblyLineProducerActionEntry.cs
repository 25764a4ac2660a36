/*
 * A list button for one producer action. init shows the action's icon and name, and a click passes
 * that action to the producer frame, which sends it as the entity's action.
 */
using UnityEngine;

public class ConfigureAssemblyLineProducerActionEntry : MonoBehaviour
{
    //Internals
    public UnityEngine.UI.Image uiImage_icon;
    public UIText uiText_title;

    private AssemblyLineProducerActionTemplate relatedActionTemplate;

    public void init(AssemblyLineProducerActionTemplate actionTemplate)
    {
        this.relatedActionTemplate = actionTemplate;
        this.uiImage_icon.sprite = actionTemplate.icon;
        this.uiText_title.setText(actionTemplate.name);
    }

    public void onClick_selectEntry()
    {
        ConfigureAssemblyLineProducerFrame.cb_selectActionTemplate(this.relatedActionTemplate);
    }
}
