/*
 * Turns mouse movement into a smoothed free-look rotation and WASD input into movement along the
 * object's own axes. Start records the starting orientations, and every Update rebuilds the
 * rotation from those bases plus the accumulated mouse offset.
 */
using UnityEngine;

public class SimpleSmoothMouseLook : MonoBehaviour
{
	public Vector2 clampInDegrees = new Vector2 (360, 180);
	public Vector2 sensitivity = new Vector2 (2,2);
	public Vector2 smoothing = new Vector2 (3, 3);
	public float speed = 100;
	
	private Vector2 _mouseAbsolute;
	private Vector2 _smoothMouse;

	public Vector2 targetDirection;
	public Vector2 targetCharacterDirection;

	public GameObject characterBody;
	
	private void Start ()
	{
			targetDirection = transform.localRotation.eulerAngles;
			if (characterBody) {
				targetCharacterDirection = characterBody.transform.localRotation.eulerAngles;
			}
	}

	private void Update ()
	{
		Quaternion targetOrientation = Quaternion.Euler (targetDirection);
		Quaternion targetCharacterOrientation = Quaternion.Euler (targetCharacterDirection);

		var mouseDelta = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));

		// The lerp below moves a 1/smoothing fraction toward this scaled delta, so with smoothing
		// 3 and _smoothMouse at zero the first frame adds exactly delta times sensitivity, and
		// later frames carry the rest.
		mouseDelta = Vector2.Scale(mouseDelta, new Vector2(sensitivity.x * smoothing.x, sensitivity.y * smoothing.y));

		_smoothMouse.x = Mathf.Lerp(_smoothMouse.x, mouseDelta.x, 1f / smoothing.x);
		_smoothMouse.y = Mathf.Lerp(_smoothMouse.y, mouseDelta.y, 1f / smoothing.y);

		_mouseAbsolute += _smoothMouse;
		
		// A limit of 360 or more leaves the axis free; 180 on y clamps pitch to plus or minus 90
		// degrees.
		if (clampInDegrees.x < 360)
			_mouseAbsolute.x = Mathf.Clamp(_mouseAbsolute.x, -clampInDegrees.x * 0.5f, clampInDegrees.x * 0.5f);

		if (clampInDegrees.y < 360)
			_mouseAbsolute.y = Mathf.Clamp(_mouseAbsolute.y, -clampInDegrees.y * 0.5f, clampInDegrees.y * 0.5f);

		transform.localRotation = Quaternion.AngleAxis(-_mouseAbsolute.y, targetOrientation * Vector3.right) * targetOrientation;

		// Yaw turns the character body when one is set, otherwise this object itself around world
		// up expressed in its local space.
		if (characterBody) {
			Quaternion xRotation = Quaternion.AngleAxis(_mouseAbsolute.x, Vector3.up);
			characterBody.transform.localRotation = xRotation * targetCharacterOrientation;
		} else {
			Quaternion xRotation = Quaternion.AngleAxis(_mouseAbsolute.x, transform.InverseTransformDirection(Vector3.up));
			transform.localRotation *= xRotation;
		}

		var keyboardInput = Vector3.zero;

		if (Input.GetKey(KeyCode.W)){
			keyboardInput.z += 1f;
		}

		if (Input.GetKey(KeyCode.S)){
			keyboardInput.z -= 1f;
		}

		if (Input.GetKey(KeyCode.D)){
			keyboardInput.x += 0.75f;
		}

		if (Input.GetKey(KeyCode.A)){
			keyboardInput.x -= 0.75f;
		}

		// Only diagonals exceed length 1: W plus D gives (0.75, 0, 1), squared length 1.5625,
		// which is normalized down to 1.
		if (keyboardInput.sqrMagnitude > 1f)
			keyboardInput.Normalize();

		var movement = transform.TransformDirection (keyboardInput) * speed * Time.deltaTime;

		transform.position += movement;

	}
}
