/*
 * An entity that stores a public id and position, and returns that stored id instead of zero.
 */
using UnityEngine;

class ClassEntity : BaseEntity
{
    public override ulong getEntityId()
    {
        return entityId;
    }

    public ulong entityId;
    public Vector3 pos;
}
