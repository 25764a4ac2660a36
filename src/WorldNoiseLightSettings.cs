/*
 * Asset with a light intensity, a light color, and one ambient color used for all three ambient
 * slots.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WorldNoiseLightSettings", menuName = "FOUNDRY/World Noise/WorldNoiseLightSettings")]
public sealed class WorldNoiseLightSettings : ScriptableObject
{
	public float intensity;
	public Color lightColor = Color.white;
	public Color ambientColor = Color.white;
}
