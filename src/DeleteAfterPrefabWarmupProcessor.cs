/*
 * Cleans a prefab after warmup. It collects every MonoBehaviour in it, inactive children included.
 * A DeleteAfterPrefabWarmup marker causes its whole GameObject to be destroyed. A component whose
 * type carries RemoveComponentOnPrefabWarmup is removed on its own. The attribute lookup is cached
 * per type, and the component list is reused between prefabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class DeleteAfterPrefabWarmupProcessor : RENMETIX.AssetProcessor
{
    private List<MonoBehaviour> components = new List<MonoBehaviour>();
    private Dictionary<Type, bool> componentTypeToRemoveFlag = new Dictionary<Type, bool>();

    public override void OnWarmupPrefabPostProcess(BuildableObjectTemplate bot, GameObject warmedUpPrefab)
    {
        this.components.Clear();
        warmedUpPrefab.GetComponentsInChildren(
            includeInactive: true,
            result: this.components
        );

        foreach (var component in this.components)
        {
            if (component == null)
            {
                continue;
            }

            var type = component.GetType();
            // The match is on the exact type, which is enough here because the marker class is
            // sealed.
            if (type == typeof(DeleteAfterPrefabWarmup))
            {
                UnityEngine.Object.Destroy(component.gameObject);
                continue;
            }

            bool removeComponentFlag;
            if (!this.componentTypeToRemoveFlag.TryGetValue(type, out removeComponentFlag))
            {
                // Attribute.IsDefined on a Type searches base classes by default. Together with
                // Inherited = true, this means subclasses of a marked type are removed as well.
                removeComponentFlag = Attribute.IsDefined(type, typeof(RemoveComponentOnPrefabWarmup));
                this.componentTypeToRemoveFlag[type] = removeComponentFlag;
            }

            if (removeComponentFlag)
            {
                UnityEngine.Object.Destroy(component);
            }
        }
    }
}
