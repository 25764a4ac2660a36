/*
 * Event naming a long chunk and the entity destroyed within it.
 */
using UnityEngine;

public struct OnLongChunkEntityDestroyed : IEvent
{
    public ulong longChunkId;

    public ulong entityId;
}
