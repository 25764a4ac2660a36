using System;
using System.Reflection;

namespace RENMETIX
{
	/// <summary>
	/// Looks through the types of each assembly the game loads, its own and the mods', to collect
	/// what it needs. AssemblyProcessorManager creates one of each.
	/// </summary>
	public abstract class AssemblyProcessor
	{
		public abstract void ProcessAssembly(Assembly assembly, Type[] types);
	}
}
