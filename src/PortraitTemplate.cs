/*
 * Describes a portrait: sprite, material and character name, with flags for whether text and audio
 * are translated. onLoad only loads localization.
 */
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewPortraitTemplate", menuName = "FOUNDRY/PortraitTemplate")]
public class PortraitTemplate : FoundryTemplate
{
	public const string idHash_prefix = "prt_";

	public Sprite portraitSprite;

	public Material portraitMaterial;

	public bool translateText;

	public bool translateAudio;

	public string characterName = "";

	public void onLoad()
	{
		PoMgr._loadLocalization(this);
	}

	public static ulong generateStringHash(string identifier)
	{
		return GameRoot.generateStringHash64("prt_" + identifier);
	}
}
