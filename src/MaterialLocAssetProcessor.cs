/*
 * Declares an AssetProcessor subclass that adds no members of its own.
 */
using RENMETIX;
using UnityEngine;

public class MaterialLocAssetProcessor : AssetProcessor
{
}
