/*
 * Counts streamed-in buildable objects by their runtime component type and shows those counts in
 * an editor panel, highest first. The streaming event handlers keep a per-type count and a running
 * total. The panel's checkboxes can switch every matching object in the streaming table on or off,
 * or switch its mesh shadows on or off. The two sets remember which types were switched off, so
 * the checkboxes redraw in that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENMETIX;
using UnityEngine;
using UnityEngine.Rendering;

public class BuildableObjectsByTypeProfilingSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// Keyed by evt.cmp.GetType(), so subclasses are counted under their own type rather than under
    /// a shared base.
    /// </summary>
    private Dictionary<Type, int> buildableObjectCounts = new Dictionary<Type, int>();
    private int totalCount = 0;
    
    private HashSet<Type> isBuildableObjectTypeDisabled = new HashSet<Type>();
    private HashSet<Type> isBuildableObjectTypeShadowsDisabled = new HashSet<Type>();

    [EventHandler]
    void Handle(OnEntityStreamedIn<BuildableObjectGO> evt)
    {
        // A type seen for the first time starts at zero, so its first stream-in stores 1.
        if (!buildableObjectCounts.TryGetValue(evt.cmp.GetType(), out int count))
        {
            count = 0;
        }

        count++;
        buildableObjectCounts[evt.cmp.GetType()] = count;
        totalCount++;
    }

    [EventHandler]
    void Handle(OnEntityStreamedOut<BuildableObjectGO> evt)
    {
        totalCount--;
        // Mirrors the stream-in handler; a type whose count falls to zero keeps its entry and is
        // still listed, with 0.
        buildableObjectCounts[evt.cmp.GetType()]--;
    }

    public override void DrawEditor(EditorGUI gui)
    {

        // Nothing is drawn until the streaming system is up, since the toggles read its table.
        if (!StreamingSystem.isInitialized())
        {
            return;
        }

        gui.Text($"Total Count: {totalCount}");

        // ToList snapshots the pairs, and OrderBy followed by Reverse puts the highest count
        // first; counts 3, 9 and 5 list as 9, 5, 3.
        foreach (var kvp in buildableObjectCounts.ToList().OrderBy(x => x.Value).Reverse())
        {
            using (gui.AutoHorizontal())
            {
                gui.Text($"{kvp.Key}: {kvp.Value}");

                bool isEnabled = !isBuildableObjectTypeDisabled.Contains(kvp.Key);
                bool areShadowsEnabled = !isBuildableObjectTypeShadowsDisabled.Contains(kvp.Key);
                
                bool clicked = gui.Checkbox($"{kvp.Key.Name} Enabled:", ref isEnabled);
                // Checkbox reports a click and writes the new state into isEnabled; the set
                // changes only on a click, so plain redraws never re-toggle objects.
                if (clicked)
                {
                    if (isEnabled)
                    {
                        toggleObjects(kvp.Key, true);
                        isBuildableObjectTypeDisabled.Remove(kvp.Key);
                    }
                    else
                    {
                        toggleObjects(kvp.Key, false);
                        isBuildableObjectTypeDisabled.Add(kvp.Key);
                    }
                }
                
                bool isShadowsCasting = gui.Checkbox($"{kvp.Key.Name} Shadows:", ref areShadowsEnabled);
                if (isShadowsCasting)
                {
                    if (areShadowsEnabled)
                    {
                        toggleObjectShadows(kvp.Key, true);
                        isBuildableObjectTypeShadowsDisabled.Remove(kvp.Key);
                    }
                    else
                    {
                        toggleObjectShadows(kvp.Key, false);
                        isBuildableObjectTypeShadowsDisabled.Add(kvp.Key);
                    }
                       
                }
            }
        }
    }

    /// <summary>
    /// Touches only objects in the table at the moment of the click; a match activates or
    /// deactivates the whole game object, not just the component.
    /// </summary>
    static void toggleObjects(Type type, bool isEnabled)
    {
        var buildableObjectGOs = StreamingSystem.getBuildableObjectTable();
        foreach (KeyValuePair<ulong, BuildableObjectGO> kvp in buildableObjectGOs)
        {
            if (kvp.Value.TryGetComponent(type, out Component c))
            {
                kvp.Value.gameObject.SetActive(isEnabled);
            }
        }
    }
    
    static void toggleObjectShadows(Type type, bool isEnabled)
    {
        var bookOfDecisions = ShadowCastingMode.On;
        if (!isEnabled)
        {
            bookOfDecisions = ShadowCastingMode.Off;
        }
        
        var buildableObjectGOs = StreamingSystem.getBuildableObjectTable();
        foreach (KeyValuePair<ulong, BuildableObjectGO> kvp in buildableObjectGOs)
        {
            if (kvp.Value.TryGetComponent(type, out Component c))
            {
                // GetComponentsInChildren without includeInactive skips renderers on inactive
                // children.
                var meshRenderers = kvp.Value.GetComponentsInChildren<MeshRenderer>();
                foreach (var meshRenderer in meshRenderers)
                {
                    meshRenderer.shadowCastingMode = bookOfDecisions;
                }
            }
        }
    }
}
