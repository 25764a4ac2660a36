/*
 * A template for an info database category with a localized sidebar text, a sort order and a
 * dictionary of templates keyed by ulong. onLoad empties the dictionary and loads localization,
 * and generateStringHash hashes identifiers with the "idbc_" prefix.
 */
using System.Collections.Generic;

using UnityEngine;

using RENMETIX;



[CreateAssetMenu(fileName = "NewInfoDbCategoryTemplate", menuName = "FOUNDRY/InfoDbCategoryTemplate")]
public class InfoDatabaseCategoryTemplate : FoundryTemplate {

	public const string idHash_prefix = "idbc_";

	[Localize("Info Database Category Header")]
	public string sidebarButtonText;

	public int sortOrderDESC;


	[HideInInspector]
	public Dictionary<ulong, InfoDatabaseTemplate> dict_templates = new Dictionary<ulong, InfoDatabaseTemplate>();


	public void onLoad() {
		dict_templates.Clear();

		PoMgr._loadLocalization(this);
	}

	public static ulong generateStringHash(string identifier) {
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
}
