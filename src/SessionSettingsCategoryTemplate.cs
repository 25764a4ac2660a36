/*
 * Defines a category asset that groups session settings under a localized name. Each
 * SessionSettingsTemplate, when loaded, adds its own id to this category's runtime list, so the
 * list is complete only after all settings templates have loaded.
 */
using RENMETIX;
using MessagePack;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

//
// ////////////////////////////////////////////////////////////////////////////////////
//
//					**** WARNING: EDITING THESE FILES VIA WORD OR TEXT PAD ***
//		 			WILL CORRUPT THE .ASSET FILES. ONLY USE UNITY EDITOR!!!
//
// ////////////////////////////////////////////////////////////////////////////////////
//


[CreateAssetMenu(fileName = "NewSessionSettingsCategoryTemplate", menuName = "FOUNDRY/SessionSettingsCategoryTemplate")]
public class SessionSettingsCategoryTemplate : FoundryTemplate
{
    /// <summary>
    /// Prepended by generateStringHash, which keeps category hashes apart from other template types
    /// using the same identifier.
    /// </summary>
    public const string idHash_prefix = "ssc_";


    public void onLoad()
    {
        PoMgr._loadLocalization(this);
    }

    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }

    [Localize("Session Settings Category Name")] public string categoryName = "";


    /// <summary>
    /// Not serialized, so it starts empty on every load and is filled only at runtime by
    /// SessionSettingsTemplate.onLoad, which skips ids already present.
    /// </summary>
    [System.NonSerialized] public List<ulong> list_sessionSettingsTemplatesIds = new List<ulong>();
}
