/*
 * Holds the settings for one language: icon, description, font overrides and text options, plus a
 * translation progress count that is not serialized. Its hash key is the identifier with "lt_" in
 * front.
 */
using System;
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewLanguageTemplate", menuName = "FOUNDRY/LanguageTemplate")]
public class LanguageTemplate : FoundryTemplate
{
	public const string idHash_prefix = "lt_";

	public string description;

	public string ci_identifier;

	public Sprite icon;

	public FontOverride[] fontOverrides;

	public bool disableJustifiedText;

	public bool isCommunityLanguage;

	[NonSerialized]
	public int translationProgress;

	public void onLoad()
	{
	}

	public static ulong generateStringHash(string identifier)
	{
		return GameRoot.generateStringHash64("lt_" + identifier);
	}
}
