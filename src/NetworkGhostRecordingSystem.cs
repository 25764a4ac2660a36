/*
 * Tracks this client's live ghosts, gives each an id and announces it to the server, then at a
 * fixed rate serializes all of this client's ghosts into one timestamped key frame packet sent to
 * the server. The serializer reserves room for the dirty bit mask first, each group appends bits
 * and data, and EndSerializing writes the mask at the front.
 */
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

public class NetworkGhostRecordingSystem : RENMETIX.SystemManager.System {
  /// <summary>
  /// Key frames per second; the update handler compares elapsed time against 1 / recordRate.
  /// </summary>
  private float recordRate = 30; // Times per second.
  private int nextGhostId;

  private NetworkGhostChannelGroupManager<NetworkGhostRecordingChannelGroup> channelGroups = new NetworkGhostChannelGroupManager<NetworkGhostRecordingChannelGroup>();
  
  private NetworkGhostKeyFrameSerializer keyFrameSerializer = new NetworkGhostKeyFrameSerializer();

  private float elapsedTime;
  
  public static NetworkGhostRecordingSystem singleton;
  
  public override void OnAddedToWorld() {
    singleton = this;
  }

  public override void OnRemovedFromWorld() {
    // disable all recording before shutting down
    foreach (var channelGroup in new Dictionary<ulong, NetworkGhostRecordingChannelGroup>(channelGroups.GetChannelGroups())) {
      if (channelGroup.Value.Ghost != null) {
        channelGroup.Value.Ghost.enabled = false;
      }
    }
    singleton = null;
  }

  public void StartRecordingGhost(NetworkGhost ghost) {
    // We use the ghost prefab index in network communication. Verify it exists.
    var networkGhostPlaybackSystem = World.Systems.Get<NetworkGhostPlaybackSystem>();
    networkGhostPlaybackSystem.GetGhostPrefabById(ghost.prefabId); 
    
    var clientId = World.Systems.Get<RPCSystem>().GetRPCClientId();
    
    // Upper 32 bits hold a per-system counter and lower 32 the client id, e.g. counter 2 and
    // client 5 give 0x0000000200000005.
    var ghostId = ((ulong) nextGhostId++ << 32) | clientId;
    ghost.id = ghostId;
    
    channelGroups.RegisterChannelGroup(new NetworkGhostRecordingChannelGroup(ghostId, ghost.prefabId, clientId, ghost));
    Rpc.Server.Run<ulong, int, uint>(NetworkGhostServerSystem.StartRecordingGhostRPC, ghostId, ghost.prefabId, World.Systems.Get<RPCSystem>().GetRPCClientId()); // Call server RPC.
  }

  public void StopRecordingGhost(NetworkGhost ghost) {
    Rpc.Server.Run<ulong>(NetworkGhostServerSystem.StopRecordingGhostRPC, ghost.id);
    // Throws if the ghost was never registered here.
    channelGroups.UnregisterChannelGroup(ghost.id);
  }
  
  [EventHandler]
  void handle(OnLateUpdate e) {
    elapsedTime += Time.deltaTime;
    // At 30 per second a packet is sent once 1/30 s has built up; resetting to zero drops the
    // excess, so the real rate is at most recordRate.
    if (elapsedTime >= 1 / recordRate) {
      elapsedTime = 0;
      SendGhostKeyFrame();
    }
  }
  
  private void SendGhostKeyFrame() {
    var clientId = World.Systems.Get<RPCSystem>().GetRPCClientId();
    
    // Return early if we do not have ghost channel groups.
    NetworkGhostChannelGroupManager<NetworkGhostRecordingChannelGroup>.ClientChannelGroups clientChannelGroups;
    if (!channelGroups.TryGetClientChannelGroups(clientId, out clientChannelGroups)) {
      return;
    }
    // A client whose ghosts were all removed keeps an empty bucket; this skips sending an empty
    // packet.
    if (clientChannelGroups.Count == 0) {
      return;
    }

    // Playback uses this timestamp to place the key frame and interpolate between frames.
    var timeStamp = Time.time;

    // Record every ghost channel group of this client into the serializer.
    keyFrameSerializer.BeginSerializing(clientChannelGroups.totalChannelCount);
    {
      foreach (var ghost in clientChannelGroups.channelGroups) {
        ghost.Record(keyFrameSerializer);
      }
    }
    var bytes = keyFrameSerializer.EndSerializing();
    
    Rpc.Server
      .Run<uint, float, RPCSpan<byte>>(NetworkGhostServerSystem.ProcessClientKeyFramesRPC, clientId, timeStamp,
                                       bytes); // Call server RPC.
  }

  public override void DrawEditor(EditorGUI gui) {
    gui.Float("Record Rate:", ref recordRate);
    gui.Text($"Elapsed: {elapsedTime}");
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
