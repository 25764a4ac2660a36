/*
 * Asset values for DecorRenderingSystem: base draw distance, increase per setting step, and
 * fade-out range.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DecorRenderingTuning", menuName = "FOUNDRY/Tuning/DecorRenderingTuning")]
public class DecorRenderingTuning : ScriptableObject
{
	public int viewDistanceAddedPerSettingIncrement = 20;
	public int minimumViewDistance = 120;
	public float fadeOutRange = 5f;
}
