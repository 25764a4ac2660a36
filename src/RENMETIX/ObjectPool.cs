/*
 * Keeps a stack of pre-created objects in objectArray, with objectCount as the top. getObject pops
 * from the end, and when the stack is empty it grows the array by allocStep new objects first.
 * returnObject resets an object and pushes it back. When thread-safe getting or inserting is
 * requested, those operations hold GameRoot's unmanaged spinlock 0 around the array update.
 */
using System;
using System.Threading;

namespace RENMETIX
{
	public class ObjectPool<T> where T : class, ISupportsObjectPool, new()
	{
		/// <summary>
		/// Slots from objectCount upward are null or stale; slots below it hold free objects.
		/// </summary>
		private T[] objectArray;

		private int objectCount;

		private int initialSize;

		private int allocStep;

		private bool threadSafeGet;

		private bool threadSafeInsert;

		private SpinLock sl;

		/// <summary>
		/// Creates initialSize objects up front, so the pool starts full.
		/// </summary>
		public ObjectPool(int initialSize, int allocStep, bool threadSafeGet = false, bool threadSafeInsert = false)
		{
			this.initialSize = initialSize;
			this.allocStep = allocStep;

			this.objectArray = new T[initialSize];
			this.objectCount = initialSize;

			this.threadSafeGet = threadSafeGet;
			this.threadSafeInsert = threadSafeInsert;

			if (threadSafeGet || threadSafeInsert)
			{
				sl = new SpinLock(false);
			}

			for (int i = 0; i < initialSize; ++i)
			{
				objectArray[i] = new T();
			}
		}

		public T getObject()
		{
			if (threadSafeGet)
			{
				GameRoot.unmanagedSpinlock_acquire(0);
			}

			if (this.objectCount == 0)
			{
				// Only reached with an empty stack, so the new objects fill the bottom slots. For
				// example, with initialSize 4 and allocStep 2, the fifth get resizes the array to
				// 6, fills slots 0 and 1, and hands out slot 1.
				Array.Resize(ref this.objectArray, this.objectArray.Length + this.allocStep);

				for (int i = 0; i < this.allocStep; i++)
				{
					this.objectArray[i] = new T();
					this.objectCount++;
				}
			}

			// The handed-out slot is cleared so the pool keeps no reference to an object in use.
			T t = this.objectArray[this.objectCount - 1];
			this.objectArray[this.objectCount - 1] = null;
			this.objectCount--;

			if (threadSafeGet)
			{
				GameRoot.unmanagedSpinlock_release(0);
			}

			return t;
		}

		public void returnObject(T obj)
		{
			// reset runs before the lock is taken.
			obj.reset();

			if (threadSafeInsert)
			{
				GameRoot.unmanagedSpinlock_acquire(0);
			}

			// Array capacity equals the number of objects ever created, so returning more objects
			// than were handed out writes past the end and throws IndexOutOfRangeException.
			this.objectArray[this.objectCount] = obj;
			this.objectCount++;

			if (threadSafeInsert)
			{
				GameRoot.unmanagedSpinlock_release(0);
			}
		}
	}
}
