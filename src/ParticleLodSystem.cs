/*
 * Scales particle emission and start size by camera distance. initParticleSystems stores an
 * entity's systems, their original multipliers and their average position. updateParticleSystems
 * turns the camera's distance to that position into a factor between 0 and 1, applies it to one
 * system or all of them, and plays or stops them. cleanup drops the entry. The static instance
 * exists only while the system is in the world, and editor toggles can disable every system or
 * force either end of the LOD range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENMETIX;
using UnityEngine;

public class ParticleLodSystem : SystemManager.System
{
   /// <summary>
   /// Null before OnAddedToWorld and after removal, so callers of getInstance must handle null.
   /// </summary>
   static ParticleLodSystem instance;

   struct ParticleSystemEntry
   {
      /// <summary>
      /// Computed once at init, so later movement of the systems does not change the LOD distance.
      /// </summary>
      public Vector3 centerOfAllParticleSystems;
      public ParticleSystem[] particleSystems;
      /// <summary>
      /// Parallel to particleSystems by index. The LOD multipliers are always applied to these
      /// stored values, never to the current ones, so repeated updates do not compound.
      /// </summary>
      public LodParameter[] originalValues;

      public struct LodParameter
      {
         public float emissionRateMultiplier;
         public float startSizeMultiplier;
      }
   }

   bool enableParticleSystems = true;
   bool forceLowestLod = false;
   bool forceHighestLod = false;
   ParticleLodTuning tuning;
   /// <summary>
   /// Keyed by entity id. Calling init again for the same entity replaces its entry.
   /// </summary>
   Dictionary<ulong, ParticleSystemEntry> entries = new Dictionary<ulong, ParticleSystemEntry>();

   public override void OnAddedToWorld()
   {
      instance = this;
      tuning = Resources.Load<ParticleLodTuning>("ParticleLodTuning");
   }

   public override void OnRemovedFromWorld()
   {
      instance = null;
   }

   public void initParticleSystems(ulong entityId, ParticleSystem[] particleSystems)
   {
      // A null or empty array creates no entry, so later updates for that entity do nothing.
      if (particleSystems == null || particleSystems.Length == 0)
         return;
      var originalValues = new ParticleSystemEntry.LodParameter[particleSystems.Length];
      for (int i = 0; i < particleSystems.Length; i++)
      {
         var ps = particleSystems[i];
         originalValues[i] = new ParticleSystemEntry.LodParameter()
         {
            emissionRateMultiplier = ps.emission.rateOverTimeMultiplier,
            startSizeMultiplier = ps.main.startSizeMultiplier,
         };
      }

      var centerOfAllParticleSystems = Vector3.zero;
      if (particleSystems.Length != 0)
      {
         foreach (var ps in particleSystems)
            centerOfAllParticleSystems += ps.transform.position;
         centerOfAllParticleSystems /= particleSystems.Length;
      }



      entries[entityId] = new ParticleSystemEntry()
      {
         particleSystems = particleSystems,
         centerOfAllParticleSystems = centerOfAllParticleSystems,
         originalValues = originalValues
      };
   }

   public void updateParticleSystems(ulong entityId, bool isOn, int particleSystemIdx = -1)
   {
      if (!entries.TryGetValue(entityId, out var entry))
         return;
      var particleSystems = entry.particleSystems;
      var distanceCenter = entry.centerOfAllParticleSystems;
      // The camera position is read on every call.
      var camPos = GameRoot.World.Systems.Get<CameraFrustumSystem>().getCamera().transform.position;

      var minDist = tuning.minLodDistance;
      // Keeping max at least 0.01 above min means the divisor is never zero. Example: min 10, max
      // 50 and distance 30 give t = 0.5. A far-end emission multiplier of 0.2 then gives 0.6.
      var maxDist = Mathf.Max(minDist + 0.01f, tuning.maxLodDistance);
      var t = Mathf.Clamp01(((distanceCenter - camPos).magnitude - minDist) / (maxDist - minDist));
      var emiisionRateLodMultiplier = Mathf.Lerp(1, tuning.maxLodEmissionRateMultiplier, t);
      var startSizeLodMultiplier = Mathf.Lerp(1, tuning.maxLodStartSizeMultiplier, t);
      // When both force flags are set, the highest LOD wins.
      if (forceHighestLod)
      {
         emiisionRateLodMultiplier = 1;
         startSizeLodMultiplier = 1;
      } 
      else if(forceLowestLod)
      {
         emiisionRateLodMultiplier =  tuning.maxLodEmissionRateMultiplier;
         startSizeLodMultiplier = tuning.maxLodStartSizeMultiplier;
      }
         
      // -1 updates every system. Any other index must be within the entry's array.
      if (particleSystemIdx == -1)
      {
         for (int i = 0; i < particleSystems.Length; i++)
         {
            updateIndividualSystem(particleSystems[i], isOn, entry.originalValues[i], emiisionRateLodMultiplier, startSizeLodMultiplier);
         }
      }
      else
      {
         updateIndividualSystem(particleSystems[particleSystemIdx], isOn, entry.originalValues[particleSystemIdx], emiisionRateLodMultiplier, startSizeLodMultiplier);
      }
   }

   void updateIndividualSystem(ParticleSystem ps, bool isOn, ParticleSystemEntry.LodParameter originalValues, float emissionRateLodMultiplier, float startSizeLodMultiplier)
   {
      // When a system is off or globally disabled, it stops emitting but keeps its live particles,
      // and its multipliers stay as they were.
      if (isOn && enableParticleSystems)
      {
         if (!ps.isPlaying)
            ps.Play(false);
         var emission = ps.emission;
         emission.rateOverTimeMultiplier = originalValues.emissionRateMultiplier * emissionRateLodMultiplier;

         var main = ps.main;
         main.startSizeMultiplier = originalValues.startSizeMultiplier * startSizeLodMultiplier;
      }
      else
      {
         if (ps.isPlaying)
            ps.Stop(false, ParticleSystemStopBehavior.StopEmitting);
      }
   }

   public static ParticleLodSystem getInstance()
   {
      return instance;
   }

   public void cleanup(ulong entityId)
   {
      entries.Remove(entityId);
   }


   public override void DrawEditor(EditorGUI gui)
   {
      gui.Object("Tuning:", tuning);
      // The toggle applies at once to every entry. Disabling also clears existing particles,
      // unlike updateIndividualSystem.
      if (gui.Checkbox("Enable Particle Systems", ref enableParticleSystems))
      {
         foreach (var entry in entries)
         {
            if (enableParticleSystems)
            {
               foreach (var ps in entry.Value.particleSystems)
                  ps.Play(false);
            }
            else
            {
               foreach (var ps in entry.Value.particleSystems)
                  ps.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
         }
      }

      // Shows only the first system of each entry, with its original and current multipliers.
      gui.TreeNode("Particle Systems:" + entries.Count, () =>
      {
         foreach (var entry in entries.Values)
         {
            if (entry.particleSystems.Length == 0)
               continue;
            var originalVal = entry.originalValues[0];
            var ps = entry.particleSystems[0];
            gui.BeginHorizontal();
            gui.Object(ps);
            gui.Text("oer=" + originalVal.emissionRateMultiplier + ", er=" + ps.emission.rateOverTimeMultiplier + ", oss=" + originalVal.startSizeMultiplier + ", ss=" + ps.main.startSizeMultiplier);
            gui.EndHorizontal();
         }
      });

      gui.Checkbox("Force Lowest LOD:", ref forceLowestLod);
      gui.Checkbox("Force Highest LOD:", ref forceHighestLod);
   }
}
