/*
 * A fixed ladder that registers itself with any Player-tagged collider staying in its trigger, and
 * always reports itself valid.
 */
using UnityEngine;

public class ImmutableLadder : MonoBehaviour, ILadderInterface
{
	public Vector3 centerPivotOffset = Vector3.zero;

	public void OnTriggerStay(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			other.GetComponent<RenderCharacter>().setOnLadder(this);
		}
	}

	public Vector3 getLadderPivot()
	{
		// The offset rotates with the object but ignores its scale.
		return transform.position + transform.rotation * centerPivotOffset;
	}

	public bool isValidLadder()
	{
		return true;
	}

	public Vector3 forwardVector()
	{
		return transform.forward;
	}
}
