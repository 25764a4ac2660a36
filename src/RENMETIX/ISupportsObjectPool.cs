/*
 * Declares a single reset method for types that claim object-pool support.
 */
namespace RENMETIX
{
    public interface ISupportsObjectPool
    {
        void reset();
    }
}
