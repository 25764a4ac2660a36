/*
 * Contract with a single parameterless hook, customUpdate, that returns nothing.
 */
namespace RENMETIX
{
    public interface IModEntityBenchmarkInterface
    {
        void customUpdate();
    }
}
