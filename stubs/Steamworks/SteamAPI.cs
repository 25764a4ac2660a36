// Stand-in for the Steamworks API entry points and callback dispatch: callbacks queue up and are raised by SteamAPI.RunCallbacks / GameServer.RunCallbacks.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		public static bool Init()
		{
			CallbackDispatcher.IsInitialized = true;
			return true;
		}

		public static void Shutdown()
		{
		}

		public static void RunCallbacks()
		{
			CallbackDispatcher.Run(false);
		}
	}

	public static class GameServer
	{
		public static bool Init(uint unIP, ushort usGamePort, ushort usQueryPort, EServerMode eServerMode, string pchVersionString)
		{
			CallbackDispatcher.IsInitialized = true;
			return true;
		}

		public static void Shutdown()
		{
			SteamGameServer.LogOff();
		}

		public static void RunCallbacks()
		{
			CallbackDispatcher.Run(true);
		}
	}

	/// <summary>
	/// Two queues, one for the user and one for the game server; any thread may post, the RunCallbacks
	/// of the matching side raises them on its own thread.
	/// </summary>
	public static class CallbackDispatcher
	{
		public static bool IsInitialized { get; internal set; }

		static readonly ConcurrentQueue<Action> s_userQueue = new ConcurrentQueue<Action>();
		static readonly ConcurrentQueue<Action> s_serverQueue = new ConcurrentQueue<Action>();
		static long s_lastAPICall;

		internal static void Post<T>(T data, bool gameServer, Callback<T> target = null)
		{
			(gameServer ? s_serverQueue : s_userQueue).Enqueue(() => Callback<T>.Raise(data, gameServer, target));
		}

		internal static void Post(Action action, bool gameServer)
		{
			(gameServer ? s_serverQueue : s_userQueue).Enqueue(action);
		}

		/// <summary>
		/// Starts an asynchronous call whose result reaches the CallResult set to the returned handle,
		/// and every Callback of the type.
		/// </summary>
		internal static SteamAPICall_t PostCallResult<T>(T data, bool gameServer = false)
		{
			SteamAPICall_t call = new SteamAPICall_t((ulong)System.Threading.Interlocked.Increment(ref s_lastAPICall));
			(gameServer ? s_serverQueue : s_userQueue).Enqueue(() => {
				CallResult<T>.Complete(call, data);
				Callback<T>.Raise(data, gameServer);
			});
			return call;
		}

		// Only what was queued when the run started is raised, so a callback that posts again is
		// answered on the next run.
		internal static void Run(bool gameServer)
		{
			ConcurrentQueue<Action> queue = gameServer ? s_serverQueue : s_userQueue;
			for (int n = queue.Count; n > 0 && queue.TryDequeue(out Action action); n--)
				action();
		}
	}

	public sealed class Callback<T> : IDisposable
	{
		public delegate void DispatchDelegate(T param);

		static readonly List<Callback<T>> s_registered = new List<Callback<T>>();

		DispatchDelegate m_Func;
		bool m_bGameServer;

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func, false);
		}

		public static Callback<T> CreateGameServer(DispatchDelegate func)
		{
			return new Callback<T>(func, true);
		}

		Callback(DispatchDelegate func, bool bGameServer)
		{
			m_Func = func;
			m_bGameServer = bGameServer;
			lock (s_registered)
				s_registered.Add(this);
		}

		public void Dispose()
		{
			lock (s_registered)
				s_registered.Remove(this);
		}

		/// <summary>
		/// Raised on the target alone while it is registered, else on every callback of the side.
		/// </summary>
		internal static void Raise(T data, bool gameServer, Callback<T> target = null)
		{
			Callback<T>[] targets;
			lock (s_registered)
				targets = target != null && s_registered.Contains(target) ? new[] { target } : s_registered.ToArray();
			foreach (Callback<T> cb in targets)
			{
				if (cb.m_bGameServer == gameServer)
					cb.m_Func(data);
			}
		}

		internal static Callback<T> Newest(bool gameServer)
		{
			lock (s_registered)
				return s_registered.FindLast(cb => cb.m_bGameServer == gameServer);
		}
	}

	public sealed class CallResult<T> : IDisposable
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		static readonly List<CallResult<T>> s_active = new List<CallResult<T>>();

		APIDispatchDelegate m_Func;
		SteamAPICall_t m_hAPICall = SteamAPICall_t.Invalid;

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			return new CallResult<T>(func);
		}

		CallResult(APIDispatchDelegate func)
		{
			m_Func = func;
		}

		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null)
				m_Func = func;
			m_hAPICall = hAPICall;
			lock (s_active)
			{
				if (!s_active.Contains(this))
					s_active.Add(this);
			}
		}

		public bool IsActive()
		{
			return m_hAPICall != SteamAPICall_t.Invalid;
		}

		void Cancel()
		{
			m_hAPICall = SteamAPICall_t.Invalid;
			lock (s_active)
				s_active.Remove(this);
		}

		public void Dispose()
		{
			Cancel();
		}

		internal static void Complete(SteamAPICall_t call, T data)
		{
			CallResult<T>[] targets;
			lock (s_active)
				targets = s_active.FindAll(cr => cr.m_hAPICall == call).ToArray();
			foreach (CallResult<T> cr in targets)
			{
				cr.Cancel();
				cr.m_Func?.Invoke(data, false);
			}
		}
	}
}
