/*
 * Relays ghost recordings through the server. Clients start and stop recording through static RPCs
 * and send key-frame batches; the server stores the latest state of each channel group and
 * forwards the batches to the other connected clients. The static RPC entry points route to a
 * singleton that is set only while the system is in the world. Connected clients are tracked by
 * rpc id from join and leave events. A client that joins gets start-playback calls for every
 * existing group, plus one combined key-frame batch for each owning client that has data. The
 * local debugging flag turns off the rule that keeps a client from receiving its own ghosts.
 */
using RENMETIX;
using System;
using System.Collections.Generic;
using UnityEngine;

public class NetworkGhostServerSystem : SystemManager.System
{
    /// <summary>
    /// Groups are looked up both by ghost id and grouped by owning client id.
    /// </summary>
    private NetworkGhostChannelGroupManager<NetworkGhostServerChannelGroup> channelGroups;
    /// <summary>
    /// Rpc ids of characters currently in the world; every broadcast loop sends to these.
    /// </summary>
    private List<uint> clientIds;
    private bool enableLocalDebugging;

    /// <summary>
    /// The serializer and deserializer are single shared instances, reset by each Deserialize or
    /// BeginSerializing call.
    /// </summary>
    private NetworkGhostKeyFrameDeserializer keyFrameDeserializer;
    private NetworkGhostKeyFrameSerializer keyFrameSerializer;

    /// <summary>
    /// Set in OnAddedToWorld and cleared in OnRemovedFromWorld; every static RPC handler forwards
    /// through it.
    /// </summary>
    private static NetworkGhostServerSystem singleton;

    public NetworkGhostServerSystem(bool enableLocalDebugging)
    {
        channelGroups = new NetworkGhostChannelGroupManager<NetworkGhostServerChannelGroup>();
        clientIds = new List<uint>();
        this.enableLocalDebugging = enableLocalDebugging;

        if (enableLocalDebugging)
        {
            Debug.Log("Network ghosts local debugging enabled.");
        }

        keyFrameDeserializer = new NetworkGhostKeyFrameDeserializer();
        keyFrameSerializer = new NetworkGhostKeyFrameSerializer();
    }

    public override void OnAddedToWorld()
    {
        singleton = this;
    }

    public override void OnRemovedFromWorld()
    {
        singleton = null;
    }

    [EventHandler]
    void Handle(OnCharacterJoinedWorld evt)
    {
        uint rpcId = evt.character.ServerOnly_rpcId;
        // The joining client is added before the replay, so later broadcasts include it.
        clientIds.Add(rpcId);

        foreach (var pair in channelGroups.getChannelGroupsByClientId())
        {
            if (!enableLocalDebugging && pair.Key == rpcId)
            {
                // Skip replaying this client's ghosts to themselves.
                continue;
            }

            // The first pass sums channels only for groups that have a key frame, so the
            // serializer's dirty mask matches what is written. Example: two groups of 3 channels
            // where only one has data gives totalChannelCount 3.
            bool foundAKeyFrame = false;
            int totalChannelCount = 0;
            foreach (NetworkGhostServerChannelGroup channelGroup in pair.Value.channelGroups)
            {
                if (channelGroup.HasLatestKeyFrame)
                {
                    foundAKeyFrame = true;
                    totalChannelCount += channelGroup.channelCount;
                }
            }
            if (foundAKeyFrame)
            {
                // Replay any existing channel groups from this client.
                float startTimeStamp = 0;
                keyFrameSerializer.BeginSerializing(totalChannelCount);
                foreach (NetworkGhostServerChannelGroup channelGroup in pair.Value.channelGroups)
                {
                    if (channelGroup.HasLatestKeyFrame)
                    {
                        // Playback is started for each group before the batch is sent, so the
                        // client has the groups when the frames arrive.
                        Rpc.Client(rpcId).Run(NetworkGhostPlaybackSystem.StartGhostPlaybackRPC, channelGroup.id, channelGroup.prefabId, channelGroup.clientId);
                        startTimeStamp = channelGroup.LatestKeyFrameTimeStamp;
                        channelGroup.serializeLatestKeyFrame(keyFrameSerializer);
                    }
                }
                RPCSpan<byte> data = keyFrameSerializer.EndSerializing();
                // The owner's id is sent as the client id, the same shape as a live forwarded
                // batch, so the client decodes replays and live frames the same way.
                Rpc.Client(rpcId).Run(NetworkGhostPlaybackSystem.ProcessGhostKeyFramesRPC, pair.Key, startTimeStamp, data);
            }
            // Groups with no key frame yet are still started, after the batch.
            foreach (NetworkGhostServerChannelGroup channelGroup in pair.Value.channelGroups)
            {
                if (!channelGroup.HasLatestKeyFrame)
                {
                    Rpc.Client(rpcId).Run(NetworkGhostPlaybackSystem.StartGhostPlaybackRPC, channelGroup.id, channelGroup.prefabId, channelGroup.clientId);
                }
            }
        }
    }

    [EventHandler]
    void Handle(OnCharacterLeftWorld evt)
    {
        // List.Remove drops only the first matching id.
        clientIds.Remove(evt.character.ServerOnly_rpcId);
    }

    [FoundryRPC]
    public static void StartRecordingGhostRPC(ulong ghostId, int prefabId, uint clientId)
    {
        singleton.StartRecordingGhost(ghostId, prefabId, clientId);
    }

    void StartRecordingGhost(ulong ghostId, int prefabId, uint clientId)
    {
        NetworkGhostPlaybackSystem playbackSystem = World.Systems.Get<NetworkGhostPlaybackSystem>();
        // Channels are built from the prefab found by id through the playback system.
        NetworkGhost prefab = playbackSystem.GetGhostPrefabById(prefabId);
        NetworkGhostServerChannelGroup channelGroup = new NetworkGhostServerChannelGroup(ghostId, prefabId, clientId, prefab);
        channelGroups.RegisterChannelGroup(channelGroup);

        // Only clients already joined are told here; clients who join later get the group through
        // the join replay.
        foreach (uint rpcId in clientIds)
        {
            if (!enableLocalDebugging && channelGroup.clientId == rpcId)
            {
                // Skip telling the owning client about their own channel group.
                continue;
            }

            Rpc.Client(rpcId).Run(NetworkGhostPlaybackSystem.StartGhostPlaybackRPC, channelGroup.id, channelGroup.prefabId, channelGroup.clientId);
        }
    }

    [FoundryRPC]
    public static void StopRecordingGhostRPC(ulong id)
    {
        singleton.StopRecordingGhost(id);
    }

    void StopRecordingGhost(ulong id)
    {
        // The group is fetched before it is unregistered so its ids are still available for the
        // stop broadcast.
        NetworkGhostServerChannelGroup channelGroup = channelGroups.GetChannelGroup(id);
        channelGroups.UnregisterChannelGroup(id);

        foreach (uint rpcId in clientIds)
        {
            if (!enableLocalDebugging && channelGroup.clientId == rpcId)
            {
                // Skip telling the owning client about their own channel group.
                continue;
            }

            Rpc.Client(rpcId).Run(NetworkGhostPlaybackSystem.StopGhostPlaybackRPC, channelGroup.id);
        }
    }

    [FoundryRPC]
    public static void ProcessClientKeyFramesRPC(uint clientId, float timeStamp, RPCSpan<byte> data)
    {
        singleton.ProcessClientKeyFrames(clientId, timeStamp, data);
    }

    void ProcessClientKeyFrames(uint clientId, float timeStamp, RPCSpan<byte> data)
    {
        channelGroups.TryGetClientChannelGroups(clientId, out var clientGroups);

        // The deserializer is sized by the total channel count of all this client's groups, and
        // each group then takes its bits in order. The sender must therefore serialize the same
        // groups in the same order.
        keyFrameDeserializer.Deserialize(data.ToSpan(), clientGroups.totalChannelCount);
        foreach (NetworkGhostServerChannelGroup channelGroup in clientGroups.channelGroups)
        {
            channelGroup.ProcessKeyFrame(timeStamp, keyFrameDeserializer);
        }

        foreach (uint rpcId in clientIds)
        {
            if (!enableLocalDebugging && rpcId == clientId)
            {
                // Skip telling the owning client about their own key frames.
                continue;
            }

            // The raw bytes are forwarded unchanged rather than re-serialized from the stored
            // state.
            Rpc.Client(rpcId).Run(NetworkGhostPlaybackSystem.ProcessGhostKeyFramesRPC, clientId, timeStamp, data);
        }
    }

    public override void DrawEditor(EditorGUI gui)
    {
        // Debug view showing the flag, each registered group and the connected client ids.
        gui.Text($"IsLocalDebuggingEnabled: {enableLocalDebugging}");
        gui.TreeNode($"Channel Groups({channelGroups.Count}):", () =>
        {
            foreach (KeyValuePair<ulong, NetworkGhostServerChannelGroup> kvp in channelGroups.GetChannelGroups())
            {
                gui.TreeNode($"{kvp.Key}:", () =>
                {
                    kvp.Value.DrawEditor(gui);
                });
            }
        });
        gui.TreeNode($"Clients({clientIds.Count}):", () =>
        {
            foreach (uint clientId in clientIds)
            {
                gui.Text($"{clientId}");
            }
        });
    }
}
