/*
 * Scan display data for an ore patch: position, color, sprite, meshes and terrain type bytes.
 */
using UnityEngine;

internal struct OrePatchScanInfo
{
    public Vector3 position;

    public Color displayColor;

    public Sprite displaySprite;

    public Mesh[] meshes;

    public byte[] terrainTypes;
}
