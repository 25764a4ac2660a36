/*
 * Drives a pumpjack's animation and looping audio from the native engine, and can attach a drill
 * object below it. init sets up a fader only in standard render mode with a clip, and freezes the
 * animator in every other mode. Each successful poll turns on audio and animation only when the
 * machine is enabled and its state is ON. cleanUp destroys the spawned drill before the base
 * cleanup runs.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

using ProductionAudioState = BuildableObjectGO.ProductionAudioState;

public class PumpjackGO : BuildableObjectGO, IHasScreenPanelManager, IHasFluidBoxManager, IHasNativePollingUpdate {

    #region Components
    public Animator animator;
    public AudioSource audioSource;


    public ScreenPanelManager _screenPanelManager;
    public FluidBoxManager _fluidBoxManager;

    public ScreenPanelManager ScreenPanelManager => _screenPanelManager;
    public FluidBoxManager FluidBoxManager => _fluidBoxManager;

    #endregion

    /// <summary>
    /// Stays null unless init ran in standard mode with an active clip. machineUpdates uses ?. so a
    /// null fader is skipped.
    /// </summary>
    private AudioSourceFader asf;
    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c){
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
        if (renderMode == RenderMode.STANDARD_MODE) {
            if (buildableObjectTemplate.pumpjack_audioClip_active != null) {
                audioSource.clip = buildableObjectTemplate.pumpjack_audioClip_active;
                audioSource.loop = true;
                asf = new AudioSourceFader(audioSource, 1, 1);
            }

        }
        else {
            // Non-standard render modes set the animator speed to 0.
            animator.speed = 0;
        }
    }

    /// <summary>
    /// Depth 0 or 1 spawns nothing, and depth 2 spawns the drill at its prefab scale. Deeper values
    /// stretch Y to drillDepth-1, so depth 5 gives a Y scale of 4.
    /// </summary>
    public void spawnDrill(int drillDepth) {
        if (drillDepth > 1) {
            drillGO = UnityEngine.Object.Instantiate(ResourceDB.resourceLinker.gameObject_pumpjackDrill, this.transform, false) as GameObject;
            // The drill is parented to this object, placed at the template's drill offset in world
            // space, and then shifted by half a unit in X and Z.
            drillGO.transform.position = BuildableEntity.getWorldPositionByLocalOffset(this.template, this.aabb, this.template.pumpjack_drillOffset, this.buildOrientation, this.transform.rotation) + new Vector3(0.5f, 0, 0.5f);
            if (drillDepth > 2) {
                int drillExtendLen = drillDepth - 1;
                drillGO.transform.localScale = new Vector3Int(1, drillExtendLen, 1);
            }
        }
    }

    protected PumpjackPollingUpdateData queryData = new PumpjackPollingUpdateData();
    [DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)] public static extern IOBool pumpjackEntity_queryPollingData(UInt64 entityId, ref PumpjackPollingUpdateData data);

    private GameObject drillGO;

    public void nativePollingUpdate() {
        if (pumpjackEntity_queryPollingData(this.relatedEntityId, ref this.queryData) == IOBool.iofalse) {
            return;
        }

        this.machineUpdates();
    }

    private void machineUpdates() {
        // forceSnap is passed to the fader on every successful poll. Its on/off condition is the
        // same one used for the animator below.
        asf?.renderUpdate(queryData.genericData.isEnabled_b().IsTrue() && queryData.currentState == (byte)ProductionAudioState.ON, forceSnap: true);

        if (queryData.genericData.isEnabled_b().IsTrue() && queryData.currentState == (byte)ProductionAudioState.ON) {
            // Speed 3 means running and 0 means stopped. The Approximately checks write the speed
            // only when it actually differs.
            if (!Mathf.Approximately(this.animator.speed, 3)) {
                this.animator.speed = 3;
            }

        }
        else {
            if (!Mathf.Approximately(this.animator.speed, 0)) {
                this.animator.speed = 0;
            }
        }
    }


    /// <summary>
    /// Destroys the drill and clears the reference before base.cleanUp runs.
    /// </summary>
    override public void cleanUp() {
        if (drillGO != null) {
            Destroy(drillGO);
            drillGO = null;
        }
        base.cleanUp();
    }
}
