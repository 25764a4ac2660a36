/*
 * Category tab button for the session settings screen. It shows the category name, forwards clicks
 * to the owning SessionSettingsContainer, and is tinted while its tab is shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SessionSettingsCategoryEntry : MonoBehaviour
{
    [System.NonSerialized]
    public SessionSettingsCategoryTemplate relatedCategoryTemplate;
    private SessionSettingsContainer parentContainer;
    public UIButton uiButton_category;
    private ColorBlock cblock;

    public void init(SessionSettingsCategoryTemplate categoryTemplate, SessionSettingsContainer parentContainer)
    {
        // The button's colours at init are kept so that unmarking restores them, so init must run
        // before setMarkState(false).
        cblock = uiButton_category.button.colors;
        this.parentContainer = parentContainer;
        this.relatedCategoryTemplate = categoryTemplate;
        uiButton_category.tmp_text.text = categoryTemplate.categoryName;
    }

    public void onClick_showTab()
    {
        parentContainer.showTab(this.relatedCategoryTemplate);
    }

    public void setMarkState(bool newState)
    {
        if (newState)
        {
            ColorBlock newCblock = uiButton_category.button.colors;
            newCblock.normalColor = new Color(0f, 0.6f, 1f);//bluish color
            uiButton_category.button.colors = newCblock;
        }
        else
        {
            uiButton_category.button.colors = cblock;
        }
    }
}
