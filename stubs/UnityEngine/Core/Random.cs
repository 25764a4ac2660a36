// Stand-in for the engine's UnityEngine.Random: a seeded generator giving real random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random();


		public static float value => (float)s_Random.NextDouble();

		/// <summary>A float in [minInclusive, maxInclusive].</summary>
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * (float)s_Random.NextDouble();

		/// <summary>An int in [minInclusive, maxExclusive); min when the range is empty.</summary>
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (maxExclusive <= minInclusive) return minInclusive;
			return s_Random.Next(minInclusive, maxExclusive);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * Mathf.PI * 2f;
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}
	}
}
