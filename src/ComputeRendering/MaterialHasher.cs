using System.Collections.Generic;

namespace ComputeRendering
{
	/// <summary>
	/// Knows which material properties vary per instance. Prototype templates read them from each
	/// material, so materials that differ only in these properties can share one batch.
	/// </summary>
	public sealed class MaterialHasher
	{
		private readonly List<string> instancedPropertyNames = new List<string>();

		public MaterialHasher AddMaterialInstancedProperty(string propertyName)
		{
			instancedPropertyNames.Add(propertyName);
			return this;
		}

		public IReadOnlyList<string> InstancedPropertyNames => instancedPropertyNames;
	}
}
