/*
 * Asset holding fog parameters, which the world-noise test system copies into RenderSettings on
 * every late update.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WorldNoiseFogSettings", menuName = "FOUNDRY/World Noise/WorldNoiseFogSettings")]
public sealed class WorldNoiseFogSettings : ScriptableObject
{
	public float start;
	public float end;
	public Color color = Color.white; // default color
	public float density = 0.03f;
	public FogMode fogMode = FogMode.Linear;
}
