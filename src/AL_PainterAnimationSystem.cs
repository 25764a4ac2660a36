/*
 * Spawns particle effects for painter machines, driven by their animation progress as read from
 * the native simulation. A painter that streams in, and whose animation data can be read, gets a
 * grid entry and an effect player built from the triggers on all of its arms. Each late update
 * first advances every effect pool. It then refreshes grid visibility against the camera and, for
 * visible painters whose progress changed, derives a frame of 0 or 1 for the effect player.
 * Streaming out removes the grid entry.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class AL_PainterAnimationSystem : RENMETIX.SystemManager.System {
    private class Markers {
        public static readonly RENMETIX.Profiling.ProfilerMarker gatherDirtyActionTemplates = new("gatherDirtyActionTemplates");
        public static readonly RENMETIX.Profiling.ProfilerMarker updateDirtyActionTemplates = new("updateDirtyActionTemplates");
        public static readonly RENMETIX.Profiling.ProfilerMarker updateAnimations = new("updateAnimations");
        public static readonly RENMETIX.Profiling.ProfilerMarker updateEffectPools = new("updateEffectPools");
    }

    /// <summary>
    /// Per-painter record stored by value in the grid; only entityId, effectPlayer and
    /// animationProgress are read or written in this system, with animationProgress holding the
    /// last progress seen so changes can be detected.
    /// </summary>
    private struct PainterData {
        public ulong entityId;
        public AnimEffectPlayer effectPlayer;
        public float animationProgress;
        public float animationClipNumberOfFrames;
    }

    private VisGrid<PainterData> painters = new(6);
    /// <summary>
    /// One pool per particle prefab, keyed by the effectId that AL_ProducerProcessor wrote onto
    /// each effect trigger.
    /// </summary>
    private Dictionary<int, EffectPool> effectPools = new();

    /// <summary>
    /// The stream-in handler indexes effectPools by effectTrigger.effectId, so these pools have to
    /// exist before any painter streams in.
    /// </summary>
    public override void OnAddedToWorld() {
        foreach (var (effectId, effectPrefab) in RENMETIX.AssetProcessorManager.GetAssetProcessor<AL_ProducerProcessor>().particlePrefabs) {
            effectPools[effectId] = new EffectPool(effectPrefab, enableDebugging: true);
        }
    }

    [EventHandler]
    void handle(OnEntityStreamedIn<AL_ProducerGO> evt) {
        if (evt.cmp.template.al_producer_machineType != BuildableObjectTemplate.AL_ProducerMachineType.Painter) {
            return;
        }

        // If the native side cannot report animation data here, the painter is never added, and
        // this handler is the only place that adds painters.
        if (AL_ProducerGO.alProducerEntity_queryAnimationData(evt.entityId, out var progress, out var _) != IOBool.iotrue) {
            return;
        }

        var alProducerGo = evt.cmp;
        List<AnimEffectPlayer.EffectEntry> effectEntries = new();
        // Every trigger on every arm is included, whatever animation it belongs to, so the player
        // responds to the whole painter rather than to a single clip.
        foreach (var producerArm in alProducerGo.producerArms) {
            foreach (var effectTrigger in producerArm.effectTriggers) {
                effectEntries.Add(new AnimEffectPlayer.EffectEntry {
                    frame = effectTrigger.frame,
                    effectPool = effectPools[effectTrigger.effectId],
                    parent = effectTrigger.effect.transform
                });
            }
        }

        var newPainter = new PainterData {
            entityId = evt.entityId,
            animationProgress = progress,
            effectPlayer = new AnimEffectPlayer(currentFrame: 0, effectEntries: effectEntries.ToArray(), enableDebugging: true)
        };
        
        // The aabb is what the grid tests against the camera to decide whether the painter counts
        // as visible.
        painters.Add(alProducerGo.aabb, evt.entityId, newPainter);
    }

    [EventHandler]
    void handle(OnEntityStreamedOut<AL_ProducerGO> evt) {
        if (evt.cmp.template.al_producer_machineType != BuildableObjectTemplate.AL_ProducerMachineType.Painter) {
            return;
        }

        painters.Remove(evt.entityId);
    }

    public override void DrawEditor(RENMETIX.EditorGUI gui) {
        gui.Text($"Painters: {painters.Count}");
    }

    [EventHandler]
    void handle(OnLateUpdate _) {
        using (Markers.updateEffectPools.Auto()) {
            foreach (var entry in effectPools) {
                entry.Value.Update();
            }
        }
        
        using (Markers.updateAnimations.Auto()) {
            var camera = World.Systems.Get<CameraFrustumSystem>().getCamera();
            painters.updateVisibility(camera, camera.farClipPlane);
            // Only items in cells the grid reports as dirty are looked at, and among those only
            // visible or newly visible painters get their effects advanced.
            foreach (var cell in painters.getDirtyCells()) {
                var itemsSpan = cell.Items;
                var visDataSpan = cell.ItemsVisData;
                for (int i = 0, n = itemsSpan.Length; i < n; ++i) {
                    var visState = visDataSpan[i].visState;
                    if (visState != VisGrid.VisState.Visible && visState != VisGrid.VisState.NewlyVisible) {
                        continue;
                    }

                    ref PainterData painter = ref itemsSpan[i];
                    if (AL_ProducerGO.alProducerEntity_queryAnimationData(painter.entityId, out var animationProgress, out var armIndex) != IOBool.iotrue) {
                        continue;
                    }

                    // An unchanged progress leaves both the effect player and the stored progress
                    // as they are.
                    if (painter.animationProgress == animationProgress) {
                        continue;
                    }

                    // Frame 1 marks the start of a cycle: either progress fell back to a nonzero
                    // value, or it rose from exactly 0. Any other change gives frame 0. For
                    // example, 0 to 0.2 gives 1 and fires triggers at frame 1; a later 0.2 to 0.5
                    // gives 0, which the player treats as a wrap from frame 1.
                    int nextEffectFrame = 0;
                    if ((animationProgress < painter.animationProgress && animationProgress != 0) ||
                        (painter.animationProgress == 0 && animationProgress > 0)) {
                        nextEffectFrame = 1;
                    }

                    if (painter.effectPlayer != null) {
                        painter.effectPlayer.Update(nextFrame: nextEffectFrame);
                    }

                    // Stored only after the effect step, because the frame choice above compares
                    // the new progress with the previous one.
                    painter.animationProgress = animationProgress;
                }
            }
        }
    }
}
