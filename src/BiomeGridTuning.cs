/*
 * Settings asset for the biome grid editor: colors for unpainted cells and grid lines, and the
 * grid size.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BiomeGridTuning", menuName = "FOUNDRY/Tuning/BiomeGridTuning")]
public sealed class BiomeGridTuning : ScriptableObject
{
    public Color missingBiomeColor;
    public Color gridLineColor;
    public int gridSize;

    private void ToggleEditor()
    {
        BiomeGridEditor.toggleEditor();
    }
}
