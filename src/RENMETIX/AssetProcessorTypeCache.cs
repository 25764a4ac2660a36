/*
 * Collects every non-abstract type assignable to AssetProcessor from each assembly passed to
 * ProcessAssembly, appending to one list that GetAssetProcessorTypes hands out directly.
 */
using RENMETIX;

using System;
using System.Collections.Generic;
using System.Reflection;

namespace RENMETIX
{
	[NoStrip]
	public class AssetProcessorTypeCache : AssemblyProcessor
	{
		private List<Type> assetProcessorTypes = new List<Type>();

		public List<Type> GetAssetProcessorTypes()
		{
			return assetProcessorTypes;
		}

		public override void ProcessAssembly(Assembly assembly, Type[] types)
		{
			foreach (Type type in types)
			{
				// IsAssignableFrom also matches AssetProcessor itself. An assembly processed twice
				// adds its types twice, because nothing checks for duplicates.
				if (typeof(AssetProcessor).IsAssignableFrom(type) && !type.IsAbstract)
				{
					assetProcessorTypes.Add(type);
				}
			}
		}
	}
}
