/*
 * A ScriptableObject describing how a TextMeshPro font asset is built and where its data lives.
 * Its editor fields choose the atlas size, padding, underlay and main character set, while the
 * fonts, variants and generated TMP assets are read through fontAssetData, which loads a separate
 * FontAssetData resource on first access. The private helpers reach non-public TextMeshPro and
 * FontEngine members through reflection and cache each MethodInfo or ConstructorInfo once a lookup
 * succeeds. Character sets are strings of comma-separated hex values and ranges:
 * parseHexNumberSequence expands them, and parseLocalizationFiles builds one from three PO files.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.TextCore;
using UnityEngine.TextCore.LowLevel;
using UnityEngine.Rendering;

using System;
using System.Reflection;
using Sirenix.Utilities;
using UnityEngine.Serialization;
using Random = System.Random;

[CreateAssetMenu(fileName = "NewFontAsset", menuName = "FOUNDRY/FontAsset")]
public class FontAsset : ScriptableObject {

    private const string ALLOW_SAVING_FONTS_PREF = "AllowSavingFontFileChanges";
    /// <summary>
    /// Uses the format that parseHexNumberSequence reads: entries are separated by commas and a
    /// dash marks an inclusive range, so "20-7E" expands to the 95 values 0x20 through 0x7E.
    /// </summary>
    private const string EXTENDED_ASCII = "20-7E,A0-FF,2000-206F,20AC,2122,212C,25A1";
    private const GlyphRenderMode glyphRenderMode = GlyphRenderMode.SDFAA;
    private const GlyphLoadFlags glyphLoadFlags = GlyphLoadFlags.LOAD_NO_HINTING | GlyphLoadFlags.LOAD_RENDER;
    private const int packingModifier = 1;
    private const BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
    /// <summary>
    /// Names of non-public TextMeshPro fields and methods, written as strings for lookup by
    /// reflection.
    /// </summary>
    private const string FONT_WEIGHT_TABLE = "m_FontWeightTable";
    private const string ATLAS_WIDTH = "m_AtlasWidth";
    private const string ATLAS_HEIGHT = "m_AtlasHeight";
    private const string ATLAS_PADDING = "m_AtlasPadding";
    private const string GLYPH_TABLE = "m_GlyphTable";
    private const string CHARACTER_TABLE = "m_CharacterTable";
    private const string FONT_FEATURE_TABLE = "m_FontFeatureTable";
    private const string METHOD_INIT_GLYPH_LOOKUP = "InitializeGlyphLookupDictionary";
    private const string METHOD_SORT_ALL_TABLES = "SortAllTables";

    [PropertyOrder(-20), FoldoutGroup("$identifier", expanded: true)]
    public string identifier = "";

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(40)]
    private ValueDropdownList<int> availableAtlasSizes() {
        var list = new ValueDropdownList<int>();
        list.Add("8", 8);
        list.Add("16", 16);
        list.Add("32", 32);
        list.Add("64", 64);
        list.Add("128", 128);
        list.Add("256", 256);
        list.Add("512", 512);
        list.Add("1024", 1024);
        list.Add("2048", 2048);
        list.Add("4096", 4096);
        list.Add("8192", 8192);
        return list;
    }

    /// <summary>
    /// The values 0, 1 and 2 are the ones _hasCustomCharacterSet and _hasLocalizationFilesSet
    /// compare against, so renumbering them changes which inspector fields are shown.
    /// </summary>
    private ValueDropdownList<int> mainFontCharacterSets() {
        var list = new ValueDropdownList<int>();
        list.Add("Extended ASCII", 0);
        list.Add("Custom", 1);
        list.Add("Localization Files", 2);
        return list;
    }

    /// <summary>
    /// 0 selects EXTENDED_ASCII, 1 shows mainFontCharacterSequence, and 2 shows the three PO file
    /// fields.
    /// </summary>
    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(30), ValueDropdown(nameof(mainFontCharacterSets))]
    public int mainFontCharacterSet;

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(31), ShowIf(nameof(_hasCustomCharacterSet))]
    public string mainFontCharacterSequence;

    /// <summary>
    /// All three PO files must be set; otherwise parseLocalizationFiles logs an error and returns
    /// an empty string.
    /// </summary>
    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(32), ShowIf(nameof(_hasLocalizationFilesSet))]
    public TextAsset mainPOFile;

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(33), ShowIf(nameof(_hasLocalizationFilesSet))]
    public TextAsset templatePOFile;

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(34), ShowIf(nameof(_hasLocalizationFilesSet))]
    public TextAsset voiceLinePOFile;

    [PropertyOrder(39)]
    public bool showMissingCharacters = false;

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(41)]
    public int atlasPadding;

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(43)]
    public bool hasUnderlay = false;

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(44), ShowIf(nameof(_hasUnderlay))]
    public Color underlayColor;

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(45), ShowIf(nameof(_hasUnderlay))]
    public Vector2 underlayOffset;

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(46), ShowIf(nameof(_hasUnderlay))]
    public float underlaySoftness;

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(47), ShowIf(nameof(_hasUnderlay))]
    public float underlayDilate;

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(35)]
    public int atlasWidth = 1024;

    [BoxGroup("$identifier/Normal", centerLabel: true)]
    [PropertyOrder(36)]
    public int atlasHeight = 1024;

    /// <summary>
    /// Each accessor forwards to fontAssetData. If that resource is missing, the getter returns
    /// null and these accessors throw a NullReferenceException.
    /// </summary>
    public Font font_400 => fontAssetData.font_400;
    public Font font_100 => fontAssetData.font_100;
    public Font font_200 => fontAssetData.font_200;
    public Font font_300 => fontAssetData.font_300;
    public Font font_500 => fontAssetData.font_500;
    public Font font_600 => fontAssetData.font_600;
    public Font font_700 => fontAssetData.font_700;
    public Font font_800 => fontAssetData.font_800;
    public Font font_900 => fontAssetData.font_900;
    public FontVariant[] fontVariants => fontAssetData.fontVariants;
    public DynamicFont[] dynamicFonts => fontAssetData.dynamicFonts;
    /// <summary>
    /// The setter writes into the shared FontAssetData object rather than into this asset.
    /// </summary>
    public TMP_FontAsset generatedMainFont {
        get => fontAssetData.generatedMainFont;
        set => fontAssetData.generatedMainFont = value;
    }
    /// <summary>
    /// overrideFont is not serialized in FontAssetData, so it is empty again after a reload;
    /// getMainFont prefers it when it is set.
    /// </summary>
    public TMP_FontAsset overrideFont {
        get => fontAssetData.overrideFont;
        set => fontAssetData.overrideFont = value;
    }

    /// <summary>
    /// Lazily loaded from the matching "_FontAssetData" resource of this font.
    /// </summary>
    public FontAssetData fontAssetData {
        // Loads by this asset's name plus a suffix, so an asset named "MainFont" loads
        // "MainFont_FontAssetData". A failed load leaves the cache null, so every later access
        // tries Resources.Load again and logs the error again.
        get {
            if (_fontAssetData == null) {
                _fontAssetData = Resources.Load<FontAssetData>(name + "_FontAssetData");
                if (_fontAssetData == null) {
                    Debug.LogError($"Missing font asset data for font: {this.name}");
                }
            }
            return _fontAssetData;
        }
    }

    private FontAssetData _fontAssetData;

    /// <summary>
    /// Reflection caches that the wrapper methods fill on first use; null means the member has not
    /// been found yet.
    /// </summary>
    private MethodInfo updateGlyphAdjustmentRecords;
    private MethodInfo tryPackGlyphsInAtlas;
    private MethodInfo getGlyphPairAdjustmentTable;
    private ConstructorInfo construct_TMP_GlyphPairAdjustmentRecord;
    private MethodInfo renderGlyphsToTexture;

    /// <summary>
    /// An extra character set with its own padding and atlas dimensions, told apart by its
    /// identifier.
    /// </summary>
    [Serializable]
    public class FontVariant {
        [PropertyOrder(1)]
        public int atlasPadding;
        [PropertyOrder(2)]
        public string characterSequence;
        [PropertyOrder(20), FoldoutGroup("$identifier", expanded: true)]
        public string identifier = "";
        [PropertyOrder(30)]
        public int atlasWidth = 1024;
        [PropertyOrder(35)]
        public int atlasHeight = 1024;
    }

    [Serializable]
    public class DynamicFont {
        [PropertyOrder(10)]
        public Font font_100;
        [PropertyOrder(15)]
        public Font font_200;
        [PropertyOrder(20)]
        public Font font_300;
        [PropertyOrder(30)]
        public Font font_400;
        [PropertyOrder(40)]
        public Font font_500;
        [PropertyOrder(50)]
        public Font font_600;
        [PropertyOrder(60)]
        public Font font_700;
        [PropertyOrder(70)]
        public Font font_800;
        [PropertyOrder(80)]
        public Font font_900;
        [PropertyOrder(110)]
        public int atlasWidth = 1024;
        [PropertyOrder(115)]
        public int atlasHeight = 1024;
        [PropertyOrder(120)]
        public bool onlyRegular = true;
    }

    /// <summary>
    /// Scans the non-public instance methods of the given type and picks the one named
    /// UpdateGlyphAdjustmentRecords that takes no parameters, because the name alone may match more
    /// than one overload. If none matches, each call scans again and logs an error instead of
    /// throwing.
    /// </summary>
    private void UpdateGlyphAdjustmentRecords(Type fontAssetType, TMP_FontAsset fontAsset) {
        if (updateGlyphAdjustmentRecords == null) {
            var methodInfos = fontAssetType.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var info in methodInfos) {
                if (info.Name == "UpdateGlyphAdjustmentRecords" && info.GetParameters().Length == 0) {
                    updateGlyphAdjustmentRecords = info;
                    break;
                }
            }
        }

        if (updateGlyphAdjustmentRecords != null) {
            updateGlyphAdjustmentRecords.Invoke(fontAsset, new object[0]);
        } else {
            logError("Required UpdateGlyphAdjustmentRecords method was not found in TMP Font Asset");
        }
    }

    /// <summary>
    /// Invokes the static non-public FontEngine method with the arguments in this order. The lists
    /// are reference objects, so whatever the callee writes into glyphsPacked and the rect lists is
    /// visible to the caller afterwards.
    /// </summary>
    private void TryPackGlyphsInAtlas(List<Glyph> glyphsToPack, List<Glyph> glyphsPacked, int atlas_padding, GlyphPackingMode packingMode, GlyphRenderMode glyphRenderModeCall, int atlas_width, int atlas_height, List<GlyphRect> freeGlyphRects, List<GlyphRect> usedGlyphRects) {
        if (tryPackGlyphsInAtlas == null) {
            tryPackGlyphsInAtlas = typeof(FontEngine).GetMethod("TryPackGlyphsInAtlas", BindingFlags.NonPublic | BindingFlags.Static);
        } 
        
        if (tryPackGlyphsInAtlas != null) {
            tryPackGlyphsInAtlas.Invoke(null,  new object[]{ glyphsToPack, glyphsPacked, atlas_padding, packingMode, glyphRenderModeCall, atlas_width, atlas_height, freeGlyphRects, usedGlyphRects });
        } else {
            logError("Required TryPackGlyphsInAtlas method was not found in Font Engine");
        }
    }

    /// <summary>
    /// Returns null when the method cannot be found, and GetKerningTable then returns null as well.
    /// </summary>
    private GlyphPairAdjustmentRecord[] GetGlyphPairAdjustmentTable(uint[] glyphIndexes) {
        if (getGlyphPairAdjustmentTable == null) {
            getGlyphPairAdjustmentTable = typeof(FontEngine).GetMethod("GetGlyphPairAdjustmentTable", BindingFlags.NonPublic | BindingFlags.Static);
        }

        if (getGlyphPairAdjustmentTable != null) {
            return (GlyphPairAdjustmentRecord[]) getGlyphPairAdjustmentTable.Invoke(null, new object[]{ glyphIndexes });
        }

        logError("Required GetGlyphPairAdjustmentTable method was not found in Font Engine");

        return null;
    }

    /// <summary>
    /// Looks up the constructor, public or not, that takes a single GlyphPairAdjustmentRecord, and
    /// uses it to wrap a FontEngine record as a TMP record.
    /// </summary>
    private TMP_GlyphPairAdjustmentRecord TMP_GlyphPairAdjustmentRecord(GlyphPairAdjustmentRecord glyphPairAdjustmentRecord) {
        if (construct_TMP_GlyphPairAdjustmentRecord == null) {
            construct_TMP_GlyphPairAdjustmentRecord = typeof(TMP_GlyphPairAdjustmentRecord).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[]{ typeof(GlyphPairAdjustmentRecord) }, null);
        }
        
        if (construct_TMP_GlyphPairAdjustmentRecord != null) {
            return (TMP_GlyphPairAdjustmentRecord) construct_TMP_GlyphPairAdjustmentRecord.Invoke(new object[]{ glyphPairAdjustmentRecord });
        }
        
        logError("Required TMP_GlyphPairAdjustmentRecord constructor was not found in Font Engine");

        return null;
    }

    /// <summary>
    /// Several FontEngine methods share this name, so the scan picks the one whose first six
    /// parameters are List&lt;Glyph&gt;, int, GlyphRenderMode, byte[], int and int. Any result
    /// other than Success is logged, not thrown, and the buffer is left as the engine wrote it.
    /// </summary>
    private void RenderGlyphsToTexture(List<Glyph> glyphsToRender, int atlas_padding, GlyphRenderMode glyphRenderModeCall, byte[] atlasTextureBuffer, int atlas_width, int atlas_height) {
        if (renderGlyphsToTexture == null) {
            var methodInfos = typeof(FontEngine).GetMethods(BindingFlags.NonPublic | BindingFlags.Static);
            foreach (var info in methodInfos) {
                if (info.Name != "RenderGlyphsToTexture")
                    continue;
                var parameters = info.GetParameters();
                if (parameters[0].ParameterType == typeof(List<Glyph>) &&
                    parameters[1].ParameterType == typeof(int) &&
                    parameters[2].ParameterType == typeof(GlyphRenderMode) &&
                    parameters[3].ParameterType == typeof(byte[]) &&
                    parameters[4].ParameterType == typeof(int) &&
                    parameters[5].ParameterType == typeof(int)) {
                    renderGlyphsToTexture = info;
                    break;
                }
            }
        }

        if (renderGlyphsToTexture != null) {
            var error = (FontEngineError) renderGlyphsToTexture.Invoke(null,  new object[]{ glyphsToRender, atlas_padding, glyphRenderModeCall, atlasTextureBuffer, atlas_width, atlas_height });
            if (error != FontEngineError.Success) {
                logError($"Rendering the atlas was unsuccessful - {error}");
            }
        } else {
            logError("Required RenderGlyphsToTexture method was not found in Font Engine");
        }
    }

    /// <summary>
    /// Splits on commas, then on dashes. "41,43-45" yields 0x41, 0x43, 0x44 and 0x45, because the
    /// upper bound gets +1 before the loop so the range is inclusive. A single entry that fails to
    /// parse, such as the empty entry from an empty string, is logged and skipped.
    /// </summary>
    private static uint[] parseHexNumberSequence(string fullSequence) {
        var unicodeNumbers = new List<uint>();
            
        foreach (var numberSequences in fullSequence.Split(',')) {
            var sequenceRanges = numberSequences.Split('-');
            if (sequenceRanges.Length == 1) {
                try {
                    //parse hex to number to add target
                    unicodeNumbers.Add(uint.Parse(sequenceRanges[0], System.Globalization.NumberStyles.AllowHexSpecifier));
                } catch {
                    Debug.Log("No characters selected or invalid format.");
                }
            } else {
                var from = uint.Parse(sequenceRanges[0], System.Globalization.NumberStyles.AllowHexSpecifier);
                var to = uint.Parse(sequenceRanges[1], System.Globalization.NumberStyles.AllowHexSpecifier) + 1;
                for (var unicode = from; unicode < to; unicode++) {
                    unicodeNumbers.Add(unicode);
                }
            }
        }

        return unicodeNumbers.ToArray();
    }

    /// <summary>
    /// Copies the glyph indexes and reads the adjustment records until the first one whose first
    /// glyph index is 0, which is treated as the end of the table. It then sorts the records into
    /// the feature table.
    /// </summary>
    private TMP_FontFeatureTable GetKerningTable(uint[] availableGlyphsToAdd) {
        var adjustmentPairs = GetGlyphPairAdjustmentTable(availableGlyphsToAdd.ToArray());

        if (adjustmentPairs == null) {
            return null;
        }

        var fontFeatureTable = new TMP_FontFeatureTable();

        var count = 0;
        while (count < adjustmentPairs.Length && adjustmentPairs[count].firstAdjustmentRecord.glyphIndex != 0)
        {
            fontFeatureTable.glyphPairAdjustmentRecords.Add(TMP_GlyphPairAdjustmentRecord(adjustmentPairs[count]));
            count += 1;
        }

        fontFeatureTable.SortGlyphPairAdjustmentRecords();

        return fontFeatureTable;
    }

    /// <summary>
    /// Creates a single-channel Alpha8 texture with no mipmaps. The raw buffer is expected to hold
    /// one byte per pixel, so a 1024×1024 atlas needs 1,048,576 bytes; with a null buffer the
    /// texture is returned unfilled.
    /// </summary>
    private static Texture2D createAtlasTexture(int width, int height, string name, byte[] atlasTextureBuffer) {
        var atlasTexture = new Texture2D(width, height, TextureFormat.Alpha8, false) {name = name + " Atlas"};
        if (atlasTextureBuffer != null) {
            atlasTexture.LoadRawTextureData(atlasTextureBuffer);
        }

        return atlasTexture;
    }

    /// <summary>
    /// Builds a TextMeshPro distance field material over the atlas. The underlay values are
    /// applied, and the underlay keyword enabled, only when hasUnderlay is set. The gradient scale
    /// is padding + 1, so a padding of 9 gives 10, and the weights are copied from the TMP font
    /// asset.
    /// </summary>
    private Material createMaterial(string materialName, Texture atlasTexture, int padding, TMP_FontAsset fontAsset) {
        var material= new Material(Shader.Find("TextMeshPro/Distance Field")) {name = materialName + " Material"};
        material.SetTexture(ShaderUtilities.ID_MainTex, atlasTexture);
        if (hasUnderlay) {
            material.SetColor(ShaderUtilities.ID_UnderlayColor, underlayColor);
            material.SetVector(ShaderUtilities.ID_UnderlayOffset, underlayOffset);
            material.SetFloat(ShaderUtilities.ID_UnderlaySoftness, underlaySoftness);
            material.SetFloat(ShaderUtilities.ID_UnderlayDilate, underlayDilate);
            material.EnableKeyword(ShaderUtilities.Keyword_Underlay);
        }
        material.SetFloat(ShaderUtilities.ID_TextureWidth, atlasTexture.width);
        material.SetFloat(ShaderUtilities.ID_TextureHeight, atlasTexture.height);
        material.SetFloat(ShaderUtilities.ID_GradientScale, padding + 1);
        material.SetFloat(ShaderUtilities.ID_WeightNormal, fontAsset.normalStyle);
        material.SetFloat(ShaderUtilities.ID_WeightBold, fontAsset.boldStyle);
        return material;
    }

    /// <summary>
    /// Collects the text of every msgstr entry from the main, template and voice-line PO files, in
    /// that order. A continuation line that starts with a quote extends the current entry, and any
    /// other line ends it. Each char value is then deduplicated and sorted, and consecutive runs
    /// are compressed into the hex range format.
    /// </summary>
    private string parseLocalizationFiles() {
        List<int> uniqueCodePoints = new List<int>();

        if (mainPOFile == null || templatePOFile == null || voiceLinePOFile == null) {
            logError("Localization Files are not set");
            return "";
        }

        StringBuilder sb = new StringBuilder();
        string[] lines;
        
        lines = mainPOFile.text.Split('\n');
        var inMsgstr = false;
        foreach (var line in lines) {
            if (line.StartsWith("msgstr")) {
                inMsgstr = true;
                // Substring(7) removes the seven characters of "msgstr " before the surrounding
                // quotes are trimmed.
                sb.Append(line.Substring(7, line.Length - 7).Trim('"'));
            } else if (inMsgstr && line.StartsWith("\"")) {
                sb.Append(line.Trim('"'));
            } else {
                inMsgstr = false;
            }
        }
        
        lines = templatePOFile.text.Split('\n');
        inMsgstr = false;
        foreach (var line in lines) {
            if (line.StartsWith("msgstr")) {
                inMsgstr = true;
                sb.Append(line.Substring(7, line.Length - 7).Trim('"'));
            } else if (inMsgstr && line.StartsWith("\"")) {
                sb.Append(line.Trim('"'));
            } else {
                inMsgstr = false;
            }
        }
        
        lines = voiceLinePOFile.text.Split('\n');
        inMsgstr = false;
        foreach (var line in lines) {
            if (line.StartsWith("msgstr")) {
                inMsgstr = true;
                sb.Append(line.Substring(7, line.Length - 7).Trim('"'));
            } else if (inMsgstr && line.StartsWith("\"")) {
                sb.Append(line.Trim('"'));
            } else {
                inMsgstr = false;
            }
        }

        var parseChars = sb.ToString();
        // The query is evaluated lazily inside the foreach below, so each char is checked against
        // the values already added in that loop, and repeated chars are dropped.
        var codePoints = parseChars.Select(c => (int)c).Where(codePoint => !uniqueCodePoints.Contains(codePoint));

        foreach (var codePoint in codePoints)
        {
            uniqueCodePoints.Add(codePoint);
        }
        
        uniqueCodePoints.Sort();

        if (uniqueCodePoints.Count == 0) {
            return "";
        }
        
        var characterSetBuilder = new StringBuilder();
        int first = uniqueCodePoints[0];
        int last = first;

        // Walks the sorted values and extends a run while each value is one more than the last;
        // 0x41, 0x42, 0x43 and 0x45 become "41-43,45".
        for (int i = 1; i < uniqueCodePoints.Count; i++)
        {
            if (uniqueCodePoints[i] == last + 1)
            {
                last = uniqueCodePoints[i]; // Extend the current range
            }
            else
            {
                // Add the current range
                characterSetBuilder.Append(first != last ? $"{first:X}-{last:X}," : $"{first:X},");
                first = uniqueCodePoints[i]; // Start a new range
                last = first;
            }
        }

        // The final run is appended without a trailing comma.
        characterSetBuilder.Append(first != last ? $"{first:X}-{last:X}" : $"{first:X}");

        logLocalizationFileParsing(characterSetBuilder.ToString(), uniqueCodePoints.Count);
        
        return characterSetBuilder.ToString();
    }

    private static void logWarning(string warningMessage) {
        Debug.LogWarning($"Font Asset Generation - WARNING: {warningMessage}");
    }

    private static void logError(string errorMessage) {
        Debug.LogError($"Font Asset Generation - ERROR: {errorMessage}");
    }

    /// <summary>
    /// Logs only when showMissingCharacters is on and at least one collection is non-empty. Each
    /// code point is written in hex padded to four digits, so 0x41 appears as "0041".
    /// </summary>
    private void logMissingCharacters(UnityEngine.Object source, IReadOnlyCollection<uint> missingCharacters, IReadOnlyCollection<uint> excludedCharacters, string variantIdentifier) {
        if (showMissingCharacters && (missingCharacters.Count > 0 || excludedCharacters.Count > 0)) {
            var warningMessage = $"Font Asset Generation - WARNING: Font {source.name} has {missingCharacters.Count} missing characters and {excludedCharacters.Count} excluded characters in character set {variantIdentifier}.\nMissing characters: ";
            warningMessage = missingCharacters.Aggregate(warningMessage, (current, missing) => current + $"{missing:X4} ");
            warningMessage += "\nExcluded Characters: ";
            warningMessage = excludedCharacters.Aggregate(warningMessage, (current, excluded) => current + $"{excluded:X4} ");
            Debug.LogWarning(warningMessage);
        }
    }

    /// <summary>
    /// An empty or whitespace-only set is reported as an error rather than as info.
    /// </summary>
    private static void logLocalizationFileParsing(string characterSet, int characterCount) {
        if (!string.IsNullOrWhiteSpace(characterSet)) {
            Debug.Log($"Font Asset Generation - INFO: Font Asset is using a Character Set of {characterCount} entries from Localization Files:\n{characterSet}");
        } else {
            logError("Font Asset should use localization files, but no character set was found");
        }
    }

    public TMP_FontAsset getMainFont() {
        return overrideFont != null ? overrideFont : generatedMainFont;
    }

    private bool _hasUnderlay() {
        return this.hasUnderlay;
    }

    private bool _hasCustomCharacterSet() {
        return this.mainFontCharacterSet == 1;
    }

    private bool _hasLocalizationFilesSet() {
        return this.mainFontCharacterSet == 2;
    }

    /// <summary>
    /// Ignores null. In the editor the texture is unloaded with Resources.UnloadAsset; in a player
    /// it is destroyed.
    /// </summary>
    private static void UnloadFontAtlas(Texture2D texture) {
        if (texture == null) {
            return;
        }

        if (Application.isEditor) {
            Resources.UnloadAsset(texture);
        } else {
            Destroy(texture);
        }
    }

    /// <summary>
    /// Releases all memory and destroys all Texture2D's that are derived from this FontAsset. We have to do this because
    /// we started using the TextureFormat.Alpha8 and when we upgrade to TMP 4.x and newer we can not rely on TMP to clean
    /// up memory for us anymore. Moreover, we do not want to incur the cost of a full Resources.UnloadUnusedAssets
    /// </summary>
    public void UnloadAtlases() {
        // Does nothing without a generated main font. Otherwise it unloads the main font's
        // atlases, then those of each weight pair's regular typeface and that typeface's
        // fallbacks, then those of the main font's own fallbacks.
        if (generatedMainFont != null) {
            foreach (Texture2D texture in generatedMainFont.atlasTextures) {
                UnloadFontAtlas(texture);
            }
            foreach (TMP_FontWeightPair fontWeightPair in generatedMainFont.fontWeightTable) {
                if (fontWeightPair.regularTypeface != null) {
                    foreach (Texture2D texture in fontWeightPair.regularTypeface.atlasTextures) {
                        UnloadFontAtlas(texture);
                    }
                    fontWeightPair.regularTypeface.fallbackFontAssetTable.ForEach(fallback => {
                        foreach (Texture2D texture in fallback.atlasTextures) {
                            UnloadFontAtlas(texture);
                        }
                    });
                }
            }
            generatedMainFont.fallbackFontAssetTable.ForEach(fallback => {
                foreach (Texture2D texture in fallback.atlasTextures) {
                    UnloadFontAtlas(texture);
                }
            });
        }
    }
    
}
