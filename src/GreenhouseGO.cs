/*
 * Greenhouse visuals driven by polling the native simulation. nativePollingUpdate fills queryData,
 * the item-buffer array and the fluid-box array in a single native call. If the call returns
 * false, nothing else happens that tick; otherwise machineUpdates sets the audio fade target.
 * getLastPolledSeedItemTemplateId reads the seed id held in queryData from the latest poll.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class GreenhouseGO : BuildableObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate, IHasAudioSourceFaderManager, IHasFluidBoxManager {

    public const uint INPUT_ITEM_BUFFER_COUNT = 5;
    public const uint INPUT_ELEMENTAL_BUFFER_COUNT = 3;

    public ScreenPanelManager _screenPanelManager;
    public AudioSourceFaderManager _audioSourceFaderManager;
    public FluidBoxManager _fluidBoxManager;

    public ScreenPanelManager ScreenPanelManager {
        get { return _screenPanelManager; }
    }
    public AudioSourceFaderManager AudioSourceFaderManager {
        get { return _audioSourceFaderManager; }
    }
    public FluidBoxManager FluidBoxManager {
        get { return _fluidBoxManager; }
    }
    //------------------------------------------------

    protected CubeInterOp.IOFluidBoxPollingData[] iofbData = new CubeInterOp.IOFluidBoxPollingData[8];
    /// <summary>
    /// The arrays are allocated once and reused on every poll; each length is passed beside its
    /// array so the native side knows the capacity.
    /// </summary>
    protected CubeInterOp.ItemBufferPollingUpdateData[] itemBufferData = new CubeInterOp.ItemBufferPollingUpdateData[6];
    protected GreenhousePollingUpdateData queryData;

    [DllImport("FoundryNative", EntryPoint = "greenhouseEntity_queryPollingData")]
    public static extern IOBool greenhouseEntity_queryPollingData(
        ulong entityId,
        ref GreenhousePollingUpdateData data,
        CubeInterOp.ItemBufferPollingUpdateData[] itemBufferPollingData,
        uint itemBufferPollingDataArraySize,
        CubeInterOp.IOFluidBoxPollingData[] iofbData,
        uint iofbDataArraySize);

    //------------------------------------------------

    public ulong getLastPolledSeedItemTemplateId() {
        // Returns the value from the most recent poll, not a fresh query.
        return queryData.seedItemTemplateId;
    }

    //------------------------------------------------

    public override void init(
        int renderMode,
        BuildableObjectTemplate buildableObjectTemplate,
        ulong relatedEntityId,
        int itemMode,
        Chunk anchoredChunk,
        Color c) {

        base.init(
            renderMode,
            buildableObjectTemplate,
            relatedEntityId,
            itemMode,
            anchoredChunk,
            c);
    }

    public void nativePollingUpdate() {
        if (greenhouseEntity_queryPollingData(relatedEntityId, ref queryData,
            itemBufferData, (uint)this.itemBufferData.Length,
            iofbData, (uint)this.iofbData.Length) == IOBool.iofalse) {
            return;
        }
        machineUpdates();
    }

    /// <summary>
    /// The fade target is 1 only when the machine is enabled, not missing its foundation, producing
    /// and free of errors; if any check fails it is 0. The method is virtual so derived classes can
    /// replace it.
    /// </summary>
    protected virtual void machineUpdates() {
        float targetFadeValue = 0f;
        if (queryData.genericData.isEnabled_b().IsTrue() &&
            queryData.genericData.isMissingFoundation.IsFalse() &&
            queryData.isCurrentlyProducing.IsTrue() &&
            queryData.errorState.IsFalse()) {
            targetFadeValue = 1f;
        }

        this.AudioSourceFaderManager.machineUpdates(targetFadeValue);
    }
}
