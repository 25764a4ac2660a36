/*
 * Plays a looping sound on a transformer while it is enabled. In world render mode, init sets up
 * an AudioSourceFader, but only when the template provides an active clip. Each native polling
 * update queries the entity into queryData. On success, machineUpdates drives the fader with the
 * entity's enabled flag.
 */
using System.Runtime.InteropServices;
using UnityEngine;


public class TransformerGO : BuildableObjectGO, IHasNativePollingUpdate, IHasScreenPanelManager {
    public ScreenPanelManager _screenPanelManager;

    public AudioSource audioSource;

    TransformerPollingUpdateData queryData;

    /// <summary>
    /// Stays null outside world render mode or without a clip, and machineUpdates then does
    /// nothing.
    /// </summary>
    AudioSourceFader asf;

    [DllImport("FoundryNative", EntryPoint = "transformerEntity_queryPollingData")]
    public static extern IOBool transformerEntity_queryPollingData(ulong entityId, ref TransformerPollingUpdateData data);

    public ScreenPanelManager ScreenPanelManager {
        get => _screenPanelManager;
    }

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

        if (renderMode == RenderMode.World && buildableObjectTemplate.transformer_audioClip_active != null) {
            audioSource.clip = buildableObjectTemplate.transformer_audioClip_active;
            // The clip loops so it can run for as long as the transformer stays enabled.
            audioSource.loop = true;
            asf = new AudioSourceFader(audioSource, 1f, 1f, null, false);
        }
    }

    public void nativePollingUpdate() {
        var result = transformerEntity_queryPollingData(relatedEntityId, ref queryData);

        // A failed query leaves the fader in its last state.
        if ((byte)result == 0) return;

        machineUpdates();
    }

    void machineUpdates() {
        if (asf != null) {
            // The first renderUpdate argument follows the enabled flag, so the sound follows the
            // machine switching on and off.
            if (queryData.genericData.isEnabled_b() == 1) {
                asf.renderUpdate(true, true);
            } else {
                asf.renderUpdate(false, true);
            }
        }
    }


} //End of class TransformerGO
