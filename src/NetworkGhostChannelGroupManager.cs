/*
 * Indexes channel groups by ghost id and also groups them per client id, keeping a running channel
 * total per client so one key frame packet's dirty bit mask can be sized for all of that client's
 * groups. Register and Unregister update both maps together.
 */
using System.Collections.Generic;
using RENMETIX;

public class NetworkGhostChannelGroupManager<T> where T : NetworkGhostChannelGroup {

  public class ClientChannelGroups {
    public List<T> channelGroups = new List<T>();
    public int totalChannelCount;
    
    public void Add(T channelGroup) {
      channelGroups.Add(channelGroup);
      // The total adds channelCount as it is at Add time and Remove subtracts the current count,
      // so both match only if the group's channels stay fixed while registered.
      totalChannelCount += channelGroup.channelCount;
    }

    public void Remove(T channelGroup) {
      channelGroups.Remove(channelGroup);
      totalChannelCount -= channelGroup.channelCount;
    }

    public int Count {
      get { return channelGroups.Count; }
    }
  }
  
  private Dictionary<ulong, T> channelGroups = new Dictionary<ulong, T>();
  private Dictionary<uint, ClientChannelGroups> channelGroupsByClientId = new Dictionary<uint, ClientChannelGroups>();
    
  public void RegisterChannelGroup(T channelGroup) {
    // A repeated id replaces the entry here but adds the group to the client bucket a second time.
    channelGroups[channelGroup.id] = channelGroup;

    ClientChannelGroups clientChannelGroups;
    if (!channelGroupsByClientId.TryGetValue(channelGroup.clientId, out clientChannelGroups)) {
      clientChannelGroups = new ClientChannelGroups();
      channelGroupsByClientId[channelGroup.clientId] = clientChannelGroups;
    }
    // Groups are appended, so a client's groups are serialized and deserialized in registration
    // order.
    clientChannelGroups.Add(channelGroup);
  }

  public void UnregisterChannelGroup(ulong id) {
    // Throws KeyNotFoundException for an unknown id; the client bucket is kept even when it
    // becomes empty.
    var channelGroup = channelGroups[id];
    channelGroups.Remove(id);
    channelGroupsByClientId[channelGroup.clientId].Remove(channelGroup);
  }

  public T GetChannelGroup(ulong id) {
    return channelGroups[id];
  }

  public bool TryGetClientChannelGroups(uint clientId, out ClientChannelGroups clientChannelGroups) {
    return channelGroupsByClientId.TryGetValue(clientId, out clientChannelGroups);
  }

  /// <summary>
  /// Returns the live dictionary, so callers that unregister groups while iterating must iterate a
  /// copy.
  /// </summary>
  public Dictionary<uint, ClientChannelGroups> getChannelGroupsByClientId() {
    return channelGroupsByClientId;
  }
  
  public Dictionary<ulong, T> GetChannelGroups() {
    return channelGroups;
  }

  public int Count {
    get { return channelGroups.Count; }
  }
}
