/*
 * Defines what a climbable ladder supplies, and computes climbing inputs from a ladder, the
 * character and its movement.
 */
using UnityEngine;

public interface ILadderInterface
{
	Vector3 getLadderPivot();

	bool isValidLadder();

	Vector3 forwardVector();

	public static bool getLadderParameters(ILadderInterface ladder, RenderCharacter renderCharacter, Vector3 moveDirection, out float up_down_blend, out Vector3 camera_move_direction, out Vector3 ladder_forward)
	{
		if (ladder == null)
		{
			Debug.LogError("Null ladder parameter passed into getLadderParameters");
		}

		if (renderCharacter == null)
		{
			Debug.LogError("Null renderCharacter parameter passed into getLadderParameters");
		}

		Quaternion cameraRotation = (renderCharacter.cameraTransform ? renderCharacter.cameraTransform.localRotation : renderCharacter.fakeCam.transform.localRotation);
		Vector3 flatMoveDirection = moveDirection;
		flatMoveDirection.y = 0f;
		Transform transform = renderCharacter.transform;
		Vector3 localMoveDirection = transform.InverseTransformDirection(flatMoveDirection);
		// The flattened move direction is taken into character space, turned by the camera's local
		// rotation and returned to world space.
		camera_move_direction = transform.TransformDirection(cameraRotation * localMoveDirection);
		ladder_forward = ladder.forwardVector();
		Vector3 toCharacter = transform.position - ladder.getLadderPivot();
		toCharacter.y = 0f;
		// Flips the ladder's forward so it points toward the character's side of the ladder.
		if (Vector3.Dot(toCharacter.normalized, ladder_forward) < 0f)
		{
			ladder_forward = -ladder_forward;
		}

		float characterFacing = Vector3.Dot(ladder_forward, transform.forward);
		float cameraFacing = Vector3.Dot(ladder_forward, (renderCharacter.cameraTransform ? renderCharacter.cameraTransform.forward : renderCharacter.fakeCam.transform.forward));
		// For example cameraFacing 0.5 gives 0.4, 0.7 or more gives 0, and 0.2 or less gives 1.
		up_down_blend = Mathf.Clamp01((cameraFacing - 0.7f) * -2f);
		// True when the character faces the ladder or the camera looks nearly across it.
		return characterFacing < 0f || Mathf.Abs(cameraFacing) < 0.3f;
	}
}
