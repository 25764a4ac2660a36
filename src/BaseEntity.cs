/// <summary>
/// Base entity type whose id is always zero unless a subclass overrides getEntityId.
/// </summary>
class BaseEntity
{
    public virtual ulong getEntityId()
    {
        return 0;
    }
}
