/*
 * Adds the ghost to the recording system when the component is enabled and removes it when
 * disabled, unless ghosts are off in config or the instance is a playback copy.
 */
using UnityEngine;

public class NetworkGhost : MonoBehaviour {

  public bool isPlayingBack { get; set; }
  public ulong id { get; set; }
  public int prefabId;

  void OnEnable() {
    if (!AppCFG.network_ghosts_enabled) {
      return;
    }
    
    if (isPlayingBack) {
      return;
    }
    NetworkGhostRecordingSystem.singleton.StartRecordingGhost(this);
  }

  void OnDisable() {
    if (!AppCFG.network_ghosts_enabled) {
      return;
    }
    
    if (isPlayingBack) {
      return;
    }
    NetworkGhostRecordingSystem.singleton.StopRecordingGhost(this);
  }
}
