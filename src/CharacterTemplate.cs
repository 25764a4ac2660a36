/*
 * Asset holding a character's render prefab and two animator controllers, with "char_" as its
 * identifier hash prefix.
 */
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCharacterTempalte", menuName = "FOUNDRY/CharacterTemplate")]
public class CharacterTemplate : FoundryTemplate {
	[DoNotLocalize] public const string idHash_prefix = "char_";
	public GameObject renderCharacterPrefab;
	public RuntimeAnimatorController rac_default;
	public RuntimeAnimatorController rac_staticAnim;
}
