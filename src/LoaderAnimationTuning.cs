/*
 * Tuning asset for the loader animation: tick counts for fading and looping, a draw distance and a
 * scroll speed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LoaderAnimationTuning", menuName = "FOUNDRY/Tuning/LoaderAnimationTuning")]
public sealed class LoaderAnimationTuning : ScriptableObject {
    public ulong fadeTickCount;

    public ulong loopTickCount;

    public float maxEffectDrawDistance;

    public float teleportSpeed;
}
