using System;
using System.Collections.Generic;
using System.Reflection;

namespace RENMETIX
{
	/// <summary>
	/// Creates one of each AssemblyProcessor class and hands it every assembly that is loaded, the
	/// ones at start and the mods' assemblies registered later.
	/// </summary>
	public static class AssemblyProcessorManager
	{
		private static readonly Dictionary<Type, AssemblyProcessor> processors = new Dictionary<Type, AssemblyProcessor>();

		private static readonly List<Assembly> assemblies = new List<Assembly>();

		public static void Init()
		{
			processors.Clear();
			assemblies.Clear();

			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!isGameAssembly(assembly))
					continue;

				foreach (Type type in getTypes(assembly))
				{
					if (type != null && !type.IsAbstract && typeof(AssemblyProcessor).IsAssignableFrom(type))
					{
						processors[type] = (AssemblyProcessor)Activator.CreateInstance(type, true);
					}
				}
			}

			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				RegisterAssembly(assembly);
			}
		}

		/// <summary>
		/// Hands the assembly's types to every processor, once per assembly. Only the game's assembly
		/// and those built against it (the mods') can hold what the processors look for.
		/// </summary>
		public static void RegisterAssembly(Assembly assembly)
		{
			if (assemblies.Contains(assembly) || !isGameAssembly(assembly))
				return;

			assemblies.Add(assembly);
			Type[] types = getTypes(assembly);
			foreach (AssemblyProcessor processor in processors.Values)
			{
				processor.ProcessAssembly(assembly, types);
			}
		}

		public static T GetProcessor<T>() where T : AssemblyProcessor
		{
			processors.TryGetValue(typeof(T), out AssemblyProcessor processor);
			return (T)processor;
		}

		private static bool isGameAssembly(Assembly assembly)
		{
			Assembly gameAssembly = typeof(AssemblyProcessor).Assembly;
			if (assembly == gameAssembly)
				return true;

			foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
			{
				if (reference.Name == gameAssembly.GetName().Name)
					return true;
			}

			return false;
		}

		private static Type[] getTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return Array.FindAll(e.Types, t => t != null);
			}
		}
	}
}
