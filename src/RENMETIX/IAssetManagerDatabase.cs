/*
 * Loads an asset by path, with the type given either as a generic argument or as a runtime Type.
 */
namespace RENMETIX
{
    [NoStrip]
    public interface IAssetManagerDatabase
    {
        [NoStrip]
        UnityEngine.Object LoadAssetAtPath(string path, System.Type assetType);
        [NoStrip]
        T LoadAssetAtPath<T>(string path) where T : UnityEngine.Object;
    }
}
