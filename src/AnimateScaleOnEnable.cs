/*
 * Each frame after enabling, scales the object from its Awake-time scale by a shared UI curve
 * sampled at elapsed time.
 */
using UnityEngine;
using RENMETIX;
public class AnimateScaleOnEnable : MonoBehaviour {
	float deltaTime;
	Vector3 initialScale;

	void Awake() {
		initialScale = transform.localScale;
	}
	void OnEnable() {
		deltaTime = 0;
	}

	void Update() {
		transform.localScale = initialScale * ResourceDB.resourceLinker.scaleInCurveUI.Evaluate(deltaTime);
		deltaTime += Time.deltaTime;
	}
}
