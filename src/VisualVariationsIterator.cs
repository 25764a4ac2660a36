using System.Collections.Generic;
using UnityEngine;

public sealed class VisualVariationsIterator 
{
    /// <summary>
    /// Entry 0 always leaves every material at zero HSV, so indices 1 and up match the component's
    /// variations list at index minus one.
    /// </summary>
    public VisualVariationsIterator(GameObject go)
    {
        if (go.TryGetComponent(out VisualVariations variationsComponent))
        {
            List<VisualVariations.HueVariation> defaultHueVariations = new List<VisualVariations.HueVariation>();
            HashSet<Material> knownMaterials = new HashSet<Material>();

            foreach (var variation in variationsComponent.variations)
            {
                // Iterate over every variation here to add every unique hue variation we've ever encountered so we know how all the variations we need to account for.
                // This will be used as a template to create a variation that does not need to be applied at all, where all materials keep all their original hue/saturation/value.
                foreach (var hueVariation in variation.hueVariations)
                {
                    if (!knownMaterials.Contains(hueVariation.material))
                    {
                        VisualVariations.HueVariation defaultHueVariation = new VisualVariations.HueVariation();
                        defaultHueVariation.material = hueVariation.material;
                        defaultHueVariation.meshRenderer = hueVariation.meshRenderer;
                        defaultHueVariation.hue = 0f;       // With these values set to 0, we don't need to change the material.
                        defaultHueVariation.saturation = 0f;
                        defaultHueVariation.value = 0f;

                        defaultHueVariations.Add(defaultHueVariation);
                        knownMaterials.Add(hueVariation.material);
                    }
                }
            }

            // Add variation that doesn't need to be applied at all.
            variationEntries.Add(createVariation(defaultHueVariations));
            // Add all variations found in the GameObject.
            foreach (var variation in variationsComponent.variations)
            {
                VariationEntry entry = createVariation(defaultHueVariations);
                foreach (var hueVariation in variation.hueVariations)
                {
                    // Each material slot is replaced by that variation's setting; materials it
                    // does not mention stay at zero.
                    for (int i = 0; i < entry.hueVariations.Count; ++i)
                    {
                        if (entry.hueVariations[i].material == hueVariation.material)
                        {
                            entry.hueVariations[i] = hueVariation;
                        }
                    }
                }
                variationEntries.Add(entry);
            }
        }
        else
        {
            // No variations at all, use a default hue variation that does not need to be applied.
            VariationEntry entry = new VariationEntry();
            // With no component there is one entry that applies nothing, so getNumVariations is
            // never 0.
            entry.hueVariations = new List<VisualVariations.HueVariation>();
            variationEntries.Add(entry);
        }
    }

    public int getNumVariations()
    {
        return variationEntries.Count;
    }

    public void applyVariation(int variationIdx)
    {
        variationEntries[variationIdx].apply();
    }

    private VariationEntry createVariation(List<VisualVariations.HueVariation> baseVariations)
    {
        VariationEntry entry;
        entry.hueVariations = new List<VisualVariations.HueVariation>();

        foreach (var variation in baseVariations)
        {
            entry.hueVariations.Add(variation);
        }

        return entry;
    }

    private struct VariationEntry
    {
        public List<VisualVariations.HueVariation> hueVariations;

        /// <summary>
        /// Writes the HSV vector into the shared material itself, so every user of that material is
        /// affected.
        /// </summary>
        public void apply()
        {
            foreach (var hueVariation in hueVariations)
            {
                hueVariation.applyToMaterial(hueVariation.material);
            }
        }

    }

    List<VariationEntry> variationEntries = new List<VariationEntry>();
}
