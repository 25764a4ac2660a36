/*
 * Records one live ghost's channels into a shared serializer, adding one dirty bit per channel and
 * writing data only for dirty channels.
 */
using RENMETIX;

internal class NetworkGhostRecordingChannelGroup : NetworkGhostChannelGroup {
    public bool IsFirstTimeRecorded { get; private set; }

    public NetworkGhostRecordingChannelGroup(ulong id, int prefabId, uint clientId, NetworkGhost ghost) : base(id, prefabId, clientId) {
      Ghost = ghost;
      CreateChannels(ghost);
      
      IsFirstTimeRecorded = true;
    }
    
    public NetworkGhost Ghost { get; private set; }
    
    public void Record(NetworkGhostKeyFrameSerializer serializer) {
      foreach (var channel in channels) {
        // The first recording must always be dirty otherwise our ghost bit mask would not register channels
        // that haven't changed.
        bool isChannelDirty = channel.GhostToLocalData() || IsFirstTimeRecorded;
        serializer.DirtyChannelBitMask.Add(isChannelDirty);

        // Data follows bit order, so the reader must walk the channels in the same order.
        if (isChannelDirty) {
          channel.LocalDataToSerializer(serializer);
        }
      }

      // Cleared after the first pass, so later passes send only changed channels.
      IsFirstTimeRecorded = false;
    }
    
    public override void DrawEditor(EditorGUI gui) {
      base.DrawEditor(gui);
      gui.Object(Ghost);
    }
}
