/*
 * Stores a track set's snap grid size. generateStringHash hashes identifiers with a "tst_" prefix,
 * so they do not collide with other template types.
 */
using System;
using UnityEngine;
using RENMETIX;

[CreateAssetMenu(fileName = "NewTrainTrackSetTemplate", menuName = "FOUNDRY/TrainTrackSetTemplate")]
public class TrainTrackSetTemplate : FoundryTemplate {
	public const string idHash_prefix = "tst_";
	public int snapGridSize;

	public void onLoad() {
	}

	#region static and helper
	public static UInt64 generateStringHash(string identifier){
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}
	#endregion
}
