/*
 * Drives the arm animation, the attached part mesh and the particle effects of producer machines
 * from state held by the native simulation. Streaming in registers a producer and marks its action
 * template as dirty. Each late update runs in three steps. It advances the effect pools, then
 * drains the native queue of entities whose action template changed and rebuilds the animator,
 * part object and effect player of any that are still streamed in. Finally, for visible producers
 * whose progress changed, it pushes that progress to the animator and the effect player and
 * toggles the part's visibility. Setup has to happen before the animation step, because the
 * animation step relies on the animator, the frame count and the effect player that setup fills
 * in.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class AL_ProducerAnimationSystem : RENMETIX.SystemManager.System {
    private class Markers {
        public static readonly RENMETIX.Profiling.ProfilerMarker gatherDirtyActionTemplates = new("gatherDirtyActionTemplates");
        public static readonly RENMETIX.Profiling.ProfilerMarker updateDirtyActionTemplates = new("updateDirtyActionTemplates");
        public static readonly RENMETIX.Profiling.ProfilerMarker updateAnimations = new("updateAnimations");
        public static readonly RENMETIX.Profiling.ProfilerMarker updateEffectPools = new("updateEffectPools");
    }

    /// <summary>
    /// Stored by value in the grid and edited in place through ref access. animationProgress is the
    /// last progress applied, and animationClipNumberOfFrames converts progress into an effect
    /// frame. lastActionTemplateId records which template the animator, part and effect player were
    /// last built for.
    /// </summary>
    private struct ProducerData {
        public ulong entityId;
        
        public Animator armAnimator;
        public float animationProgress;
        public float animationClipNumberOfFrames;
        public bool isProducedPartVisible;
        
        public MeshRenderer producedPartMeshRenderer;
        public MeshFilter producedPartMeshFilter;

        public ulong lastActionTemplateId;

        public int activeProducerArmIdx;
        public AnimEffectPlayer effectPlayer;
        public AL_ProducerArmGO[] producerArms;
    }

    /// <summary>
    /// Entity ids waiting for action template setup; it is filled by streaming in and by the native
    /// dirty queue, and emptied at the end of each setup pass.
    /// </summary>
    private HashSet<ulong> entitiesWithDirtyActionTemplates = new();
    private VisGrid<ProducerData> producers = new(6);
    private Dictionary<int, EffectPool> effectPools = new();

    /// <summary>
    /// Hashed once, because the animation step sets this animator parameter for every changed
    /// producer on every frame.
    /// </summary>
    private static readonly int MOTION_TIME_ID = Animator.StringToHash("motionTime");

    public override void OnAddedToWorld() {
        foreach (var (effectId, effectPrefab) in RENMETIX.AssetProcessorManager.GetAssetProcessor<AL_ProducerProcessor>().particlePrefabs) {
            effectPools[effectId] = new EffectPool(effectPrefab);
        }
    }

    [EventHandler]
    void handle(OnEntityStreamedIn<AL_ProducerGO> evt) {
        if (evt.cmp.template.al_producer_machineType != BuildableObjectTemplate.AL_ProducerMachineType.Producer) {
            return;
        }

        // The out values are not used here; the call only decides whether the producer is
        // registered. Progress is read again during template setup.
        if (AL_ProducerGO.alProducerEntity_queryAnimationData(evt.entityId, out var progress, out var armIndex) != IOBool.iotrue) {
            return;
        }

        var alProducerGo = evt.cmp;
        
        var newProducer = new ProducerData {
            entityId = evt.entityId,
            producerArms = alProducerGo.producerArms
        };
        
        producers.Add(alProducerGo.aabb, evt.entityId, newProducer);
        // A new producer has no part, animator or effect player yet. Marking it dirty makes the
        // next late update build them from the current action template.
        entitiesWithDirtyActionTemplates.Add(evt.entityId);
    }

    [EventHandler]
    void handle(OnEntityStreamedOut<AL_ProducerGO> evt) {
        if (evt.cmp.template.al_producer_machineType != BuildableObjectTemplate.AL_ProducerMachineType.Producer) {
            return;
        }

        producers.Remove(evt.entityId);
    }

    public override void DrawEditor(RENMETIX.EditorGUI gui) {
        gui.Text($"Producers: {producers.Count}");
    }

    [EventHandler]
    void handle(OnLateUpdate _) {
        using (Markers.updateEffectPools.Auto()) {
            foreach (var entry in effectPools) {
                entry.Value.Update();
            }
        }

        // Gather the list of producers with dirty action templates
        using (Markers.gatherDirtyActionTemplates.Auto()) {
            // The queue is drained until the native call stops returning true, so every template
            // change reported since the last frame ends up in the set. Because the set holds each
            // id once, a repeated id is not set up twice.
            while (true) {
                if (AL_ProducerGO.alProducerEntity_tryGetNextEntityWithDirtyActionTemplate(out var entityId) != IOBool.iotrue) {
                    break;
                }

                entitiesWithDirtyActionTemplates.Add(entityId);
            }
        }

        // Update producers with dirty action templates
        using (Markers.updateDirtyActionTemplates.Auto()) {
            // We also need to register the producers that are now visible, otherwise they'll be stuck in the "no active action template" state until
            // the next time something changes about them
            foreach (var entityId in entitiesWithDirtyActionTemplates) {
                // Ids of producers that are not, or no longer, in the grid are dropped with the
                // rest when the set is cleared.
                if (!producers.contains(entityId)) {
                    continue;
                }

                if (AL_ProducerGO.alProducerEntity_getActionTemplateId(entityId, out var actionTemplateId) != IOBool.iotrue) {
                    continue;
                }

                // A reference into the grid's storage, so the assignments below change the stored
                // entry rather than a copy.
                ref var producer = ref producers.get(entityId);
                // The whole rebuild runs only when the template id differs from the one last
                // applied, so a dirty mark that leaves the id unchanged costs nothing further.
                if (producer.lastActionTemplateId != actionTemplateId) {
                    // The part mesh belongs to the old template, so its object is destroyed before
                    // anything new is built.
                    if (producer.producedPartMeshRenderer != null) {
                        GameObject.Destroy(producer.producedPartMeshRenderer.gameObject);
                        producer.producedPartMeshRenderer = null;
                    }

                    if (actionTemplateId != 0) {
                        AssemblyLineProducerActionTemplate assemblyLineProducerActionTemplate = ItemTemplateManager.getAssemblyLineProducerActionTemplate(actionTemplateId);
                    
                        // Arm index 1 is used when the template animates the right arm, and 0
                        // otherwise, so producerArms must have at least two entries for right-arm
                        // templates.
                        producer.activeProducerArmIdx = assemblyLineProducerActionTemplate.animateRightProducerArm ? 1 : 0;

                        var producerArmGo = producer.producerArms[producer.activeProducerArmIdx];
                        producer.armAnimator = producerArmGo.GetComponent<Animator>();
                        
                        AssemblyLineObjectTemplate partToAttachAlotTemplate = assemblyLineProducerActionTemplate.parentAlot;
                        var partIdentifierToAttach = assemblyLineProducerActionTemplate.partIdentifierToAttach;
                        // Templates with an empty part identifier attach no mesh, and the producer
                        // is left without a part renderer.
                        if (!string.IsNullOrEmpty(partIdentifierToAttach)) {
                            AssemblyLineObjectTemplate.AssemblyLineObjectPart producedPart = null;
                            // The first part of the parent template whose identifier matches is
                            // chosen.
                            foreach (var alotPart in partToAttachAlotTemplate.objectParts) {
                                if (alotPart.identifier == partIdentifierToAttach) {
                                    producedPart = alotPart;
                                    break;
                                }
                            }

                            var mesh = producedPart.mesh;
                            // The first color variant's material is used, and it must not be null,
                            // or the release assert fails.
                            var material = producedPart.colorVariants[0].material;
                            RENMETIX.Dbg.ReleaseAssert(material != null);

                            var go = new GameObject("AL_Producer_Part");
                            producer.producedPartMeshRenderer = go.AddComponent<MeshRenderer>();
                            producer.producedPartMeshFilter = go.AddComponent<MeshFilter>();
                            // The new renderer takes on the current visibility flag, so a part
                            // created while the arm already holds it shows up at once.
                            producer.producedPartMeshRenderer.enabled = producer.isProducedPartVisible;

                            producer.producedPartMeshRenderer.sharedMaterial = material;
                            producer.producedPartMeshFilter.sharedMesh = mesh;
                            
                            Transform locator = null;
                            foreach (var transformLocator in producerArmGo.locators) {
                                if (transformLocator.id == assemblyLineProducerActionTemplate.animLocatorId) {
                                    locator = transformLocator.locator;
                                    break;
                                }
                            }

                            // Parenting to the locator and zeroing the local pose puts the part
                            // exactly on the locator, so it follows the arm's animated bone. If no
                            // locator id matches, the part is left at the world origin with no
                            // parent.
                            producer.producedPartMeshRenderer.transform.parent = locator;
                            producer.producedPartMeshRenderer.transform.localPosition = Vector3.zero;
                            producer.producedPartMeshRenderer.transform.localRotation = Quaternion.identity;
                        }
                        
                        AL_ProducerGO.alProducerEntity_queryAnimationData(entityId, out var progress, out var armIndex);

                        // Starts the clip at the current progress as normalized time on layer 0.
                        // The zero-length Update makes the animator apply that state now, so the
                        // clip info read below describes this clip.
                        producer.armAnimator.Play(assemblyLineProducerActionTemplate.animId, 0, progress);
                        producer.armAnimator.Update(0f);
                        // Setting -1 makes the next progress read in the animation step count as a
                        // change, so the animator parameter and effects are pushed on the
                        // producer's next visible frame.
                        producer.animationProgress = -1;
                        
                        var animationInfo = producer.armAnimator.GetCurrentAnimatorClipInfo(0);
                        var animationClip = animationInfo[0].clip;
                        // Number of frames in the clip. For example, a 2 second clip at 30 frames
                        // per second gives 60, so a progress of 0.5 maps to effect frame 30.
                        producer.animationClipNumberOfFrames = animationClip.length * animationClip.frameRate;

						List<AnimEffectPlayer.EffectEntry> effectEntries = new();
                        foreach (var effectTrigger in producerArmGo.effectTriggers) {
                            // Only triggers tied to the animation being played are kept, since one
                            // arm can carry triggers for several animations.
                            if (effectTrigger.animId != assemblyLineProducerActionTemplate.animId) {
                                continue;
                            }

                            effectEntries.Add(new AnimEffectPlayer.EffectEntry {
                                frame = effectTrigger.frame,
                                effectPool = effectPools[effectTrigger.effectId],
                                parent = effectTrigger.effect.transform
                            });
                        }

                        // The player starts at frame 0, so the first progress pushed after setup
                        // fires every trigger up to its matching frame, apart from any trigger at
                        // frame 0.
                        producer.effectPlayer = new AnimEffectPlayer(currentFrame: 0, effectEntries: effectEntries.ToArray());
					} else {
                        // Template id 0 means no action. Effects stop, but the animator and the
                        // progress sync below are left as they are.
                        producer.effectPlayer = null;
                    }

                    // Recorded whether the id is zero or not, so the same id does not trigger a
                    // second rebuild.
                    producer.lastActionTemplateId = actionTemplateId;
                }
            }
            
            // Cleared after the loop, so ids that were skipped above are not retried on the next
            // frame unless they are marked again.
            entitiesWithDirtyActionTemplates.Clear();
        }
        
        using (Markers.updateAnimations.Auto()) {
            var camera = World.Systems.Get<CameraFrustumSystem>().getCamera();
            producers.updateVisibility(camera, camera.farClipPlane);
            foreach (var cell in producers.getDirtyCells()) {
                var itemsSpan = cell.Items;
                var visDataSpan = cell.ItemsVisData;
                for (int i = 0, n = itemsSpan.Length; i < n; ++i) {
                    var visState = visDataSpan[i].visState;
                    if (visState != VisGrid.VisState.Visible && visState != VisGrid.VisState.NewlyVisible) {
                        continue;
                    }

                    ref ProducerData producer = ref itemsSpan[i];
                    // The arm index reported here decides whether the produced part is shown.
                    if (AL_ProducerGO.alProducerEntity_queryAnimationData(producer.entityId, out var animationProgress, out var armIndex) != IOBool.iotrue) {
                        continue;
                    }

                    if (producer.animationProgress == animationProgress) {
                        continue;
                    }

                    if (producer.armAnimator != null) {
                        producer.armAnimator.SetFloat(MOTION_TIME_ID, animationProgress);
                    }
                    
                    // Progress in the range 0 to 1 maps to a frame index, truncated toward zero. A
                    // drop in the resulting frame is treated by the player as a wrap into a new
                    // cycle.
                    var nextEffectFrame = (int)(producer.animationClipNumberOfFrames * animationProgress);
                    if (producer.effectPlayer != null) {
                        producer.effectPlayer.Update(nextFrame: nextEffectFrame);
                    }

                    // The part is shown only while the native side reports arm index 1.
                    var newIsProducedPartVisible = armIndex == 1;
                    // The renderer is touched only when the visibility flag changes, and the flag
                    // is stored even when no part renderer exists, so a part created later starts
                    // with the right state.
                    if (producer.isProducedPartVisible != newIsProducedPartVisible) {
                        if (producer.producedPartMeshRenderer != null) {
                            producer.producedPartMeshRenderer.enabled = newIsProducedPartVisible;
                        }

                        producer.isProducedPartVisible = newIsProducedPartVisible;
                    }

                    producer.animationProgress = animationProgress;
                }
            }
        }
    }
}
