/*
 * Sets up looping audio sources during init, giving each an optional clip by index and wrapping it
 * in an AudioSourceFader. Each machineUpdates call then passes one target value to every fader.
 * Faders exist only after init has run in render mode 10 with at least one source; until then
 * machineUpdates does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioSourceFaderManager {
  public AudioSource[] as_array = new AudioSource[0];
  public AudioClip[] ac_array = new AudioClip[0];

  /// <summary>
  /// Index-aligned with as_array. It stays null when init skipped creation.
  /// </summary>
  private AudioSourceFader[] asf_array;

  public bool HasAnyAudioSourceFadersEnabled() {
    // Reports configured sources, not created faders, so this can be true before init has run.
    return as_array.Length != 0;
  }

  public void init(BuildableObjectGO parentGO, int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk) {
    if (renderMode == 10 && as_array.Length != 0) { // RENDER_MODE_GAMEPLAY_MAIN
      asf_array = new AudioSourceFader[as_array.Length];
      for (int i = 0; i < as_array.Length; i++) {
        // ac_array may be shorter than as_array or hold nulls. Sources without a matching clip
        // keep the clip already assigned to them.
        if (ac_array.Length > i && ac_array[i] != null) {
          as_array[i].clip = ac_array[i];
        }
        as_array[i].loop = true;
        asf_array[i] = new AudioSourceFader(as_array[i], 1f, 1f);
      }
    }
  }

  public void setAudioClipForAllAudioSources(AudioClip ac) {
    if (as_array == null) {
      return;
    }

    foreach(AudioSource a in as_array) {
      a.clip = ac;
    }
  }

  public void machineUpdates(float asfTarget) {
    if (asf_array == null) {
      return;
    }

    foreach (AudioSourceFader asf in asf_array) {
      asf.renderUpdate(asfTarget);
    }
  }

  public void cleanUp(int renderMode) {
  }
}
