// Stand-in for Unity.Mathematics' float3: a vector of three floats, computed for real.
namespace Unity.Mathematics
{
	public struct float3
	{
		public float x;
		public float y;
		public float z;

		public static readonly float3 zero;
	}
}
