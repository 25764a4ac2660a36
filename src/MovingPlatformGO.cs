/*
 * Platform object that pushes the player by returning a world-space force. It works either as one
 * fixed direction or as a blend of two directions, chosen by where the query point lies between
 * two anchor points. While the player stays inside its trigger, a platform with render mode 10
 * registers itself on the player's RenderCharacter.
 */
using UnityEngine;


public class MovingPlatformGO : BuildableObjectGO
{
	public enum eMovingPlatformType
	{
		DIRECTIONAL,        // Simple force along a direction
		TWO_POSITION_BLEND, // Force blends between two angled directions as character moves between two positions
	}


	public eMovingPlatformType movingPlatformType;
	public UnityEngine.Vector3 movementVectorPrimary;
	public UnityEngine.Vector3 movementVectorSecondary;
	public UnityEngine.Vector3 primaryPositionOffset;
	public UnityEngine.Vector3 secondaryPositionOffset;

	/// <summary>
	/// Both force vectors and both position offsets are local to the platform, so they follow its
	/// rotation and position.
	/// </summary>
	public Vector3 getMovementForce(Vector3 relative_to_world_position)
	{
		switch (movingPlatformType)
		{
			case eMovingPlatformType.DIRECTIONAL:
				{
					// Simple usage of the specified local rotation
					return this.transform.rotation * movementVectorPrimary;
				}
			case eMovingPlatformType.TWO_POSITION_BLEND:
				{
					Vector3 world_primary_pos = this.transform.position + (this.transform.rotation * primaryPositionOffset);
					Vector3 world_secondary_pos = this.transform.position + (this.transform.rotation * secondaryPositionOffset);

					float distToPrimary = Vector3.Distance(relative_to_world_position, world_primary_pos);
					float distToSecondary = Vector3.Distance(relative_to_world_position, world_secondary_pos);

					// 0 = principal position, 1 = secondary position.
					float blend = 1.0f - Mathf.SmoothStep(0, 1, Mathf.Clamp01(distToSecondary / (distToPrimary + distToSecondary)));

					return this.transform.rotation * Vector3.Lerp(movementVectorPrimary, movementVectorSecondary, blend);
				}
			default:
			{
				Debug.LogError("Unhandled movement force type  " + movingPlatformType.ToString());
				return Vector3.zero;
			}
		}
	}

	public bool isValidMovingPlatform()
	{
		// OnTriggerStay applies the same render-mode test before it registers the platform.
		return (this.renderMode == 10);
	}



	public void OnTriggerStay(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			if (this.renderMode == 10)
			{
				RenderCharacter renderCharacter = other.GetComponent<RenderCharacter>();
				// This is called on every physics step that the player's collider stays inside the
				// trigger.
				renderCharacter.setOnMovingPlatform(this);
			}
		}
	}
}
