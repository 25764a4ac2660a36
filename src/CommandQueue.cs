using System;
using System.Collections.Generic;

/// <summary>
/// Typed commands handed from one thread to another in three stages: Enqueue writes to the write
/// queue, FlushWriteQueue moves it to the pending queue, FlushPendingQueue moves the pending
/// commands to the execute queue, and Execute runs the handler registered for each command's type,
/// in the order the commands were enqueued. The caller holds a lock around the flushes, which are
/// the only steps that touch the pending queue from both sides.
/// </summary>
public class CommandQueue
{
    private Dictionary<Type, Action<object>> handlers = new Dictionary<Type, Action<object>>();
    private List<object> writeQueue;
    private List<object> pendingQueue;
    private List<object> executeQueue;

    public CommandQueue(int initialCapacity)
    {
        writeQueue = new List<object>(initialCapacity);
        pendingQueue = new List<object>(initialCapacity);
        executeQueue = new List<object>(initialCapacity);
    }

    public void RegisterCommandHandler<T>(Action<T> handler)
    {
        handlers[typeof(T)] = cmd => handler((T)cmd);
    }

    public void Enqueue<T>(T command)
    {
        writeQueue.Add(command);
    }

    public void FlushWriteQueue()
    {
        pendingQueue.AddRange(writeQueue);
        writeQueue.Clear();
    }

    public void FlushPendingQueue()
    {
        executeQueue.AddRange(pendingQueue);
        pendingQueue.Clear();
    }

    public bool IsPendingQueueEmpty()
    {
        return pendingQueue.Count == 0;
    }

    public void Execute()
    {
        for (int i = 0; i < executeQueue.Count; i++)
        {
            handlers[executeQueue[i].GetType()](executeQueue[i]);
        }
        executeQueue.Clear();
    }
}
