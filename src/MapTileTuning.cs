/*
 * Editor-created asset holding the colours and line widths for map tile grids, fog of war, scan
 * outlines, and unscanned or unknown-resource tiles.
 */
using UnityEngine;


[CreateAssetMenu( fileName = "MapTileTuning", menuName = "FOUNDRY/Tuning/MapTileTuning" )]
internal sealed class MapTileTuning : ScriptableObject
{
    public Color gridColor;
    public Color gridColor_inFogOfWar;
    public Color gridColor_scanOutline;
    public Color gridColor_unknownResources;
    public float gridWidth;
    public float largeGridWidth;

    public Color unscannedTileColor;
    public Color unknownResourcesTileColor;
}
