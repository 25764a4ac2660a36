/*
 * Abstract base for a collection of Unity assets. Subclasses draw an editor view, register assets
 * with optional overwriting, fill a list with assets of a requested type, and clean up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RENMETIX
{
    public abstract class AssetCollection
    {
        public abstract void drawEditor(EditorGUI gui);

        public abstract void registerAsset(UnityEngine.Object asset, bool enableAssetOverwriting);

        public abstract void getAllAssetsOfTypeSlow<RequestedType>(List<RequestedType> requestedAssets) where RequestedType : UnityEngine.Object, AssetManager.IAsset;

        public abstract void cleanup();
    }
}
