/*
 * Receives ghost RPCs on the playback side and forwards them to the instance through the static
 * singleton. It gives prefab ids from the tuning asset's prefab list, creates a playback channel
 * group per started ghost, passes each key frame packet to all of the sending client's groups, and
 * advances every group's playback each late update.
 */
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

public class NetworkGhostPlaybackSystem : RENMETIX.SystemManager.System {
  [FoundryRPC]
  public static void StartGhostPlaybackRPC(ulong ghostId, int prefabId, uint clientId) {
    singleton.StartGhostPlayback(ghostId, prefabId, clientId);
  }

  [FoundryRPC]
  public static void StopGhostPlaybackRPC(ulong ghostId) {
    singleton.StopGhostPlayback(ghostId);
  }

  [FoundryRPC]
  public static void ProcessGhostKeyFramesRPC(uint clientId, float timeStamp, RPCSpan<byte> data) {
    singleton.ProcessGhostKeyFrames(clientId, timeStamp, data);
  }

  /// <summary>
  /// Set in OnAddedToWorld and cleared on removal; the static RPC entry points dereference it.
  /// </summary>
  private static NetworkGhostPlaybackSystem singleton;

  private Dictionary<int, NetworkGhost> ghostPrefabsById = new Dictionary<int, NetworkGhost>();
  private Dictionary<NetworkGhost, int> prefabIdsByGhost = new Dictionary<NetworkGhost, int>();
  private NetworkGhostChannelGroupManager<NetworkGhostPlaybackChannelGroup> channelGroups = new NetworkGhostChannelGroupManager<NetworkGhostPlaybackChannelGroup>();

  private NetworkGhostKeyFrameDeserializer keyFrameDeserializer = new NetworkGhostKeyFrameDeserializer();

  private NetworkGhostTuning tuning;
  
  public override void OnAddedToWorld() {
    tuning = Resources.Load<NetworkGhostTuning>("NetworkGhostTuning");
    // List order decides prefab ids, so recording and playback sides need the same list.
    foreach (var ghostPrefab in tuning.ghostPrefabs) {
      if (ghostPrefab == null) {
        continue;
      }
        
      RegisterGhostPrefab(ghostPrefab);
    }
    
    singleton = this;
  }

  public override void OnRemovedFromWorld() {
    singleton = null;
  }

  public void RegisterGhostPrefab(NetworkGhost prefab) {
    // Ids are dense and follow registration order: the first distinct prefab gets 0, the next 1; a
    // prefab seen again keeps its id.
    if (!prefabIdsByGhost.TryGetValue(prefab, out var ghostIdx)) {
      ghostIdx = prefabIdsByGhost.Count;
      prefab.prefabId = ghostIdx;
      ghostPrefabsById[ghostIdx] = prefab;
      prefabIdsByGhost[prefab] = ghostIdx;
    }
  }

  private void StartGhostPlayback(ulong ghostId, int prefabId, uint clientId) {
    var prefab = GetGhostPrefabById(prefabId);
    // GetGhostPrefabById has already logged the error; no group is created for this ghost.
    if (prefab == null) {
      return;
    }

    channelGroups.RegisterChannelGroup(new NetworkGhostPlaybackChannelGroup(ghostId, prefabId, clientId, prefab));
  }

  private void StopGhostPlayback(ulong ghostId) {
    if (!channelGroups.GetChannelGroups().TryGetValue(ghostId, out var channelGroup)) {
      return;
    }
    // Unregisters before destroying, so late updates no longer reach the group.
    channelGroups.UnregisterChannelGroup(ghostId);
    channelGroup.Cleanup();
  }
  
  public NetworkGhost GetGhostPrefabById(int id) {
    if (!ghostPrefabsById.TryGetValue(id, out var ghost)) {
      Debug.LogError($"Could not find ghost prefab with id: {id}");
      return null;
    }
    
    return ghost;
  }

  private void ProcessGhostKeyFrames(uint clientId, float timeStamp, RPCSpan<byte> data) {
    NetworkGhostChannelGroupManager<NetworkGhostPlaybackChannelGroup>.ClientChannelGroups clientChannelGroups;
    if (!channelGroups.TryGetClientChannelGroups(clientId, out clientChannelGroups)) {
      return;
    }
    
    // Reads a dirty bit mask sized for every channel of this client; each group then consumes its
    // bits and channel data in turn, in the same order the recorder wrote them.
    keyFrameDeserializer.Deserialize(data.ToSpan(), clientChannelGroups.totalChannelCount);
    foreach (var channelGroup in clientChannelGroups.channelGroups) {
      channelGroup.ProcessKeyFrame(timeStamp, keyFrameDeserializer);
    }
  }

  [EventHandler]
  void Handle(OnLateUpdate e) {
    var dt = Time.deltaTime;
    // Every group advances by the same frame delta.
    foreach (var channelGroupKVP in channelGroups.GetChannelGroups()) {
      var channelGroup = channelGroupKVP.Value;
      channelGroup.UpdatePlayback(dt);
    }
  }

  public override void DrawEditor(EditorGUI gui) {
    gui.Text($"Ghost Prefabs: {ghostPrefabsById.Count}");
    gui.TreeNode($"Channel Groups({channelGroups.Count}):",
      () => {
        foreach (var kvp in channelGroups.GetChannelGroups()) {
          gui.TreeNode($"{kvp.Key}:", () => {
            kvp.Value.DrawEditor(gui);
          });
        }
      });
  }
}
