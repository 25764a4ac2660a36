/*
 * Modal frame for choosing the game language. Init creates the single hidden instance once and
 * fills its dropdown from the language dictionary, recording which template each option index
 * stands for. showFrame preselects the stored language. The dropdown's change callback toggles the
 * community-translation notice. Apply writes the chosen identifier to settings, saves them, closes
 * the frame and tells the player that a restart is required.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguageFrame : UIFrame
{
    private static LanguageFrame singleton; // game is single threaded

    public UIDropdown uiDropdown_language; // PREFAB VAR
    public GameObject communityLanguageGO; // PREFAB VAR

    /// <summary>
    /// Maps each dropdown option index to its template. It is filled in the same loop that adds the
    /// options, so the indices line up.
    /// </summary>
    private Dictionary<int, LanguageTemplate> dict_languageTemplateByValueIdx = new Dictionary<int, LanguageTemplate>();

    public static void Init()
    {
        // A second call logs an error and leaves the first instance untouched.
        if (LanguageFrame.singleton != null)
        {
            Debug.LogError("SettingsFrame already initialized!");
            return;
        }

        GameObject go = UnityEngine.Object.Instantiate(ResourceDB.ui_languageFrame, GlobalStateManager.getDefaultUICanvasTransform(true).transform, false);
        LanguageFrame.singleton = go.GetComponent<LanguageFrame>();
        LanguageFrame.singleton.gameObject.SetActive(false);

        List<TMPro.TMP_Dropdown.OptionData> data = new List<TMPro.TMP_Dropdown.OptionData>();
        int idx = 0;
        // Options follow the dictionary's enumeration order of Values, which therefore sets the
        // dropdown order.
        foreach (LanguageTemplate t in GlobalStateManager.getLanguageDictionary().Values)
        {
            LanguageFrame.singleton.dict_languageTemplateByValueIdx.Add(idx, t);

            if (t.isCommunityLanguage)
            {
                // Community languages show their progress only when it is above zero. Example:
                // progress 40 gives the description followed by "(Community Translation, 40%
                // translated)".
                if (t.translationProgress > 0)
                {
                    data.Add(new TMPro.TMP_Dropdown.OptionData(string.Format("{0} (Community Translation, {1}% translated)", t.description, t.translationProgress), t.icon));
                }
                else
                {
                    data.Add(new TMPro.TMP_Dropdown.OptionData(t.description + " (Community Translation)", t.icon));
                }
                
            }
            else
            {
                data.Add(new TMPro.TMP_Dropdown.OptionData(t.description, t.icon));
            }

            idx++;
        }

        LanguageFrame.singleton.uiDropdown_language.tmp_dropdown.ClearOptions();
        LanguageFrame.singleton.uiDropdown_language.tmp_dropdown.AddOptions(data);
    }

    /// <summary>
    /// Requires Init to have run. Calling it while the frame is already shown does nothing, so the
    /// player's unsaved dropdown choice is kept.
    /// </summary>
    public static void showFrame()
    {
        if (LanguageFrame.singleton.gameObject.activeSelf)
        {
            return;
        }

        string currentLanguageIdentifier = GlobalStateManager.getSettingsData().getStringValueForIdentifier("language");

        // If the stored identifier matches no template, the default pair gives index 0 and a null
        // Value, which is checked before its flag is read.
        KeyValuePair<int, LanguageTemplate> currentLanguage = default(KeyValuePair<int, LanguageTemplate>);
        foreach (KeyValuePair<int, LanguageTemplate> kvp in LanguageFrame.singleton.dict_languageTemplateByValueIdx)
        {
            if (kvp.Value.identifier == currentLanguageIdentifier)
            {
                currentLanguage = kvp;
                break;
            }
        }

        LanguageFrame.singleton.uiDropdown_language.tmp_dropdown.value = currentLanguage.Key;
        LanguageFrame.singleton.communityLanguageGO.SetActive(currentLanguage.Value != null && currentLanguage.Value.isCommunityLanguage);

        LanguageFrame.singleton.gameObject.SetActive(true);
        // SetAsLastSibling draws the frame above its sibling UI on the canvas.
        LanguageFrame.singleton.transform.SetAsLastSibling();
    }

    public static void hideFrame()
    {
        if (!LanguageFrame.singleton.gameObject.activeSelf)
        {
            return;
        }
        LanguageFrame.singleton.gameObject.SetActive(false);
    }

    public void onClick_apply()
    {
        // Looks up the template for the dropdown's current index.
        LanguageTemplate selectedLanguage = LanguageFrame.singleton.dict_languageTemplateByValueIdx[this.uiDropdown_language.tmp_dropdown.value];
        GlobalStateManager.getSettingsData().setStringValueForIdentifier("language", selectedLanguage.identifier);
        
        // Validation runs before saving, so any corrected values are the ones written to disk.
        GlobalStateManager.getSettingsData().validateAndCorrect();

        SaveManager.writeSettingsData(GlobalStateManager.getSettingsData());

        hideFrame();

        // The message tells the player that the new language needs a game restart.
        MessageBox.showBox(PoMgr._po("LANGUAGE_RESTART_REQUIRED", "Restart required!"), PoMgr._po("LANGUAGE_RESTART_GAME", "In order to make the new language active you need to restart the game."));
    }

    public void onClick_cancel()
    {
        hideFrame();
    }

    public void onClick_close()
    {
        hideFrame();
    }

    public void onValueChange_newLanguageSelected(int value)
    {
        // Ignores callbacks that fire before the singleton exists.
        if (LanguageFrame.singleton != null && LanguageFrame.singleton.dict_languageTemplateByValueIdx != null)
        {
            LanguageTemplate languageTemplate = LanguageFrame.singleton.dict_languageTemplateByValueIdx[value];
            this.communityLanguageGO.gameObject.SetActive(languageTemplate.isCommunityLanguage);
        }
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }

    /// <summary>
    /// Reported to the UIFrame base as modal.
    /// </summary>
    public override bool IsModal()
    {
        return true;
    }
}
