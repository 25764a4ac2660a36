/*
 * Asset holding the dither pattern and the three debug values that the dithering system uploads to
 * shaders.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DitheringTuning", menuName = "FOUNDRY/Tuning/DitheringTuning")]
public class DitheringTuning : ScriptableObject
{
	public Texture2D ditherPattern;

	public float debugDitherAmount;
	public float debugDitherFadeDistance;
	public float debugDitherFadeRange;
}
