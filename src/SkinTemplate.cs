/*
 * Defines a skin asset and its color variations, with links to a skin group and an optional
 * entitlement. onLoad resolves the group identifier, lets each color variation resolve its own
 * referenced group, looks up the entitlement when an identifier is set, then loads localization.
 * Failed lookups are logged and leave the matching field null.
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


[CreateAssetMenu(fileName = "NewSkinTemplate", menuName = "FOUNDRY/SkinTemplate")]
public class SkinTemplate : FoundryTemplate
{
    public const string idHash_prefix = "st_";
    
    [Localize("Skin")]
    public string name = default;
    
    [Localize("Skin")][Multiline]
    public string description = default;
    
    [DoNotLocalize]
    public string group_identifier = default;
    public Sprite img_skinPreview = default;
    public GameObject model_skinPreviewTemplate = default;
    public GameObject model_firstPersonOverride = default;
    public GameObject model_thirdPersonOverride = default;
    [DoNotLocalize]
    public string entitlementIdentifier = "";
    /// <summary>
    /// Structs stored inline in the asset; each one can point to another skin group instead of only
    /// holding a color.
    /// </summary>
    public SkinColorVariation[] array_skinColorVariations = default;

    /// <summary>
    /// Runtime links filled by onLoad; both are null until then, and relatedEntitlement stays null
    /// when no entitlement identifier is set.
    /// </summary>
    [System.NonSerialized] public SkinGroupTemplate relatedSkinGroupTemplate = null;
    [System.NonSerialized] public Entitlement relatedEntitlement = null;

    public void onLoad()
    {
        relatedSkinGroupTemplate = ItemTemplateManager.getSkinGroupTemplate(group_identifier);
        if (relatedSkinGroupTemplate == null)
        {
            Debug.LogError("SkinTemplate.onLoad: invalid skin group: " + group_identifier);
        }

        // Indexing the array calls onLoad on the stored struct itself, so referencedSkinGroup is
        // kept. A foreach loop or a local copy would assign it on a copy and lose it.
        for (int i = 0; i < array_skinColorVariations.Length; i++)
        {
            array_skinColorVariations[i].onLoad();
        }

        // An empty identifier means the skin has no entitlement, and the lookup is skipped.
        if (entitlementIdentifier != "")
        {
            relatedEntitlement = EntitlementManager.getEntitlement(entitlementIdentifier);
            if (relatedEntitlement == null)
            {
                Debug.LogError("Invalid entitlement identifier in SkinTemplate: " + entitlementIdentifier);
            }        
        }   
        
        PoMgr._loadLocalization(this);
    }

    public static ulong generateStringHash(string identifier)
    {
        return GameRoot.generateStringHash64(idHash_prefix + identifier);
    }
}

/// <summary>
/// Value type held in SkinTemplate's array; it must be loaded through the array element so its
/// resolved reference persists.
/// </summary>
[System.Serializable]
public struct SkinColorVariation
{
    [Localize("Skin Color Variant")]
    public string name;

    public bool isReference;
    [DoNotLocalize]
    public string referenceGroupIdentifier;

    public Color color;
    public Sprite img_colorVariationPreview;

    [System.NonSerialized] public SkinGroupTemplate referencedSkinGroup;

    /// <summary>
    /// Only reference variants look up a group; for the others referencedSkinGroup keeps its
    /// previous value, which is null by default.
    /// </summary>
    public void onLoad()
    {
        if (isReference)
        {
            referencedSkinGroup = ItemTemplateManager.getSkinGroupTemplate(referenceGroupIdentifier);

            if (referencedSkinGroup == null)
            {
                Debug.LogError("SkinColorVariation.onLoad: referencedSkinGroup is invalid: " + referenceGroupIdentifier);
            }
        }
    }
}
