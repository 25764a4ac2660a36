using System.Collections;
using System.Collections.Generic;


/// <summary>
/// To be used for objects that do not have a GameObject backing them (e.g. raw data objects). Do NOT use it for objects backed by GameObjects.
/// Thread safe. Only works with reference types.
/// </summary>
public sealed class SimpleObjectPoolMT<T>
{
    Queue<T> pool = new Queue<T>();
    System.Func<T> allocateObjectCB;

    public SimpleObjectPoolMT(System.Func<T> allocateObjectCB)
    {
        this.allocateObjectCB = allocateObjectCB;
    }

    /// <summary>
    /// Same as SimpleObjectPool, with both methods locking the queue. The allocator runs while the
    /// lock is held, so other threads wait for a slow allocation.
    /// </summary>
    public T getObject()
    {
        lock (pool)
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
    }

    public void returnObject(T obj)
    {
        lock (pool)
        {
            pool.Enqueue(obj);
        }
    }
}
