// Stand-in for the engine's UnityEngine.Assertions: the namespace that the files name; none of its checks is called.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
