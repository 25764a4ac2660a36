/*
 * During prefab warmup, removes every SplineComputer and SplineDataExporter from the warmed-up
 * prefab and its children, inactive ones included. It logs an error for each such component that
 * lacks the EditorOnly tag. Both warmup hooks share one cleanup, and two list fields serve as
 * reusable scratch buffers.
 */
using System.Collections.Generic;
using RENMETIX;
using Dreamteck.Splines;
using UnityEngine;

public class SplineComputerProcessor : AssetProcessor
{
    public override void OnWarmupPlaceholderPrefab(BuildableObjectTemplate bot, GameObject warmedUpPlaceholderPrefab)
   {
      CleanupSplineComponents(warmedUpPlaceholderPrefab);
   }

   public override void OnWarmupPrefab(BuildableObjectTemplate bot, GameObject warmedUpPrefab)
   {
      CleanupSplineComponents(warmedUpPrefab);
   }

   private void CleanupSplineComponents(GameObject prefab)
   {
      CleanupSplineComponents(prefab, splineComputers);
      CleanupSplineComponents(prefab, splineDataExporters);
   }

   private void CleanupSplineComponents<T>(GameObject prefab, List<T> cmps) where T : MonoBehaviour
   {
      cmps.Clear();
      prefab.GetComponentsInChildren(true, cmps);
      foreach (T cmp in cmps)
      {
         if (!cmp.CompareTag("EditorOnly"))
         {
             Debug.LogError("Prefab '" + prefab.name + "' has spline components which should be tagged as editor only.");
         }
         // The component is destroyed whether or not it was tagged; the tag check only reports.
         GameObject.Destroy(cmp);
      }
    }

   List<SplineDataExporter> splineDataExporters = new List<SplineDataExporter>();
   List<SplineComputer> splineComputers = new List<SplineComputer>();
}
