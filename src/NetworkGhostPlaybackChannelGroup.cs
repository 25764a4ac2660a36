using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

class NetworkGhostPlaybackChannelGroup : NetworkGhostChannelGroup {
    private enum State {
      Buffering,
      Playing,
    }

    /// <summary>
    /// Timestamps of the queued key frames; each channel keeps a parallel list with the same length
    /// and indices.
    /// </summary>
    private List<float> keyFrames = new List<float>();
    private State state;
    private float playbackTime;
    private NetworkGhost ghost;
    private bool hasBeenActivated;
    
    public NetworkGhostPlaybackChannelGroup(ulong id, int prefabId, uint clientId, NetworkGhost prefab) : base(id, prefabId, clientId) {
      // Spawned disabled and flagged as playback before activation, so OnEnable never starts
      // recording it.
      ghost = F_GameObjectUtil.InstantiateDisabled(prefab, null);
      ghost.isPlayingBack = true;
      CreateChannels(ghost);
    }

    public void Cleanup() {
      Object.Destroy(ghost.gameObject);
    }

    public void ProcessKeyFrame(float timeStamp, NetworkGhostKeyFrameDeserializer deserializer) {
      keyFrames.Add(timeStamp);

      foreach (var channel in channels) {
        // Bits are consumed in channel order; a clean channel repeats its last frame to keep all
        // lists aligned.
        if (deserializer.GetNextChannelDirtyBit()) {
          channel.DeserializerToLocalData(deserializer);
          channel.LocalDataToKeyFrame();
        } else {
          channel.DuplicateLastKeyFrame();
        }
      }
    }

    public void UpdatePlayback(float dt) {
      // Waits for three frames, one more than the two that interpolation needs.
      if (state == State.Buffering && keyFrames.Count >= 3) {
        state = State.Playing;
        // Starting at the oldest frame puts playback about two send intervals behind the newest.
        playbackTime = keyFrames[0];
        
        // Make the game object active once playback begins to prevent
        // random animations from being played back.
        if (!hasBeenActivated) {
          ghost.gameObject.SetActive(true);
          hasBeenActivated = true;            
        }
      } else {
        playbackTime += dt;
      }

      if (state == State.Playing) {
        
        // Consume key frames and advance playback.
        while (keyFrames.Count > 1 && keyFrames[1] < playbackTime) {
          keyFrames.RemoveAt(0);
          
          foreach (var channel in channels) {
            channel.RemoveKeyFrame(0);
          }
        }
        
        // Back to buffering, we couldn't consume a keyframe, which means we advanced playback time past
        // the end of our recorded key frame data, meaning we're out of frames to playback.
        if (keyFrames.Count < 2) {
          state = State.Buffering;
          return;
        }

        // Lerp factor between the first two key frames.
        float lerpFactor = (playbackTime - keyFrames[0]) / (keyFrames[1] - keyFrames[0]);
        // e.g. frames at 1.0 and 1.1 with playbackTime 1.05 give a lerp factor of 0.5.
        foreach (var channel in channels) {
          channel.Playback(lerpFactor);
        }
      }
    }
    
    public override void DrawEditor(EditorGUI gui) {
      base.DrawEditor(gui);
      gui.Text($"State: {state}");
      gui.Text($"Key Frames: {keyFrames.Count}");
      gui.Object(ghost);
    }
}
