using System;
using Unity.Collections;

/// <summary>
/// Items packed densely at the front of an array, reached from outside through stable handles.
/// Allocate returns a handle; Free moves the last item into the freed slot, so indices change but
/// handles do not. Items is a span over the live items, valid until the next Allocate or Free.
/// </summary>
public class PackedHandleArray<T>
{
    private T[] items;
    private PackedHandles handles;

    public PackedHandleArray(int initialCapacity)
    {
        items = new T[Math.Max(initialCapacity, 1)];
        handles = new PackedHandles(items.Length);
    }

    public int Count => handles.count;

    public int Capacity => items.Length;

    public Span<T> Items => new Span<T>(items, 0, handles.count);

    public int[] ItemIdxToHandle => handles.idxToHandle;

    public int Allocate(T item)
    {
        if (handles.count == items.Length)
        {
            Array.Resize(ref items, items.Length * 2);
            handles.grow(items.Length);
        }
        items[handles.count] = item;
        return handles.allocate();
    }

    public void Free(int handle)
    {
        int idx = handles.free(handle, out int lastIdx);
        items[idx] = items[lastIdx];
        items[lastIdx] = default;
    }

    public ref T GetDataRef(int handle)
    {
        return ref items[handles.handleToIdx[handle]];
    }
}

/// <summary>
/// Two parallel packed arrays that share their handles and indices (see PackedHandleArray).
/// </summary>
public class PackedHandleArray2<T0, T1>
{
    private T0[] items0;
    private T1[] items1;
    private PackedHandles handles;

    public PackedHandleArray2(int initialCapacity)
    {
        items0 = new T0[Math.Max(initialCapacity, 1)];
        items1 = new T1[items0.Length];
        handles = new PackedHandles(items0.Length);
    }

    public int Count => handles.count;

    public int Capacity => items0.Length;

    public Span<T0> Items0 => new Span<T0>(items0, 0, handles.count);

    public Span<T1> Items1 => new Span<T1>(items1, 0, handles.count);

    /// <summary>
    /// The whole backing array of the first items, Capacity long; the live ones are the first Count.
    /// </summary>
    public T0[] ItemBuffer0 => items0;

    public int[] ItemIdxToHandle => handles.idxToHandle;

    public int Allocate(T0 item0, T1 item1)
    {
        if (handles.count == items0.Length)
        {
            Array.Resize(ref items0, items0.Length * 2);
            Array.Resize(ref items1, items0.Length);
            handles.grow(items0.Length);
        }
        items0[handles.count] = item0;
        items1[handles.count] = item1;
        return handles.allocate();
    }

    public void Free(int handle)
    {
        int idx = handles.free(handle, out int lastIdx);
        items0[idx] = items0[lastIdx];
        items1[idx] = items1[lastIdx];
        items0[lastIdx] = default;
        items1[lastIdx] = default;
    }

    public ref T0 GetData0Ref(int handle)
    {
        return ref items0[handles.handleToIdx[handle]];
    }

    public ref T1 GetData1Ref(int handle)
    {
        return ref items1[handles.handleToIdx[handle]];
    }
}

/// <summary>
/// Like PackedHandleArray2, but the first items live in a NativeArray that jobs can read.
/// </summary>
public class PackedHandleHalfNativeArray2<T0, T1> : IDisposable where T0 : struct
{
    private NativeArray<T0> items0;
    private T1[] items1;
    private PackedHandles handles;
    private Allocator allocator;

    public PackedHandleHalfNativeArray2(Allocator allocator, int initialCapacity)
    {
        this.allocator = allocator;
        items1 = new T1[Math.Max(initialCapacity, 1)];
        items0 = new NativeArray<T0>(items1.Length, allocator);
        handles = new PackedHandles(items1.Length);
    }

    public int Count => handles.count;

    public int Capacity => items1.Length;

    public int[] ItemIdxToHandle => handles.idxToHandle;

    public NativeArray<T0> GetNativeArray0()
    {
        return items0;
    }

    public int Allocate(T0 item0, T1 item1)
    {
        if (handles.count == items1.Length)
        {
            Array.Resize(ref items1, items1.Length * 2);
            var grown = new NativeArray<T0>(items1.Length, allocator);
            NativeArray<T0>.Copy(items0, 0, grown, 0, handles.count);
            items0.Dispose();
            items0 = grown;
            handles.grow(items1.Length);
        }
        items0[handles.count] = item0;
        items1[handles.count] = item1;
        return handles.allocate();
    }

    public void Free(int handle)
    {
        int idx = handles.free(handle, out int lastIdx);
        items0[idx] = items0[lastIdx];
        items1[idx] = items1[lastIdx];
        items1[lastIdx] = default;
    }

    public T0 GetData0Copy(int handle)
    {
        return items0[handles.handleToIdx[handle]];
    }

    public void SetData0(int handle, T0 value)
    {
        items0[handles.handleToIdx[handle]] = value;
    }

    public ref T1 GetData1Ref(int handle)
    {
        return ref items1[handles.handleToIdx[handle]];
    }

    public void Dispose()
    {
        if (items0.IsCreated)
        {
            items0.Dispose();
        }
    }
}

/// <summary>
/// A packed native array of items (see PackedHandleArray) that jobs can read.
/// </summary>
public class PackedHandleNativeArray<T> where T : struct
{
    private NativeArray<T> items;
    private PackedHandles handles;

    public PackedHandleNativeArray(Allocator allocator, int initialCapacity)
    {
        items = new NativeArray<T>(Math.Max(initialCapacity, 1), allocator);
        handles = new PackedHandles(items.Length);
    }

    public int Count => handles.count;

    public int Capacity => items.Length;

    public NativeArray<T> GetNativeArray()
    {
        return items;
    }
}

/// <summary>
/// Values packed densely (see PackedHandleArray) and found by key.
/// </summary>
public class PackedHandleDict<K, V>
{
    private PackedHandleArray<V> values;
    private System.Collections.Generic.Dictionary<K, int> keyToHandle = new System.Collections.Generic.Dictionary<K, int>();

    public PackedHandleDict(int initialCapacity)
    {
        values = new PackedHandleArray<V>(initialCapacity);
    }

    public int Count => values.Count;

    public Span<V> Values => values.Items;

    public void Add(K key, V value)
    {
        keyToHandle.Add(key, values.Allocate(value));
    }

    public bool Remove(K key)
    {
        if (!keyToHandle.TryGetValue(key, out int handle))
        {
            return false;
        }
        keyToHandle.Remove(key);
        values.Free(handle);
        return true;
    }
}

/// <summary>
/// The handle bookkeeping shared by the packed arrays: handle to index, index to handle, and the
/// handles that are free for reuse.
/// </summary>
internal struct PackedHandles
{
    public int count;
    public int[] handleToIdx;
    public int[] idxToHandle;
    private int[] freeHandles;
    private int freeCount;
    private int nextHandle;

    public PackedHandles(int capacity)
    {
        count = 0;
        handleToIdx = new int[capacity];
        idxToHandle = new int[capacity];
        freeHandles = new int[capacity];
        freeCount = 0;
        nextHandle = 0;
    }

    public void grow(int capacity)
    {
        Array.Resize(ref handleToIdx, capacity);
        Array.Resize(ref idxToHandle, capacity);
        Array.Resize(ref freeHandles, capacity);
    }

    /// <summary>
    /// Hands out a handle for the item just written at index count.
    /// </summary>
    public int allocate()
    {
        int handle = freeCount > 0 ? freeHandles[--freeCount] : nextHandle++;
        handleToIdx[handle] = count;
        idxToHandle[count] = handle;
        count++;
        return handle;
    }

    /// <summary>
    /// Frees a handle and returns the index whose item must be replaced by the one at lastIdx.
    /// </summary>
    public int free(int handle, out int lastIdx)
    {
        int idx = handleToIdx[handle];
        lastIdx = count - 1;
        int movedHandle = idxToHandle[lastIdx];
        idxToHandle[idx] = movedHandle;
        handleToIdx[movedHandle] = idx;
        handleToIdx[handle] = -1;
        freeHandles[freeCount++] = handle;
        count--;
        return idx;
    }
}
