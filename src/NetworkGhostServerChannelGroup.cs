/// <summary>
/// Server-side copy of one ghost's channel group that keeps the newest key frame data so it can be
/// replayed to clients who join later. ProcessKeyFrame merges incoming dirty channels into local
/// data, and serializeLatestKeyFrame writes all channels back out.
/// </summary>
internal class NetworkGhostServerChannelGroup : NetworkGhostChannelGroup
{
    public NetworkGhostServerChannelGroup(ulong id, int prefabId, uint clientId, NetworkGhost prefab) : base(id, prefabId, clientId)
    {
        CreateChannels(prefab);
        // Stays float.MaxValue, with HasLatestKeyFrame false, until the first ProcessKeyFrame
        // call.
        LatestKeyFrameTimeStamp = float.MaxValue;
    }

    public void ProcessKeyFrame(float timeStamp, NetworkGhostKeyFrameDeserializer deserializer)
    {
        LatestKeyFrameTimeStamp = timeStamp;
        foreach (NetworkGhostChannel channel in channels)
        {
            // Dirty bits are read one per channel, in channel order. A channel whose bit is clear
            // keeps its earlier data, so the stored frame builds up over many partial updates.
            if (deserializer.GetNextChannelDirtyBit())
            {
                channel.DeserializerToLocalData(deserializer);
            }
        }
        HasLatestKeyFrame = true;
    }

    public void serializeLatestKeyFrame(NetworkGhostKeyFrameSerializer serializer)
    {
        foreach (NetworkGhostChannel channel in channels)
        {
            // Every channel is marked dirty so that a joining client gets full state rather than
            // only the last change.
            serializer.DirtyChannelBitMask.Add(true);
            channel.LocalDataToSerializer(serializer);
        }
    }

    public bool HasLatestKeyFrame { get; private set; }

    public float LatestKeyFrameTimeStamp { get; private set; }
}
