using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Unity.Mathematics;
using PDX;

/** A LadderDescentVolume uses explicitly defined rather than raycasts -- this was seen as flakey and too expensive */
public class LadderDescentVolume : MonoBehaviour
{
	/** Note that a LadderDescentVolume will have a ref to EITHER
	 * a LadderGO (for those on BuildableObject ladders) OR an ImmutableLadder (for ladders that are built into the terrain)
	 * (always one or the other, never both and never neither) */
	public LadderGO relatedLadderGO;
	public ImmutableLadder immutableLadder;



	/// <summary>
	/// Enter and Stay do the same thing, so a player already inside when the ladder turns valid is
	/// still picked up.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			// The built ladder wins when both are set; with neither, nothing happens.
			ILadderInterface ladder = relatedLadderGO != null ? relatedLadderGO : immutableLadder;
			if (ladder != null && ladder.isValidLadder())
			{
				var playerRenderCharacter = other.GetComponent<RenderCharacter>();
				if (playerRenderCharacter)
				{
					playerRenderCharacter.setOnLadderDescentVolume(ladder);
				}
			}
		}
	}
	public void OnTriggerStay(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			ILadderInterface ladder = relatedLadderGO != null ? relatedLadderGO : immutableLadder;
			if (ladder != null && ladder.isValidLadder())
			{
				var playerRenderCharacter = other.GetComponent<RenderCharacter>();
				if (playerRenderCharacter)
				{
					playerRenderCharacter.setOnLadderDescentVolume(ladder);
				}
			}
		}
	}
}
