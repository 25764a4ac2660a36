/*
 * Buildable object that only carries a terrain block type.
 */
using UnityEngine;


public class TerrainPlaceholderGO : BuildableObjectGO {
    public TerrainBlockType tbt;
}
