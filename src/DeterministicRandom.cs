/*
 * Wraps a native seeded generator by handle: the constructor creates it, the finalizer destroys it
 * and the other methods forward to it.
 */
using System;
using System.Runtime.CompilerServices;

public class DeterministicRandom
{
	public DeterministicRandom(ulong seed)
	{
		deterministicRandomPtr = DeterministicRandomWrapper.DeterministicRandomWrapper_createRandomNumberGenerator(seed);
	}

	~DeterministicRandom()
	{
		DeterministicRandomWrapper.DeterministicRandomWrapper_destroyRandomNumberGenerator(deterministicRandomPtr);
	}

	public int range(int start, int end)
	{
		if (start == end)
		{
			return start;
		}
		else
		{
			if (end < start) // ensure start is less than end, swapping if required
			{
				int tempHolder = start;
				start = end;
				end = tempHolder;
			}

			// Both bounds are inclusive: range(5, 2) swaps to 2..5, takes next() truncated to int
			// modulo 4, folds negatives with Abs, and adds 2.
			return start + Math.Abs((int)this.next() % (end - start + 1));
		}
	}

	public ulong next()
	{
		return DeterministicRandomWrapper.DeterministicRandomWrapper_next(deterministicRandomPtr);
	}

	public void setSeed(ulong seed)
	{
		DeterministicRandomWrapper.DeterministicRandomWrapper_setSeed(deterministicRandomPtr, seed);
	}

	public IntPtr getNativePtr()
	{
		return deterministicRandomPtr;
	}

	private IntPtr deterministicRandomPtr;
}
