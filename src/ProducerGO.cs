/*
 * Keeps a producer's visuals in step with the native engine. Each poll fills reused buffers with
 * the entity's state, and if the poll succeeds, one on/off flag drives the audio faders,
 * particles, material swaps and animation. A static helper works out a recipe's cycle time in
 * fixed point for a given building template. ProducerSetTaskEvent is a MessagePack-serialised
 * lockstep event that sets a producer's recipe through the native layer and, when it comes from
 * the recipe copy tool, also applies the data-system controls it carries.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using MessagePack;

using ProductionAudioState = BuildableObjectGO.ProductionAudioState;

public class ProducerGO: BuildableObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate, IHasAudioSourceFaderManager, IHasParticleSystemManager, IHasAnimationManager {

    /// <summary>
    /// Reused on every poll and filled by reference. It keeps the values from the last successful
    /// query, which getLastPolledRecipeId reads.
    /// </summary>
    protected ProducerPollingUpdateData queryData = new ProducerPollingUpdateData();

    /// <summary>
    /// Buffers allocated once. Each query passes them together with their lengths, 8 and 16.
    /// </summary>
    protected CubeInterOp.IOFluidBoxPollingData[] iofbData = new CubeInterOp.IOFluidBoxPollingData[8];
    protected CubeInterOp.ItemBufferPollingUpdateData[] itemBufferData = new CubeInterOp.ItemBufferPollingUpdateData[16];
    [DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)] public static extern IOBool producerEntity_queryPollingData(UInt64 entityId, ref ProducerPollingUpdateData data, CubeInterOp.ItemBufferPollingUpdateData[] itemBufferPollingData, uint itemBufferPollingDataArraySize, CubeInterOp.IOFluidBoxPollingData[] iofbData, uint iofbDataArraySize);

    public ScreenPanelManager _screenPanelManager;
    public ParticleSystemManager _particleSystemManager;
    public AudioSourceFaderManager _audioSourceFaderManager;
    public AnimationManager _animationManager;
    public MaterialSwapManager _materialSwapManager;

    public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

    public ParticleSystemManager ParticleSystemManager => _particleSystemManager;

    public AudioSourceFaderManager AudioSourceFaderManager => _audioSourceFaderManager;

    public AnimationManager AnimationManager => _animationManager;

    public MaterialSwapManager MaterialSwapManager => _materialSwapManager;

    public ulong getLastPolledRecipeId() {
        return queryData.craftingRecipeId;
    }

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

        // The active clip is set only in standard render mode. Other modes leave the audio sources
        // as they are.
        if (renderMode == RenderMode.STANDARD_MODE) {
            if (buildableObjectTemplate.producer_audioClip_active != null) {
                AudioSourceFaderManager.setAudioClipForAllAudioSources(buildableObjectTemplate.producer_audioClip_active);
            }
        }

    }
    /** @brief Used for data interface polling game engine for visuals to show on Unity */
    


    public void nativePollingUpdate() {
        // On failure machineUpdates is skipped, so every manager keeps the state it had after the
        // last successful poll.
        if (producerEntity_queryPollingData(relatedEntityId, ref queryData, itemBufferData, (uint)itemBufferData.Length, iofbData, (uint)iofbData.Length) == IOBool.iofalse) {
            return;
        }

        machineUpdates();
    }

    /// <summary>
    /// Virtual so that subclasses can replace how the polled data becomes visuals.
    /// </summary>
    protected virtual void machineUpdates() {
        // All three must hold: the machine is enabled, isMissingFoundation is 0, and currentState
        // equals ProductionAudioState.ON. For example, an enabled machine with a missing
        // foundation counts as off.
        bool isOn = queryData.genericData.isEnabled_b().IsTrue() && 
                    queryData.genericData.isMissingFoundation == 0 && 
                    queryData.currentState == (byte)ProductionAudioState.ON;
        float volume = isOn ? 1 : 0;
        AudioSourceFaderManager.machineUpdates(volume);
        ParticleSystemManager.machineUpdates(isOn);
        MaterialSwapManager.setMaterialStates(isOn ? MaterialSwapManager.SwapState.On : MaterialSwapManager.SwapState.Off);
        AnimationManager.machineUpdates(isOn);
    }

    /// <summary>
    /// timeMs is multiplied by 10000 and then divided by the building's modifier with fpm_div_r.
    /// For example, a 2000 ms recipe becomes 20,000,000 before the division.
    /// </summary>
    public static long getProducerCraftTimeInMsFPM(BuildableObjectTemplate producerBOT, CraftingRecipe recipe) {
        long recipeCycleTimeInMsFPM = recipe.timeMs * 10000L;

        long buildingFpm = producerBOT.producer_recipeTimeModifier_fpm;
        // AutoProducer templates use their own modifier instead of
        // producer_recipeTimeModifier_fpm.
        if (producerBOT.type == BuildableObjectTemplate.BuildableObjectType.AutoProducer) {
            buildingFpm = producerBOT.autoProducer_recipeTimeModifier_fpm;
        }

        long producerCycleTimeInMsFPM = FixedPointMath.fpm_div_r(recipeCycleTimeInMsFPM, buildingFpm);
        return producerCycleTimeInMsFPM;
    }
}

/// <summary>
/// With false, MessagePack uses the integer Key attributes below as the wire layout. Changing those
/// numbers changes how these events are encoded.
/// </summary>
[MessagePackObject(false)]
public class ProducerSetTaskEvent : GameRoot.LockstepEvent {

    [DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl)] public static extern IOBool producerEntity_setTask(UInt64 entityId, UInt64 craftingRecipeId, UInt64 characterId);

    [Key(0)] public UInt64 characterHash;
    [Key(1)] public UInt64 producerEntityId;
    [Key(2)] public UInt64 craftingRecipeId;
    [Key(3)] public bool isFromRecipeCopyTool;
    [Key(4)] public ProducerDataSystemControls dcs;
    /// <summary>
    /// Used with default dcs when only the recipe is set. dcs is applied only when
    /// isFromRecipeCopyTool is true.
    /// </summary>
    public ProducerSetTaskEvent(UInt64 characterHash, UInt64 producerEntityId, UInt64 craftingRecipeId, bool isFromRecipeCopyTool = false, ProducerDataSystemControls dcs = default) {
        this.characterHash = characterHash;
        this.producerEntityId = producerEntityId;
        this.craftingRecipeId = craftingRecipeId;
        this.isFromRecipeCopyTool = isFromRecipeCopyTool;
        this.dcs = dcs;
    }

    public override void processEvent() {

        // If the native call reports failure, the event stops here and the data-system controls
        // are not applied.
        if (producerEntity_setTask(producerEntityId, craftingRecipeId, characterHash) == IOBool.iofalse) {
            return;
        }

        if (isFromRecipeCopyTool) {
            DSF_Producer.producerEntity_modifyDSC(producerEntityId, IOBool.iofalse, ref dcs);
        }
    }
}
