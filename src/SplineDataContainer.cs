using System;
using UnityEngine;
using RENMETIX;

[CreateAssetMenu(fileName = "NewSplineDataContainer", menuName = "FOUNDRY/SplineDataContainer")]
public class SplineDataContainer : FoundryTemplate {
	public const string idHash_prefix = "sdc_";
	public string name;

	public void onLoad() {}

	#region static and helper
	public static UInt64 generateStringHash(string identifier){
		return GameRoot.generateStringHash64(idHash_prefix + identifier);
	}

	public void wipeOrientationX() {
		this.wipeIdx(0);
	}

	public void wipeIdx(int idx) {
		foreach(var ov in this.orientationVariants) {
			for(int i = 0; i < ov.orientations.Length; i++) {
				Vector3 euz = ov.orientations[i].eulerAngles;
				euz.x = 0f;
				ov.orientations[i] = Quaternion.Euler(euz);
			}
		}
	}
	#endregion

	#region generated on load. Do not edit in Inspector
	public SplineDataOrientationVariant[] orientationVariants = new SplineDataOrientationVariant[4];
	[Serializable] public class SplineDataOrientationVariant {
		public v3[] positionPoints = new v3[0];
		public v3_fpm[] positionPoints_fpm = new v3_fpm[0];
		public Quaternion[] orientations = new Quaternion[0];
	}
	#endregion
}
