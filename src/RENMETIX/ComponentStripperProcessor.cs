/*
 * Strips components whose simple type name appears in COMPONENT_TYPES_TO_STRIP from a warmed-up
 * prefab, inactive children included. Any exception is logged with the template name instead of
 * being thrown. If one is thrown, the rest of that prefab's components are left unprocessed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RENMETIX
{
    public sealed class ComponentStripperProcessor : AssetProcessor
    {
        public static string[] COMPONENT_TYPES_TO_STRIP = new string[]
        {
            "ProBuilderShape",
            "ColliderBehaviour",
        };

        private List<MonoBehaviour> components = new List<MonoBehaviour>();

        public override void OnWarmupPrefabPostProcess(BuildableObjectTemplate bot, GameObject warmedUpPrefab)
        {
            try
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

                    // Matching uses the short name, ignoring the namespace, so any MonoBehaviour
                    // type with a listed name is removed.
                    var componentTypeName = component.GetType().Name;

                    foreach (var typeToStrip in COMPONENT_TYPES_TO_STRIP)
                    {
                        if (componentTypeName != typeToStrip)
                        {
                            continue;
                        }

                        // Unity's Destroy is deferred to the end of the frame, so the list being
                        // looped over does not change.
                        GameObject.Destroy(component);
                        break;
                    }

                }
            }
            catch (Exception e)
            {
                Debug.LogError($"Error processing bot {bot.name}: {e}");
            }
        }
    }
}
