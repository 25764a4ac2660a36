/*
 * Holds texture arrays for the top, bottom and side faces of terrain blocks and does no work on
 * load. generateStringHash adds the "tbsg_" prefix before hashing, so these ids are kept apart
 * from other template types.
 */
using System;
using UnityEngine;
using RENMETIX;

[CreateAssetMenu(fileName = "NewTerrainBlockScratchGroup", menuName = "FOUNDRY/TerrainBlockScratchGroup")]
public class TerrainBlockScratchGroup : FoundryTemplate {
	public const string idHash_prefix = "tbsg_";
	public Texture2D[] textureArray_top;
	public Texture2D[] textureArray_bottom;
	public Texture2D[] textureArray_sides;

	public void onLoad() {}

	#region static and helper
	public static UInt64 generateStringHash(string identifier){
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
	#endregion
}
