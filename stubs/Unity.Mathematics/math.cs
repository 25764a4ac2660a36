// Stand-in for Unity.Mathematics' math functions that the scripts call, computed for real.
using System;

namespace Unity.Mathematics
{
	public static class math
	{
		public static float distance(float3 x, float3 y)
		{
			float dx = y.x - x.x;
			float dy = y.y - x.y;
			float dz = y.z - x.z;
			return MathF.Sqrt(dx * dx + dy * dy + dz * dz);
		}
	}
}
