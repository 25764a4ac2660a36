/*
 * Serialized hue, saturation and value overrides per material, grouped into variations, plus a
 * static hash that picks a variation index from a world position.
 */
using System.Collections.Generic;
using UnityEngine;

[RemoveComponentOnPrefabWarmup]
public sealed class VisualVariations : MonoBehaviour 
{
    public static int getVisualVariationForPos(Vector3 pos, int variationCount)
    {
        // Weights each axis, takes the remainder by the count and makes it positive, giving 0 to
        // count - 1. Example: position (1, 0, 0) with 4 variations gives 3600013 % 4 = 1.
        return (int)Mathf.Abs((pos.x*3600013.0f + pos.y*7601929.0f + pos.z*5601383.0f) % variationCount);
    }

    public static string HSV_NAME = "_HSV";
    public static int HSV_ID = Shader.PropertyToID(HSV_NAME);

    [System.Serializable]
    public sealed class Variation
    {
        public List<HueVariation> hueVariations = new List<HueVariation>();
    }

    [System.Serializable]
    public sealed class HueVariation
    {
        public Material material;
        public MeshRenderer meshRenderer;
        public float hue;
        public float saturation;
        public float value;

        public void applyToMaterial(Material material)
        {
            // value is scaled by 0.1 before reaching the shader; the fourth component is always 0.
            material.SetVector(HSV_ID, new Vector4(hue, saturation, value*0.1f, 0.0f));
        }
    }

    public List<Variation> variations = new List<Variation>();
}
