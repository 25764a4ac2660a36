/*
 * Animates loader beam and strip materials while items move through them. Idle loaders are kept in
 * a visibility grid and busy ones in a packed dictionary. Each late update, visible idle loaders
 * whose native last-moved tick is recent enough are set to fade in and moved to the dictionary.
 * Active loaders then step through fade-in, looping and fade-out, writing fade and scroll offset
 * into per-loader property blocks. Loaders that finish fading out return to the grid, and moves
 * are collected in lists before the containers are changed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Mathematics;
using Unity.Jobs;
using Unity.Burst;
using UnityEngine;

public sealed class LoaderAnimationSystem : RENMETIX.SystemManager.System {
    /// <summary>
    /// Disabled marks a loader that has finished fading out; the other three states drive the
    /// per-frame animation switch.
    /// </summary>
    private enum AnimState : int {
        Disabled,
        FadingIn,
        Looping,
        FadingOut
    }

    /// <summary>
    /// A loader's record is copied between the grid, the lists and the dictionary; the property
    /// blocks are class instances, so every copy shares the same blocks.
    /// </summary>
    private struct LoaderData {
        public ulong entityId;
		public LoaderGO loaderGO;
        public float timeInState;
        public AnimState state;
        public MaterialPropertyBlock teleportPropertyBlock;
        public MaterialPropertyBlock stripPropertyBlock;
        public float teleportOffset;
        public AABB3D aabb;
    }

    private class Markers {
        public static readonly RENMETIX.Profiling.ProfilerMarker gatherActivatingLoaders = new RENMETIX.Profiling.ProfilerMarker(nameof(gatherActivatingLoaders));
        public static readonly RENMETIX.Profiling.ProfilerMarker activateLoaders = new RENMETIX.Profiling.ProfilerMarker(nameof(activateLoaders));
        public static readonly RENMETIX.Profiling.ProfilerMarker updateActiveLoaders = new RENMETIX.Profiling.ProfilerMarker(nameof(updateActiveLoaders));
        public static readonly RENMETIX.Profiling.ProfilerMarker deactivateLoaders = new RENMETIX.Profiling.ProfilerMarker(nameof(deactivateLoaders));
    }


    /// <summary>
    /// Shader property ids are looked up once rather than by string each frame.
    /// </summary>
    private static int FADE_ID = Shader.PropertyToID("_Fade");
    private static int OFFSET_X_ID = Shader.PropertyToID("_OffsetX");

    private LoaderAnimationTuning tuning;

    private List<LoaderData> activatingLoaders = new List<LoaderData>();
    private List<LoaderData> deactivatingLoaders = new List<LoaderData>();

    private VisGrid<LoaderData> inactiveLoaders = new VisGrid<LoaderData>(6);
    private PackedHandleDict<ulong, LoaderData> activeLoaderDict = new PackedHandleDict<ulong, LoaderData>(4);

    //For Debugging
    private bool pauseSystem = false;

    public override void OnAddedToWorld() {
		tuning = Resources.Load<LoaderAnimationTuning>("LoaderAnimationTuning");
	}

    /// <summary>
    /// Native call that writes the tick and item index of the entity's last item move; only the
    /// tick is used here.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern void loaderEntity_getLastItemMovedInfo(ulong entityId, ref ulong lastTickIdItemMoved, ref ushort lastItemMovedIdx);

    [EventHandler]
    void handle(OnEntityStreamedIn<LoaderGO> evt) {
		// Loaders without a beam renderer are never tracked, and the stream-out handler skips them
		// the same way.
		if (evt.cmp.loaderBeamMeshRenderer == null) { return; }

        // State, time and offset start at their defaults, so a new loader begins Disabled with
        // zero offset.
        inactiveLoaders.Add(evt.cmp.aabb, evt.entityId, new LoaderData() {
            entityId = evt.entityId,
            teleportPropertyBlock = new MaterialPropertyBlock(),
            stripPropertyBlock = new MaterialPropertyBlock(),
            loaderGO = evt.cmp,
            aabb = evt.cmp.aabb
		});
    }

    [EventHandler]
    void handle(OnEntityStreamedOut<LoaderGO> evt) {
        if (evt.cmp.loaderBeamMeshRenderer == null) { return; }
        // A loader not found in the grid is treated as active and removed from the dictionary
        // instead.
        if(!inactiveLoaders.contains(evt.entityId)) {
            activeLoaderDict.Remove(evt.entityId);
            return;
        }
        inactiveLoaders.Remove(evt.entityId);
    }

    [EventHandler]
    void handle(OnLateUpdate a) {
        if(pauseSystem) {
            return;
        }

        // Lockstep tick compared with each loader's native last-moved tick to decide whether it is
        // busy.
        ulong curTick = GameRoot.LastProcessedLockstepTickId;

        using(Markers.gatherActivatingLoaders.Auto()) {
            Camera cam = World.Systems.Get<CameraFrustumSystem>().getCamera();
            activatingLoaders.Clear();
            inactiveLoaders.updateVisibility(cam, tuning.maxEffectDrawDistance);
            foreach (var cell in inactiveLoaders.getDirtyCells()) {
                Span<LoaderData> loaderDatas = cell.Items;
                Span<VisibilityGrid_Cell<LoaderData>.VisData> visDatas = cell.ItemsVisData;
                for (int i = 0; i < loaderDatas.Length; ++i) {
                    // Only fully Visible items are checked, not NewlyVisible ones; the record is
                    // edited by reference, so the new state lands in the grid entry and in the
                    // copy added to the list.
                    if (visDatas[i].visState == VisGrid.VisState.Visible) {
                        ref LoaderData data = ref loaderDatas[i];
                        ulong tick = 0;
                        ushort idx = 0;
                        loaderEntity_getLastItemMovedInfo(data.entityId, ref tick, ref idx);
                        // Activates when an item moved within fadeTickCount ticks of the current
                        // tick.
                        if (curTick - tick <= tuning.fadeTickCount) {
                            data.state = AnimState.FadingIn;
                            data.timeInState = 0;
                            activatingLoaders.Add(data);
                        }
                    }
                }
            }
        }

        using(Markers.activateLoaders.Auto()) {
            foreach (var data in activatingLoaders) {
                inactiveLoaders.Remove(data.entityId);
                activeLoaderDict.Add(data.entityId, data);
            }
        }

        // Converts the tick count to seconds at 60 ticks per second, so 30 ticks gives a 0.5s
        // fade.
        float fadeTime = (float)tuning.fadeTickCount * (1.0f / 60.0f);
        float dt = Time.deltaTime;
        using (Markers.updateActiveLoaders.Auto()) {
            ulong tick = 0;
            ushort idx = 0;
            deactivatingLoaders.Clear();

            Span<LoaderData> loaders = activeLoaderDict.Values;
            for (int i = 0; i < loaders.Length; ++i) {
                ref LoaderData data = ref loaders[i];
                // Input loaders scroll the beam toward positive offset, all others toward
                // negative.
                float isInputMul = data.loaderGO.isInputLoader() ? 1.0f : -1.0f;
                
                data.timeInState += dt;
                switch (data.state) {
                    case AnimState.FadingIn:
                        // Scroll speed is scaled by fade progress, so scrolling accelerates from
                        // zero to full speed over the fade-in.
                        data.teleportOffset += isInputMul * tuning.teleportSpeed * dt * data.timeInState / fadeTime;
                        data.teleportPropertyBlock.SetFloat(OFFSET_X_ID, data.teleportOffset);
                        if (data.timeInState >= fadeTime) {
                            data.state = AnimState.Looping;
                            data.timeInState = 0;
                            data.teleportPropertyBlock.SetFloat(FADE_ID, 1);
                            data.stripPropertyBlock.SetFloat(FADE_ID, 1);
                            data.loaderGO.loaderStripMeshRenderer.SetPropertyBlock(data.stripPropertyBlock);
                            data.loaderGO.loaderBeamMeshRenderer.SetPropertyBlock(data.teleportPropertyBlock);
                        }
                        else {
                            // Fade follows progress linearly; 0.25s into a 0.5s fade gives both
                            // materials 0.5.
                            float t = data.timeInState / fadeTime;
                            data.teleportPropertyBlock.SetFloat(FADE_ID, t);
                            data.stripPropertyBlock.SetFloat(FADE_ID, t);
                            data.loaderGO.loaderStripMeshRenderer.SetPropertyBlock(data.stripPropertyBlock);
                            data.loaderGO.loaderBeamMeshRenderer.SetPropertyBlock(data.teleportPropertyBlock);
                        }
                        break;
                    case AnimState.Looping:
                        data.teleportOffset += isInputMul * tuning.teleportSpeed * dt;
                        data.teleportPropertyBlock.SetFloat(OFFSET_X_ID, data.teleportOffset);
                        // tick and idx are scratch values reused across loaders and refilled by
                        // each native call.
                        loaderEntity_getLastItemMovedInfo(data.entityId, ref tick, ref idx);
                        data.loaderGO.loaderBeamMeshRenderer.SetPropertyBlock(data.teleportPropertyBlock);
                        // Starts fading out once no item has moved for more than loopTickCount
                        // ticks.
                        if (curTick - tick > tuning.loopTickCount) {
                            data.state = AnimState.FadingOut;
                            data.timeInState = 0;
                        }
                        break;
                    case AnimState.FadingOut:
                        loaderEntity_getLastItemMovedInfo(data.entityId, ref tick, ref idx);
                        // Scroll speed falls as the fade-out progresses, the reverse of the
                        // fade-in ramp.
                        data.teleportOffset += isInputMul * tuning.teleportSpeed * dt * (1 - data.timeInState / fadeTime);
                        data.teleportPropertyBlock.SetFloat(OFFSET_X_ID, data.teleportOffset);
                        // An item moving on this tick reverses the fade, and mirroring the time
                        // keeps the fade continuous: 0.2s into a 0.5s fade-out (fade 0.6) becomes
                        // 0.3s into a fade-in (fade 0.6).
                        if (tick == curTick) {
                            data.timeInState = fadeTime - data.timeInState;
                            data.state = AnimState.FadingIn;
                        }
                        else if (data.timeInState >= fadeTime) {
                            data.stripPropertyBlock.SetFloat(FADE_ID, 0);
                            data.teleportPropertyBlock.SetFloat(FADE_ID, 0);
                            // Queued here and removed after the loop so the dictionary's value
                            // span is not changed while it is being iterated.
                            deactivatingLoaders.Add(data);
                            data.state = AnimState.Disabled;
                            data.timeInState = 0;
                            data.loaderGO.loaderStripMeshRenderer.SetPropertyBlock(data.stripPropertyBlock);
                            data.loaderGO.loaderBeamMeshRenderer.SetPropertyBlock(data.teleportPropertyBlock);
                        }
                        else {
                            float t = 1 - data.timeInState / fadeTime;
                            data.teleportPropertyBlock.SetFloat(FADE_ID, t);
                            data.stripPropertyBlock.SetFloat(FADE_ID, t);
                            data.loaderGO.loaderStripMeshRenderer.SetPropertyBlock(data.stripPropertyBlock);
                            data.loaderGO.loaderBeamMeshRenderer.SetPropertyBlock(data.teleportPropertyBlock);
                        }
                        break;
                }
            }
        }

        using(Markers.deactivateLoaders.Auto()) {
            // Returns finished loaders to the grid under the box stored when they streamed in.
            foreach (var data in deactivatingLoaders) {
                activeLoaderDict.Remove(data.entityId);
                inactiveLoaders.Add(data.aabb, data.entityId, data);
            }
        }
    }

    public override void DrawEditor(RENMETIX.EditorGUI gui) {
        gui.Text($"Inactive Loaders: {inactiveLoaders.Count}");
        gui.Text($"Active Loaders: {activeLoaderDict.Count}");
        gui.Checkbox("Pause System:", ref pauseSystem);
    }
}
