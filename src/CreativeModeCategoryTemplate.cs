/*
 * Creative mode category asset with a localized name and sort order, hashed by identifier with the
 * "cmc_" prefix.
 */
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCreativeModeCategoryTemplate", menuName = "FOUNDRY/CreativeModeCategoryTemplates")]
public class CreativeModeCategoryTemplate : FoundryTemplate {
	public const string idHash_prefix = "cmc_";
	[Localize("Creative Mode Category Name")]
	public string categoryName;
	public uint sortingOrder;
	
	public void onLoad() {
		PoMgr._loadLocalization(this);
	}
	public static ulong generateStringHash(string identifier) {
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
}
