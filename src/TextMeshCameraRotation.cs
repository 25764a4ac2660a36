/*
 * Each frame, points the object's forward axis from the main camera toward it, fetching the camera
 * lazily and skipping frames until one exists.
 */
using UnityEngine;
using RENMETIX;

public class TextMeshCameraRotation : MonoBehaviour {
	Camera mainCam;

	void Update() {
		if (mainCam == null) {
			mainCam = GameRoot.getMainCamera();
			if (mainCam == null) {
				return;
			}
		}
		Quaternion lookRot = Quaternion.LookRotation(transform.position - mainCam.transform.position);
		transform.rotation = lookRot;
	}
}
