/*
 * Defines a sky platform category asset with a localized name, description and sort order, and a
 * runtime list of upgrade templates. onLoad loads localization only; onLoadPostprocess replaces
 * the list with a copy sorted by each upgrade's sortOrderASC. Templates added to the list after
 * that call are not sorted.
 */
using RENMETIX;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using System;

//
// ////////////////////////////////////////////////////////////////////////////////////
//
//					**** WARNING: EDITING THESE FILES VIA WORD OR TEXT PAD ***
//		 			WILL CORRUPT THE .ASSET FILES. ONLY USE UNITY EDITOR!!!
//
// ////////////////////////////////////////////////////////////////////////////////////
//


[CreateAssetMenu(fileName = "NewSkyPlatformCategoryTemplate", menuName = "FOUNDRY/SkyPlatformCategoryTemplate")]
public class SkyPlatformCategoryTemplate : FoundryTemplate
{
	public const string idHash_prefix = "spct_";
	
	[Localize("NewSkyPlatformCategoryTemplate")] public string name = "";
	[Localize("NewSkyPlatformCategoryTemplate")][Multiline] public string description = "";

	/// <summary>
	/// Ordering value for the category itself; onLoadPostprocess does not use it.
	/// </summary>
	public int sortOrder_ASC = default;

	// TOOL-ASSIGNED
	// ------------------------------------------------------------

	[System.NonSerialized] public List<SkyPlatformUpgradeTemplate> list_templatesSorted = new List<SkyPlatformUpgradeTemplate>();

	public void onLoad()
	{
		PoMgr._loadLocalization(this);
	}

	public void onLoadPostprocess()
	{
		// OrderBy sorts ascending and keeps ties in their existing order: keys 3, 1, 3 become 1,
		// 3, 3, with the two 3s in their original order. The field then points to a new list, so
		// code that still holds the old list keeps the unsorted one.
		list_templatesSorted = list_templatesSorted.OrderBy(x => x.sortOrderASC).ToList();
	}
	
	public static ulong generateStringHash(string identifier)
	{
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
}
