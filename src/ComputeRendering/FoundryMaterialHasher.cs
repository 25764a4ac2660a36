/*
 * Builds one shared MaterialHasher that registers three instanced material property names, and
 * returns that same instance on every call.
 */
namespace ComputeRendering
{
	public static class FoundryMaterialHasher
	{
		private static MaterialHasher hasher;

		static FoundryMaterialHasher()
		{
			hasher = new MaterialHasher();
			hasher
				.AddMaterialInstancedProperty(VisualVariations.HSV_NAME)
				.AddMaterialInstancedProperty("_TestParam")
				.AddMaterialInstancedProperty("_TintColor");
		}

		public static MaterialHasher GetInstance()
		{
			return hasher;
		}
	}
}
