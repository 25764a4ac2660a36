/*
 * Crafting tag asset with a display name, a slot background sprite and a slot lock description. On
 * load it warns when the sprite is missing and then applies localization. It also keeps a running
 * index that resetRunningIdxValues sets back to -1.
 */
using System; using System.Collections; using System.Collections.Generic; using UnityEngine;

using RENMETIX;

[CreateAssetMenu(fileName = "NewCraftingTag", menuName = "FOUNDRY/CraftingTag")]
public class CraftingTag : FoundryTemplate {
	[DoNotLocalize] public const string idHash_prefix = "";
	[Localize("Crafting Tag")] public string name = "";
	public Sprite inventorySlotBgSprite;
	[Localize("Crafting Tag > Slot Description")] public string slotLockDescription = "";
	[System.NonSerialized] public int _runningTypeIdx_all = -1;

	public void resetRunningIdxValues() {
		_runningTypeIdx_all = -1;
	}

	public void onLoad() {
		// A missing sprite only warns, so loading goes on without it.
		if(inventorySlotBgSprite == null) {
			Debug.LogWarning("CraftingTag " + identifier + " has no inventorySlotBgSprite, this will causes UI-bugs if it's used as category lock. You may assign a random sprite if it's 100% guaranteed it'll never be used as visible item buffer slot lock.");
		}
		PoMgr._loadLocalization(this);
	}
}
