/*
 * Event listing the chunk ids added to and removed from the window.
 */
using System.Collections.Generic;

public struct OnSlidingWindowChanged : IEvent
{
    public List<ulong> chunksAdded;

    public List<ulong> chunksRemoved;
}
