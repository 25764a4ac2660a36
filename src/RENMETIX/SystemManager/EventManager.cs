using System;
using System.Collections.Generic;
using System.Reflection;

namespace RENMETIX
{
	/// <summary>
	/// The events of one world: one dispatcher per event type, holding the [EventHandler] methods of
	/// the systems in the order the systems were added. An event that is queued while another event
	/// is being handed out waits until that dispatch has finished.
	/// </summary>
	public class EventManager
	{
		private readonly Dictionary<Type, ISystemEventDispatcher> m_dispatchers = new Dictionary<Type, ISystemEventDispatcher>();

		private readonly Queue<Action> m_queuedEvents = new Queue<Action>();

		private int m_dispatchDepth;

		private bool m_isDispatchingQueue;

		/// <summary>
		/// Hands the event to every handler of its type. triggerInstantly false queues it when
		/// another event is being handed out at the moment.
		/// </summary>
		public void Trigger<T>(T evt, bool triggerInstantly = true) where T : IEvent
		{
			GetEventDispatcher<T>().Trigger(evt, queueEvent: !triggerInstantly);
		}

		public SystemEventDispatcher<T> GetEventDispatcher<T>() where T : IEvent
		{
			return (SystemEventDispatcher<T>)getEventDispatcher(typeof(T));
		}

		/// <summary>
		/// Every dispatcher made so far, by event type: those of the types some system handles, and
		/// those asked for.
		/// </summary>
		public Dictionary<Type, ISystemEventDispatcher> GetAllEventDispatchers()
		{
			return m_dispatchers;
		}

		private ISystemEventDispatcher getEventDispatcher(Type eventType)
		{
			if (!m_dispatchers.TryGetValue(eventType, out ISystemEventDispatcher dispatcher))
			{
				dispatcher = (ISystemEventDispatcher)Activator.CreateInstance(typeof(SystemEventDispatcher<>).MakeGenericType(eventType), this);
				m_dispatchers.Add(eventType, dispatcher);
			}

			return dispatcher;
		}

		/// <summary>
		/// Joins each method of the system (and of its base classes) marked [EventHandler] to the
		/// dispatcher of its parameter's type.
		/// </summary>
		internal void Subscribe(SystemManager.System system)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type type = system.GetType(); type != typeof(SystemManager.System); type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(flags))
				{
					if (!method.IsDefined(typeof(SystemManager.EventHandlerAttribute), false))
						continue;

					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length != 1)
						throw new ArgumentException("Event handler " + type.Name + "." + method.Name + " must take exactly one event.");

					getEventDispatcher(parameters[0].ParameterType).AddHandler(system, method);
				}
			}
		}

		internal void Unsubscribe(SystemManager.System system)
		{
			foreach (ISystemEventDispatcher dispatcher in m_dispatchers.Values)
			{
				dispatcher.RemoveHandlers(system);
			}
		}

		internal bool IsDispatching => m_dispatchDepth > 0;

		internal void BeginDispatch()
		{
			++m_dispatchDepth;
		}

		/// <summary>
		/// Once the outermost dispatch is over, the events queued meanwhile are handed out in order.
		/// </summary>
		internal void EndDispatch()
		{
			--m_dispatchDepth;
			if (m_dispatchDepth > 0 || m_isDispatchingQueue)
				return;

			m_isDispatchingQueue = true;
			try
			{
				while (m_queuedEvents.Count > 0)
				{
					m_queuedEvents.Dequeue()();
				}
			}
			finally
			{
				m_isDispatchingQueue = false;
			}
		}

		internal void Enqueue(Action dispatch)
		{
			m_queuedEvents.Enqueue(dispatch);
		}
	}
}
