/*
 * Critter template asset that registers its managed prefab when loaded. After every template has
 * loaded, it checks its voice line and pickup settings. onLoad stores the index returned by
 * ItemTemplateManager.registerManagedGO and applies localization. onLoadPostprocess only resolves
 * pickUpItemTemplate and logs errors, so it needs the voice line and item templates to be
 * registered first.
 */
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCritterTemplate", menuName = "FOUNDRY/CritterTemplate")]
public class CritterTemplate : FoundryTemplate {
	/// <summary>
	/// Stored as a byte; NarrativeHandler is the only type whose shutdown chat line is validated.
	/// </summary>
	public enum CritterType : byte {
		NarrativeHandler = 0,
		Generic = 1
	}
	public const string idHash_prefix = "crittertemplate_";
	public GameObject managedGoPrefab;
	[Localize("Critter Template", "name_nonLocalized")] public string name;
	public CritterType critterType;
	/// <summary>
	/// Empty arrays by default, so the validation loops simply do nothing when no lines are set.
	/// </summary>
	[DoNotLocalize] public string[] chat_vlt_identifier = {};
	[DoNotLocalize] public string[] chat_angry_vlt_identifier = {};
	[DoNotLocalize] public string chat_shutdown_vlt_identifier = "";
	public bool canBePickedUp;
	[DoNotLocalize] public string pickUpItemTemplateIdentifier = "";
	public GameObject prefab_placeholder;
	public byte movementSlowDownModifier;

	[System.NonSerialized] [DoNotLocalize] public string name_nonLocalized;
	/// <summary>
	/// Assigned only when managedGoPrefab is set; otherwise it keeps its default of 0.
	/// </summary>
	[System.NonSerialized] public int managedGoPrefabIdx; // managedGO prefab id
	[System.NonSerialized] public ItemTemplate pickUpItemTemplate;

	public void onLoad() {
		if (managedGoPrefab != null) {
			managedGoPrefabIdx = ItemTemplateManager.registerManagedGO(managedGoPrefab);
		}
		PoMgr._loadLocalization(this);
	}

	public void onLoadPostprocess() {
		// Every chat identifier must resolve through getVoiceLineTemplate; each failure logs its
		// own error and loading continues.
		foreach (var identifier in chat_vlt_identifier) {
			if (ItemTemplateManager.getVoiceLineTemplate(identifier) == null)
				Debug.LogError("CritterTemplate.onLoadPostprocess: invalid chat vlt identifier: " + identifier);
		}
		foreach (var identifier in chat_angry_vlt_identifier) {
			if (ItemTemplateManager.getVoiceLineTemplate(identifier) == null)
				Debug.LogError("CritterTemplate.onLoadPostprocess: invalid chat (angry) vlt identifier: " + identifier);
		}
		// Generic critters skip this check, so an empty shutdown identifier is only reported for
		// NarrativeHandler.
		if (critterType == CritterType.NarrativeHandler && ItemTemplateManager.getVoiceLineTemplate(chat_shutdown_vlt_identifier) == null)
			Debug.LogError("CritterTemplate.onLoadPostprocess: invalid chat (shutdown) vlt identifier: " + chat_shutdown_vlt_identifier);

		// Pickup settings are checked only when canBePickedUp is set; the item template and the
		// placeholder prefab are each reported separately.
		if (canBePickedUp) {
			pickUpItemTemplate = ItemTemplateManager.getItemTemplate(pickUpItemTemplateIdentifier);
			if (pickUpItemTemplate == null)
				Debug.LogError("CritterTemplate " + identifier + " invalid pickup item template", this);
			if (prefab_placeholder == null)
				Debug.LogError("CritterTemplate " + identifier + " has invalid prefab_placeholder", this);
		}
	}
	/// <summary>
	/// Uses the "crittertemplate_" prefix.
	/// </summary>
	public static ulong generateStringHash(string identifier) {
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}

	// POST CUSTOM INSPECTOR FIELDS
	public bool _canBePickedUp() { return canBePickedUp; }
}
