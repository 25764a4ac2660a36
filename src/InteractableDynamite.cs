/*
 * Clickable handle on a dynamite charge that keeps the owner character and the charge's
 * GameObject. It must be set up through initDynamite, since the plain init only logs an error. A
 * click queues a DynamitePickupEvent naming the local character, the owner and the entity id.
 */
using UnityEngine;

public class InteractableDynamite : InteractableObject
{
	public Character relatedCharacter;

	public DynamiteGO parentGameObject;

	public override void init(ulong relatedEntityId, ulong customData01, ulong customData02)
	{
		Debug.LogError("NOT ALLOWED");
	}

	public void initDynamite(ulong relatedEntityId, Character relatedCharacter, DynamiteGO parentGameObject)
	{
		this.relatedCharacter = relatedCharacter;
		this.parentGameObject = parentGameObject;
		base.init(relatedEntityId, 0uL, 0uL);
	}

	public void setTooltip(ItemTemplate itemTemplate, int amount)
	{
		tooltipMessage = PoMgr._po("INTERACTABLE_DYNAMITE", "{0} (x{1})", itemTemplate.name, amount);
	}

	public override void onClick()
	{
		// A GameObject with no related entity yields no pickup event.
		if (parentGameObject.relatedEntity == null)
		{
			return;
		}
		Character clientCharacter = GameRoot.getClientCharacter();
		if (!(clientCharacter == null))
		{
			GameRoot.addLockstepEvent(new DynamitePickupEvent(clientCharacter.usernameHash, relatedCharacter.usernameHash, relatedEntityId));
		}
	}
}
