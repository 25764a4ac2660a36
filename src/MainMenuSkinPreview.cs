/*
 * Shows the player's saved skin in the main menu each time the preview is enabled. It reads the
 * skin template and tint colour from PlayerPrefs under the public keys, swaps the placeholder
 * model for the template's preview model, and tints every renderer under the result.
 */
using RENMETIX;
using UnityEngine;

public class MainMenuSkinPreview : MonoBehaviour
{
    public static string PREF_KEY_SKIN_GROUP_IDENTIFIER = "SKIN_GROUP_IDENTIFIER";
    public static string PREF_KEY_SKIN_TEMPLATE_IDENTIFIER = "SKIN_TEMPLATE_IDENTIFIER";
    public static string PREF_KEY_SKIN_TINT_COLOR = "SKIN_TINT_COLOR";
    public static string PREF_KEY_SKIN_TINT_INDEX = "SKIN_TINT_INDEX";
    public GameObject placeholderPreview;
    public SkinGroupTemplate playerSkinGroup;

    //Refresh the preview when this game object is activated
    private void OnEnable()
    {
        UpdatePreview();
    }

    private void UpdatePreview()
    {
        string skinGroup = PlayerPrefs.GetString(PREF_KEY_SKIN_GROUP_IDENTIFIER, "");
        string skinTemplate = PlayerPrefs.GetString(PREF_KEY_SKIN_TEMPLATE_IDENTIFIER, "");
        string tintString = PlayerPrefs.GetString(PREF_KEY_SKIN_TINT_COLOR, "");

        Color tintColor = Color.clear;
        // The tint is stored as hex without '#', e.g. "FF8800" becomes "#FF8800"; a missing or
        // unparsable value leaves a clear tint.
        if (!ColorUtility.TryParseHtmlString("#" + tintString, out tintColor))
        {
            tintColor = Color.clear;
        }

        if (PlayerPrefs.HasKey(PREF_KEY_SKIN_TINT_COLOR))
        {
            int tintIndex = PlayerPrefs.GetInt(PREF_KEY_SKIN_TINT_INDEX, 0);
        }

        SkinTemplate template = ItemTemplateManager.getSkinTemplate(skinTemplate);

        if (template != null)
        {
            GameObject oldPlaceholder = placeholderPreview;
            // Created under the old placeholder to take its transform, then moved to that object's
            // parent so hiding the placeholder does not hide it; each enable repeats this from the
            // latest preview.
            placeholderPreview = Object.Instantiate(template.model_skinPreviewTemplate, oldPlaceholder.transform);
            oldPlaceholder.SetActive(false);
            placeholderPreview.transform.SetParent(oldPlaceholder.transform.parent);
        }

        // With no matching template, the existing placeholder is tinted instead.
        Renderer[] previewRenderers = placeholderPreview.GetComponentsInChildren<Renderer>();

        ColorUtilities.TintRendererList(previewRenderers, tintColor);
    }
}
