/*
 * A clickable button with no canvas. On each click it starts a ButtonAnimatorSystem animation from
 * the local position captured in Awake.
 */
using UnityEngine;
using TMPro;


public class InteractableSingleButtonNoCanvas : InteractableObject
{
	Vector3 initialPosition;
	[SerializeField] ButtonAnimatorSystem.LocalAnimationVector animationVector;
	protected override void Awake()
	{
		base.Awake();
		this.initialPosition = transform.localPosition;
	}

	public override void onClick()
	{
		base.onClick();
		GameRoot.World.Systems.Get<ButtonAnimatorSystem>().StartAnimation(transform, initialPosition ,animationVector);
	}
}
