/*
 * Asset holding default translucency shader values. TranslucencySystem loads it and adds the two
 * offsets to the shadow distance.
 */
using UnityEngine;

[CreateAssetMenu(fileName = nameof(TranslucencyTuning), menuName = "FOUNDRY/Tuning/" + nameof(TranslucencyTuning))]
public class TranslucencyTuning : ScriptableObject
{
    public float normalDistortion = 0.153f;
    public float scatteringFalloff = 1.0f;
    public float direct = 0.481f;
    public float ambient = 0.033f;
    public float shadow = 1.0f;
    public float shadowFadeStartOffset = 10.0f;
    public float shadowFadeEndOffset = 10.0f;
}
