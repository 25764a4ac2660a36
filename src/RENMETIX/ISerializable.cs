namespace RENMETIX
{
	/// <summary>
	/// Marks a class whose fields the engine serializes into its asset, as every asset's
	/// (AssetManager.IAsset).
	/// </summary>
	public interface ISerializable
	{
	}
}
