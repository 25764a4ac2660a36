/*
 * Defines liquid assets: surface and foam colors, four map colors, and an element identifier.
 * onLoad turns that identifier into an ElementTemplate, then loads localization. NativeColor packs
 * a Unity Color into four bytes.
 */
using System;
using RENMETIX;
using UnityEngine;

public struct NativeColor
{
	public byte r;

	public byte g;

	public byte b;

	public byte a;

	/// <summary>
	/// Each float channel is multiplied by 255 and truncated, so 0.5 gives 127 and 1.0 gives 255.
	/// </summary>
	public NativeColor(Color color)
	{
		r = (byte)(color.r * 255f);
		g = (byte)(color.g * 255f);
		b = (byte)(color.b * 255f);
		a = (byte)(color.a * 255f);
	}
}

[CreateAssetMenu(fileName = "NewLiquidTemplate", menuName = "FOUNDRY/LiquidTemplate")]
public class LiquidTemplate : FoundryTemplate
{
	[DoNotLocalize]
	public const string idHash_prefix = "lt_";

	[Localize("Liquid Template")]
	public string name;

	public Color shallowColor;

	public Color deepColor;

	public Color foamColor;

	public Color mapColor0;

	public Color mapColor1;

	public Color mapColor2;

	public Color mapColor3;

	[DoNotLocalize]
	public string element_identifer = "";

	[NonSerialized]
	public ElementTemplate elementTemplate;

	public void onLoad()
	{
		elementTemplate = ItemTemplateManager.getElementTemplate(element_identifer);
		// A bad identifier only logs an error: elementTemplate stays null and loading goes on.
		if (elementTemplate == null)
		{
			Debug.LogError("LiquidTemplate " + identifier + " has invalid element template: " + element_identifer, this);
		}
		PoMgr._loadLocalization(this);
	}

	public static ulong generateStringHash(string identifier)
	{
		return GameRoot.generateStringHash64("lt_" + identifier);
	}
}
