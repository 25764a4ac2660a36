using UnityEngine;

public static class VisualSMHelpers
{
    /// <summary>
    /// Returns null when the prefab has an Animator, so callers must handle the case of having no
    /// state machine.
    /// </summary>
    public static VisualSM CreateDefaultSM(GameObject prefab, bool destroyMeshFilters = true)
    {
        // Create a default VisualSM for the prefab. Mostly intended for prefabs which don't depend on any dynamic state to know how to render.
        // If there's a animator which may depend on dynamic state, we don't know how to create the visual state machine.
        if (prefab.GetComponentInChildren<Animator>() != null)
        {
            return null;
        }

        // There is a single property with one value, so the only state is 0, which is what
        // SetDefaultSMIState selects.
        return new VisualSM(destroyMeshFilters).AddProperty("type", 1).ForEveryState((sm, type) => {
            sm.CreateGameObjectSnapshot(type, prefab);
        });
    }

    public static void SetDefaultSMIState(BuildableObjectGO bgo)
    {
        if(bgo.tryGetVisualSMI(out VisualSMI vsmi)){
            vsmi.SetState(0);
        }
    }
}
