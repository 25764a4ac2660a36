/*
 * Counts the buildable objects currently streamed in for each template identifier and lists them
 * in an editor panel, highest count first. Each row has checkboxes that hide or show the matching
 * objects and turn their mesh shadows on or off. The change is applied to the objects in
 * StreamingSystem's buildable object table at the moment the box changes, and the two sets only
 * remember each checkbox's state.
 */
using System.Collections.Generic;
using System.Linq;
using RENMETIX;
using UnityEngine;
using UnityEngine.Rendering;

public class BuildableObjectsByIdentifierProfilingSystem : SystemManager.System
{
    Dictionary<string, int> buildableObjectCounts = new();
    HashSet<string> isBuildableObjectTypeDisabled = new();
    HashSet<string> isBuildableObjectTypeShadowsDisabled = new();

    [EventHandler]
    private void Handle(OnEntityStreamedIn<BuildableObjectGO> evt)
    {
        // The first stream-in of an identifier starts its count at 0 before the increment.
        if (!buildableObjectCounts.TryGetValue(evt.cmp.template.identifier, out var val))
        {
            val = 0;
        }
        val ++;
        buildableObjectCounts[evt.cmp.template.identifier] = val;
    }

    [EventHandler]
    private void Handle(OnEntityStreamedOut<BuildableObjectGO> evt)
    {
        // Once every object of a type has streamed out, its count stays listed at 0.
        buildableObjectCounts[evt.cmp.template.identifier] = buildableObjectCounts[evt.cmp.template.identifier] - 1;
    }

    public override void DrawEditor(EditorGUI gui)
    {
        if (!StreamingSystem.isInitialized()) {
            return;
        }

        // ToList copies the counts, and sorting ascending then reversing lists the largest first;
        // e.g. counts 3, 7, 1 show as 7, 3, 1.
        foreach(var itemKeyValue in buildableObjectCounts.ToList().OrderBy(x => x.Value).Reverse())
        {
            using (gui.AutoHorizontal()){
                gui.Text($"{itemKeyValue.Key}: {itemKeyValue.Value}");
                var isShown = !isBuildableObjectTypeDisabled.Contains(itemKeyValue.Key);
                var isShadows = !isBuildableObjectTypeShadowsDisabled.Contains(itemKeyValue.Key);
                if(gui.Checkbox(itemKeyValue.Key + " Enabled:", ref isShown)){
               
                    if( isShown ) {
                        toggleObjects(itemKeyValue.Key, true);
                        isBuildableObjectTypeDisabled.Remove(itemKeyValue.Key);
                    } else {
                        toggleObjects(itemKeyValue.Key, false);
                        isBuildableObjectTypeDisabled.Add(itemKeyValue.Key);
                    }
                }

                if(gui.Checkbox(itemKeyValue.Key + " Shadows:", ref isShadows)){
               
                    if( isShadows ) {
                        toggleObjectShadows(itemKeyValue.Key, true);
                        isBuildableObjectTypeShadowsDisabled.Remove(itemKeyValue.Key);
                    } else {
                        toggleObjectShadows(itemKeyValue.Key, false);
                        isBuildableObjectTypeShadowsDisabled.Add(itemKeyValue.Key);
                    }
                }
            }
        }
    }

    static void toggleObjects(string identifier, bool isEnabled)
    {
        foreach (var go in StreamingSystem.getBuildableObjectTable())
        {
            // Entries without a BuildableObjectGO are skipped, and only those whose template
            // identifier matches are changed.
            if (go.Value.TryGetComponent<BuildableObjectGO>(out var bgo))
            {
                if (bgo.template.identifier != identifier) {
                    continue;
                }
                go.Value.gameObject.SetActive(isEnabled);
            }
        }
    }

    static void toggleObjectShadows(string identifier, bool isEnabled)
    {
        var shadowCastingMode = ShadowCastingMode.On;
        if ( !isEnabled ) {
            shadowCastingMode = ShadowCastingMode.Off;
        }
        foreach (var go in StreamingSystem.getBuildableObjectTable())
        {
            if (go.Value.TryGetComponent<BuildableObjectGO>(out var bgo))
            {
                if (bgo.template.identifier != identifier) {
                    continue;
                }
                // Every MeshRenderer under the object is switched, so models built from several
                // meshes change as a whole.
                var renderers = go.Value.GetComponentsInChildren<MeshRenderer>();
                foreach(var renderer in renderers){
                    renderer.shadowCastingMode = shadowCastingMode;
                }
            }
        }

    }
}
