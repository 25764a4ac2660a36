/*
 * Base for one ghost's ordered channel list, tagged with ghost id, prefab id and owning client id;
 * registration order fixes each channel's position in the dirty bit mask and in the serialized
 * data.
 */
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

public class NetworkGhostChannelGroup {
  public NetworkGhostChannelGroup(ulong id, int prefabId, uint clientId) {
    this.id = id;
    this.prefabId = prefabId;
    this.clientId = clientId;
  }

  /// <summary>
  /// Registers transform, then animation, then NetVar channels; recording and playback groups both
  /// build through here, so changing this order shifts every channel's bit position.
  /// </summary>
  protected void CreateChannels(NetworkGhost ghost) {
    NetworkGhostTransformChannels.RegisterChannels(ghost, this, AppCFG.network_ghosts_enable_local_debugging);
    NetworkGhostAnimationChannels.RegisterChannels(ghost, this);
    NetworkGhostNetVarChannels.registerChannels(ghost, this);
  }
  
  // Registers a channel inside a key frame serializer / deserializer.
  public void RegisterChannel(NetworkGhostChannel channel) {
    channels.Add(channel);
  }
  
  public virtual void DrawEditor(EditorGUI gui) {
    gui.Text($"Id={id}");
    gui.Text($"PrefabId={prefabId}");
    gui.Text($"ClientId={clientId}");
    gui.Text($"Channels={channels.Count}");
  }

  public ulong id { get; private set; }
  public int prefabId { get; private set; }
  public uint clientId { get; private set; }
  /// <summary>
  /// Used by the group manager to size a client's dirty bit mask.
  /// </summary>
  public int channelCount { get { return channels.Count; } }
  
  protected List<NetworkGhostChannel> channels = new List<NetworkGhostChannel>();
}
