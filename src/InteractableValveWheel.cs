using UnityEngine;
using TMPro;

public class InteractableValveWheel : InteractableObject
{
	public Animator animator;
	public MeshRenderer wheelRenderer;

	public override void onClick()
	{
		base.onClick();
		this.animator.SetTrigger("SpinWheel");
	}

	/** Note: we don't use InteractableObjectManager.highlighter here as the Valve Wheel highliter is not ObjectRend! */
	public override void renderHighlighter()
	{
		HighlightRenderer.RenderClipped(this.interactionPreview, this.wheelRenderer.bounds, HighlightRenderer.eHiglightType.VALID);
	}
}
