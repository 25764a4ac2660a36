/*
 * Holds the per-font data that FontAsset reads through its fontAssetData property: one font file
 * per weight from 100 to 900, the generated TMP main font, and the variant and dynamic font
 * arrays. Both arrays start empty rather than null, and overrideFont is not serialized.
 */
using System;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.TextCore;
using UnityEngine.TextCore.LowLevel;

[CreateAssetMenu(fileName = "NewFontAssetData", menuName = "FOUNDRY/FontAssetData")]
public class FontAssetData : ScriptableObject {
    public Font font_400;
    public Font font_100;
    public Font font_200;
    public Font font_300;
    public Font font_500;
    public Font font_600;
    public Font font_700;
    public Font font_800;
    public Font font_900;
    public TMP_FontAsset generatedMainFont;
    [NonSerialized]
    public TMP_FontAsset overrideFont;
    public FontAsset.FontVariant[] fontVariants = Array.Empty<FontAsset.FontVariant>();
    public FontAsset.DynamicFont[] dynamicFonts = Array.Empty<FontAsset.DynamicFont>();
}
