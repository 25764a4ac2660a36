using System;
using System.Collections.Generic;
using System.Reflection;

namespace RENMETIX
{
	/// <summary>
	/// The handlers of one event type, as the world's events keep them.
	/// </summary>
	public interface ISystemEventDispatcher
	{
		void AddHandler(SystemManager.System system, MethodInfo method);

		void RemoveHandlers(SystemManager.System system);
	}

	/// <summary>
	/// Hands events of type T to the [EventHandler] methods that take them, in the order their
	/// systems were added. A caller that raises one event type often keeps its dispatcher.
	/// </summary>
	public sealed class SystemEventDispatcher<T> : ISystemEventDispatcher where T : IEvent
	{
		private readonly struct Handler
		{
			public readonly SystemManager.System system;

			public readonly Action<T> callback;

			public Handler(SystemManager.System system, Action<T> callback)
			{
				this.system = system;
				this.callback = callback;
			}
		}

		private readonly EventManager m_eventManager;

		/// <summary>
		/// Replaced, never changed in place, so handlers added or removed during a dispatch take
		/// effect from the next one.
		/// </summary>
		private Handler[] m_handlers = Array.Empty<Handler>();

		public SystemEventDispatcher(EventManager eventManager)
		{
			m_eventManager = eventManager;
		}

		/// <summary>
		/// Hands the event out right away; queueEvent true lets it wait while another event is
		/// being handed out.
		/// </summary>
		public void Trigger(T evt, bool queueEvent = false)
		{
			if (queueEvent && m_eventManager.IsDispatching)
			{
				m_eventManager.Enqueue(() => dispatch(evt));
				return;
			}

			dispatch(evt);
		}

		private void dispatch(T evt)
		{
			Handler[] handlers = m_handlers;
			m_eventManager.BeginDispatch();
			try
			{
				for (int i = 0; i < handlers.Length; ++i)
				{
					handlers[i].callback(evt);
				}
			}
			finally
			{
				m_eventManager.EndDispatch();
			}
		}

		public void AddHandler(SystemManager.System system, MethodInfo method)
		{
			var handlers = new List<Handler>(m_handlers);
			handlers.Add(new Handler(system, (Action<T>)method.CreateDelegate(typeof(Action<T>), system)));
			m_handlers = handlers.ToArray();
		}

		public void RemoveHandlers(SystemManager.System system)
		{
			m_handlers = Array.FindAll(m_handlers, h => h.system != system);
		}
	}
}
