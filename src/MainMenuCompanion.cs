/*
 * Each time the object is enabled, shows the companion preview only if the last-activated-critter
 * key exists in PlayerPrefs; its stored value is never read.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class MainMenuCompanion : MonoBehaviour
{
    public GameObject companionPreview;
    public static string PREF_KEY_LAST_NARRATIVE_CRITTER_ACTIVATED = "LAST_NARRATIVE_CRITTER_ACTIVATED";
    
    void OnEnable()
    {
        UpdatePreview();
    }
    
    private void UpdatePreview()
    {
        var hasActivatedCritter = PlayerPrefs.HasKey(PREF_KEY_LAST_NARRATIVE_CRITTER_ACTIVATED);
        
        companionPreview.SetActive(hasActivatedCritter);
    }
}
