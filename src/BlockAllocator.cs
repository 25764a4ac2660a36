using System;
using System.Collections.Generic;


/// <summary>
/// The purpose of the Allocator is to provide blocks of a given size and to recycle them when the user is done
/// The blocks tyically contain only integer and float values so there is no initialization required before they are reused
/// If allocating and freeing blocks turns out to be a bottleneck, it would be possible to write a lock-free thread-safe version.
/// </summary>
public sealed class BlockAllocator<T>
{
    public struct BlockDetails
    {
        public Int32 blockSize;
        public Int32 numberOfPreallocatedBlocks;
    }

    struct Allocator
    {
        public Int32 blockSize;
        /// <summary>
        /// Since Allocator is a struct, the copies made by foreach share the same list reference,
        /// so the pools still work.
        /// </summary>
        List<T[]> freeBlocks;

        public Allocator(Int32 blockSize, Int32 numberOfPreallocatedBlocks)
        {
            this.blockSize = blockSize;
            freeBlocks = new List<T[]>();

            for(Int32 i=0; i<numberOfPreallocatedBlocks; ++i)
            {
                freeBlocks.Add(new T[blockSize]);
            }
        }

        public T[] allocate()
        {
            // Each pool's list is locked for itself. When the pool is empty, a new block is
            // created outside the lock.
            lock (freeBlocks)
            {
                if (freeBlocks.Count > 0)
                {
                    T[] block = freeBlocks[freeBlocks.Count-1];
                    freeBlocks.RemoveAt(freeBlocks.Count-1);
                    return block;
                }
            }
            return new T[blockSize];
        }

        public void free(T[] block)
        {
            lock(freeBlocks)
            {
                freeBlocks.Add(block);
            }
        }
    }

    Allocator[] allocators;


    /// <summary>
    /// The constructor needs an array of details describing the stock arrays to preallocate
    /// </summary>
    public BlockAllocator(BlockDetails[] blockDetails)
    {
        // Sorted by size in ascending order, so the first pool that fits is the smallest one that
        // fits.
        Array.Sort(blockDetails, (a,b) => { return a.blockSize - b.blockSize; });

        allocators = new Allocator[blockDetails.Length];
        for(int i=0; i<blockDetails.Length; ++i)
        {
            allocators[i] = new Allocator(blockDetails[i].blockSize, blockDetails[i].numberOfPreallocatedBlocks);
        }
    }

    /// <summary>
    /// Given the size we need to pick the stock collection with the closest size
    /// </summary>
    public T[] allocate(Int32 size)
    {
        foreach (Allocator alloc in allocators)
        {
            // For example, with pools of 16 and 64, asking for 20 gives a 64 block. Anything above
            // the largest pool size throws an exception.
            if (alloc.blockSize >= size)
            {
                return alloc.allocate();
            }
        }

        throw new Exception(string.Format("Could not find allocator for size:{0}", size));
    }

    /// <summary>
    /// Given the collection we pick the stock collection with the closest size and return the block back to the pool (no initialization needed)
    /// </summary>
    public void free(T[] block)
    {
        // The block goes to the smallest pool that can hold its length. A block of any other
        // length is also accepted into a pool of a larger size.
        Int32 size = block.Length;
        foreach (Allocator alloc in allocators)
        {
            if (alloc.blockSize >= size)
            {
                alloc.free(block);
                return;
            }
        }

        throw new Exception(string.Format("Could not find allocator for size:{0}", size));
    }
}
