using System.Collections;
using System.Collections.Generic;


/// <summary>
/// To be used for objects that do not have a GameObject backing them (e.g. raw data objects). Do NOT use it for objects backed by GameObjects.
/// Not thread safe. Only works with reference types.
/// </summary>
public sealed class SimpleObjectPool<T>
{
    Queue<T> pool = new Queue<T>();
    System.Func<T> allocateObjectCB;

    public SimpleObjectPool(System.Func<T> allocateObjectCB)
    {
        this.allocateObjectCB = allocateObjectCB;
    }

    /// <summary>
    /// Hands out returned objects first in, first out, and calls the allocator only when the queue
    /// is empty. Returned objects are not reset.
    /// </summary>
    public T getObject()
    {
        if (pool.Count > 0)
        {
            return pool.Dequeue();
        }
        else
        {
            return allocateObjectCB();
        }
    }

    /// <summary>
    /// An object returned twice would be handed out twice.
    /// </summary>
    public void returnObject(T obj)
    {
        pool.Enqueue(obj);
    }
}
