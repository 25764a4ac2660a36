/*
 * Lists material entries. Each entry pairs a baked canvas, a material and a text color with a
 * short text string that can be localized.
 */
using System;
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewMaterialLoc", menuName = "FOUNDRY/MaterialLocTemplate")]
public class MaterialLocTemplate : FoundryTemplate
{
	[Serializable]
	public struct Entry
	{
		public BakedCanvas canvas;

		[Localize("Building UI - Please try and keep these words as small as possible.")]
		public string text;

		public Color textColor;

		public Material material;
	}

	[DoNotLocalize]
	public const string idHash_prefix = "mlt_";

	public Entry[] entries;
}
