/*
 * Data signal template that implements IDataSignal by returning its own id, icon, name, running
 * index and sort order. Outside the editor, onLoad loads three icon sizes and applies
 * localization. An editor call skips both steps, leaving the sprites null.
 */
using System; using System.IO; using System.Runtime.InteropServices; using RENMETIX;  using Newtonsoft.Json; using Rewired; using UnityEngine; using UnityEngine.SceneManagement;using UnityEngine.UI;

[CreateAssetMenu(fileName = "NewDataSignalTemplate", menuName = "FOUNDRY/DataSignalTemplate")]
public class DataSignalTemplate : FoundryTemplate, IDataSignal {
	public const string idHash_prefix = "dst_";
	[Localize("Data Signal Template")] public string name;
	[DoNotLocalize] public string icon_identifier = "";
	public int sortOrder;

	[System.NonSerialized] public Sprite icon;
	[System.NonSerialized] public Sprite icon_64;
	[System.NonSerialized] public Sprite icon_256;
	/// <summary>
	/// -1 is the reset value restored by resetRunningIdxValues and returned by getRunningIdx until
	/// another value is assigned.
	/// </summary>
	[System.NonSerialized] public int _dataSignalIdx_all = -1;

	public void resetRunningIdxValues() {
		_dataSignalIdx_all = -1;
	}

	public void onLoad(bool isCalledFromEditor = false) {
		if (!isCalledFromEditor) {
			// The default icon and the 64 and 256 variants come from the same identifier.
			icon = ResourceDB.getIcon(icon_identifier);
			icon_64 = ResourceDB.getIcon(icon_identifier, 64);
			icon_256 = ResourceDB.getIcon(icon_identifier, 256);		
		}
		if (!isCalledFromEditor) {
			PoMgr._loadLocalization(this);
		}
	}
	public static ulong generateStringHash(string identifier) {
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}

	public ulong getDataSignalId() {
		return id;
	}

	/// <summary>
	/// Returns the default-size icon, so this is null after an editor-only load.
	/// </summary>
	public Sprite getSprite() {
		return icon;
	}

	public string getName() {
		return name;
	}

	public int getRunningIdx() {
		return _dataSignalIdx_all;
	}

	/// <summary>
	/// Template signals always take part in running index generation.
	/// </summary>
	public bool skipDataSignalForRunningIdxGeneration() {
		return false;
	}

	/// <summary>
	/// Widens the int sortOrder to long for the interface.
	/// </summary>
	public long getCustomSortOrder() {
		return sortOrder;
	}
}
