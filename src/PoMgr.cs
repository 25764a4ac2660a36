using System.Globalization;
using NGettext;
using System.Text.RegularExpressions;
using System.Linq;
using System.IO;
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using RENMETIX;
using Steamworks;
using UnityEngine;

public class PoMgr {
		
	public static PoMgr singleton;

	private ulong defaultModId;

	private Dictionary<string,PoDatabase> dict_databases = new Dictionary<string, PoDatabase>();

	private PoDatabase currentDatabase;

	private PoDatabase englishDatabase;

	public static void Init(){
		singleton = new PoMgr();

		singleton.defaultModId = GameRoot.generateStringHash64("_base");
		
		LanguageTemplate englishTemplate = GlobalStateManager.getLanguageDictionary()[LanguageTemplate.generateStringHash("_base_en")];

		PoDatabase poDatabase_EN = new PoDatabase(englishTemplate);

		if (poDatabase_EN.valid()) {
			singleton.englishDatabase = poDatabase_EN;
		}

		string languageTemplateIdentifier = GlobalStateManager.getSettingsData().getStringValueForIdentifier("language");
		if (BuildInfo.isDemo && AppVersion.IsSteam() || languageTemplateIdentifier == "_base_en")
		{
			// if demo, always get english language
		}else{
			if (GlobalStateManager.getLanguageDictionary().TryGetValue(LanguageTemplate.generateStringHash(languageTemplateIdentifier), out LanguageTemplate languageTemplate))
			{
				PoDatabase poDatabase = new PoDatabase(languageTemplate);

				if (poDatabase.valid()) {

					singleton.currentDatabase = poDatabase;
					
					if (languageTemplate.fontOverrides != null)
					{
						foreach (FontOverride fontOverride in languageTemplate.fontOverrides)
						{
							// This must run before the cleanup below. The cleanup unloads atlases
							// only for languages whose identifier differs from the chosen one, so
							// the fonts set here stay loaded.
							fontOverride.originalFont.overrideFont = fontOverride.overrideFont.generatedMainFont;
						}
					}
					
					// Validation runs after englishDatabase is set, because each current catalog
					// is checked against its English counterpart.
					validateTranslations(singleton.currentDatabase.catalog_base,singleton.englishDatabase.catalog_base);
					validateTranslations(singleton.currentDatabase.catalog_templates,singleton.englishDatabase.catalog_templates);
					validateTranslations(singleton.currentDatabase.catalog_voicelines,singleton.englishDatabase.catalog_voicelines);
					
					// Threads that do not set their own culture format numbers and dates for the
					// chosen language.
					CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo(languageTemplate.ci_identifier);

					Debug.Log("[PoMgr] Set language to " + languageTemplate.description+" (validated).");
				}
			}else{
				Debug.LogWarning("PoMgr.Init: Language failed validation check, switched back to english!");
			}
		}

		if (singleton.currentDatabase == null) {
			if (languageTemplateIdentifier != "_base_en")
			{
				Debug.LogWarning("PoMgr.Init: Could not load language template: " + languageTemplateIdentifier + ". Set to english!");
			}
			
			// This fallback also covers a language that was found but failed valid().
			singleton.currentDatabase = new PoDatabase();
			
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo(englishTemplate.ci_identifier);
		}
		
		//Community Languages
		TextAsset community_language_progress = Resources.Load<TextAsset>("FoundryTranslationProgress");
		if (community_language_progress != null)
		{
			var progress = JsonUtility.FromJson<FoundryTranslationProgress>(community_language_progress.text);
			// Progress is keyed by languageId and matched against ci_identifier. ToDictionary
			// throws if languageId repeats.
			var dictionary = progress.data.ToDictionary(lang => lang.languageId, lang => lang.translationProgress);
			
			foreach (LanguageTemplate language in GlobalStateManager.getLanguageDictionary().Values.Where(language => language.isCommunityLanguage))
			{
				if (dictionary.TryGetValue(language.ci_identifier, out int progress2))
				{
					language.translationProgress = progress2;
				}
			}
		}

		//Font Override cleanup, currently every language has its own atlas
		foreach (FontOverride fontOverride in GlobalStateManager.getLanguageDictionary().Values.Where(languageTemplate => languageTemplateIdentifier != languageTemplate.identifier).SelectMany(languageTemplate => languageTemplate.fontOverrides ?? Array.Empty<FontOverride>()))
		{
			fontOverride.overrideFont.UnloadAtlases();
		}
		
		//Need to dynamically create TMP font assets for POT texts, since that entire system doesnt rely on Unity components, which we can replace
		POT_texts.Init();
	}
	
	private static void validateTranslations(Catalog currentLanguage, Catalog english)
	{
		List<string> markedForRemoval = new List<string>();
		// Removal is deferred to a second loop because removing from the dictionary while
		// enumerating it would throw.
		foreach ((string str, string[] line) in currentLanguage.Translations)
		{
			if (english.Translations.TryGetValue(str, out string[] line2))
			{
				if (!validPlaceholders(line, line2))
				{
					markedForRemoval.Add(str);
				}
			}else{
				// Keys missing from the English catalog are dropped too, so only ids that English
				// knows survive.
				markedForRemoval.Add(str);
			}
		}

		// A removed id falls back to the default text passed to GetStringDefault at lookup.
		foreach (string s in markedForRemoval)
		{
			Debug.LogWarning("PoMgr.validateTranslations: Marked " + s + " for removal.");
			currentLanguage.Translations.Remove(s);
		}
	}
	
	/// <summary>
	/// Compares only the count of {n} placeholders, not their numbers. For example, English "Deal
	/// {0} to {1}" has 2, so a form containing only "{0}" is dropped. Every plural form of the
	/// translation must match the count in the first English form.
	/// </summary>
	private static bool validPlaceholders(string[] input, string[] english)
	{
		Regex placeholderRegex = new Regex(@"\{\d+\}");
		int placeholderCountEnglish = placeholderRegex.Matches(english[0]).Count;
		return input.All(part => placeholderRegex.Matches(part).Count == placeholderCountEnglish);
	}
	
	public static string _po(string id, string s){
		return singleton.currentDatabase.catalog_base.GetStringDefault(id,s);
	}

	public static string _po(string id, string s, params object[] args) {
		// Formats with the catalog's culture, so number formatting follows the language.
		return string.Format(singleton.currentDatabase.catalog_base.CultureInfo, _po(id, s), args);
	}
	
	//gettext plural functions (_po + count)
	//(id, singular, plural, n)
	public static string _pop(string id, string s1, string s2, long l1){
		// NGettext picks singular or plural for l1 using the catalog culture's plural rule.
		return singleton.currentDatabase.catalog_base.GetPluralStringDefault(id,s1,s2,l1);
	}
	// (id, singular, plural, n, ...(args))
	public static string _pop(string id, string s1, string s2, long l1, params object[] args) {
		return string.Format(singleton.currentDatabase.catalog_base.CultureInfo, _pop(id, s1, s2, l1), args);
	}

	public static KeyValuePair<string,string> _poui(string id, string s){
		return new KeyValuePair<string, string>(id,_po(id,s));
	}

	public static void _loadLocalization(ScriptableObject obj)
	{
		// Init must run before any template is localized.
		if (singleton == null) {
			throw new Exception("Localization System not initialized yet.");
		}

		
		// Every localized ScriptableObject must declare a public modId field; the lookup by name
		// has no null check.
		ulong modId = (ulong)obj.GetType().GetField("modId").GetValue((object) obj);
		string identifier = (string)obj.GetType().GetField("identifier", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue((object)obj);
		// The upper-cased type name starts every generated id, so renaming a template class
		// changes all of its ids.
		string templateType = obj.GetType().Name.ToUpper(); //UNITTEMPLATE, BUFFTEMPLATE, etc.. we use type values instead of having the string values here much like in setLocalization() because this concept eventually needed to be generalised to all class types, which GetFields() makes possible.
		
		setFieldsRecursively(obj, modId, identifier, templateType, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,null,-1);
	}
	
	private static void setFieldsRecursively(object obj, ulong modId, string identifier, string templateType, BindingFlags bindingFlags, string parent = null, int index = -1)
	{
		FieldInfo[] fieldInfos = obj.GetType().GetFields(bindingFlags); //Get public and non-public instance fields
		
		foreach (FieldInfo fieldInfo in fieldInfos)
		{
			// Every string field must carry [Localize] or [DoNotLocalize], or loading throws. This
			// enforces full coverage.
			if (fieldInfo.FieldType == typeof(string))
			{
				Localize localize_attribute = fieldInfo.GetCustomAttribute<Localize>();

				if (localize_attribute != null) //specific case where the field is a string and has the [Localize] attribute (need nested if's for null safe check)
				{
					string translation = getTemplateLocalization(generateId(templateType,fieldInfo,identifier,parent,index),(string)fieldInfo.GetValue(obj),modId,localize_attribute.isVoiceline);
					
					//only change it if it exists,otherwise auto export doesn't export new stuff
					if (translation != null)
					{
						//copy original to variable if applicable (This is mostly for text_single, text_plural atm)
						if (localize_attribute.copyOriginalTo != null)
							obj.GetType().GetField(localize_attribute.copyOriginalTo).SetValue(obj, fieldInfo.GetValue(obj));
						
						fieldInfo.SetValue(obj,translation);
					}
				//Developers must add the [DoNotLocalize] if they really knew what they were doing when writing the field (or should write it but its low priority). This lets us enforce full localization coverage
				} else if (fieldInfo.GetCustomAttribute<DoNotLocalize>() == null) {
					throw new Exception("field " + fieldInfo.Name + "@" + obj.GetType().Name + " must have either a [Localize] or [DoNotLocalize] attribute");
				}
			}
			else
			{
				bool collection = isFieldCollection(fieldInfo); //(getting booleans beforehand here so we don't compute them multiple times)
				// Unity objects, and collections of them, are skipped because recursing into them
				// finds no localizable text.
				bool fieldTypeIsUnityObject = typeof(UnityEngine.Object).IsAssignableFrom(fieldInfo.FieldType); //we want to skip objects or collections of Unity objects like Sprite[] or Sprite, since its useless to iterate over these objects but they are not strings
				bool fieldTypeIsUnityObjectCollection = isFieldUnityObjectCollection(fieldInfo); //This is a quick and dirty fix for some types. The alternative is a big if statement checking if the type is a PDTweenKeyFrame[] for example. It should work with other collection types
				if (fieldInfo.FieldType.IsClass && fieldInfo.FieldType != typeof(string) ||
				    (fieldInfo.FieldType?.IsValueType == true && !fieldInfo.FieldType.IsPrimitive) || collection) //we only recurse over reference or valued types (collections and objects)
				{
					var fieldValue = fieldInfo.GetValue(obj);

					if (fieldValue != null && !fieldTypeIsUnityObject && !fieldTypeIsUnityObjectCollection)
					{

						if (collection)
						{
							if (fieldValue is IEnumerable enumerable)
							{
								// Only arrays and IList are walked. Other enumerables, such as
								// dictionaries, are passed over.
								if (fieldInfo.FieldType.IsArray) //Array type collection
								{
									Array arr = (Array)fieldValue;
									for (int i = 0; i < arr.Length; i++){
										var item = arr.GetValue(i);
										if (item != null){
											// The element path becomes the parent of the next
											// level. For example, element 2 of field "lines" gives
											// "_LINES_2", and that index is passed on as well.
											string collectionStr = parent != null ? $"{parent.ToUpper()}_{fieldInfo.Name.ToUpper()}_{i}" : $"_{fieldInfo.Name.ToUpper()}_{i}";
											setFieldsRecursively(item, modId, identifier, templateType, bindingFlags, collectionStr, i);
											// A value-type element is a boxed copy, so it must be
											// written back or the changes are lost.
											arr.SetValue(item, i); //Set the value back in case it's a value type
										}
									}
								}else if (fieldValue is IList ilist) //IList type collection (List<>)
								{
									for (int i = 0; i < ilist.Count; i++){
										object item = ilist[i];
										if (item != null){
											string collectionStr = parent != null ? $"{parent.ToUpper()}_{fieldInfo.Name.ToUpper()}_{i}" : $"_{fieldInfo.Name.ToUpper()}_{i}";
											setFieldsRecursively(item, modId, identifier, templateType, bindingFlags, collectionStr, i);
											ilist[i] = item; //Set the item back in case it's a value type
										}
									}
								}
							}
						}
						else
						{
							//normal objects, recurse updates for nested fields (objects)
							string objStr = parent != null ? parent.ToUpper() + "_" + fieldInfo.Name.ToUpper() : "_" + fieldInfo.Name.ToUpper();
							// Nested objects pass no index (-1), so only collection elements add
							// an index suffix.
							setFieldsRecursively(fieldValue, modId, identifier, templateType, bindingFlags, objStr);
							if (fieldInfo.FieldType.IsValueType)
								fieldInfo.SetValue(obj, fieldValue); //Set the value back in case it's a value type
						}
					}
				}
			}
		}
	}
	
	public static bool isFieldUnityObjectCollection(FieldInfo field)
	{
		Type itemType = null;

		if (field.FieldType.IsArray)
		{
			itemType = field.FieldType.GetElementType(); //variable used to check the type of its items. (for collections - to check is they're valid) 
		}else if (isFieldCollection(field))
		{
			// For generic collections the first generic argument is taken as the element type. For
			// List<T> this is T.
			itemType = field.FieldType.GetGenericArguments().FirstOrDefault(); //Another method for getting item types in collection. (also fallback)
		}

		return itemType != null && typeof(UnityEngine.Object).IsAssignableFrom(itemType);
	}


	public static bool isFieldCollection(FieldInfo field)
	{
		// Strings implement IEnumerable too, so they are excluded explicitly.
		return field.FieldType.GetInterfaces().Any(x => x == typeof(IEnumerable)) && field.FieldType != typeof(string);
	}
	
	/// <summary>
	/// Builds the catalog key as templateType + IDENTIFIER + parent + _FIELD[_index]. For example,
	/// UNITTEMPLATE, "knight" and field "name" give "UNITTEMPLATEKNIGHT_NAME". Field "text" in
	/// element 2 of "lines" gives "UNITTEMPLATEKNIGHT_LINES_2_TEXT_2". Changing this format
	/// invalidates every existing translation.
	/// </summary>
	public static string generateId(string templateType,FieldInfo field,string identifier, string parent, int index)
	{
		string fieldString = "_" + field.Name.ToUpper();
		identifier = identifier.ToUpper();
		
		if (parent == null)
			parent = "";

		if (index >= 0) //index just means anything greater than -1 lole..
			fieldString = fieldString + "_" + index;

		return templateType + identifier + parent + fieldString;
	}
	
	/// <summary>
	/// The base game (modId equal to the hash of "_base") reads from the template or voiceline
	/// catalog. Other mods read only from their own catalog in dict_additionalCatalogs.
	/// </summary>
	private static string getTemplateLocalization(string s, string original, ulong modId, bool isVoiceline)
	{
		if (modId == singleton.defaultModId)
		{
			// Voicelines live in their own catalog so their ids do not clash with template ids.
			if (!isVoiceline) //needed so no dupe entries, impossible to do this at the time of exporting (getStringDefault() is used to not crash)
			{
				return singleton.currentDatabase.catalog_templates.GetStringDefault(s, original);
			}
			return singleton.currentDatabase.catalog_voicelines.GetStringDefault(s, original);
		}
		
		Catalog catalog;
		if (!singleton.currentDatabase.dict_additionalCatalogs.TryGetValue(modId, out catalog))
		{
			//catches workshop items ie. defines that have been made outside the official committed localization files, also can catch errors ig
			return null;
		}
		
		return catalog.GetStringDefault(s, original);
	}

	public static LanguageTemplate getCurrentLanguageTemplate() {
		if (singleton == null) {
			Debug.LogError("PoMgr.getCurrentLanguageTemplate: singleton is null");
			return null;
		}

		if (singleton.currentDatabase == null) {
			Debug.LogError("PoMgr.getCurrentLanguageTemplate: currentDatabase is null");
			return null;
		}
		
		if (singleton.currentDatabase.languageTemplate == null) {
			Debug.LogError("PoMgr.getCurrentLanguageTemplate: languageTemplate of currentDatabase is null");
			return null;
		}

		return singleton.currentDatabase.languageTemplate;
	}

	
	//PODatabase class: (mostly for debugging atm)
	internal class PoDatabase
	{
		internal LanguageTemplate	languageTemplate;

		internal Catalog catalog_base;

		internal Catalog catalog_templates;

		internal Catalog catalog_voicelines;

		internal Dictionary<ulong, Catalog> dict_additionalCatalogs = new();

		internal PoDatabase(LanguageTemplate languageTemplate)
		{
			this.languageTemplate = languageTemplate;
			
			char s = Path.DirectorySeparatorChar;
			var folderLanguage = $"{Application.streamingAssetsPath}{s}locale{s}{languageTemplate.ci_identifier}{s}LC_MESSAGES{s}";
			
			if (File.Exists(folderLanguage + "foundry-" + languageTemplate.ci_identifier + ".mo"))
			{
				using (Stream stream = File.Open(folderLanguage + "foundry-" + languageTemplate.ci_identifier + ".mo", FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					catalog_base = new Catalog(stream, CultureInfo.GetCultureInfo(languageTemplate.ci_identifier));
					Debug.Log("Loaded base catalog for " + languageTemplate.identifier + "!");
				}
			}else{
				Debug.LogError("Language File (foundry-" + languageTemplate.ci_identifier + ".mo) does not exist!");
			}

			if (File.Exists(folderLanguage + "foundry_templates-" + languageTemplate.ci_identifier + ".mo"))
			{
				using (Stream stream = File.Open(folderLanguage + "foundry_templates-" + languageTemplate.ci_identifier + ".mo", FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					catalog_templates = new Catalog(stream, CultureInfo.GetCultureInfo(languageTemplate.ci_identifier));
					Debug.Log("Loaded template catalog for " + languageTemplate.identifier + "!");
				}
			}else{
				Debug.LogError("Language File (foundry_templates-" + languageTemplate.ci_identifier + ".mo) does not exist!");
			}
			
			if (File.Exists(folderLanguage + "foundry_templates_voicelines-" + languageTemplate.ci_identifier + ".mo"))
			{
				using (Stream stream = File.Open(folderLanguage + "foundry_templates_voicelines-" + languageTemplate.ci_identifier + ".mo", FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					catalog_voicelines = new Catalog(stream, CultureInfo.GetCultureInfo(languageTemplate.ci_identifier));
					Debug.Log("Loaded voiceline catalog for " + languageTemplate.identifier + "!");
				}
			}else{
				Debug.LogError("Language File (foundry_templates_voicelines-" + languageTemplate.ci_identifier + ".mo) does not exist!");
			}
		}

		/// <summary>
		/// Builds empty English catalogs, so every GetStringDefault lookup returns the text passed
		/// in; the game's own strings serve as the English text.
		/// </summary>
		internal PoDatabase()
		{
			catalog_base = new Catalog(CultureInfo.GetCultureInfo("en"));
			catalog_templates = new Catalog(CultureInfo.GetCultureInfo("en"));
			catalog_voicelines = new Catalog(CultureInfo.GetCultureInfo("en"));

			foreach (LanguageTemplate value in GlobalStateManager.getLanguageDictionary().Values)
			{
				if (value.ci_identifier == "en")
				{
					languageTemplate = value;
					break;
				}
			}

			if (languageTemplate == null)
			{
				Debug.LogError("PoDatabase(): could not get english language template");
			}
		}

		/// <summary>
		/// An empty template catalog makes the language invalid, but an empty voiceline catalog
		/// only logs a warning.
		/// </summary>
		internal bool valid()
		{
			bool v = true;
			if (catalog_base == null)
			{
				Debug.LogError("PoDB.validate: ["+languageTemplate.identifier+"] is missing catalog_base!");
				v = false;
			}
			if (catalog_templates == null)
			{
				Debug.LogError("PoDB.validate: [" + languageTemplate.identifier + "] is missing catalog_templates!");
				v = false;
			}else if (catalog_templates.Translations.Count == 0)
			{
				Debug.LogWarning("PoDB.validate: [" + languageTemplate.identifier + "] has 0 entries in catalog_templates!");
				v = false;
			}
			if (catalog_voicelines == null)
			{
				Debug.LogError("PoDB.validate: [" + languageTemplate.identifier + "] is missing catalog_voicelines!");
				v = false;
			}else if (catalog_voicelines.Translations.Count == 0)
			{
				Debug.LogWarning("PoDB.validate: [" + languageTemplate.identifier + "] has 0 entries in catalog_voicelines!");
			}

			return v;
		}
		
	}


	//FoundryTranslationProgress classes
	[Serializable]
	private record FoundryTranslationProgress
	{
		public FoundryProgressData[] data;
	}
	
	[Serializable]
	private record FoundryProgressData
	{
		public string languageId;
		public int translationProgress;
	}
}
