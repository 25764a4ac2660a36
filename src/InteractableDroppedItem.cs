/// <summary>
/// Clickable handle on a dropped item: it shows a localized name and count, such as name (x3), and
/// a click by the local character queues a DroppedItemInteractionEvent with its entity and chunk
/// ids.
/// </summary>
public class InteractableDroppedItem : InteractableObject
{
	public ulong relatedChunkId = ulong.MaxValue;

	public void setTooltip(ItemTemplate itemTemplate, int amount)
	{
		tooltipMessage = PoMgr._po("INTERACTABLE_DROPPED_ITEM", "{0} (x{1})", itemTemplate.name, amount);
	}

	public override void onClick()
	{
		Character clientCharacter = GameRoot.getClientCharacter();
		if (!(clientCharacter == null))
		{
			GameRoot.addLockstepEvent(new DroppedItemInteractionEvent(clientCharacter.usernameHash, relatedEntityId, relatedChunkId));
		}
	}
}
