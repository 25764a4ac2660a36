/*
 * Drives a handheld pipe-flushing tool for the local player each frame. It bobs the held model,
 * raycasts up to 3 units from the main camera into buildable-object layers, and highlights the
 * nearest pipe or pump that has a fluid box manager. In mode 0 only the hit object is highlighted
 * and flushed. In other modes a native handler fills a persistent buffer of entity ids whose
 * objects are all highlighted, and the segment flush action is advanced instead. Holding Action
 * advances the flush and drives the plunging sound fader, and the info text shows either a prompt
 * or the object count. The native id buffer is created lazily and released on unequip or destroy.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Profiling;
using UnityEngine;

public class PlumberToolHH : HandheldGameObject
{
    private class Markers
    {
        public static readonly ProfilerMarker drawSegment = new ProfilerMarker("plumberToolDrawSegment");
    }
    
    private const float AUDIO_PLUNGING_FADE_SEC = 0.25f;
    
    public AudioSource audioSource_plunging;
    
    private Dictionary<UnityEngine.Mesh, System.Collections.Generic.List<UnityEngine.Matrix4x4>> flushedPipeDrawCache = new Dictionary<UnityEngine.Mesh, System.Collections.Generic.List<UnityEngine.Matrix4x4>>();
    
    private float bobTimer;
    private float bobMultiplier = 2;
    
    private AudioSourceFader asf_mousePlunging;
    /// <summary>
    /// RaycastNonAlloc writes at most 32 hits into this reused buffer, and any further hits are
    /// dropped.
    /// </summary>
    private RaycastHit[] raycastHits = new RaycastHit[32];
    // Cache results for shape/mesh/highlighter drawcalls
    private NativeArray<ulong> plumberRenderIdArray;

    void Awake()
    {
        asf_mousePlunging = new AudioSourceFader(audioSource_plunging, AUDIO_PLUNGING_FADE_SEC, AUDIO_PLUNGING_FADE_SEC);
    }
    
    public override unsafe void _updateBehavoir()
    {
        if (!relatedCharacter.sessionOnly_isClientCharacter) { return; } // Despite the item being "Equipped" only the relatedCharacter sees the equipping animation
        if (!isClientCharacterEquip) { return; }
        // If no mode can be read, nothing below runs, not even the info text update.
        if (!relatedCharacter.getItemMode(relatedItemTemplate.id, out int mode)) { return; } // invalid item.

        // Idle offset
        if (isClientCharacterEquip)
        {
            Vector3 localPos = transform.localPosition;
            // The multiplier starts at 2 and steps toward 1 once per frame, not per second: 2
            // becomes 1.97, then about 1.941. The bob therefore starts at double speed and eases
            // to normal.
            bobMultiplier = (bobMultiplier * 0.97f) + (0.03f); // smooth from start of equip to normal bob
            bobTimer += Time.deltaTime * bobMultiplier;
            // Perlin noise of roughly 0 to 1 is mapped to -1 to 1 and scaled, so the model drifts
            // about ±0.0075 units around its default height.
            localPos.y = defaultPosition.y + ((Mathf.PerlinNoise(0, bobTimer) * 2) - 1) * 0.0075f;
            transform.localPosition = localPos;
        }

        // In demolition mode the sound fades out and the method returns before the raycast, so
        // nothing is highlighted and the info text is left as it was.
        if (relatedCharacter.clientData.isAnyDemolitionModeActive())
        {
            asf_mousePlunging.renderUpdate(false, true);
            return;
        }

        bool pipeFound = false;

        Ray lookRay = new Ray(GameRoot.getMainCamera().transform.position, GameRoot.getMainCamera().transform.forward);
        int pipeOrPumpLayerMask = GlobalStaticCache.s_LayerMask_BuildableObjectFullSize | GlobalStaticCache.s_LayerMask_BuildableObjectPartialSize;
        int raycastHit = Physics.RaycastNonAlloc(lookRay, raycastHits, 3, pipeOrPumpLayerMask);
        int renderWrittenCounter = 0;
        if (raycastHit > 0)
        {
            // RaycastNonAlloc does not sort its hits, so the nearest one is picked from the first
            // raycastHit entries.
            int nearestHitIndex = raycastHits.findNearestHit(raycastHit);

            GameObject hit_gameObject = raycastHits[nearestHitIndex].collider.gameObject;
            BuildableObjectGO hit_buildableObject = hit_gameObject.GetComponentInParent<BuildableObjectGO>();
            
            // Objects tagged as dissolving placeholders are skipped even when their template has a
            // fluid box manager.
            if (hit_buildableObject != null && hit_buildableObject.template != null && hit_buildableObject.template.hasFluidBoxManager 
                                            && !hit_gameObject.CompareTag("BUILDING_PLACEHOLDER_DISSOLVE")) // is a pipe or a pump
            {
                // Pumps qualify even when their template lists no fluid boxes.
                if (hit_buildableObject.template.type == BuildableObjectTemplate.BuildableObjectType.Pump || hit_buildableObject.template.fbm_fluidBoxes.Length > 0)
                {
                    if (hit_buildableObject is IHasFluidBoxManager fbmHolder)
                    {
                        UnityEngine.Material material = HighlightRenderer.getOverlayMaterial(HighlightRenderer.eHiglightType.VALID);

                        if(fbmHolder.FluidBoxManager.meshFilter_highlighterBody == null)
                        {
                            Debug.LogWarning($"meshFilter_highlighterBody isn't set for {hit_buildableObject.template.identifier}");
                            // Returning here also skips the fader update and the info text for
                            // this frame.
                            return;
                        }

                        if (mode == 0)
                        {
                            HighlightRenderer.InternalRenderHighlightOnly(fbmHolder.FluidBoxManager.meshFilter_highlighterBody.sharedMesh, fbmHolder.FluidBoxManager.meshFilter_highlighterBody.transform.localToWorldMatrix, material);
                        }
                        else
                        {
                            using (Markers.drawSegment.Auto())
                            {
                                if (!plumberRenderIdArray.IsCreated)
                                {
                                    // The buffer is allocated once and reused across frames until
                                    // unequip or OnDestroy disposes it. Its length of 1023 is
                                    // passed to the native handler as the maximum number of ids.
                                    plumberRenderIdArray = new NativeArray<ulong>(1023, Allocator.Persistent);
                                }

                                //clear flushedPipeDrawCache dictionary
                                foreach (var kvp in flushedPipeDrawCache)
                                {
                                    kvp.Value.Clear();
                                }

                                int written = 0;
                                // written receives the number of entity ids stored in the buffer.
                                // renderWrittenCounter is a local reset to 0 every frame, and it
                                // receives the count that the info text reports below.
                                EmptyFluidBoxSegmentEvent_renderHandler(hit_buildableObject.relatedEntityId, (void*)plumberRenderIdArray.GetUnsafePtr(), plumberRenderIdArray.Length, ref written, ref renderWrittenCounter);
                                for (int i = 0; i < written; ++i)
                                {
                                    BuildableObjectGO bobgo = StreamingSystem.getBuildableObjectGOByEntityId(plumberRenderIdArray[i]);
                                    // Ids whose objects are not currently streamed in return null
                                    // and are skipped, as are objects without a highlighter mesh.
                                    if (bobgo != null && bobgo is IHasFluidBoxManager writenbobgo && writenbobgo.FluidBoxManager.meshFilter_highlighterBody != null)
                                    {
                                        HighlightRenderer.InternalRenderHighlightOnly(writenbobgo.FluidBoxManager.meshFilter_highlighterBody.sharedMesh, writenbobgo.FluidBoxManager.meshFilter_highlighterBody.transform.localToWorldMatrix, material);
                                    }
                                }
                            }
                        }

                        // Apply the flush if Action is held, overwise only render the highlighter
                        if (GlobalStateManager.checkForKeyboardModifier(0, 0) && GlobalStateManager.getRewiredPlayer0().GetButton("Action")
                            && !GlobalStateManager.checkIfCursorIsRequired() && !relatedCharacter.clientData.isAnyDemolitionModeActive())
                        {
                            if (mode == 0)
                            {
                                // Both actions are advanced by this frame's delta time, so a flush
                                // only progresses while Action stays held.
                                ClientActionSystem.advanceEmptyPipeAction(hit_buildableObject.relatedEntityId, 5, Time.deltaTime);
                            }
                            else
                            {
                                ClientActionSystem.advanceEmptyPipeSegmentAction(hit_buildableObject.relatedEntityId, 5, Time.deltaTime);
                            }
                            // pipeFound is set only while flushing, so the plunging sound fades in
                            // only during an active flush, not while merely aiming.
                            pipeFound = true;
                        }
                    }
                }
            }
        }
        
        asf_mousePlunging.renderUpdate(pipeFound, true);

        if (mode == 0)
        {
            GameRoot.setInfoText(PoMgr._po("PLUMBER_TOOL_FLUSH_CONTENT", "Aim at a pipe or pump and hold {0} to flush its content.", GameRoot.getHotkeyStringFromAction("Action")));
        }
        else
        {
            // The count stays 0 when nothing valid is aimed at or the native handler reported no
            // objects, so the generic segment prompt is shown.
            if (renderWrittenCounter == 0)
            {
                GameRoot.setInfoText(PoMgr._po("PLUMBER_TOOL_FLUSH_SEGMENT", "Aim at a pipe or pump and hold {0} to flush the segment's content.", GameRoot.getHotkeyStringFromAction("Action")));
            }
            else
            {
                // The plural-aware lookup picks the form by the count; {0} is the count and {1} is
                // the Action hotkey.
                GameRoot.setInfoText(PoMgr._pop("PLUMBER_TOOL_FLUSH_OBJECTS", 
                    "Hold {1} to flush the content of {0} object.",
                    "Hold {1} to flush the content of {0} objects.",
                    renderWrittenCounter, renderWrittenCounter, GameRoot.getHotkeyStringFromAction("Action")));
            }
        }
    }
    
    /// <summary>
    /// The caller owns the id buffer passed as a raw pointer and must keep it allocated for the
    /// duration of the call.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern unsafe void EmptyFluidBoxSegmentEvent_renderHandler(ulong entityId, void* renderEntityIdArray, int maxRenderIds, ref int renderIdsWritten, ref int pipesFlushedCounter);

    public override void unequip()
    {
        // Clearing the text stops the prompt from persisting, since it is rewritten every frame
        // while equipped.
        GameRoot.setInfoText("");
        // The IsCreated check lets both unequip and OnDestroy release the buffer without disposing
        // it twice; a later equip allocates it again.
        if (plumberRenderIdArray.IsCreated)
            plumberRenderIdArray.Dispose();
        base.unequip();
    }

    public void OnDestroy()
    {
        if (plumberRenderIdArray.IsCreated)
            plumberRenderIdArray.Dispose();
    }
}
