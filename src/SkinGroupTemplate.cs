/*
 * Defines a skin group asset with a localized name, sort value, preview image and default skin.
 * Loading runs in two calls: onLoad loads localization only, and onLoadPostprocess resolves
 * defaultSkinIdentifier through ItemTemplateManager into defaultSkinTemplate. That lookup only
 * works once the named skin template can be found through ItemTemplateManager.
 */
using RENMETIX;
using UnityEngine;

//
// ////////////////////////////////////////////////////////////////////////////////////
//
//					**** WARNING: EDITING THESE FILES VIA WORD OR TEXT PAD ***
//		 			WILL CORRUPT THE .ASSET FILES. ONLY USE UNITY EDITOR!!!
//
// ////////////////////////////////////////////////////////////////////////////////////
//


[CreateAssetMenu(fileName = "NewSkinGroupTemplate", menuName = "FOUNDRY/SkinGroupTemplate")]
public class SkinGroupTemplate : FoundryTemplate
{
    public const string idHash_prefix = "sgt_";

    [Localize("Skin Group")] public string name = default;
    public uint sortOrderDESC = 0;
    [DoNotLocalize] public string defaultSkinIdentifier = "";
    public Sprite img_skinGroupPreview = default;

    /// <summary>
    /// Not serialized; it is null until onLoadPostprocess resolves it, and it stays null if the
    /// lookup fails.
    /// </summary>
    [System.NonSerialized] public SkinTemplate defaultSkinTemplate = null;

    public void onLoad()
    {
        PoMgr._loadLocalization(this);
    }

    /// <summary>
    /// If the lookup fails, only an error is logged and the group keeps a null default skin.
    /// </summary>
    public void onLoadPostprocess()
    {
        defaultSkinTemplate = ItemTemplateManager.getSkinTemplate(defaultSkinIdentifier);
        if (defaultSkinTemplate == null)
        {
            Debug.LogError("SkinGroupTemplate.onLoadPostprocess: invalid default skin template (" + defaultSkinIdentifier + ") for skin group:" + identifier);
        }
    }

    /// <summary>
    /// Prepended with "sgt_" before hashing, so group ids differ from skin ids that use the same
    /// identifier.
    /// </summary>
    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }

    
}
