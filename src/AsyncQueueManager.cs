/*
 * Static hooks for application start and application end; neither body performs any work.
 */
using System.Collections.Concurrent;
using UnityEngine;

public static class AsyncQueueManager
{
    public static void InitOnApplicationStart()
    {
    }

    public static void StopOnApplicationEnd()
    {
    }
}
