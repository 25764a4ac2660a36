/*
 * Lets the benchmark system update behaviours through an interface call instead of Unity's Update.
 */
namespace RENMETIX
{
	public interface IModEntityBenchmarkInterface
	{
		void customUpdate();
	}
}
