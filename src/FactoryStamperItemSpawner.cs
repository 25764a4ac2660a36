/// <summary>
/// Keeps one stamped entity stocked with one item type: each lockstep tick adds items until the
/// native add call returns iofalse, while the per-frame update does nothing.
/// </summary>
public class FactoryStamperItemSpawner {
    private ulong entityId;
    private ItemTemplate itemTemplate;
    
    public FactoryStamperItemSpawner(ulong entityId, ItemTemplate itemTemplate) {
        this.entityId = entityId;
        this.itemTemplate = itemTemplate;
    }
    public void update(float dt) {
      
    }

    public void pstLockstepUpdate(ulong tickId) {
        while (FactoryStamper.FactoryStamper_addItem(entityId, itemTemplate.id) != IOBool.iofalse) {
            // Keep adding items until we're at capacity
        }
    }
}
