/*
 * Component describing one placeable decor asset: its string identifier, inclusion flags exposed
 * through the AssetManager.IAsset methods, random Y rotation, maximum upscale as a string, and
 * terrain decor flags.
 */
using UnityEngine;
using System;
using RENMETIX;

[RemoveComponentOnPrefabWarmup]
public class WorldDecor : MonoBehaviour, AssetManager.IAsset, ISerializable
{
    public enum DecorType
    {
        Entity,
        Vegetation
    }

    public string identifier;

    [SerializeField] private bool includeIngame = true;
    [SerializeField] private bool includeInBuild = true;
    [SerializeField] private bool includeInDemo = true;

    public bool allowRandomRotationY = true;
    public string maxUpscale_str = "1";

    public TerrainBlockType.DecorFlags decorFlags;

    [NonSerialized]
    public ulong id;

    /// <summary>
    /// id is not serialized, so initId must run before id is read; it stores and returns the 64-bit
    /// hash of identifier.
    /// </summary>
    public ulong initId()
    {
        id = GameRoot.generateStringHash64(identifier);
        return id;
    }

    #region NonScripableAsset

    public void onLoad()
    {
    }

    public string getIdentifier()
    {
        return identifier;
    }

    public bool shouldIncludeInGame()
    {
        return includeIngame;
    }
    public bool shouldIncludeInBuild()
    {
        return includeInBuild;
    }
    public bool shouldIncludeInDemo()
    {
        return includeInDemo;
    }

    #endregion
}
