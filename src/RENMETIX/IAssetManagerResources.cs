/*
 * Contract for loading an object by path, typed either generically or by a runtime Type.
 */
namespace RENMETIX
{
    public interface IAssetManagerResources
    {
        T Load<T>(string path) where T : UnityEngine.Object;
        UnityEngine.Object Load(string path, System.Type resourceType);
    }
}
