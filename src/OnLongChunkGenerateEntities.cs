/*
 * Event with a long chunk id and the list of entities generated for it.
 */
using System.Collections.Generic;
using UnityEngine;

public struct OnLongChunkGenerateEntities : IEvent
{
    public ulong longChunkId;

    public List<LongChunk.Entity> generatedEntities;
}
