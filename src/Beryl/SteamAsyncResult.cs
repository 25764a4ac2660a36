/*
 * Implements IAsyncResult with externally read-only completion state and wait handle;
 * CompletedSynchronously simply mirrors IsCompleted.
 */
using System;
using System.Threading;

namespace Beryl
{
	public class SteamAsyncResult : IAsyncResult
	{
		private bool m_IsCompleted;

		private WaitHandle m_AsyncWaitHandle;

		public object AsyncState { get; set; }

		public bool IsCompleted => m_IsCompleted;

		public WaitHandle AsyncWaitHandle => m_AsyncWaitHandle;

		public bool CompletedSynchronously => IsCompleted;
	}
}
