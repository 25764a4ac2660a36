/*
 * Drives a rail miner that belongs to a minecart depot. Each frame, Update advances any running
 * dissolve, polls the depot's native state, applies changes in visibility state, sets the drilling
 * animation, moves the object to the pose the native side reports, and updates the drilling audio
 * fader. Awake records the object's default materials in dictionaries. setDissolveMaterials swaps
 * them for dissolve materials, and resetDissolveEffect restores them and returns the dissolve
 * materials. init must set the depot id before polling refers to the intended depot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RailMinerGO : MonoBehaviour {

	public Animation animator_drill;            // set derived from Animation/animation_railMinerDrill base anim 
    public AudioSource audioSource_drilling;
    public ParticleSystem ps_drilling;

    bool playSfx;
    AudioSourceFader asf_drilling;

    /// <summary>
    /// The drilling state last applied. setRailMinerAnimation compares against it so that it acts
    /// only when the state changes.
    /// </summary>
    bool _cache_railMinerDrillAnimation;
    ulong relatedDepotId;
    ItemTemplate railMinerTemplate;


    /** @brief Properties for materials and their dissolve effects, for default rendering method */
    protected Dictionary<int, int> dict_materialIdByIdx = new Dictionary<int, int>();
    /// <summary>
    /// Together with dict_materialIdByIdx, this is filled in Awake by
    /// BuildableObjectGO.initMaterials. These are the default materials that resetDissolveEffect
    /// restores.
    /// </summary>
    protected Dictionary<int, Material> dict_materialsByInstanceId = new Dictionary<int, Material>();
    /// <summary>
    /// Filled by setDissolveMaterials using the same keys as dict_materialsByInstanceId.
    /// resetDissolveEffect returns these instances and clears the dictionary.
    /// </summary>
    protected Dictionary<int, ResourceDB.DissolveMaterialInstance> dict_dissolveMaterialsByInstanceId_dmi = new Dictionary<int, ResourceDB.DissolveMaterialInstance>();
    /// <summary>
    /// Holds the material of each entry in the _dmi dictionary, for quick assignment to renderers.
    /// It is cleared together with that dictionary.
    /// </summary>
    protected Dictionary<int, Material> dict_dissolveMaterialsByInstanceId = new Dictionary<int, Material>();

    /// <summary>
    /// True from setDissolveMaterials until resetDissolveEffect runs. It guards against swapping
    /// twice and against resetting twice.
    /// </summary>
    bool dissolveEffectActive = false;

    /// <summary>
    /// Reused by reference on every poll. The pose is read by a separate native call.
    /// </summary>
    MinecartDepotPollingUpdateData queryData = new MinecartDepotPollingUpdateData();

    void Awake() {
        BuildableObjectGO.initMaterials(gameObject, dict_materialIdByIdx, dict_materialsByInstanceId);
        asf_drilling = new AudioSourceFader(audioSource_drilling, 1, 1);
    }

    public void init(UInt64 relatedDepotId, ItemTemplate railMinerTemplate) {
        this.relatedDepotId = relatedDepotId;
        this.railMinerTemplate = railMinerTemplate;
    }

    public void cleanUp() {
        if (dissolveEffectActive) {
            resetDissolveEffect();
        }
    }

    /// <summary>
    /// isSpawn chooses the OneToZero direction, and false chooses ZeroToOne. An active dissolve is
    /// reset first, so the dictionaries are empty before Add, which throws on a duplicate key.
    /// </summary>
    public void setDissolveMaterials(bool isSpawn) {
        if (dissolveEffectActive) {
            resetDissolveEffect();
        }
        foreach (var kvP in dict_materialsByInstanceId) {
            var dmi = ResourceDB.getManualDissolveMaterial(kvP.Value, isSpawn ? ResourceDB.DissolveMaterialInstance.DissolveDirection.OneToZero : ResourceDB.DissolveMaterialInstance.DissolveDirection.ZeroToOne, ResourceDB.DissolveMaterialInstance.DissolveType.DefaultManual, Color.magenta);
            dict_dissolveMaterialsByInstanceId_dmi.Add(kvP.Key, dmi);
            dict_dissolveMaterialsByInstanceId.Add(kvP.Key, dmi.material);
        }
        // A running slot counter across all renderers. Each material slot is looked up in
        // dict_materialIdByIdx to find its instance id, then the matching dissolve material.
        // Renderers tagged as impostors are skipped and do not advance the counter.
        int maxKvPIdx = 0;
        foreach (var r in gameObject.GetComponentsInChildren<Renderer>()) { /** @note Unity: SkinnedMeshRenders themselves are components, Renderers are the parent for all Renders including SkinnedMeshRenders */
            if (r is MeshRenderer meshRenderer || r is SkinnedMeshRenderer) {
                if (r.CompareTag(BuildableObjectGO.RenderMode.IMPOSTOR_TAG)) continue;
                Material[] materialsListV2 = new Material[r.sharedMaterials.Length];
                for (int i = 0; i < r.sharedMaterials.Length; i++) {
                    materialsListV2[i] = dict_dissolveMaterialsByInstanceId[dict_materialIdByIdx[maxKvPIdx]];
                    maxKvPIdx++;
                }
                r.sharedMaterials = materialsListV2;
            }
        }
        dissolveEffectActive = true;
    }



    /** @brief AKA dissolveUpdate
     * @return isDone */
    public bool advanceDissolveEffect() {
        // Every instance is advanced on every call. The method returns true only when all of them
        // report done, and true when there are none.
        bool somethingIsNotDone = false;
        foreach (ResourceDB.DissolveMaterialInstance dmi in dict_dissolveMaterialsByInstanceId_dmi.Values) {
            bool dmi_isDone = dmi.advanceDissolveEffect();
            if (dmi_isDone == false) {
                somethingIsNotDone = true;
            }
        }
        return !somethingIsNotDone;
    }

    /// <summary>
    /// Logs a warning and does nothing if no dissolve is active. Otherwise it restores the default
    /// materials, hands each dissolve material back with its dissolve type, and clears both
    /// dissolve dictionaries.
    /// </summary>
    public void resetDissolveEffect() {
        if (!dissolveEffectActive) {
            Debug.LogWarning("RailMinerGo.resetDissolveEffect called but is not active.");
            return;
        }

        BuildableObjectGO.resetDefaultMaterial(gameObject, dict_materialIdByIdx, dict_materialsByInstanceId);

        foreach (KeyValuePair<int, ResourceDB.DissolveMaterialInstance> kvP in dict_dissolveMaterialsByInstanceId_dmi) {
            ResourceDB.returnDissolveMaterial(kvP.Value.material, kvP.Value.dissolveType);
        }
        dict_dissolveMaterialsByInstanceId_dmi.Clear();
        dict_dissolveMaterialsByInstanceId.Clear();

        dissolveEffectActive = false;
    }

    void Update() {
        // Stops all per-frame work once exit to the main menu has been called.
        if (GameRoot.ExitToMainMenuCalled) return;
        if (dissolveEffectActive) {
            advanceDissolveEffect();
        }

        // The dissolve is advanced before this poll, so it keeps going even if the poll fails.
        // State changes, pose and audio are updated only after a successful poll.
        if (MinecartDepotGO.minecartDepotEntity_queryPollingData(this.relatedDepotId, ref this.queryData) == IOBool.iofalse) {
            return;
        }
        machineUpdates(queryData);

        v3 pos = v3.zero;
        Quaternion rot = Quaternion.identity;
        // The transform is moved only when the native call reports success. Otherwise the last
        // pose stays.
        if (MinecartDepotGO.minecartDepotEntity_getRailMinerPositionData(relatedDepotId, ref pos, ref rot) == IOBool.iotrue) {
            transform.position = pos.toUnityV3();
            transform.rotation = rot;
        }

        // Fades the drilling audio according to playSfx, which setRailMinerAnimation sets.
        asf_drilling.renderUpdate(this.playSfx, forceSnap: true);
    }




    /// <summary>
    /// State codes used in the switch below: 0 hidden, 1 displayed, 2 spawning, 3 unspawning. The
    /// object starts as displayed.
    /// </summary>
    int currentRailMinerVisibilityState = 1; // displayed
    private void machineUpdates(MinecartDepotPollingUpdateData queryData) {


        // Acts only when the polled state differs from the stored one. For example, going from
        // displayed to hidden deactivates the GameObject, and Unity does not call Update on an
        // inactive object, so polling stops.
        if (currentRailMinerVisibilityState != queryData.railMinerVisualState) {
            switch (currentRailMinerVisibilityState) {
            case 1: // displayed
                // Going from displayed to spawning starts a dissolve only if the transition timer
                // is above zero. With a timer of 0, only the new state is recorded.
                if (queryData.railMinerVisualState == 2 && queryData.railMinerTransitionTimer > 0) {
                    setDissolveMaterials(true);
                }
                if (queryData.railMinerVisualState == 3) {
                    setDissolveMaterials(false);
                }
                if (queryData.railMinerVisualState == 0) {
                    this.gameObject.SetActive(false);
                }
                break;
            case 2: // spawning
            case 3: // unspawning
                // A change between spawning and unspawning returns before the stored state is
                // updated, so the next poll returns here again until the state becomes 1 or 0. The
                // drilling animation is not updated on those polls.
                if (queryData.railMinerVisualState == 2 || queryData.railMinerVisualState == 3) {
                    // Don't, whatever your transition timer states, we're animating this one out.
                    return;
                }
                if (queryData.railMinerVisualState == 1) {
                    if (dissolveEffectActive) {
                        resetDissolveEffect();
                    }
                }
                if (queryData.railMinerVisualState == 0) {
                    if (dissolveEffectActive) {
                        resetDissolveEffect();
                    }
                    this.gameObject.SetActive(false);
                }
                break;
            case 0: // hidden
                break;
            default:
                break;
            }

            // Reached for every change except the early return above, including changes from the
            // hidden state.
            currentRailMinerVisibilityState = queryData.railMinerVisualState;
        }
        setRailMinerAnimation(queryData.railMiner_isDrilling.IsTrue());
    }

    /// <summary>
    /// Plays or stops the animation, sound flag and particles only when newState differs from the
    /// cached value. Stopping with StopEmitting lets particles already emitted finish.
    /// </summary>
    public void setRailMinerAnimation(bool newState) {
        if (newState == _cache_railMinerDrillAnimation) return;
        if (newState == true) {
            this.animator_drill.Play();
            this.playSfx = true;
            this.ps_drilling.Play(false);
        }
        else {
            this.animator_drill.Stop();
            this.playSfx = false;
            this.ps_drilling.Stop(false, ParticleSystemStopBehavior.StopEmitting);
        }
        _cache_railMinerDrillAnimation = newState;
    }



}
