/*
 * One row of the resource window for a super building under construction. It shows how much of one
 * required item the site holds against the amount the next level needs, and its buttons send
 * lockstep events to add or remove that item. init must run before refreshText, because it stores
 * the template and the required amount that refreshText prints.
 */
using UnityEngine;
using TMPro;

public class SuperBuildingManageInventoryEntry : MonoBehaviour
{
    public UIText uiText_resource;
    public TextMeshProUGUI uiText_button_add;
    public TextMeshProUGUI uiText_button_remove;

    ulong relatedEntityId;
    ItemTemplate itemTemplate;
    uint requiredAmount;

    public void init(ulong relatedEntityId, ItemTemplate itemTemplate, BuildableObjectTemplate relatedBOT, SuperBuildingConstructionUpdateData queryData)
    {
        this.relatedEntityId = relatedEntityId;
        this.itemTemplate = itemTemplate;

        // The button labels show one stack size, e.g. a template that stacks to 50 reads "+50" and
        // "-50".
        uiText_button_add.text = "+" + itemTemplate.stackSize;
        uiText_button_remove.text = "-" + itemTemplate.stackSize;

        // Requirements come from the level after the current one. If no requirement matches this
        // template, requiredAmount keeps its previous value.
        var reqs = relatedBOT.superBuilding_levels[queryData.level + 1].requirements;
        for (int idx = 0; idx < reqs.Length; idx++)
        {
            if (reqs[idx].itemTemplate.id == itemTemplate.id)
            {
                requiredAmount = reqs[idx].amount;
                return;
            }
        }
    }

    public void refreshText(BuildableObjectTemplate relatedBOT, SuperBuildingConstructionUpdateData queryData)
    {
        // Starts at 0 before the native query writes the amount the site holds.
        uint entryAmount = 0;
        SPP_SuperBuilding.superBuildingEntity_tryGetInventoryEntry(queryData.entityPtr, itemTemplate.id, ref entryAmount);

        uiText_resource.setText(entryAmount + "/" + requiredAmount + " " + itemTemplate.name);
    }

    public void onClick_addResources()
    {
        // The event carries the entity, the local player's username hash and the item id, but no
        // amount.
        GameRoot.addLockstepEvent(new SuperBuildingAddResourcesEvent(
            relatedEntityId,
            GameRoot.getClientCharacter().usernameHash,
            itemTemplate.id
        ));
    }

    public void onClick_removeResources()
    {
        GameRoot.addLockstepEvent(new SuperBuildingRemoveResourcesEvent(
            relatedEntityId,
            GameRoot.getClientCharacter().usernameHash,
            itemTemplate.id
        ));
    }
}
