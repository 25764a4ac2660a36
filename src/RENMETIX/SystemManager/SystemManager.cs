using System;
using System.Collections.Generic;
using System.Reflection;

namespace RENMETIX
{
	/// <summary>
	/// Holds the systems of one world in the order they were added. Adding a system joins its
	/// [EventHandler] methods to the world's events, so the systems receive each event, like
	/// OnUpdate and OnLateUpdate each frame, in the order they were registered.
	/// </summary>
	public partial class SystemManager
	{
		/// <summary>
		/// Base class of every system. A system gets the world it was added to, and receives events
		/// through its methods marked with [EventHandler], which take the event as their one parameter.
		/// </summary>
		public abstract class System
		{
			public World World { get; private set; }

			protected SystemManager systemManager { get; private set; }

			internal void attach(SystemManager manager)
			{
				systemManager = manager;
				World = manager?.World;
			}

			public virtual void OnAddedToWorld() { }

			public virtual void OnRemovedFromWorld() { }

			public virtual void DrawEditor(EditorGUI gui) { }
		}

		/// <summary>
		/// Marks a method of a system that receives the event type of its one parameter.
		/// </summary>
		[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
		public sealed class EventHandlerAttribute : Attribute
		{
		}

		private readonly List<System> m_systems = new List<System>();

		private readonly Dictionary<Type, System> m_systemsByType = new Dictionary<Type, System>();

		public World World { get; private set; }

		public SystemManager(World world)
		{
			World = world;
		}

		/// <summary>
		/// Adds the system at the end of the update order, joins its event handlers and tells it and
		/// the other systems that it was added.
		/// </summary>
		public void Add<T>(T system) where T : System
		{
			m_systemsByType[typeof(T)] = system;
			add(system);
		}

		private void add(System system)
		{
			m_systems.Add(system);
			m_systemsByType[system.GetType()] = system;

			system.attach(this);
			World.Events.Subscribe(system);
			system.OnAddedToWorld();
			World.Events.Trigger(new OnSystemAddedToWorld { system = system });
		}

		/// <summary>
		/// Creates and adds every system class, in any loaded assembly, that carries the attribute
		/// and is not in the world yet.
		/// </summary>
		public void AddSystemsWithAttribute<TAttribute>() where TAttribute : Attribute
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}

				foreach (Type type in types)
				{
					if (type == null || type.IsAbstract || !typeof(System).IsAssignableFrom(type) || m_systemsByType.ContainsKey(type))
						continue;

					if (!type.IsDefined(typeof(TAttribute), false))
						continue;

					add((System)Activator.CreateInstance(type, true));
				}
			}
		}

		/// <summary>
		/// Returns the system registered under the type, or a registered system derived from it, or
		/// null.
		/// </summary>
		public T Get<T>() where T : System
		{
			if (m_systemsByType.TryGetValue(typeof(T), out System system))
				return (T)system;

			foreach (System s in m_systems)
			{
				if (s is T found)
					return found;
			}

			return null;
		}

		/// <summary>
		/// Called once the setup has added its systems; tells every system so they can link up.
		/// </summary>
		public void PostProcess()
		{
			World.Events.Trigger(new OnSystemManagerPostProcess());
		}

		/// <summary>
		/// Draws the editor of each system whose type name contains the filter (case ignored), each
		/// under its own tree node.
		/// </summary>
		public void DrawEditors(string filter, EditorGUI gui)
		{
			foreach (System system in m_systems)
			{
				string name = system.GetType().Name;
				if (!string.IsNullOrEmpty(filter) && name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0)
					continue;

				gui.TreeNode(name, () => system.DrawEditor(gui));
			}
		}

		/// <summary>
		/// Removes every system, the last added first, and cuts their event handlers off.
		/// </summary>
		public void RemoveAll()
		{
			for (int i = m_systems.Count - 1; i >= 0; --i)
			{
				System system = m_systems[i];
				system.OnRemovedFromWorld();
				World.Events.Unsubscribe(system);
				system.attach(null);
			}

			m_systems.Clear();
			m_systemsByType.Clear();
		}
	}
}
