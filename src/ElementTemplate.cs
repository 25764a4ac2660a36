/*
 * A template asset for an element, holding a localized name, icon sprites, a pipe display color
 * and type, and optional fuel data; it also acts as a data signal through IDataSignal. After
 * deserialization, onLoad resolves the icons, parses the fuel value string and loads localization.
 * onLoadPostprocess then resolves the residual element by hashing its identifier with the same
 * prefix that generateStringHash uses. The two running index fields start at -1 and
 * resetRunningIdxValues puts them back to -1.
 */
using System;
using UnityEngine;

using RENMETIX;


[CreateAssetMenu(fileName = "NewElementTemplate", menuName = "FOUNDRY/ElementTemplate")]
public class ElementTemplate : FoundryTemplate, IDataSignal {

	public const string idHash_prefix = "et_";

	[Localize("Element Template")]
	public string name;

	public ElementTemplateFlags flags;


	[DoNotLocalize]
	public string icon_identifier = "";
	[NonSerialized]
	public Sprite icon;
	[NonSerialized]
	public Sprite icon_64;
	[NonSerialized]
	public Sprite icon_256;

	public Color pipeContentColor = Color.white;

	public int pipeContentType = 1;

	// FUEL PROPERTIES
	[DoNotLocalize]
	public string fuel_fuelValueKJPerL_str = "";
	/// <summary>
	/// Filled in onLoad from fuel_fuelValueKJPerL_str through toFPM; it is not serialized, so it is
	/// rebuilt on every load.
	/// </summary>
	[NonSerialized]
	public long fuel_fuelValueKJPerL_fpm;

	public float fuel_residualAmountPerL;

	[DoNotLocalize]
	public string fuel_residualTemplate_identifier = "";
	/// <summary>
	/// Null until onLoadPostprocess runs, and it stays null when the identifier is empty or the
	/// lookup fails.
	/// </summary>
	[NonSerialized]
	public ElementTemplate fuel_residualElementTemplate;

	public ElementTemplateFuelFlags fuel_flags;

	public float fuel_minViableVolumeL = 1.0f;



	[Flags]
	public enum ElementTemplateFlags {
		FUEL = 1 << 0,
	}

	[Flags]
	public enum ElementTemplateFuelFlags : byte {
		BURNABLE = 1 << 0,
		TURBINE = 1 << 1,
	}

	/// <summary>
	/// Joins the localized names of the set flags with ", "; the first flag keeps the separator off
	/// the first entry. For example BURNABLE | TURBINE gives "Burnable, Turbine", and a value with
	/// neither bit set gives the localized "None".
	/// </summary>
	public static string getTextForFuelFlags(ElementTemplateFuelFlags flags) {
		bool first = true;
		string text = "";
		if (flags.HasFlagNonAlloc(ElementTemplateFuelFlags.BURNABLE)) {
			text += (first ? "" : ", ") + PoMgr._po("ELEMENT_TEMPLATE_FUEL_TYPE_BURNABLE", "Burnable");
			first = false;
		}
		if (flags.HasFlagNonAlloc(ElementTemplateFuelFlags.TURBINE)) {
			text += (first ? "" : ", ") + PoMgr._po("ELEMENT_TEMPLATE_FUEL_TYPE_TURBINE", "Turbine");
			first = false;
		}
		if (text == "")
			text = PoMgr._po("ELEMENT_TEMPLATE_FUEL_TYPE_NONE", "None");
		return text;
	}

	public void resetRunningIdxValues() {
		_runningTypeIdx_all = -1;
		_dataSignalIdx_all = -1;
	}

	/// <summary>
	/// When called from the editor, the icon lookups and localization are skipped, but the fuel
	/// value is still parsed so that editor code sees it.
	/// </summary>
	public void onLoad(bool isCalledFromEditor = false) {
		if (!isCalledFromEditor) {
			icon = ResourceDB.getIcon(icon_identifier);
			icon_64 = ResourceDB.getIcon(icon_identifier, 64);
			icon_256 = ResourceDB.getIcon(icon_identifier, 256);
		}
		fuel_fuelValueKJPerL_fpm = fuel_fuelValueKJPerL_str.toFPM();
		if (!isCalledFromEditor)
			PoMgr._loadLocalization(this);
	}

	/// <summary>
	/// The lookup goes through ItemTemplateManager, so it can only succeed once the residual
	/// template is registered there; on failure it logs an error and leaves the field null.
	/// </summary>
	public void onLoadPostprocess() {
		if (fuel_residualTemplate_identifier != "") {
			fuel_residualElementTemplate = ItemTemplateManager.getElementTemplate(ElementTemplate.generateStringHash(fuel_residualTemplate_identifier));
			if (fuel_residualElementTemplate == null) {
				UnityEngine.Debug.LogError("ElementTemplate.onLoadPostProcess (" + this.identifier + "): invalid residual element template: " + fuel_residualTemplate_identifier);
			}
		}
	}

	/// <summary>
	/// The "et_" prefix keeps the hashed string distinct from the same identifier hashed with
	/// another template kind's prefix, such as "idbc_".
	/// </summary>
	public static ulong generateStringHash(string identifier) {
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}

	private bool _isFuel() {
		return this.flags.HasFlagNonAlloc(ElementTemplateFlags.FUEL);
	}


	#region IDataSignal implementation

	public ulong getDataSignalId() {
		return this.id;
	}

	public Sprite getSprite() {
		return this.icon;
	}

	public string getName() {
		return this.name;
	}

	public int getRunningIdx() {
		return this._dataSignalIdx_all;
	}

	public bool skipDataSignalForRunningIdxGeneration() {
		return false;
	}

	public long getCustomSortOrder() {
		return 0;
	}

	/// <summary>
	/// -1 means no index has been assigned; getRunningIdx reports the data signal index.
	/// </summary>
	[NonSerialized]
	public int _runningTypeIdx_all = -1;
	[NonSerialized]
	public int _dataSignalIdx_all = -1;

	#endregion
}
