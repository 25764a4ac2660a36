using UnityEngine;

/* LadderGOs are expected to be symmetrical, with center pivot slightly to the side */
public class LadderGO : BuildableObjectGO, ILadderInterface
{
	/// <summary>
	/// Applied with the world rotation in getLadderPivot, so the offset is given in local axes.
	/// </summary>
	public Vector3 centerPivotOffset = Vector3.zero;	// we don't account for rotation on this, we work in local space

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

		VisualSMHelpers.SetDefaultSMIState(this);
	}

	public void OnTriggerStay(Collider other)
	{
		// Render mode 10 is the only mode treated as a usable ladder; the same check backs
		// isValidLadder.
		if (other.CompareTag("Player") && this.renderMode == 10)
		{
			other.GetComponent<RenderCharacter>().setOnLadder(this);
		}
	}

	public Vector3 getLadderPivot()
	{
		return transform.position + transform.rotation * centerPivotOffset;
	}

	public bool isValidLadder()
	{
		return this.renderMode == 10;
	}

	public Vector3 forwardVector()
	{
		return transform.forward;
	}

	public override VisualSM setupVisualSM(GameObject prefab)
	{
		return VisualSMHelpers.CreateDefaultSM(prefab, true);
	}
}
